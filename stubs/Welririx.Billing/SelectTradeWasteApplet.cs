// Stand-in for the other module's chooser of trade waste types (Welririx.Billing.SelectTradeWasteApplet):
// it lists the trade waste types of a service options that the account service does not hold yet,
// on src/SelectTradeWaste.aspx, and returns the keys of those chosen (none when cancelled).
namespace Welririx.Billing
{
    using System.Collections;
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Data;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;

    public class SelectTradeWasteApplet : ChildVisualApplet
    {
        private int m_ServiceOptionsKey;
        private ArrayList m_ExistingKeys;

        public Result InitView(int p_ServiceOptionsKey, ArrayList p_ExistingKeys)
        {
            m_ServiceOptionsKey = p_ServiceOptionsKey;
            m_ExistingKeys = p_ExistingKeys ?? new ArrayList();
            return OpenModalWindow(PagePath + "/SelectTradeWaste.aspx", 500, 400, "Select Trade Waste Types");
        }

        protected override Result InitialLoad()
        {
            DataTable l_Types = new DataTable();
            l_Types.Columns.Add("gcTradeWasteFieldKey", typeof(int));
            l_Types.Columns.Add("gcCode");
            l_Types.Columns.Add("gcTitle");
            foreach (DataRow l_Row in BillingData.Rows("TradeWasteField", "ServiceOptionsKey", m_ServiceOptionsKey))
            {
                int l_Key = BillingData.Int(l_Row, "TradeWasteFieldKey");
                if (!m_ExistingKeys.Cast<object>().Any(k => Converter.CastToInt(k) == l_Key)) l_Types.Rows.Add(l_Key, BillingData.Str(l_Row, "Code"), BillingData.Str(l_Row, "Title"));
            }
            return ((Grid)FindControl("gdTradeWasteTypes")).AddData(l_Types);
        }

        /// <summary>Returns the keys of the types chosen.</summary>
        public Result OnClickOk()
        {
            GridState l_State = (GridState)GetControlValue("gdTradeWasteTypes");
            return CloseModalView(l_State.SelectedRows.Select(r => r.Cells["gcTradeWasteFieldKey"].Value).ToArray());
        }

        public Result OnClickCancel()
        {
            return CloseModalView(new object[0]);
        }
    }
}
