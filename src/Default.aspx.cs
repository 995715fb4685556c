/*
 * Builds the start page as one HTML string and puts it in litStart. When the query string names an
 * entry under "open", Page_Load resets two session values and opens that entry's applet through
 * Open, using the account and service keys from the query string. It then either redirects to the
 * URL the session holds or shows the failure message. Last it renders the session's message box,
 * any values returned to the start page, a select of every account, a select of every account
 * service, and the buttons whose "open" values Open's switch dispatches on.
 */
namespace Welririx.Billing
{
    using System;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Web;
    using Welririx.Core;
    using Welririx.Core.Data;
    using Welririx.UI.Web;

    /// <summary>
    /// The start page: lists the accounts of the data and opens the module's entry applets for the
    /// one chosen. It is the caller of the first applet and shows what comes back when it closes.
    /// </summary>
    public class Default : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Literal litStart;

        protected void Page_Load(object sender, EventArgs e)
        {
            AppletSession l_Session = AppletSession.Current;
            StringBuilder l_Html = new StringBuilder();
            string l_Open = Request.QueryString["open"];
            if (!string.IsNullOrEmpty(l_Open))
            {
                // Both keys are read for every entry, although each case of Open uses the account
                // key, the service key or neither.
                int l_AccountKey = Converter.CastToInt(Request.QueryString["account"]);
                int l_ServiceKey = Converter.CastToInt(Request.QueryString["service"]);
                // Cleared before Open so that the redirect check and the Returned paragraph below
                // reflect only what this request's Open set, not values left in the session
                // earlier.
                l_Session.NavigateUrl = null;
                l_Session.StartPageValues = null;
                Result l_Result = Open(l_Session, l_Open, l_AccountKey, l_ServiceKey);
                // Passing true ends the response here, so nothing below is rendered after a
                // redirect.
                if (l_Session.NavigateUrl != null) Response.Redirect(l_Session.NavigateUrl, true);
                if (!l_Result.IsSuccess) l_Html.Append("<p class=\"wError\">").Append(HttpUtility.HtmlEncode(l_Result.Message)).Append("</p>");
            }
            l_Html.Append(l_Session.StartPageMessageBox(Request["__wevent"]));
            if (l_Session.StartPageValues != null)
            {
                // Each returned value goes through Converter.CastToString, and the results are
                // joined with a comma and a space before the whole line is HTML-encoded.
                l_Html.Append("<p id=\"returned\">Returned: ").Append(HttpUtility.HtmlEncode(string.Join(", ", Array.ConvertAll(l_Session.StartPageValues, Converter.CastToString)))).Append("</p>");
            }
            l_Html.Append("<p>Account: <select name=\"account\">");
            foreach (DataRow l_Row in BillingData.Rows("Account"))
            {
                l_Html.AppendFormat("<option value=\"{0}\">{1} {2}</option>", BillingData.Int(l_Row, "AccountKey"),
                    HttpUtility.HtmlEncode(BillingData.Str(l_Row, "Number")), HttpUtility.HtmlEncode(BillingData.Str(l_Row, "Name")));
            }
            l_Html.Append("</select></p><p>Service: <select name=\"service\">");
            foreach (DataRow l_Row in BillingData.Rows("AccountService"))
            {
                // Each row is loaded again as an AccountService by its key to reach the service
                // definition's name and description; an option for key 12 on account 4 reads "12
                // <service> - <description> (account 4)".
                AccountService l_Service = new AccountService { AccountServiceKey = BillingData.Int(l_Row, "AccountServiceKey") };
                l_Service.LoadByKey();
                l_Html.AppendFormat("<option value=\"{0}\">{0} {1} - {2} (account {3})</option>", l_Service.AccountServiceKey,
                    HttpUtility.HtmlEncode(l_Service.ServiceOptions.ServiceDefinition.Service), HttpUtility.HtmlEncode(l_Service.ServiceOptions.ServiceDefinition.Description), l_Service.AccountKey);
            }
            l_Html.Append("</select></p><p>");
            // Every button is named "open", so the one pressed sends its value as the entry Open
            // switches on, along with the "account" and "service" values of the two selects.
            l_Html.Append("<button name=\"open\" value=\"listing\">Account services listing</button> ");
            l_Html.Append("<button name=\"open\" value=\"sample\">Trade waste sample listing</button> ");
            l_Html.Append("<button name=\"open\" value=\"create\">Add service</button></p><p>For the service: ");
            l_Html.Append("<button name=\"open\" value=\"viewer\">Service info viewer</button> ");
            l_Html.Append("<button name=\"open\" value=\"modify\">Modify service</button> ");
            l_Html.Append("<button name=\"open\" value=\"remove\">Stop or delete service</button> ");
            l_Html.Append("<button name=\"open\" value=\"manage\">Manage service</button> ");
            l_Html.Append("<button name=\"open\" value=\"manageviewer\">Manage service (info viewer)</button></p><p>");
            l_Html.Append("<button name=\"open\" value=\"managenew\">Manage: new service for the account</button> ");
            l_Html.Append("<button name=\"open\" value=\"managenoaccount\">Manage: new service</button></p>");
            litStart.Text = l_Html.ToString();
        }

