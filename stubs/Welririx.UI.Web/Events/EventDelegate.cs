// Stand-in for the framework's Welririx.UI.Web.Events: the delegate an applet hands to a child or a
// message box, and what a child knows of its parent's delegate. Applets live in the session, so a
// delegate is called back by its method name on the applet that handed it.
namespace Welririx.UI.Web.Events
{
    public delegate Welririx.Core.Result EventDelegate(params object[] p_Values);

    /// <summary>The parent's delegate as a child sees it: the name of the method called back.</summary>
    public class ParentDelegateInfo
    {
        public ParentDelegateInfo(string p_Method)
        {
            Method = p_Method;
        }

        public string Method { get; private set; }
    }
}
