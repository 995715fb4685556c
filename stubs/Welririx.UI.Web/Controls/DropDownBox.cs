// Stand-in for the framework's drop-down box (Welririx.UI.Web.Controls): items with text and
// value, the one selected posted back; a change raises its rule where it names one.
namespace Welririx.UI.Web.Controls
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Web.UI;
    using Welririx.Core;

    public class DropDownItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    public class DropDownBox : WControl
    {
        /// <summary>The enum value ListBindEnum (or Bind) names, when the path resolves.</summary>
        private System.Enum BoundEnum(out System.Reflection.PropertyInfo p_Property, out object p_Owner)
        {
            object l_Value;
            string l_Bind = Bind;
            if (Bind == "") Bind = ListBindEnum;
            bool l_Found = TryGetBound(out l_Value, out p_Property, out p_Owner);
            Bind = l_Bind;
            return l_Found ? l_Value as System.Enum : null;
        }

        public List<DropDownItem> Items
        {
            get
            {
                System.Reflection.PropertyInfo l_Property;
                object l_Owner;
                System.Enum l_Enum = ListBindEnum == "" ? null : BoundEnum(out l_Property, out l_Owner);
                if (l_Enum != null)
                {
                    return System.Enum.GetNames(l_Enum.GetType()).Select(n => new DropDownItem { Text = n, Value = n }).ToList();
                }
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
            get
            {
                System.Reflection.PropertyInfo l_Property;
                object l_Owner;
                System.Enum l_Enum = ListBindEnum == "" ? null : BoundEnum(out l_Property, out l_Owner);
                return l_Enum != null ? Items.FindIndex(i => i.Value == l_Enum.ToString()) : Get("SelectedIndex", Items.Count > 0 ? 0 : -1);
            }
            set
            {
                Set("SelectedIndex", value);
                System.Reflection.PropertyInfo l_Property = null;
                object l_Owner = null;
                System.Enum l_Enum = ListBindEnum == "" ? null : BoundEnum(out l_Property, out l_Owner);
                if (l_Enum != null && value >= 0 && l_Property.CanWrite) l_Property.SetValue(l_Owner, System.Enum.Parse(l_Enum.GetType(), Items[value].Value), null);
            }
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
