// Stand-ins for the info viewers of other modules that the service viewers zoom to: each shows on
// StandIn.aspx what it was handed, read from the data.
namespace Welririx.Billing
{
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public class BillInfoViewerApplet : StandInApplet
    {
        public Result InitView(int p_BillKey)
        {
            DataRow l_Row = BillingData.Row("Bill", "BillKey", p_BillKey);
            return Show("Bill", l_Row == null ? "Bill " + p_BillKey + " not found"
                : "Bill " + p_BillKey + ": " + BillingData.Date(l_Row, "BillDate").ToShortDateString() + ", amount " + BillingData.Str(l_Row, "Amount"));
        }
    }
}

namespace Welririx.AssetManagement
{
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public abstract class MeterInfoViewerStandIn : Welririx.Billing.StandInApplet
    {
        public Result InitView(int p_AssetKey)
        {
            DataRow l_Row = BillingData.Row("Meter", "AssetKey", p_AssetKey);
            return Show("Meter", l_Row == null ? "Meter " + p_AssetKey + " not found"
                : "Meter " + BillingData.Str(l_Row, "ID") + " (asset " + p_AssetKey + "): " + BillingData.Str(l_Row, "UnitTypeDescription"));
        }
    }
}

namespace Welririx.AssetManagement.Water
{
    public class WaterMeterInfoViewerApplet : MeterInfoViewerStandIn { }
}

namespace Welririx.AssetManagement.Sewer
{
    public class SewerMeterInfoViewerApplet : MeterInfoViewerStandIn { }
}

namespace Welririx.AssetManagement.Storm
{
    public class StormMeterInfoViewerApplet : MeterInfoViewerStandIn { }
}
