// Stand-in for the framework's Welririx.UI.Web.Events: the delegate an applet hands to a child or a
// message box; it is kept with the applet in the session and called back by method name.
namespace Welririx.UI.Web.Events
{
    public delegate Welririx.Core.Result AppletEventMethod(params object[] p_Values);

    public class EventDelegate
    {
        public EventDelegate(AppletEventMethod p_Method)
        {
            Method = p_Method.Method.Name;
        }

        public EventDelegate(string p_Method)
        {
            Method = p_Method;
        }

        /// <summary>Name of the applet method that is called back.</summary>
        public string Method { get; private set; }
    }
}
