// Stand-in for the business tier's account service component (Welririx.Billing), over the in-memory data.
namespace Welririx.Billing
{
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public interface IAccountService
    {
        int AccountServiceKey { get; set; }
        IServiceOptions ServiceOptions { get; }
        Result LoadByKey();
    }

    public class AccountService : IAccountService
    {
        public AccountService()
        {
            ServiceOptions = new ServiceOptions();
        }

        public int AccountServiceKey { get; set; }
        public int AccountKey { get; set; }
        public IServiceOptions ServiceOptions { get; private set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("AccountService", "AccountServiceKey", AccountServiceKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Account service " + AccountServiceKey + " not found");
            AccountKey = BillingData.Int(l_Row, "AccountKey");
            ServiceOptions.ServiceOptionsKey = BillingData.Int(l_Row, "ServiceOptionsKey");
            return ServiceOptions.LoadByKey();
        }
    }
}
