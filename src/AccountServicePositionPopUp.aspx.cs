/*
 * Info-viewer pop-up page that only declares a form, a group area, a navigation bar and six
 * buttons; its Page_Load has an empty body, and this class subscribes no handlers.
 */
namespace Welririx.Billing
{
    using System;
    using System.Data.Common;
    using System.Linq.Expressions;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using Welririx.Core;
    using Welririx.Search;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;

    public class AccountServicePositionPopUp : Welririx.UI.Web.Controls.InfoViewerPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected Welririx.UI.Web.Controls.GroupArea gaAccountServicePositionPopup;
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        /// <summary>
        /// Each field is filled only when the markup holds a control whose ID matches the field
        /// name; a renamed markup ID leaves the field null.
        /// </summary>
        protected Welririx.UI.Web.Controls.Button Button1SP;
        protected Welririx.UI.Web.Controls.Button Button2SP;
        protected Welririx.UI.Web.Controls.Button btnPreviousSP;
        protected Welririx.UI.Web.Controls.Button btnNextSP;
        protected Welririx.UI.Web.Controls.Button Button3SP;
        protected Welririx.UI.Web.Controls.Button btnSaveSP;

        protected void Page_Load(object sender, EventArgs e)
        {
            // doing nothing here...
        }
    }
}
