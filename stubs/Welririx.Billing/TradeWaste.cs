// Stand-in for the business tier's trade waste fields (Welririx.Billing): the trade waste types a
// service's options offer, and those an account service holds from a date until expired; over the
// in-memory data. SelectTradeWasteApplet stands in for the other module's chooser of types.
namespace Welririx.Billing
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.Data;

    public class TradeWasteType
    {
        public TradeWasteType() { Code = Title = ""; }
        public string Code { get; set; }
        public string Title { get; set; }
    }

    /// <summary>A trade waste type offered by a service options: Parent 1 for a top type, the key of its parent for a child, -1 once expired on an account.</summary>
    public class TradeWasteField : Component
    {
        public TradeWasteField() { TradeWasteType = new TradeWasteType(); }
        public int TradeWasteFieldKey { get; set; }
        public int Parent { get; set; }
        public TradeWasteType TradeWasteType { get; private set; }
        public double ResultValue { get; set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("TradeWasteField", "TradeWasteFieldKey", TradeWasteFieldKey);
            if (l_Row == null) return Result.NoDataFound;
            Parent = BillingData.Int(l_Row, "Parent");
            TradeWasteType.Code = BillingData.Str(l_Row, "Code");
            TradeWasteType.Title = BillingData.Str(l_Row, "Title");
            ResultValue = BillingData.Dbl(l_Row, "ResultValue");
            return Result.Success;
        }
    }

    public interface IAccountTWField
    {
        int AccountTWFieldKey { get; }
        IAccountService AccountService { get; }
        TradeWasteField TradeWasteFieldKey { get; }
        DateTime EffectiveDate { get; set; }
        DateTime ExpireDate { get; set; }
        double ResultValue { get; set; }
        Result Update();
    }

    public class AccountTWField : Component, IAccountTWField
    {
        public AccountTWField()
        {
            AccountService = new AccountService();
            TradeWasteFieldKey = new TradeWasteField();
        }

        public int AccountTWFieldKey { get; private set; }
        public IAccountService AccountService { get; private set; }
        public TradeWasteField TradeWasteFieldKey { get; private set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public double ResultValue { get; set; }

        internal AccountTWField Read(DataRow p_Row)
        {
            AccountTWFieldKey = BillingData.Int(p_Row, "AccountTWFieldKey");
            AccountService.AccountServiceKey = BillingData.Int(p_Row, "AccountServiceKey");
            TradeWasteFieldKey.TradeWasteFieldKey = BillingData.Int(p_Row, "TradeWasteFieldKey");
            TradeWasteFieldKey.LoadByKey();
            if (BillingData.Date(p_Row, "ExpireDate") != DateTime.MinValue) TradeWasteFieldKey.Parent = -1;
            EffectiveDate = BillingData.Date(p_Row, "EffectiveDate");
            ExpireDate = BillingData.Date(p_Row, "ExpireDate");
            ResultValue = BillingData.Dbl(p_Row, "ResultValue");
            return this;
        }

        /// <summary>Writes the field, adding it when it is new.</summary>
        public Result Update()
        {
            DataRow l_Row = BillingData.Row("AccountTWField", "AccountTWFieldKey", AccountTWFieldKey);
            if (l_Row == null)
            {
                l_Row = BillingData.NewRow("AccountTWField", "AccountTWFieldKey");
                AccountTWFieldKey = BillingData.Int(l_Row, "AccountTWFieldKey");
            }
            BillingData.Set(l_Row, "AccountServiceKey", AccountService.AccountServiceKey);
            BillingData.Set(l_Row, "TradeWasteFieldKey", TradeWasteFieldKey.TradeWasteFieldKey);
            BillingData.Set(l_Row, "EffectiveDate", EffectiveDate);
            BillingData.Set(l_Row, "ExpireDate", ExpireDate);
            BillingData.Set(l_Row, "ResultValue", ResultValue);
            return Result.Success;
        }
    }

    public interface IAccountTWFieldCollection : IEnumerable
    {
        int Count { get; }
        Result Add(IAccountTWField p_Field);
        Result Remove(IAccountTWField p_Field);
        Result CopyFrom(object p_Source);
        Result LoadEffectiveTradeWasteTypes(int p_AccountServiceKey, string p_Code, DateTime p_Date);
    }

    public class AccountTWFieldCollection : ComponentCollection<IAccountTWField>, IAccountTWFieldCollection
    {
        /// <summary>The account service's trade waste types in effect on the date (not expired by then).</summary>
        public Result LoadEffectiveTradeWasteTypes(int p_AccountServiceKey, string p_Code, DateTime p_Date)
        {
            Items.Clear();
            foreach (DataRow l_Row in BillingData.Rows("AccountTWField", "AccountServiceKey", p_AccountServiceKey))
            {
                DateTime l_Expire = BillingData.Date(l_Row, "ExpireDate");
                if (BillingData.Date(l_Row, "EffectiveDate") <= p_Date && (l_Expire == DateTime.MinValue || l_Expire > p_Date)) Items.Add(new AccountTWField().Read(l_Row));
            }
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }
}
