// Stand-in for the framework's applet host: the applets of one browser session, kept as live objects
// in the ASP.NET session, and the page the browser is sent to next.
namespace Welririx.UI.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Web;
    using Welririx.Core;
    using Welririx.UI.Web.Events;

    public class AppletSession
    {
        public const string StartPage = "Default.aspx";
        private readonly Dictionary<int, VisualApplet> m_Applets = new Dictionary<int, VisualApplet>();
        private int m_LastId;

        public static AppletSession Current
        {
            get
            {
                HttpContext l_Context = HttpContext.Current;
                AppletSession l_Session = l_Context.Session["Welririx.Applets"] as AppletSession;
                if (l_Session == null)
                {
                    l_Session = new AppletSession();
                    l_Context.Session["Welririx.Applets"] = l_Session;
                }
                return l_Session;
            }
        }

        /// <summary>The page the browser goes to when this request ends, or null to stay.</summary>
        public string NavigateUrl { get; set; }

        /// <summary>The applet opened last.</summary>
        public VisualApplet LastOpened { get; private set; }

        /// <summary>The values the last applet opened from the start page closed with.</summary>
        public object[] StartPageValues { get; set; }

        public VisualApplet Find(string p_Id)
        {
            VisualApplet l_Applet;
            int l_Id;
            return int.TryParse(p_Id, out l_Id) && m_Applets.TryGetValue(l_Id, out l_Applet) ? l_Applet : null;
        }

        internal void Remove(VisualApplet p_Applet)
        {
            m_Applets.Remove(p_Applet.AppletId);
        }

        public static Type FindType(string p_FullName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(p_FullName, false)).FirstOrDefault(t => t != null);
        }

        /// <summary>Creates the applet by class name, runs SetDefaultValues, then the InitView that fits the arguments.</summary>
        public Result Open(string p_AppletName, VisualApplet p_Parent, string p_DelegateMethod, object[] p_Args)
        {
            Type l_Type = FindType(p_AppletName);
            if (l_Type == null || !typeof(VisualApplet).IsAssignableFrom(l_Type))
            {
                return new Result(this, 1, ResultSeverity.Error, "Applet " + p_AppletName + " not found");
            }
            VisualApplet l_Applet = (VisualApplet)Activator.CreateInstance(l_Type);
            l_Applet.AppletId = ++m_LastId;
            l_Applet.ParentApplet = p_Parent;
            l_Applet.ParentDelegate = p_DelegateMethod == null ? null : new ParentDelegateInfo(p_DelegateMethod);
            m_Applets[l_Applet.AppletId] = l_Applet;
            LastOpened = l_Applet;
            Result l_Result = l_Applet.RunSetDefaultValues();
            if (l_Result.IsSuccess)
            {
                object[] l_Args = p_Args ?? new object[0];
                MethodInfo l_InitView = FindInitView(l_Type, l_Args);
                if (l_InitView == null)
                {
                    return new Result(this, 1, ResultSeverity.Error, "No InitView of " + p_AppletName + " takes these values");
                }
                l_Result += (Result)l_InitView.Invoke(l_Applet, TakesParams(l_InitView) ? new object[] { l_Args } : l_Args);
            }
            return l_Result;
        }

        private static MethodInfo FindInitView(Type p_Type, object[] p_Args)
        {
            MethodInfo[] l_Methods = p_Type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "InitView").ToArray();
            return l_Methods.FirstOrDefault(m => Fits(m.GetParameters(), p_Args) && !TakesParams(m)) ?? l_Methods.FirstOrDefault(TakesParams);
        }

        /// <summary>Whether the method's one parameter is a params array.</summary>
        private static bool TakesParams(MethodInfo p_Method)
        {
            ParameterInfo[] l_Parameters = p_Method.GetParameters();
            return l_Parameters.Length == 1 && l_Parameters[0].IsDefined(typeof(ParamArrayAttribute), false);
        }

        private static bool Fits(ParameterInfo[] p_Parameters, object[] p_Args)
        {
            if (p_Parameters.Length != p_Args.Length) return false;
            for (int i = 0; i < p_Args.Length; i++)
            {
                Type l_Type = p_Parameters[i].ParameterType;
                if (p_Args[i] == null ? (l_Type.IsValueType && Nullable.GetUnderlyingType(l_Type) == null) : !l_Type.IsInstanceOfType(p_Args[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// Hands values back to an applet: to the start page when there is none, later (when its page
        /// shows) to an applet that has a page, at once to one that has none.
        /// </summary>
        internal Result Deliver(VisualApplet p_Target, string p_Method, object[] p_Values)
        {
            if (p_Target == null)
            {
                StartPageValues = p_Values ?? new object[0];
                return Result.Success;
            }
            if (string.IsNullOrEmpty(p_Method)) return Result.Success;
            if (p_Target.WindowUrl != null)
            {
                p_Target.PendingCalls.Add(new KeyValuePair<string, object[]>(p_Method, p_Values));
                return Result.Success;
            }
            return p_Target.InvokeRule(p_Method, p_Values);
        }

        /// <summary>The page of the nearest applet up the chain that shows one, else the start page.</summary>
        internal string PageOf(VisualApplet p_Applet)
        {
            VisualApplet l_Applet = ShownFrom(p_Applet);
            return l_Applet == null ? StartPage : l_Applet.WindowAddress;
        }

        private VisualApplet ShownFrom(VisualApplet p_Applet)
        {
            for (VisualApplet l_Applet = p_Applet; l_Applet != null; l_Applet = l_Applet.ParentApplet)
            {
                if (l_Applet.WindowUrl != null && m_Applets.ContainsKey(l_Applet.AppletId)) return l_Applet;
            }
            return null;
        }

        /// <summary>The message boxes that closed applets handed to the start page.</summary>
        private readonly List<VisualApplet.MessageBox> m_StartPageBoxes = new List<VisualApplet.MessageBox>();

        /// <summary>A closing applet's boxes that wait for no answer show on the page that shows next.</summary>
        internal void HandOnMessageBoxes(VisualApplet p_Applet)
        {
            VisualApplet l_Applet = ShownFrom(p_Applet.ParentApplet);
            (l_Applet == null ? m_StartPageBoxes : l_Applet.MessageBoxes).AddRange(p_Applet.MessageBoxes.Where(b => b.Method == null));
        }

        /// <summary>The start page's message box: a press on its button closes the one shown; the markup of the next, if any.</summary>
        public string StartPageMessageBox(string p_Event)
        {
            if (p_Event != null && p_Event.StartsWith("__msg|") && m_StartPageBoxes.Count > 0) m_StartPageBoxes.RemoveAt(0);
            return VisualApplet.MessageBox.Html(m_StartPageBoxes);
        }
    }
}
