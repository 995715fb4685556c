/*
 * User control declaring three group areas and two labels; during Init it subscribes an empty
 * Page_Load to Load, so it has no runtime logic of its own.
 */
namespace Welririx.Billing
{
    using System;
    using System.Web.UI;
    using Welririx.UI.Web.Controls;

    public class AccountServiceInfoViewerSwap : System.Web.UI.UserControl
    {
        /// <summary>
        /// Each protected field is filled only when the markup declares a control with the same ID;
        /// otherwise it stays null.
        /// </summary>
        protected Welririx.UI.Web.Controls.GroupArea gaServicePositions;
        protected Welririx.UI.Web.Controls.Label lblModifyService;
        protected Welririx.UI.Web.Controls.Label lblStopService;
        protected Welririx.UI.Web.Controls.GroupArea gaMain;
        protected Welririx.UI.Web.Controls.GroupArea gaProratedService;

        private void Page_Load(object sender, EventArgs e)
        {
            // doing nothing here...
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new EventHandler(Page_Load);
        }
    }
}
