// Stand-in for the framework's simple controls (Welririx.UI.Web.Controls); each renders plain HTML.
namespace Welririx.UI.Web.Controls
{
    using System.Web.UI;

    /// <summary>Text, or a link when it names a click rule.</summary>
    public class Label : WControl
    {
        public string Text
        {
            get { return Get("Text", ""); }
            set { Set("Text", value); }
        }

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            if (ClickRuleId != "" && Enabled) p_Writer.Write(EventButton(null, Encode(Text), "wLink"));
            else p_Writer.Write("<span id=\"" + ClientID + "\">" + Encode(Text) + "</span>");
        }
    }

    public class Button : WControl
    {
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
            if (Visible) p_Writer.Write(EventButton(null, Encode(Text), "wButton"));
        }
    }

    /// <summary>A row of buttons.</summary>
    public class NavigationBar : WControl
    {
        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            p_Writer.Write("<div class=\"wNavigationBar\" id=\"" + ClientID + "\">");
            RenderChildren(p_Writer);
            p_Writer.Write("</div>");
        }
    }

    /// <summary>A titled group of controls.</summary>
    public class GroupArea : WControl
    {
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

        protected override void Render(HtmlTextWriter p_Writer)
        {
            if (!Visible) return;
            p_Writer.Write("<fieldset id=\"" + ClientID + "\">" + (Title == "" ? "" : "<legend>" + Encode(Title) + "</legend>"));
            RenderChildren(p_Writer);
            p_Writer.Write("</fieldset>");
        }
    }

    /// <summary>A place whose content is a user control swapped in at run time.</summary>
    public class UserControlContainer : WControl
    {
        internal void LoadContent(string p_Ascx)
        {
            Page l_Page = (Page)Page;
            bool l_Recording = l_Page.Recording;
            l_Page.Recording = false;
            Controls.Clear();
            Control l_Content = l_Page.LoadControl(p_Ascx);
            l_Content.ID = "uc";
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
