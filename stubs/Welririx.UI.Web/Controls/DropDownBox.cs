// Stand-in for the framework's drop-down box (Welririx.UI.Web.Controls): items with text and
// value, the one selected posted back; a change raises its rule where it names one.
namespace Welririx.UI.Web.Controls
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Web.UI;
    using Welririx.Core;

    public class DropDownItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    public class DropDownBox : WControl
    {
        public List<DropDownItem> Items
        {
            get
            {
                List<DropDownItem> l_Items = Get<List<DropDownItem>>("Items", null);
                if (l_Items == null)
                {
                    l_Items = new List<DropDownItem>();
                    Set("Items", l_Items);
                }
                return l_Items;
            }
        }

        public void AddItem(DropDownItem p_Item)
        {
            Items.Add(p_Item);
        }

        public int SelectedIndex
        {
            get { return Get("SelectedIndex", Items.Count > 0 ? 0 : -1); }
            set { Set("SelectedIndex", value); }
        }

        /// <summary>Path of an enum value whose names fill the box; the selected one is bound to it.</summary>
        public string ListBindEnum
        {
            get { return Get("ListBindEnum", ""); }
            set { Set("ListBindEnum", value); }
        }

        public string LabelText
        {
            get { return Get("LabelText", ""); }
            set { Set("LabelText", value); }
        }

        public string OnChangeRule
        {
            get { return Get("OnChangeRule", ""); }
            set { Set("OnChangeRule", value); }
        }

        internal override string Caption
        {
            get { return LabelText != "" ? LabelText : ID; }
        }

        internal override string GetRule(string p_Argument)
        {
            return OnChangeRule;
        }

        internal override void LoadPosted(NameValueCollection p_Form)
        {
            string l_Posted = p_Form[UniqueID];
            if (l_Posted == null || !Enabled || !Visible) return;
            SelectedIndex = Items.FindIndex(i => i.Value == l_Posted);
        }

        internal override object GetValue()
        {
            int l_Index = SelectedIndex;
            return l_Index >= 0 && l_Index < Items.Count ? Items[l_Index].Value : "";
        }

        internal override void SetValue(object p_Value)
        {
            SelectedIndex = Items.FindIndex(i => i.Value == Converter.CastToString(p_Value));
        }

        internal override bool Validate()
        {
            ValidationMessage = Required && Converter.CastToString(GetValue()) == "" ? Caption + ": a value is required" : "";
            return ValidationMessage == "";
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            p_Writer.Write("<span class=\"wDropDown\">" + (LabelText == "" ? "" : "<label for=\"" + ClientID + "\">" + Encode(LabelText) + "</label> "));
            p_Writer.Write("<select id=\"" + ClientID + "\" name=\"" + UniqueID + "\"" + (Enabled ? "" : " disabled")
                + (OnChangeRule != "" ? " onchange=\"document.getElementById('__weventtarget').value='" + UniqueID + "';this.form.submit()\"" : "") + ">");
            for (int i = 0; i < Items.Count; i++)
            {
                p_Writer.Write("<option value=\"" + Encode(Items[i].Value) + "\"" + (i == SelectedIndex ? " selected" : "") + ">" + Encode(Items[i].Text) + "</option>");
            }
            p_Writer.Write("</select></span>");
        }
    }
}
