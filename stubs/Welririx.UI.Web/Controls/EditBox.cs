// Stand-in for the framework's edit box (Welririx.UI.Web.Controls): a labelled text box whose value
// can be bound to a component's property, shown on render and written back on postback.
namespace Welririx.UI.Web.Controls
{
    using System;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Reflection;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Welririx.Core;
    using Welririx.Core.Business;

    public class EditBox : WControl
    {
        public enum TextFormats
        {
            NONE,
            None = NONE,
            Decimal = 100,
            Default,
            Text,
            String,
            General,
            AlphaNumeric,
            Date,
            DateTime,
            ShortDateTime,
            Integer,
            IntegerValue,
            Double,
            Number,
            DecimalValue,
            Balance,
            Numeric,
            MonthlyDefaultAvgF,
        }

        /// <summary>The text; once the code sets it (or the user types what the bound value cannot take), it is what the box shows.</summary>
        public string Text
        {
            get { return Get("Text", ""); }
            set
            {
                Set("Text", value ?? "");
                Set("TextSet", true);
            }
        }

        public string LabelText
        {
            get { return Get("LabelText", ""); }
            set { Set("LabelText", value); }
        }

        public string LabelTip
        {
            get { return Get("LabelTip", ""); }
            set { Set("LabelTip", value); }
        }

        public Unit LabelOffset
        {
            get { return Get("LabelOffset", Unit.Empty); }
            set { Set("LabelOffset", value); }
        }

        public TextFormats FormatType
        {
            get { return Get("FormatType", TextFormats.Default); }
            set { Set("FormatType", value); }
        }

        public bool HasPopupButton
        {
            get { return Get("HasPopupButton", false); }
            set { Set("HasPopupButton", value); }
        }

        public int MaxLength
        {
            get { return Get("MaxLength", 0); }
            set { Set("MaxLength", value); }
        }

        public string Moniker
        {
            get { return Get("Moniker", ""); }
            set { Set("Moniker", value); }
        }

        public string OnTextChangedRule
        {
            get { return Get("OnTextChangedRule", ""); }
            set { Set("OnTextChangedRule", value); }
        }

        public string RangeMinValid
        {
            get { return Get("RangeMinValid", ""); }
            set { Set("RangeMinValid", value); }
        }

        public string RangeMaxValid
        {
            get { return Get("RangeMaxValid", ""); }
            set { Set("RangeMaxValid", value); }
        }

        public int DecimalPlaces
        {
            get { return Get("DecimalPlaces", 0); }
            set { Set("DecimalPlaces", value); }
        }

        /// <summary>The text shown: Text once set, else the bound value where the Bind path resolves, else Text.</summary>
        public string DisplayText
        {
            get
            {
                object l_Value;
                PropertyInfo l_Property;
                object l_Owner;
                return !Get("TextSet", false) && TryGetBound(out l_Value, out l_Property, out l_Owner) ? Format(l_Value) : Text;
            }
        }

        /// <summary>A bound value as text; a double or date holding its NullDefault (not set) shows empty.</summary>
        private string Format(object p_Value)
        {
            if (p_Value is double && (double)p_Value == NullDefault.DoubleDefault) return "";
            if (p_Value is DateTime)
            {
                DateTime l_Date = (DateTime)p_Value;
                return l_Date == DateTime.MinValue ? "" : FormatType == TextFormats.DateTime || FormatType == TextFormats.ShortDateTime ? l_Date.ToString("g") : l_Date.ToShortDateString();
            }
            if (p_Value is double && (FormatType == TextFormats.Integer || FormatType == TextFormats.IntegerValue || FormatType == TextFormats.MonthlyDefaultAvgF)) return Math.Round((double)p_Value).ToString(CultureInfo.InvariantCulture);
            return Converter.CastToString(p_Value);
        }

        internal override string GetRule(string p_Argument)
        {
            return p_Argument == "zoom" ? InfoViewer : OnTextChangedRule;
        }

