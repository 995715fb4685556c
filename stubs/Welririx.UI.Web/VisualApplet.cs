// Stand-in for the framework's applet bases (Welririx.UI.Web): life cycle, session-held state and
// components, windows, child and parent calls, control lookup and rule dispatch.
namespace Welririx.UI.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using Welririx.Core;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Events;

    public abstract class VisualApplet
    {
        private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();
        internal readonly List<KeyValuePair<string, object[]>> PendingCalls = new List<KeyValuePair<string, object[]>>();
        internal readonly Dictionary<string, ViewStore> Views = new Dictionary<string, ViewStore>(StringComparer.OrdinalIgnoreCase);

        protected VisualApplet()
        {
            CompList = new ComponentList();
            VContext = new ViewContext();
        }

        public int AppletId { get; internal set; }
        public VisualApplet ParentApplet { get; internal set; }
        public ParentDelegateInfo ParentDelegate { get; internal set; }
        public ComponentList CompList { get; private set; }
        public ViewContext VContext { get; private set; }
        public SignedInUser CurrentUser { get { return SignedInUser.Current; } }

        /// <summary>The page this applet shows, without the applet's address.</summary>
        public string WindowUrl { get; private set; }
        public string WindowTitle { get; set; }
        internal bool NeedsInitialLoad { get; set; }
        internal string WindowAddress { get { return WindowUrl + (WindowUrl.Contains("?") ? "&" : "?") + "a=" + AppletId; } }

        /// <summary>The page of this applet that is being served, while a request runs.</summary>
        public Welririx.UI.Web.Controls.Page Page { get; internal set; }

        /// <summary>The string table, as ServerApplication.Strings.</summary>
        protected StringTable Strings
        {
            get { return ServerApplication.Strings; }
        }

        protected string PagePath
        {
            get { return (HttpRuntime.AppDomainAppVirtualPath ?? "").TrimEnd('/'); }
        }

        protected virtual string PageUrl
        {
            get { return null; }
        }

        internal Result RunSetDefaultValues()
        {
            return SetDefaultValues();
        }

        internal Result RunInitialLoad()
        {
            return InitialLoad();
        }

        internal Result RunInitialLoad(string p_Container)
        {
            return InitialLoad(p_Container);
        }

        protected virtual Result SetDefaultValues()
        {
            return Result.Success;
        }

        protected virtual void CleanUpStateSettings()
        {
        }

        protected virtual Result InitialLoad()
        {
            return Result.Success;
        }

        protected virtual Result InitialLoad(string p_Container)
        {
            return Result.Success;
        }

        public T NewComponent<T>() where T : class
        {
            return ServerApplication.NewComponent<T>();
        }

        /// <summary>The text of a key from this applet's strings; the key itself when there is none.</summary>
        public string LoadLocalString(string p_Key)
        {
            return ServerApplication.Strings.LoadLocalString(p_Key, this);
        }

        /// <summary>As CmdSetControlAttribute, on a control of the page.</summary>
        public Result SetControlAttribute(string p_ID, string p_Attribute, object p_Value)
        {
            return Page.AddCommand(new CmdSetControlAttribute(p_ID, p_Attribute, p_Value));
        }

        /// <summary>A message of this applet's strings as the validation message of a control.</summary>
        public Result DisplayMessage(string p_MessageID, string p_ControlID)
        {
            return SetValidationMessage(p_ControlID, LoadLocalString(p_MessageID));
        }

        /// <summary>As SwapView; the command is handed back for ToWindowObjects.</summary>
        public Result SwapView(string p_Container, string p_Ascx, out CmdSwapView p_Command)
        {
            p_Command = new CmdSwapView(p_Container, p_Ascx);
            return SwapView(p_Container, p_Ascx);
        }

        /// <summary>Sends commands to the window; a swap has taken effect already.</summary>
        public Result ToWindowObjects(Command p_Command)
        {
            return Result.Success;
        }

        public object NewComponent(string p_Moniker)
        {
            return NewComponent(p_Moniker, CurrentUser);
        }

        public object NewComponent(string p_Moniker, SignedInUser p_User)
        {
            Type l_Type = AppletSession.FindType(p_Moniker);
            return l_Type == null || l_Type.IsAbstract || l_Type.IsInterface ? null : Activator.CreateInstance(l_Type);
        }

        public void SaveStateValue(string p_Key, object p_Value)
        {
            m_State[p_Key] = p_Value;
        }

        public object GetStateValue(string p_Key)
        {
            object l_Value;
            return m_State.TryGetValue(p_Key, out l_Value) ? l_Value : null;
        }

        public void ClearStateValue(string p_Key)
        {
            m_State.Remove(p_Key);
        }

        /// <summary>The windows under the one shown, when the applet opened a popup of its own.</summary>
        private readonly Stack<KeyValuePair<string, string>> m_Windows = new Stack<KeyValuePair<string, string>>();

        /// <summary>
        /// Shows the page for this applet: the browser goes there when the request ends. A page
        /// opened while the applet shows another is a popup over it.
        /// </summary>
        public Result OpenModalWindow(string p_Url, int p_Width, int p_Height, string p_Title)
        {
            if (WindowUrl != null && !string.Equals(System.IO.Path.GetFileName(WindowUrl), System.IO.Path.GetFileName(p_Url), StringComparison.OrdinalIgnoreCase))
            {
                m_Windows.Push(new KeyValuePair<string, string>(WindowUrl, WindowTitle));
            }
            WindowTitle = p_Title;
            return SetViewPage(p_Url);
        }

        /// <summary>Closes a popup of the applet's own: the window under it shows again as it was.</summary>
        private bool ClosePopup()
        {
            if (m_Windows.Count == 0) return false;
            Views.Remove(System.IO.Path.GetFileName(WindowUrl));
            KeyValuePair<string, string> l_Window = m_Windows.Pop();
            WindowUrl = l_Window.Key;
            WindowTitle = l_Window.Value;
            NeedsInitialLoad = false;
            AppletSession.Current.NavigateUrl = WindowAddress;
            return true;
        }

        /// <summary>
        /// Ends the applet: the caller's page shows again and its delegate gets the values. From a
        /// popup of the applet's own, the popup closes, and a first value naming a method of the
        /// applet calls it (with the other values) when the window under it shows.
        /// </summary>
        public Result CloseModalView(params object[] p_Values)
        {
            if (ClosePopup())
            {
                string l_Method = p_Values != null && p_Values.Length > 0 ? p_Values[0] as string : null;
                if (l_Method != null && GetType().GetMethod(l_Method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) != null)
                {
                    PendingCalls.Add(new KeyValuePair<string, object[]>(l_Method, p_Values.Skip(1).ToArray()));
                }
                return Result.Success;
            }
            AppletSession l_Session = AppletSession.Current;
            CleanUpStateSettings();
            l_Session.Remove(this);
            l_Session.HandOnMessageBoxes(this);
            Result l_Result = l_Session.Deliver(ParentApplet, ParentDelegate == null ? null : ParentDelegate.Method, p_Values);
            l_Session.NavigateUrl = l_Session.PageOf(ParentApplet);
            return l_Result;
        }

        /// <summary>Closes the window: the applet ends and the caller's page shows, with no values.</summary>
        public Result CloseWindow()
        {
            if (ClosePopup()) return Result.Success;
            AppletSession l_Session = AppletSession.Current;
            l_Session.Remove(this);
            l_Session.HandOnMessageBoxes(this);
            l_Session.NavigateUrl = l_Session.PageOf(ParentApplet);
            return Result.Success;
        }

        /// <summary>Opens the page for this applet as a window of its own (here as any other window).</summary>
        public Result OpenWindow(string p_Url, int p_Width, int p_Height)
        {
            return OpenModalWindow(p_Url, p_Width, p_Height, null);
        }

        /// <summary>Whether the next command goes to the window (kept for the applets that set it).</summary>
        public bool PerformToWindow { get; set; }

        public virtual Result InitView()
        {
            return Result.Success;
        }

        /// <summary>The rule of a list's OK button or double click.</summary>
        public virtual Result DefaultSelectRule()
        {
            return Result.Success;
        }

        /// <summary>The records an info viewer walks with Next and Previous, as handed by its opener, and the one shown.</summary>
        public List<int> InfoViewerKeys { get; set; }
        internal int InfoViewerKey { get; set; }

        /// <summary>Makes this applet an info viewer of the record with that key.</summary>
        public Result InitInfoViewer(int p_Key, string p_ComponentID)
        {
            InfoViewerKey = p_Key;
            return Result.Success;
        }

        public virtual Result InfoNextButtonClicked(object p_Key, bool p_WindowClosed)
        {
            InfoViewerKey = Converter.CastToInt(p_Key);
            return Result.Success;
        }

        public virtual Result InfoPreviousButtonClicked(object p_Key, bool p_WindowClosed)
        {
            InfoViewerKey = Converter.CastToInt(p_Key);
            return Result.Success;
        }

        /// <summary>The framework's Next / Previous of an info viewer: the neighbouring key of the list, if any.</summary>
        internal Result MoveInfoViewer(int p_Step)
        {
            int l_Index = InfoViewerKeys == null ? -1 : InfoViewerKeys.IndexOf(InfoViewerKey);
            if (l_Index < 0 || l_Index + p_Step < 0 || l_Index + p_Step >= InfoViewerKeys.Count) return Result.Success;
            int l_Key = InfoViewerKeys[l_Index + p_Step];
            Result l_Result = p_Step > 0 ? InfoNextButtonClicked(l_Key, false) : InfoPreviousButtonClicked(l_Key, false);
            SetViewPage(WindowUrl);
            return l_Result;
        }

        /// <summary>The applets embedded in this applet's page (address blocks).</summary>
        public List<VisualDelegate> ChildDelegates
        {
            get { return m_ChildDelegates; }
        }

        private readonly List<VisualDelegate> m_ChildDelegates = new List<VisualDelegate>();

        /// <summary>A property of an embedded applet.</summary>
        public object GetDelegateProperty(VisualDelegate p_Delegate, string p_Property)
        {
            Control l_Control = Page == null ? null : Page.FindByKey(p_Delegate.AppletID);
            PropertyInfo l_Info = l_Control == null ? null : l_Control.GetType().GetProperty(p_Property);
            return l_Info == null ? null : l_Info.GetValue(l_Control, null);
        }

        /// <summary>Runs an event procedure of an embedded applet on the page.</summary>
        public static Result CallEventProc(string p_AppletID, string p_Moniker, string p_Procedure, object p_Data, object p_Arguments, System.Web.UI.Page p_Page, object p_Context)
        {
            Welririx.UI.Web.Controls.Page l_Page = p_Page as Welririx.UI.Web.Controls.Page;
            Control l_Control = l_Page == null ? null : l_Page.FindByKey(p_AppletID);
            MethodInfo l_Method = l_Control == null ? null : l_Control.GetType().GetMethod(p_Procedure, Type.EmptyTypes);
            if (l_Method == null) return new Result(null, 1, ResultSeverity.Error, "No " + p_Procedure + " in " + p_Moniker);
            return l_Method.Invoke(l_Control, null) as Result ?? Result.Success;
        }

        public Result CloseModalView(bool p_Refresh, params object[] p_Values)
        {
            return CloseModalView(p_Values);
        }

        public Result CallChildApplet(string p_AppletName, EventDelegate p_Delegate, params object[] p_Args)
        {
            return AppletSession.Current.Open(p_AppletName, this, p_Delegate == null ? null : p_Delegate.Method.Name, p_Args);
        }

        public Result CallParentDelegate(string p_Method, params object[] p_Values)
        {
            return AppletSession.Current.Deliver(ParentApplet, p_Method, p_Values);
        }

        /// <summary>Calls the applet method of that name, parameterless or taking params object[].</summary>
        internal Result InvokeRule(string p_Method, object[] p_Values)
        {
            MethodInfo l_Method = GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(m => m.Name == p_Method && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).LastOrDefault();
            if (l_Method == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "Rule " + p_Method + " not found");
            }
            ParameterInfo[] l_Parameters = l_Method.GetParameters();
            object[] l_Values = p_Values ?? new object[0];
            object l_Return = l_Parameters.Length == 0 ? l_Method.Invoke(this, null)
                : l_Method.Invoke(this, new object[] { l_Parameters[0].ParameterType == typeof(object[]) ? l_Values : l_Values.FirstOrDefault() });
            return l_Return as Result ?? Result.Success;
        }

        /// <summary>Replaces a container's content by a user control, then raises InitialLoad(container).</summary>
        public Result SwapView(string p_Container, string p_Ascx)
        {
            UserControlContainer l_Container = FindControl(p_Container) as UserControlContainer;
            if (l_Container == null)
            {
                return new Result(this, 1, ResultSeverity.Error, "Container " + p_Container + " not found");
            }
            Page.Swap(l_Container, p_Ascx);
            return InitialLoad(StripDecoration(p_Container));
        }

        /// <summary>The message boxes shown and not yet answered, in order; the page shows the first.</summary>
        internal readonly List<MessageBox> MessageBoxes = new List<MessageBox>();

        public Result OpenMessageBox(string p_Text)
        {
            return ShowMessageBox(p_Text, null, null, "Ok");
        }

        public Result OpenMessageBox(string p_Text, CmdShowMessageBox.MessageBoxType p_Type)
        {
            return ShowMessageBox(p_Text, null, null, Buttons(p_Type, CmdShowMessageBox.MessageBoxButton.Ok));
        }

        public Result OpenMessageBox(string p_Text, CmdShowMessageBox.MessageBoxType p_Type, string p_Title)
        {
            return ShowMessageBox(p_Text, p_Title, null, Buttons(p_Type, CmdShowMessageBox.MessageBoxButton.Ok));
        }

        public Result OpenMessageBox(string p_Text, CmdShowMessageBox.MessageBoxType p_Type, string p_Title, string p_Icon, EventDelegate p_Delegate, object p_Argument)
        {
            return ShowMessageBox(p_Text, p_Title, p_Delegate, Buttons(p_Type, CmdShowMessageBox.MessageBoxButton.Ok));
        }

        /// <summary>A message box whose button press calls the delegate with "Yes", "No", "Cancel" or "Ok".</summary>
        public Result OpenMessageBox(string p_Text, CmdShowMessageBox.MessageBoxType p_Type, EventDelegate p_Delegate, CmdShowMessageBox.MessageBoxButton p_Button)
        {
            return ShowMessageBox(p_Text, null, p_Delegate, Buttons(p_Type, p_Button));
        }

        /// <summary>Yes/No boxes ask; any other box has Ok, or Yes and No when its buttons say YesNo.</summary>
        private static string[] Buttons(CmdShowMessageBox.MessageBoxType p_Type, CmdShowMessageBox.MessageBoxButton p_Button)
        {
            if (p_Type == CmdShowMessageBox.MessageBoxType.YesNoCancel) return new[] { "Yes", "No", "Cancel" };
            if (p_Type == CmdShowMessageBox.MessageBoxType.YesNo || p_Button == CmdShowMessageBox.MessageBoxButton.YesNo) return new[] { "Yes", "No" };
            return new[] { "Ok" };
        }

        internal Result ShowMessageBox(string p_Text, string p_Title, EventDelegate p_Delegate, params string[] p_Buttons)
        {
            MessageBoxes.Add(new MessageBox { Text = p_Text, Title = p_Title, Method = p_Delegate == null ? null : p_Delegate.Method.Name, Buttons = p_Buttons });
            return Result.Success;
        }

        /// <summary>A press on the button of the box shown: the delegate's method gets the button as its first value.</summary>
        internal Result PressMessageBox(string p_Button)
        {
            MessageBox l_Box = MessageBoxes.FirstOrDefault();
            if (l_Box != null) MessageBoxes.RemoveAt(0);
            return l_Box == null || l_Box.Method == null ? Result.Success : InvokeRule(l_Box.Method, new object[] { p_Button });
        }

        internal class MessageBox
        {
            public string Text;
            public string Title;
            public string Method;
            public string[] Buttons;

            /// <summary>The markup of the first box of the list (the one answered next), or "".</summary>
            public static string Html(List<MessageBox> p_Boxes)
            {
                MessageBox l_Box = p_Boxes.FirstOrDefault();
                if (l_Box == null) return "";
                StringBuilder l_Html = new StringBuilder("<div class=\"wMsg\" id=\"wMessageBox\">");
                l_Html.Append(l_Box.Title == null ? "" : "<b>" + HttpUtility.HtmlEncode(l_Box.Title) + "</b><br/>")
                      .Append("<span id=\"wMessageText\">").Append(HttpUtility.HtmlEncode(l_Box.Text)).Append("</span><br/>");
                foreach (string l_Button in l_Box.Buttons)
                {
                    l_Html.Append("<button type=\"submit\" name=\"__wevent\" value=\"__msg|").Append(l_Button).Append("\">").Append(l_Button).Append("</button> ");
                }
                return l_Html.Append("</div>").ToString();
            }
        }

        /// <summary>Shows another page of this applet: a new showing, with InitialLoad.</summary>
        public Result SetViewPage(string p_Url)
        {
            Views.Remove(System.IO.Path.GetFileName(p_Url));
            WindowUrl = p_Url;
            NeedsInitialLoad = true;
            AppletSession.Current.NavigateUrl = WindowAddress;
            return Result.Success;
        }

        /// <summary>Checks the required and formatted controls of the page; each that fails shows its message.</summary>
        public bool ValidatePageControls()
        {
            bool l_Valid = true;
            foreach (WControl l_Control in Welririx.UI.Web.Controls.Page.WControls(Page))
            {
                if (l_Control.Visible && l_Control.Enabled && !l_Control.Validate()) l_Valid = false;
            }
            return l_Valid;
        }

        public Result SetValidationMessage(string p_ID, string p_Message)
        {
            WControl l_Control = FindControl(p_ID) as WControl;
            if (l_Control == null) return new Result(this, 1, ResultSeverity.Error, "Control " + p_ID + " not found");
            l_Control.ValidationMessage = p_Message;
            return Result.Success;
        }

        public Result SetControlValue(string p_ID, object p_Value)
        {
            WControl l_Control = FindControl(p_ID) as WControl;
            if (l_Control == null) return new Result(this, 1, ResultSeverity.Error, "Control " + p_ID + " not found");
            l_Control.SetValue(p_Value);
            return Result.Success;
        }

        /// <summary>As SetControlValue: the control whose whole ID, plain or decorated, is given.</summary>
        public Result SetControlValueContaining(string p_ID, object p_Value)
        {
            return SetControlValue(p_ID, p_Value);
        }

        /// <summary>As GetControlValue: the control whose whole ID, plain or decorated, is given.</summary>
        public object GetControlValueContaining(string p_ID)
        {
            return GetControlValue(p_ID);
        }

        public object GetControlValContaining(string p_ID)
        {
            return GetControlValue(p_ID);
        }

        public string GetDecoratedName(string p_ID)
        {
            return DecorationPrefix + p_ID;
        }

        internal string DecorationPrefix
        {
            get { return "A" + AppletId + "_"; }
        }

        internal string StripDecoration(string p_ID)
        {
            return p_ID != null && p_ID.StartsWith(DecorationPrefix) ? p_ID.Substring(DecorationPrefix.Length) : p_ID;
        }

        /// <summary>Finds a control of the page being served by its plain or decorated ID.</summary>
        public Control FindControl(string p_ID)
        {
            return Page == null ? null : Page.FindById(StripDecoration(p_ID));
        }

        /// <summary>The value of a control: a grid's GridState, an edit box's text, a check box's state.</summary>
        public object GetControlValue(string p_ID)
        {
            WControl l_Control = FindControl(p_ID) as WControl;
            return l_Control == null ? null : l_Control.GetValue();
        }
    }

    public abstract class ChildVisualApplet : VisualApplet
    {
    }

    public abstract class InfoViewerApplet : VisualApplet
    {
    }
}
