// Stand-ins for applets of other modules that this module calls by name. Each shows, on the one
// small page StandIn.aspx, what it was handed, read from the data; Close returns to the caller.
namespace Welririx.Billing
{
    using System.Collections.Generic;
    using Welririx.Core;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;

    public abstract class StandInApplet : ChildVisualApplet
    {
        private readonly List<string> m_Lines = new List<string>();

        protected Result Show(string p_Title, params string[] p_Lines)
        {
            m_Lines.AddRange(p_Lines);
            return OpenModalWindow(PagePath + "/StandIn.aspx", 500, 300, p_Title);
        }

        protected static string DescribeService(int p_AccountServiceKey)
        {
            AccountService l_Service = new AccountService { AccountServiceKey = p_AccountServiceKey };
            return l_Service.LoadByKey().IsSuccess
                ? "Account service " + p_AccountServiceKey + ": " + l_Service.ServiceOptions.ServiceDefinition.Service + " - " + l_Service.ServiceOptions.ServiceDefinition.Description
                : "Account service " + p_AccountServiceKey + " not found";
        }

        protected override Result InitialLoad()
        {
            ((Label)FindControl("lblShown")).Text = string.Join(" | ", m_Lines.ToArray());
            return Result.Success;
        }

        public Result OnClickClose()
        {
            return CloseModalView();
        }
    }

    public class TradeWasteSampleApplet : StandInApplet
    {
        public Result InitView(int p_AccountServiceKey)
        {
            return Show("Trade Waste Sample", DescribeService(p_AccountServiceKey));
        }
    }

    public class ManageAccountTradeWasteInformationApplet : StandInApplet
    {
        public Result InitView(IAccountService p_AccountService)
        {
            return Show("Trade Waste Information", DescribeService(p_AccountService.AccountServiceKey));
        }
    }
}
