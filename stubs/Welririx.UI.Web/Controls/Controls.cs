// Stand-in for the framework's simple controls (Welririx.UI.Web.Controls); each renders plain HTML.
namespace Welririx.UI.Web.Controls
{
    using System.Linq;
    using System.Web.UI;
    using Welririx.Core;

    /// <summary>Text, or a link when it names a click rule.</summary>
    public class Label : WControl
    {
        internal override void SetValue(object p_Value)
        {
            Text = Converter.CastToString(p_Value);
        }

        internal override object GetValue()
        {
            return Text;
        }

        public string Text
        {
            get { return Get("Text", ""); }
            set { Set("Text", value); }
        }

        /// <summary>Text is HTML, written as it is.</summary>
        public bool SetInnerHtml
        {
            get { return Get("SetInnerHtml", false); }
            set { Set("SetInnerHtml", value); }
        }

        internal override string GetRule(string p_Argument)
        {
            return ClickRuleId != "" ? ClickRuleId : InfoViewer;
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            string l_Text = SetInnerHtml ? Text : Encode(Text);
            if (GetRule(null) != "" && Enabled && InfoViewerEnabled) p_Writer.Write(EventButton(null, l_Text, "wLink"));
            else p_Writer.Write("<span id=\"" + ClientID + "\">" + l_Text + "</span>");
        }
    }

    public class Button : WControl
    {
        public enum PredefinedButtons
        {
            None,
            Delete,
            Save,
            Close,
        }

        public PredefinedButtons PredefinedType
        {
            get { return Get("PredefinedType", PredefinedButtons.None); }
            set { Set("PredefinedType", value); }
        }

        /// <summary>The right the user needs to see the button.</summary>
        public int ViewAccessId
        {
            get { return Get("ViewAccessId", 0); }
            set { Set("ViewAccessId", value); }
        }

        public override bool Visible
        {
            get { return base.Visible && (ViewAccessId == 0 || SignedInUser.Current.HasAccess(ViewAccessId)); }
            set { base.Visible = value; }
        }

        public string Text
        {
            get { return Get("Text", ""); }
            set { Set("Text", value); }
        }

        public string TooltipText
        {
            get { return Get("TooltipText", ""); }
            set { Set("TooltipText", value); }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (Visible) p_Writer.Write(EventButton(null, Encode(Text == "" && PredefinedType != PredefinedButtons.None ? PredefinedType.ToString() : Text), "wButton"));
        }
    }

    /// <summary>A row of buttons.</summary>
    public class NavigationBar : WControl
    {
        public ButtonList Items
        {
            get { return new ButtonList(this); }
        }

        public class ButtonList
        {
            private readonly NavigationBar m_Owner;

            internal ButtonList(NavigationBar p_Owner)
            {
                m_Owner = p_Owner;
            }

            /// <summary>Adds a button at a place among the bar's buttons.</summary>
            public void AddButtonAt(int p_Index, Button p_Button)
            {
                if (m_Owner.FindControl(p_Button.ID) != null) return;
                int l_Seen = 0, l_At = m_Owner.Controls.Count;
                for (int i = 0; i < m_Owner.Controls.Count; i++)
                {
                    if (!(m_Owner.Controls[i] is Button)) continue;
                    if (l_Seen++ == p_Index) { l_At = i; break; }
                }
                m_Owner.Controls.AddAt(l_At, p_Button);
            }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            p_Writer.Write("<div class=\"wNavigationBar\" id=\"" + ClientID + "\">");
            RenderChildren(p_Writer);
            p_Writer.Write("</div>");
        }
    }

    /// <summary>A titled group of controls: those of the markup, then those placed by column and row.</summary>
    public class GroupArea : WControl
    {
        public GroupArea()
        {
            PositionedControls = new PositionedControlCollection(this);
        }

        public PositionedControlCollection PositionedControls { get; private set; }

        /// <summary>Column and row of each placed control, by control ID.</summary>
        internal System.Collections.Generic.Dictionary<string, int[]> Positions
        {
            get
            {
                System.Collections.Generic.Dictionary<string, int[]> l_Positions = Get<System.Collections.Generic.Dictionary<string, int[]>>("Positions", null);
                if (l_Positions == null)
                {
                    l_Positions = new System.Collections.Generic.Dictionary<string, int[]>();
                    Set("Positions", l_Positions);
                }
                return l_Positions;
            }
        }

