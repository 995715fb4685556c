/*
 * User control with a single group area; during Init it subscribes its own Page_Load to the Load
 * event, and that handler is empty, so loading does no work of its own.
 */
namespace Welririx.Billing
{
    using System;
    using System.Web.UI;
    using Welririx.UI.Web.Controls;

    public class AccountQtyGarbageServicePosFields : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GroupArea gaQtyGarbageServicePosField;

        protected void Page_Load(object sender, EventArgs e)
        {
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