        /// <summary>
        /// Returns the AccountKey of the AccountService row whose AccountServiceKey is
        /// p_ServiceKey.
        /// </summary>
        private static int AccountOf(int p_ServiceKey)
        {
            return BillingData.Int(BillingData.Row("AccountService", "AccountServiceKey", p_ServiceKey), "AccountKey");
        }

        /// <summary>Opens an entry applet of the module for the chosen account or service.</summary>
        private static Result Open(AppletSession p_Session, string p_Entry, int p_AccountKey, int p_ServiceKey)
        {
            const string l_StartPage = "StartPage";
            switch (p_Entry)
            {
                case "listing":
                    // The listing and sample entries open the same applet and differ only in the
                    // second argument: an empty string or "TradeWasteSample".
                    return p_Session.Open("Welririx.Billing.AccountServicesListingApplet", null, l_StartPage, new object[] { p_AccountKey, "" });
                case "sample":
                    return p_Session.Open("Welririx.Billing.AccountServicesListingApplet", null, l_StartPage, new object[] { p_AccountKey, "TradeWasteSample" });
                case "create":
                    return p_Session.Open("Welririx.Billing.CreateServiceApplet", null, l_StartPage, new object[] { p_AccountKey });
                case "modify":
                    return p_Session.Open("Welririx.Billing.ModifyServiceApplet", null, l_StartPage, new object[] { p_ServiceKey });
                case "remove":
                    return p_Session.Open("Welririx.Billing.RemoveServiceApplet", null, l_StartPage, new object[] { p_ServiceKey });
                case "manage":
                    // The three manage entries open the same applet with different arguments: the
                    // service's own account and key, the chosen account with service key 0, or no
                    // arguments at all.
                    return p_Session.Open("Welririx.Billing.ManageAccountServicesApplet", null, l_StartPage, new object[] { AccountOf(p_ServiceKey), p_ServiceKey });
                case "managenew":
                    return p_Session.Open("Welririx.Billing.ManageAccountServicesApplet", null, l_StartPage, new object[] { p_AccountKey, 0 });
                case "managenoaccount":
                    return p_Session.Open("Welririx.Billing.ManageAccountServicesApplet", null, l_StartPage, null);
                case "manageviewer":
                    Result l_Result = p_Session.Open("Welririx.Billing.ManageAccountServicesApplet", null, l_StartPage, new object[] { p_ServiceKey });
                    // Set on the session's LastOpened after Open returns, whether or not it
                    // succeeded. It holds the keys of every AccountService row on the same account
                    // as the chosen service, that service included.
                    p_Session.LastOpened.InfoViewerKeys = BillingData.Rows("AccountService", "AccountKey", AccountOf(p_ServiceKey)).Select(r => BillingData.Int(r, "AccountServiceKey")).ToList();
                    return l_Result;
                case "viewer":
                    return p_Session.Open("Welririx.Billing.AccountServiceInfoViewerApplet", null, l_StartPage, new object[] { p_ServiceKey });
                default:
                    // An error Result naming the unknown entry; Page_Load shows the Message of any
                    // unsuccessful result in a wError paragraph.
                    return new Result(null, 1, ResultSeverity.Error, "Unknown entry " + p_Entry);
            }
        }
    }
}