        internal override void LoadPosted(NameValueCollection p_Form)
        {
            string l_Posted = p_Form[UniqueID];
            if (l_Posted == null || !Enabled || !Visible) return;
            Set("Text", l_Posted);
            object l_Value;
            PropertyInfo l_Property;
            object l_Owner;
            if (TryGetBound(out l_Value, out l_Property, out l_Owner) && l_Property.CanWrite && l_Property.GetSetMethod() != null)
            {
                object l_Converted;
                if (TryConvert(l_Posted, l_Property.PropertyType, out l_Converted)) l_Property.SetValue(l_Owner, l_Converted, null);
                else
                {
                    Set("TextSet", true);
                    ValidationMessage = Caption + ((Nullable.GetUnderlyingType(l_Property.PropertyType) ?? l_Property.PropertyType) == typeof(DateTime) ? ": not a date" : ": not a number");
                }
            }
        }

        private static bool TryConvert(string p_Text, Type p_Type, out object p_Value)
        {
            p_Value = null;
            Type l_Type = Nullable.GetUnderlyingType(p_Type) ?? p_Type;
            try
            {
                if (l_Type == typeof(string)) p_Value = p_Text;
                else if (p_Text.Trim() == "") p_Value = l_Type == typeof(DateTime) ? (object)DateTime.MinValue : Activator.CreateInstance(l_Type);
                else if (l_Type.IsEnum) p_Value = Enum.Parse(l_Type, p_Text, true);
                else if (l_Type == typeof(DateTime)) p_Value = DateTime.Parse(p_Text);
                else p_Value = Convert.ChangeType(p_Text.Trim(), l_Type, CultureInfo.CurrentCulture);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        internal override string Caption
        {
            get { return LabelText != "" ? LabelText : ID; }
        }

        /// <summary>Required boxes need text; date and number boxes need a date or number.</summary>
        internal override bool Validate()
        {
            string l_Text = DisplayText.Trim();
            DateTime l_Date;
            double l_Number;
            if (l_Text == "") ValidationMessage = Required ? Caption + ": a value is required" : "";
            else if ((FormatType == TextFormats.Date || FormatType == TextFormats.DateTime || FormatType == TextFormats.ShortDateTime) && !DateTime.TryParse(l_Text, out l_Date)) ValidationMessage = Caption + ": not a date";
            else if ((FormatType == TextFormats.Integer || FormatType == TextFormats.Double || FormatType == TextFormats.Number || FormatType == TextFormats.Numeric || FormatType == TextFormats.DecimalValue || FormatType == TextFormats.Balance) && !double.TryParse(l_Text, out l_Number)) ValidationMessage = Caption + ": not a number";
            return ValidationMessage == "";
        }

        internal override void SetValue(object p_Value)
        {
            Text = p_Value is DateTime ? Format(p_Value) : Converter.CastToString(p_Value);
        }

        /// <summary>
        /// The text; a whole number as an int in unformatted and integer boxes (null when empty);
        /// DateTime.MinValue for an empty date box.
        /// </summary>
        internal override object GetValue()
        {
            string l_Text = DisplayText;
            bool l_Integer = FormatType == TextFormats.NONE || FormatType == TextFormats.Integer || FormatType == TextFormats.IntegerValue;
            int l_Number;
            if (l_Integer && int.TryParse(l_Text.Trim(), out l_Number)) return l_Number;
            if (FormatType == TextFormats.Date && l_Text.Trim() == "") return DateTime.MinValue;
            return l_Integer && l_Text.Trim() == "" ? null : l_Text;
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            string l_Text = DisplayText;
            p_Writer.Write("<span class=\"wEdit\">");
            if (LabelText != "") p_Writer.Write("<label for=\"" + ClientID + "\" title=\"" + Encode(LabelTip) + "\">" + Encode(LabelText) + "</label> ");
            if (InfoViewer != "" && l_Text != "" && InfoViewerEnabled)
            {
                p_Writer.Write(EventButton("zoom", Encode(l_Text), "wLink"));
            }
            else
            {
                p_Writer.Write("<input type=\"text\" id=\"" + ClientID + "\" name=\"" + UniqueID + "\" value=\"" + Encode(l_Text) + "\"" + (Enabled ? "" : " disabled")
                    + (Width.IsEmpty ? "" : " style=\"width:" + Width + "\"")
                    + (MaxLength > 0 ? " maxlength=\"" + MaxLength + "\"" : "")
                    + (OnTextChangedRule != "" && Enabled ? " onchange=\"document.getElementById('__weventtarget').value='" + UniqueID + "';this.form.submit()\"" : "") + "/>");
            }
            p_Writer.Write("</span>");
        }
    }
}
