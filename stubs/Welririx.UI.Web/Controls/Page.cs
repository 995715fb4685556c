// Stand-in for the framework's page bases: a page finds its applet instance, brings back the
// controls and values of the last request, takes the posted values, runs InitialLoad on the first
// showing, hands on the values of closed children, calls the rule of the clicked control (unless a
// typed value could not be taken), and renders the window around the markup (title, close box,
// messages).
namespace Welririx.UI.Web.Controls
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using Welririx.Core;

    public class Page : System.Web.UI.Page
    {
        private ViewStore m_Store;
        private string m_Address;
        private bool m_Recording;
        private readonly List<string> m_Messages = new List<string>();

        /// <summary>Carries out a command of the applet on the controls of the response.</summary>
        public Result AddCommand(Command p_Command)
        {
            p_Command.Apply(this);
            return Result.Success;
        }

        public CommandCollection Commands
        {
            get { return new CommandCollection(this); }
        }

        /// <summary>The applet this page shows.</summary>
        public VisualApplet Applet { get; private set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Applet = AppletSession.Current.Find(Request.QueryString["a"]);
            if (Applet == null || Applet.WindowUrl == null)
            {
                Response.Redirect(AppletSession.StartPage, true);
            }
            Applet.Page = this;
            m_Address = Applet.WindowAddress;
            string l_Key = Path.GetFileName(Request.Path);
            if (!Applet.Views.TryGetValue(l_Key, out m_Store))
            {
                m_Store = new ViewStore();
                Applet.Views[l_Key] = m_Store;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            Restore();
            if (Request.HttpMethod == "POST")
            {
                foreach (WControl l_Control in WControls(this))
                {
                    l_Control.ValidationMessage = "";
                    l_Control.LoadPosted(Request.Form);
                }
            }
            base.OnLoad(e);
            Process();
        }

        private void Process()
        {
            AppletSession l_Session = AppletSession.Current;
            l_Session.NavigateUrl = null;
            Result l_Result = Result.Success;
            if (Applet.NeedsInitialLoad)
            {
                Applet.NeedsInitialLoad = false;
                l_Result += Applet.RunInitialLoad();
            }
            while (Applet.PendingCalls.Count > 0)
            {
                KeyValuePair<string, object[]> l_Call = Applet.PendingCalls[0];
                Applet.PendingCalls.RemoveAt(0);
                l_Result += Applet.InvokeRule(l_Call.Key, l_Call.Value);
            }
            string l_Event = Request.HttpMethod == "POST" ? (Request.Form["__wevent"] ?? Request.Form["__weventtarget"]) : null;
            Applet.VContext.Page = this;
            Applet.VContext.Data = Request.Form;
            if (l_Event != null && l_Event.StartsWith("__msg|"))
            {
                l_Result += Applet.PressMessageBox(l_Event.Substring(6));
            }
            else if (l_Event == "__close")
            {
                Applet.CloseWindow();
            }
            else if (!string.IsNullOrEmpty(l_Event) && WControls(this).All(c => c.ValidationMessage == ""))
            {
                Applet.MessageBoxes.RemoveAll(b => b.Method == null); // a box passed by without its button is gone
                int l_Bar = l_Event.IndexOf('|');
                string l_Argument = l_Bar < 0 ? null : l_Event.Substring(l_Bar + 1);
                WControl l_Control = FindByKey(l_Bar < 0 ? l_Event : l_Event.Substring(0, l_Bar)) as WControl;
                string l_Rule = l_Control == null ? null : l_Control.GetRule(l_Argument);
                if (l_Rule == "InfoViewerNext" || l_Rule == "InfoViewerPrevious")
                {
                    l_Result += Applet.MoveInfoViewer(l_Rule == "InfoViewerNext" ? 1 : -1);
                }
                else if (l_Control is Grid && l_Argument != null && l_Argument.StartsWith("zoom|"))
                {
                    l_Result += ((Grid)l_Control).Zoom(Applet, l_Argument);
                }
                else if (!string.IsNullOrEmpty(l_Rule))
                {
                    Applet.VContext.SourceID = Applet.GetDecoratedName(l_Control.ID);
                    object l_Value = l_Control is Grid ? ((Grid)l_Control).RuleArgument : l_Argument;
                    l_Result += Applet.InvokeRule(l_Rule, l_Value == null ? new object[0] : new object[] { l_Value });
                }
            }
            if (!l_Result.IsSuccess) m_Messages.Add(l_Result.Message);
            string l_Target = l_Session.NavigateUrl;
            l_Session.NavigateUrl = null;
            if (l_Target != null && (l_Target != m_Address || Applet.NeedsInitialLoad))
            {
                Response.Redirect(l_Target, true);
            }
        }

        internal static IEnumerable<WControl> WControls(Control p_Root)
        {
            foreach (Control l_Control in p_Root.Controls)
            {
                WControl l_WControl = l_Control as WControl;
                if (l_WControl != null) yield return l_WControl;
                foreach (WControl l_Child in WControls(l_Control)) yield return l_Child;
            }
        }

        private static IEnumerable<Control> AllControls(Control p_Root)
        {
            foreach (Control l_Control in p_Root.Controls)
            {
                yield return l_Control;
                foreach (Control l_Child in AllControls(l_Control)) yield return l_Child;
            }
        }

        /// <summary>The controls of a type anywhere on the page.</summary>
        public IEnumerable<T> FindAll<T>() where T : Control
        {
            foreach (Control l_Control in AllControls(this))
            {
                if (l_Control is T) yield return (T)l_Control;
            }
        }

        /// <summary>The first control with this ID anywhere on the page, inside user controls too.</summary>
        public Control FindById(string p_ID)
        {
            foreach (Control l_Control in AllControls(this))
            {
                if (l_Control.ID == p_ID) return l_Control;
            }
            foreach (Control l_Control in AllControls(this))
            {
                if (l_Control.ID != null && l_Control.ClientID == p_ID) return l_Control;
            }
            return null;
        }

        public Control FindByKey(string p_Key)
        {
            foreach (Control l_Control in AllControls(this))
            {
                if (l_Control.UniqueID == p_Key) return l_Control;
            }
            return null;
        }

        /// <summary>Gives each control below the root the bag the store holds for it, or stores its own.</summary>
        private void Adopt(Control p_Root)
        {
            foreach (WControl l_Control in WControls(p_Root))
            {
                Dictionary<string, object> l_Bag;
                if (m_Store.Bags.TryGetValue(l_Control.UniqueID, out l_Bag)) l_Control.Bag = l_Bag;
                else m_Store.Bags[l_Control.UniqueID] = l_Control.Bag;
                l_Control.Attached(Applet);
            }
        }

        /// <summary>Brings back the contents swapped in and the controls added in earlier requests.</summary>
        private void Restore()
        {
            Adopt(this);
            foreach (ViewStore.Operation l_Operation in m_Store.Operations.ToArray())
            {
                Control l_Parent = FindByKey(l_Operation.ParentKey);
                if (l_Parent == null) continue;
                if (l_Operation.IsSwap)
                {
                    ((UserControlContainer)l_Parent).LoadContent(l_Operation.Text);
                }
                else
                {
                    Control l_Control = l_Operation.Type == null ? LoadControl(l_Operation.Text) : (Control)Activator.CreateInstance(l_Operation.Type);
                    l_Control.ID = l_Operation.ID;
                    LiteralControl l_Literal = l_Control as LiteralControl;
                    if (l_Literal != null) l_Literal.Text = l_Operation.Text;
                    l_Parent.Controls.AddAt(Math.Min(l_Operation.Index, l_Parent.Controls.Count), l_Control);
                }
                Adopt(l_Parent);
            }
            m_Recording = true;
        }

        /// <summary>Keeps a control added at run time (and what it holds) for the next requests.</summary>
        internal void RecordAdded(Control p_Parent, Control p_Control, int p_Index)
        {
            if (!m_Recording) return;
            if (string.IsNullOrEmpty(p_Control.ID)) p_Control.ID = "wd" + (++m_Store.LastId);
            UserControl l_UserControl = p_Control as UserControl;
            m_Store.Operations.Add(new ViewStore.Operation
            {
                ParentKey = p_Parent.UniqueID,
                Key = p_Control.UniqueID,
                ID = p_Control.ID,
                Type = l_UserControl != null ? null : p_Control.GetType(),
                Index = p_Index,
                Text = l_UserControl != null ? l_UserControl.AppRelativeVirtualPath : p_Control is LiteralControl ? ((LiteralControl)p_Control).Text : null,
            });
            if (l_UserControl == null)
            {
                int l_Index = 0;
                foreach (Control l_Child in p_Control.Controls) RecordAdded(p_Control, l_Child, l_Index++);
            }
            Adopt(p_Parent);
        }

        /// <summary>Replaces a container's content by a user control, now and on the next requests.</summary>
        internal void Swap(UserControlContainer p_Container, string p_Ascx)
        {
            m_Store.ForgetBelow(p_Container.UniqueID);
            m_Store.Operations.Add(new ViewStore.Operation { IsSwap = true, ParentKey = p_Container.UniqueID, Key = p_Container.UniqueID, Text = p_Ascx });
            p_Container.LoadContent(p_Ascx);
            Adopt(p_Container);
        }

        internal bool Recording
        {
            get { return m_Recording; }
            set { m_Recording = value; }
        }

        /// <summary>Title shown on the window; the applet's title unless the page sets one.</summary>
        protected virtual string WindowTitle
        {
            get { return Applet.WindowTitle ?? Title; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            StringBuilder l_Html = new StringBuilder();
            l_Html.Append("<style>body{font-family:sans-serif;font-size:13px} .wTitle{background:#2b4f7e;color:#fff;padding:4px 8px;font-weight:bold}")
                  .Append(" .wTitle button{float:right} .wLink{border:none;background:none;color:#1a0dab;text-decoration:underline;cursor:pointer;padding:0}")
                  .Append(" .wError{color:#b00;margin:4px 0} table.wGrid{border-collapse:collapse} table.wGrid td,table.wGrid th{border:1px solid #bbb;padding:2px 6px}")
                  .Append(" fieldset{margin:6px 0} .wMsg{border:2px solid #2b4f7e;padding:8px;margin:8px 0;background:#eef}</style>");
            l_Html.Append("<input type=\"hidden\" id=\"__weventtarget\" name=\"__weventtarget\" value=\"\"/>");
            l_Html.Append("<div class=\"wTitle\"><span id=\"wWindowTitle\">").Append(HttpUtility.HtmlEncode(WindowTitle ?? ""))
                  .Append("</span><button type=\"submit\" name=\"__wevent\" value=\"__close\" title=\"Close\">x</button></div>");
            foreach (WControl l_Control in WControls(this))
            {
                if (l_Control.ValidationMessage != "" && l_Control.Visible) m_Messages.Add(l_Control.ValidationMessage);
            }
            foreach (string l_Message in m_Messages)
            {
                l_Html.Append("<div class=\"wError\">").Append(HttpUtility.HtmlEncode(l_Message)).Append("</div>");
            }
            l_Html.Append(VisualApplet.MessageBox.Html(Applet.MessageBoxes));
            if (Form != null) Form.Controls.AddAt(0, new LiteralControl(l_Html.ToString()));
        }
    }

    public class InfoViewerPage : Page
    {
        public string HeaderTitle { get; set; }

        protected override string WindowTitle
        {
            get { return string.IsNullOrEmpty(HeaderTitle) ? base.WindowTitle : HeaderTitle; }
        }
    }
}