        public string Title
        {
            get { return Get("Title", ""); }
            set { Set("Title", value); }
        }

        public string IconUrl
        {
            get { return Get("IconUrl", ""); }
            set { Set("IconUrl", value); }
        }

        public enum AutoLayoutStyle
        {
            Tabular,
            TableLess,
        }

        public bool IndentAutoLayout
        {
            get { return Get("IndentAutoLayout", false); }
            set { Set("IndentAutoLayout", value); }
        }

        public AutoLayoutStyle LayoutStyle
        {
            get { return Get("LayoutStyle", AutoLayoutStyle.Tabular); }
            set { Set("LayoutStyle", value); }
        }

        public bool FollowsBottomEdge
        {
            get { return Get("FollowsBottomEdge", false); }
            set { Set("FollowsBottomEdge", value); }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible || Controls.Cast<Control>().All(c => c is LiteralControl)) return;
            p_Writer.Write("<fieldset id=\"" + ClientID + "\">" + (Title == "" ? "" : "<legend>" + Encode(Title) + "</legend>"));
            System.Collections.Generic.Dictionary<string, int[]> l_Positions = Positions;
            System.Collections.Generic.List<Control> l_Placed = new System.Collections.Generic.List<Control>();
            foreach (Control l_Child in Controls)
            {
                if (l_Child.ID != null && l_Positions.ContainsKey(l_Child.ID)) l_Placed.Add(l_Child);
                else l_Child.RenderControl(p_Writer);
            }
            int l_Row = int.MinValue;
            foreach (Control l_Child in System.Linq.Enumerable.ThenBy(System.Linq.Enumerable.OrderBy(l_Placed, c => l_Positions[c.ID][1]), c => l_Positions[c.ID][0]))
            {
                if (l_Positions[l_Child.ID][1] != l_Row)
                {
                    p_Writer.Write(l_Row == int.MinValue ? "<div class=\"wRow\">" : "</div><div class=\"wRow\">");
                    l_Row = l_Positions[l_Child.ID][1];
                }
                l_Child.RenderControl(p_Writer);
                p_Writer.Write(" ");
            }
            p_Writer.Write(l_Row == int.MinValue ? "</fieldset>" : "</div></fieldset>");
        }
    }

    /// <summary>A place whose content is a user control swapped in at run time.</summary>
    public class UserControlContainer : WControl
    {
        public bool FollowsBottomEdge
        {
            get { return Get("FollowsBottomEdge", false); }
            set { Set("FollowsBottomEdge", value); }
        }

        public bool FollowsRightEdge
        {
            get { return Get("FollowsRightEdge", false); }
            set { Set("FollowsRightEdge", value); }
        }

        public bool ResizesToContent
        {
            get { return Get("ResizesToContent", false); }
            set { Set("ResizesToContent", value); }
        }

        internal void LoadContent(string p_Ascx)
        {
            Page l_Page = (Page)Page;
            bool l_Recording = l_Page.Recording;
            l_Page.Recording = false;
            Controls.Clear();
            Control l_Content = l_Page.LoadControl(p_Ascx);
            l_Content.ID = ID + "_uc";
            Controls.Add(l_Content);
            l_Page.Recording = l_Recording;
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            p_Writer.Write("<div id=\"" + ClientID + "\">");
            RenderChildren(p_Writer);
            p_Writer.Write("</div>");
        }
    }
}

namespace Welririx.UI.Web.Controls
{
    using System.Linq;
    using System.Web.UI;

    /// <summary>Places controls in a group area by column and row.</summary>
    public class PositionedControlCollection
    {
        private readonly GroupArea m_Owner;

        internal PositionedControlCollection(GroupArea p_Owner)
        {
            m_Owner = p_Owner;
        }

        public void AddAtPosition(Control p_Control, int p_Column, int p_Row)
        {
            if (string.IsNullOrEmpty(p_Control.ID)) p_Control.ID = m_Owner.ID + "_p" + p_Column + "_" + p_Row;
            m_Owner.Positions[p_Control.ID] = new[] { p_Column, p_Row };
            m_Owner.Controls.Add(p_Control);
        }

        /// <summary>Places the controls in a new row below the others.</summary>
        public void AddControlRow(params Control[] p_Controls)
        {
            int l_Row = m_Owner.Positions.Values.Select(p => p[1] + 1).DefaultIfEmpty(0).Max();
            for (int i = 0; i < p_Controls.Length; i++) AddAtPosition(p_Controls[i], i + 1, l_Row);
        }
    }

