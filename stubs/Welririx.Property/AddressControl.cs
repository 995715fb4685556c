// Stand-in for the property tier's address block (Welririx.Property.AddressControl): an address
// entry embedded in an applet's page. It shows the address bound to it, or takes typed address
// text and finds that address in the data; the applet reads PrimaryKey and TotalLengthAddress
// after GetExistingAddress.
namespace Welririx.UI.Web.Controls
{
    public class AddressControlBase : WControl
    {
        public enum ControlType
        {
            Edit,
            ReadOnly,
        }

        public ControlType Type
        {
            get { return Get("Type", ControlType.Edit); }
            set { Set("Type", value); }
        }
    }
}

namespace Welririx.Property
{
    using System.Collections.Specialized;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Web.UI;
    using Welririx.Billing;
    using Welririx.Core;
    using Welririx.Core.Data;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;

    public class AddressControl : AddressControlBase
    {
        /// <summary>The address text typed, or shown.</summary>
        public string Text
        {
            get { return Get("Text", (string)null) ?? BoundText(); }
            set { Set("Text", value); }
        }

        /// <summary>Key of the address found by GetExistingAddress; 1 when none.</summary>
        public int PrimaryKey
        {
            get { return Get("PrimaryKey", 1); }
            private set { Set("PrimaryKey", value); }
        }

        /// <summary>Length of the address text given; 0 when the block is empty.</summary>
        public int TotalLengthAddress
        {
            get { return Get("TotalLengthAddress", 0); }
            private set { Set("TotalLengthAddress", value); }
        }

        private IAddress BoundAddress()
        {
            object l_Value;
            PropertyInfo l_Property;
            object l_Owner;
            return TryGetBound(out l_Value, out l_Property, out l_Owner) ? l_Value as IAddress : null;
        }

        private string BoundText()
        {
            IAddress l_Address = BoundAddress();
            string l_Text = "";
            if (l_Address != null && l_Address.AddressKey > 1) l_Address.AsString(ref l_Text);
            return l_Text;
        }

        internal override void Attached(VisualApplet p_Applet)
        {
            VisualDelegate l_Delegate = p_Applet.ChildDelegates.FirstOrDefault(d => d.AppletID == UniqueID);
            if (l_Delegate == null)
            {
                l_Delegate = new VisualDelegate { AppletID = UniqueID, Moniker = GetType().FullName };
                p_Applet.ChildDelegates.Add(l_Delegate);
            }
            l_Delegate.BindSource = () => Bind;
        }

        internal override void LoadPosted(NameValueCollection p_Form)
        {
            if (Type != ControlType.ReadOnly && p_Form[UniqueID] != null) Text = p_Form[UniqueID];
        }

        /// <summary>Finds the address whose text is the one given (ignoring case and spaces).</summary>
        public Result GetExistingAddress()
        {
            string l_Text = (Text ?? "").Trim();
            TotalLengthAddress = l_Text.Length;
            PrimaryKey = 1;
            foreach (DataRow l_Row in BillingData.Rows("Address"))
            {
                Address l_Address = new Address { AddressKey = BillingData.Int(l_Row, "AddressKey") };
                string l_Candidate = "";
                l_Address.AsString(ref l_Candidate);
                if (l_Text.Length > 0 && string.Equals(l_Candidate.Replace(" ", ""), l_Text.Replace(" ", ""), System.StringComparison.OrdinalIgnoreCase)) PrimaryKey = l_Address.AddressKey;
            }
            return Result.Success;
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            p_Writer.Write("<span class=\"wAddress\"><label for=\"" + ClientID + "\">Address</label> <input type=\"text\" size=\"50\" id=\"" + ClientID + "\" name=\"" + UniqueID
                + "\" value=\"" + Encode(Text) + "\"" + (Type == ControlType.ReadOnly ? " disabled" : "") + "/></span>");
        }
    }
}
