/*
 * Page that AccountServicesListingApplet opens in a 650 by 436 modal window through PageUrl in
 * InitView; its own Page_Load is empty, so it adds no load logic.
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

    public class AccountServiceListing : Welririx.UI.Web.Controls.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // doing nothing here...
        }
    }
}
