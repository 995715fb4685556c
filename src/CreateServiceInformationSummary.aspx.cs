/*
 * Service summary page declaring a navigation bar, five buttons, a group area and a user-control
 * container; Init subscribes an empty Page_Load to Load.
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

    public class CreateServiceInformationSummary : Welririx.UI.Web.Controls.Page
    {
        protected Welririx.UI.Web.Controls.NavigationBar nbServiceSummary;
        protected Welririx.UI.Web.Controls.Button button1;
        protected Welririx.UI.Web.Controls.Button button2;
        protected Welririx.UI.Web.Controls.Button button3;
        protected Welririx.UI.Web.Controls.Button button4;
        /// <summary>
        /// No code here loads a control into UccServiceSummary, so whatever it shows is not chosen
        /// in this class.
        /// </summary>
        protected Welririx.UI.Web.Controls.UserControlContainer UccServiceSummary;
        protected Welririx.UI.Web.Controls.GroupArea gaServiceSummary;
        protected Welririx.UI.Web.Controls.Button button5;

        private void Page_Load(object sender, EventArgs e)
        {
           // doing nothing here...
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            // base.OnInit is called after the subscription so the base class still does its Init
            // processing; leaving the call out would drop that work.
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new EventHandler(Page_Load);
        }

        private void ebServiceAreaName_TextChanged(object sender, EventArgs e)
        {

        }
    }
}
