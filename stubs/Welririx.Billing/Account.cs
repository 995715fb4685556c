// Stand-in for the business tier's account component (Welririx.Billing), over the in-memory data.
namespace Welririx.Billing
{
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public interface IAccount
    {
        int AccountKey { get; set; }
        string Number { get; }
        IAddress Address { get; }
        bool Occupant { get; }
        Result LoadByKey();
    }

    public class Account : IAccount
    {
        public Account()
        {
            Number = "";
            Address = new Address();
        }

        public int AccountKey { get; set; }
        public string Number { get; private set; }
        public IAddress Address { get; private set; }
        public bool Occupant { get; private set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("Account", "AccountKey", AccountKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Account " + AccountKey + " not found");
            Number = BillingData.Str(l_Row, "Number");
            Address.AddressKey = BillingData.Int(l_Row, "AddressKey");
            Address.LoadByKey();
            Occupant = BillingData.Bool(l_Row, "Occupant");
            return Result.Success;
        }
    }
}
