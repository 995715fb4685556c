// Sign-in stand-in: the signed-in user holds the rights listed in the web.config app setting
// "Welririx.UserRights" (comma separated).
namespace Welririx.UI.Web
{
    using System;
    using System.Configuration;
    using System.Linq;

    public class SignedInUser
    {
        public static readonly SignedInUser Current = new SignedInUser();

        public bool HasAccess(int p_Right)
        {
            string l_Rights = ConfigurationManager.AppSettings["Welririx.UserRights"] ?? "";
            return l_Rights.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Contains(p_Right.ToString());
        }
    }

    /// <summary>What the framework tells a rule about the request that raised it.</summary>
    public class ViewContext
    {
        /// <summary>Decorated ID of the control that raised the rule.</summary>
        public string SourceID { get; set; }

        /// <summary>The values posted with the request.</summary>
        public object Data { get; set; }

        /// <summary>The page being served.</summary>
        public System.Web.UI.Page Page { get; set; }
    }

    /// <summary>An applet embedded in another's page (an address block): the control that is it, and its Bind.</summary>
    public class VisualDelegate
    {
        private string m_Bind;

        public string AppletID { get; set; }
        public string Moniker { get; set; }

        /// <summary>The Bind of the embedded control as it is now.</summary>
        public string Bind
        {
            get { return BindSource != null ? BindSource() : m_Bind; }
            set { m_Bind = value; }
        }

        internal System.Func<string> BindSource { get; set; }
    }
}
