/*
 * Page for service position information. It declares two navigation bars, ten buttons, seven edit
 * boxes, six check boxes, two user-control containers and a group area. Init subscribes Page_Load
 * to Load. Page_Load is empty, so this class reads, checks and saves no values.
 */
namespace Welririx.Billing
{
    using System;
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

    public class CreateServicePositionInformation : Welririx.UI.Web.Controls.Page
    {
        /// <summary>
        /// The page declares two navigation bars, NavigationBar1 and nbServicePosition, and each
        /// binds to its own markup control by ID.
        /// </summary>
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.Button button1;
        protected Welririx.UI.Web.Controls.Button button2;
        protected Welririx.UI.Web.Controls.EditBox ebWinterAverage;
        /// <summary>
        /// The check boxes are only declared; no code in this class reads their checked state or
        /// reacts to a change.
        /// </summary>
        protected Welririx.UI.Web.Controls.CheckBox chkSubtractive;
        protected Welririx.UI.Web.Controls.CheckBox chkHideReadingOnBill;
        protected Welririx.UI.Web.Controls.CheckBox chkIncludeReadingInUsageHistory;
        protected Welririx.UI.Web.Controls.CheckBox chkUseFordaysBetweenReading;
        protected Welririx.UI.Web.Controls.NavigationBar nbServicePosition;
        protected Welririx.UI.Web.Controls.Button btnPrevious;
        protected Welririx.UI.Web.Controls.Button btnNext;
        protected Welririx.UI.Web.Controls.Button btnSearchKnowledgebase;
        protected Welririx.UI.Web.Controls.Button btnMapDrawer;
        /// <summary>
        /// btnSpacer is declared as a Button like the others, and this class gives none of the
        /// buttons a click handler.
        /// </summary>
        protected Welririx.UI.Web.Controls.Button btnSpacer;
        protected Welririx.UI.Web.Controls.Button btnClose;
        protected Welririx.UI.Web.Controls.EditBox ebCurrentMeterId;
        /// <summary>
        /// uccPosition and uccMessage are separate containers; no code here loads a control into
        /// either one.
        /// </summary>
        protected Welririx.UI.Web.Controls.UserControlContainer uccPosition;
        protected Welririx.UI.Web.Controls.EditBox ebAssetType;
        protected Welririx.UI.Web.Controls.EditBox ebRoute;
        protected Welririx.UI.Web.Controls.EditBox ebSequence;
        protected Welririx.UI.Web.Controls.UserControlContainer uccMessage;
        protected Welririx.UI.Web.Controls.Button button3;
        /// <summary>
        /// The service period's from and to values sit in two separate edit boxes, and no code in
        /// this class relates them.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebServicePeriodFromInfo;
        protected Welririx.UI.Web.Controls.EditBox ebServicePeriodToInfo;
        protected Welririx.UI.Web.Controls.Button button4;
        protected Welririx.UI.Web.Controls.CheckBox chkDontUseService;
        protected Welririx.UI.Web.Controls.CheckBox chkIsGraphable;
        protected Welririx.UI.Web.Controls.GroupArea gaServiceInfo;

        private void Page_Load(object sender, EventArgs e)
        {
            // Doing nothing here..
        }

        protected override void OnInit(EventArgs e)
        {
            // The Load subscription is made before base.OnInit runs, so the handler is attached
            // well before the Load event is raised.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new EventHandler(Page_Load);
        }
    }
}
