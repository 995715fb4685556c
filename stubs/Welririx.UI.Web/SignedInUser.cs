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
    }
}
