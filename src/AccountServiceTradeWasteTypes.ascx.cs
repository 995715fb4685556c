/*
 * User control that holds one group area for trade waste types and an empty Page_Load, so its code
 * has a single protected control field and no logic.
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

    public class AccountServiceTradeWasteTypes : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GroupArea gaTradeWasteTypes;

        protected void Page_Load(object sender, EventArgs e)
        {
            // doing nothing here...
        }
    }
}
