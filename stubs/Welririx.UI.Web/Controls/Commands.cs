// Stand-in for the framework's page commands (Welririx.UI.Web.Controls): what an applet asks the
// page to do to its controls; here each command takes effect on the server controls of the
// response at once.
namespace Welririx.UI.Web.Controls
{
    using System.Globalization;
    using Welririx.Core;

    public abstract class Command
    {
        internal abstract void Apply(Page p_Page);
    }

    /// <summary>Sets an attribute of a control: Visible, Required, checked, TextValue, InfoViewerEnable.</summary>
    public class CmdSetControlAttribute : Command
    {
        private readonly string m_ControlID;
        private readonly string m_Attribute;
        private readonly object m_Value;

        public CmdSetControlAttribute(string p_ControlID, string p_Attribute, object p_Value)
        {
            m_ControlID = p_ControlID;
            m_Attribute = p_Attribute;
            m_Value = p_Value;
        }

        internal override void Apply(Page p_Page)
        {
            WControl l_Control = p_Page.Applet.FindControl(m_ControlID) as WControl;
            if (l_Control == null) return;
            switch (m_Attribute)
            {
                case "Visible":
                    l_Control.Visible = Converter.CastToString(m_Value) == "True";
                    break;
                case "Required":
                    l_Control.Required = Converter.CastToString(m_Value) == "True";
                    break;
                case "checked":
                    if (l_Control is CheckBox) ((CheckBox)l_Control).Checked = Converter.CastToString(m_Value) == "True";
                    break;
                case "TextValue":
                    if (l_Control is EditBox) ((EditBox)l_Control).Text = m_Value is double ? ((double)m_Value).ToString(CultureInfo.InvariantCulture) : Converter.CastToString(m_Value);
                    break;
                case "InfoViewerEnable":
                    l_Control.InfoViewerEnabled = Converter.CastToString(m_Value) == "True";
                    break;
            }
        }
    }

    /// <summary>Shows or hides a button of a navigation bar.</summary>
    public class CmdSetInternalButtonVisible : Command
    {
        private readonly string m_ButtonID;
        private readonly bool m_Visible;

        public CmdSetInternalButtonVisible(string p_NavigationBarID, string p_ButtonID, bool p_Visible)
        {
            m_ButtonID = p_ButtonID;
            m_Visible = p_Visible;
        }

        internal override void Apply(Page p_Page)
        {
            WControl l_Button = p_Page.Applet.FindControl(m_ButtonID) as WControl;
            if (l_Button != null) l_Button.Visible = m_Visible;
        }
    }

    /// <summary>Disables or enables a button.</summary>
    public class CmdSetInternalButtonDisabled : Command
    {
        private readonly string m_ButtonID;
        private readonly bool m_Disabled;

        public CmdSetInternalButtonDisabled(string p_ButtonID, bool p_Disabled)
        {
            m_ButtonID = p_ButtonID;
            m_Disabled = p_Disabled;
        }

        internal override void Apply(Page p_Page)
        {
            WControl l_Button = p_Page.Applet.FindControl(m_ButtonID) as WControl;
            if (l_Button != null) l_Button.Enabled = !m_Disabled;
        }
    }

    /// <summary>Shows a validation message on a control.</summary>
    public class CmdSetValidationMsg : Command
    {
        private readonly string m_ControlID;
        private readonly string m_Message;

        public CmdSetValidationMsg(string p_ControlID, string p_Message)
        {
            m_ControlID = p_ControlID;
            m_Message = p_Message;
        }

        internal override void Apply(Page p_Page)
        {
            p_Page.Applet.SetValidationMessage(m_ControlID, m_Message);
        }
    }

    /// <summary>The kinds of message box and their buttons.</summary>
    public class CmdShowMessageBox
    {
        public enum MessageBoxType
        {
            Ok,
            OK = Ok,
            OKOnly = Ok,
            Information,
            Warning,
            YesNo,
            YesNoCancel,
        }

        public enum MessageBoxButton
        {
            Ok,
            Yes,
            No,
            Cancel,
            YesNo,
        }
    }

    /// <summary>The commands of a page: each takes effect when added.</summary>
    public class CommandCollection
    {
        private readonly Page m_Page;

        internal CommandCollection(Page p_Page)
        {
            m_Page = p_Page;
        }

        public Result Add(Command p_Command, bool p_Immediate, string p_Target)
        {
            return m_Page.AddCommand(p_Command);
        }
    }
}

namespace Welririx.UI.Web.Controls
{
    /// <summary>A user control swapped into a container (done at once by SwapView).</summary>
    public class CmdSwapView : Command
    {
        public CmdSwapView(string p_Container, string p_Ascx)
        {
            Container = p_Container;
            Ascx = p_Ascx;
        }

        public string Container { get; private set; }
        public string Ascx { get; private set; }

        internal override void Apply(Page p_Page)
        {
        }
    }
}