    /// <summary>Text made of a template and labels: {0}, {1}... are the labels (its children), {img:x} a bullet.</summary>
    public class TextTemplate : WControl
    {
        public LabelList Labels
        {
            get { return new LabelList(this); }
        }

        public string Template
        {
            get { return Get("Template", ""); }
            set { Set("Template", value); }
        }

        public class LabelList
        {
            private readonly TextTemplate m_Owner;

            internal LabelList(TextTemplate p_Owner)
            {
                m_Owner = p_Owner;
            }

            public void Add(Label p_Label)
            {
                m_Owner.Controls.Add(p_Label);
            }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            string l_Html = System.Text.RegularExpressions.Regex.Replace(Encode(Template), "\\{img:[^}]*\\}", "&bull; ");
            System.Collections.Generic.List<Label> l_Labels = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<Label>(Controls));
            for (int i = 0; i < l_Labels.Count; i++)
            {
                System.IO.StringWriter l_Text = new System.IO.StringWriter();
                l_Labels[i].RenderControl(new HtmlTextWriter(l_Text));
                l_Html = l_Html.Replace("{" + i + "}", l_Text.ToString());
            }
            p_Writer.Write("<span class=\"wTextTemplate\" id=\"" + ClientID + "\">" + l_Html + "</span>");
        }
    }
}

namespace Welririx.UI.Web.Controls
{
    using System.Collections.Specialized;
    using System.Web.UI;
    using Welririx.Core;

    /// <summary>A check box, bound two ways where it has a Bind; a click raises its rule where it names one.</summary>
    public class CheckBox : WControl
    {
        public bool Checked
        {
            get
            {
                object l_Value;
                System.Reflection.PropertyInfo l_Property;
                object l_Owner;
                return TryGetBound(out l_Value, out l_Property, out l_Owner) && l_Value is bool ? (bool)l_Value : Get("Checked", false);
            }
            set
            {
                Set("Checked", value);
                object l_Value;
                System.Reflection.PropertyInfo l_Property;
                object l_Owner;
                if (TryGetBound(out l_Value, out l_Property, out l_Owner) && l_Property.PropertyType == typeof(bool) && l_Property.CanWrite) l_Property.SetValue(l_Owner, value, null);
            }
        }

        public string Text
        {
            get { return Get("Text", ""); }
            set { Set("Text", value); }
        }

        internal override void LoadPosted(NameValueCollection p_Form)
        {
            if (p_Form[UniqueID + "$shown"] != null && Enabled) Checked = p_Form[UniqueID] != null;
        }

        internal override object GetValue()
        {
            return Checked;
        }

        internal override void SetValue(object p_Value)
        {
            Checked = Converter.CastToString(p_Value) == "True";
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            p_Writer.Write("<span class=\"wCheck\"><input type=\"hidden\" name=\"" + UniqueID + "$shown\" value=\"1\"/><input type=\"checkbox\" id=\"" + ClientID + "\" name=\"" + UniqueID + "\""
                + (Checked ? " checked" : "") + (Enabled ? "" : " disabled")
                + (ClickRuleId != "" ? " onclick=\"document.getElementById('__weventtarget').value='" + UniqueID + "';this.form.submit()\"" : "")
                + "/><label for=\"" + ClientID + "\">" + Encode(Text) + "</label></span>");
        }
    }

    /// <summary>The layout of a search: the component that searches, the criteria box and the result grid.</summary>
    public class SearchGridLayout : WControl
    {
        public string Moniker
        {
            get { return Get("Moniker", ""); }
            set { Set("Moniker", value); }
        }

        public string CriteriaID
        {
            get { return Get("CriteriaID", ""); }
            set { Set("CriteriaID", value); }
        }

        public string GridID
        {
            get { return Get("GridID", ""); }
            set { Set("GridID", value); }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            p_Writer.Write("<div id=\"" + ClientID + "\">");
            RenderChildren(p_Writer);
            p_Writer.Write("</div>");
        }
    }
}

namespace Welririx.UI.Web.Controls
{
    using System.Web.UI;

    /// <summary>Comments shown as text.</summary>
    public class HTMLComments : WControl
    {
        public string Text
        {
            get { return Get("Text", ""); }
            set { Set("Text", value); }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (Visible) p_Writer.Write("<div class=\"wComments\" id=\"" + ClientID + "\">" + Encode(Text) + "</div>");
        }
    }
}
