/*
 * User control whose only member is a Page_Load with an empty body, so the class adds no behaviour
 * to UserControl.
 */
namespace Welririx.Billing
{
    using System;
    using System.Web.UI;
    using Welririx.UI.Web.Controls;

    public class AccountServiceBlank : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // doing nothing here...
        }
    }
}
