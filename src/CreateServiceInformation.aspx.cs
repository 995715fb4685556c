/*
 * Page declaring a navigation bar, a button, two group areas and a user-control container for
 * custom fields. During Init it subscribes an empty Page_Load to Load, so the class does no
 * processing of its own.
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

    public class CreateServiceInformation : Welririx.UI.Web.Controls.Page
    {
        protected Welririx.UI.Web.Controls.Button button1;
        protected Welririx.UI.Web.Controls.UserControlContainer UCCCustomFields;
        protected Welririx.UI.Web.Controls.GroupArea gaCustomField;
        protected Welririx.UI.Web.Controls.NavigationBar nbCreateService;
        protected Welririx.UI.Web.Controls.GroupArea gaMain;

        private void Page_Load(object sender, EventArgs e)
        {
            // doing nothing here...
        }

        protected override void OnInit(EventArgs e)
        {
            // InitializeComponent runs before base.OnInit, so the Load subscription already exists
            // when the base class does its Init processing.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new EventHandler(Page_Load);
        }
    }
}
