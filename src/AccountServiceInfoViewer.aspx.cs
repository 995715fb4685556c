/*
 * Info-viewer page that declares a navigation bar, three buttons and a user-control container.
 * During Init it subscribes Page_Load to the Load event. Page_Load's only work is setting the
 * page's HeaderTitle to a fixed string.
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

    public class AccountServiceInfoViewer : Welririx.UI.Web.Controls.InfoViewerPage
    {
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.Button button1;
        protected Welririx.UI.Web.Controls.Button button2;
        protected Welririx.UI.Web.Controls.UserControlContainer uccServicePositions;
        protected Welririx.UI.Web.Controls.Button button3;

        /// <summary>
        /// Runs on every request, postbacks included, because nothing is checked before the title
        /// is assigned.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            // Display title (mark for transl)
            this.HeaderTitle = "Services: Infoviewer";
        }

        protected override void OnInit(EventArgs e)
        {
            // The Load subscription is made during Init, which comes before the Load event fires,
            // so Page_Load is in place when Load is raised.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new EventHandler(Page_Load);
        }
    }
}
