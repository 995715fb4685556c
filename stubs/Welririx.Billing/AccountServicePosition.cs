// Stand-in for the business tier's account service position component and collection, over the
// in-memory data.
namespace Welririx.Billing
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public interface IAccountServicePosition
    {
        int AccountServicePositionKey { get; set; }
        int Position { get; set; }
        IAddress Address { get; }
        DateTime StartDateTime { get; set; }
        DateTime StopDateTime { get; set; }
        bool IsSubtractive { get; set; }
        bool UseForDaysBetweenReadings { get; set; }
        bool IncludeUsageHistoryInBillOutput { get; set; }
        bool IsGraphable { get; set; }
        bool HideReadingsOnBill { get; set; }
        Result LoadByKey();
    }

    public class AccountServicePosition : IAccountServicePosition
    {
        public AccountServicePosition()
        {
            Address = new Address();
        }

        public int AccountServicePositionKey { get; set; }
        public int AccountServiceKey { get; set; }
        public int Position { get; set; }
        public IAddress Address { get; private set; }
        public DateTime StartDateTime { get; set; }
        public DateTime StopDateTime { get; set; }
        public bool IsSubtractive { get; set; }
        public bool UseForDaysBetweenReadings { get; set; }
        public bool IncludeUsageHistoryInBillOutput { get; set; }
        public bool IsGraphable { get; set; }
        public bool HideReadingsOnBill { get; set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("AccountServicePosition", "AccountServicePositionKey", AccountServicePositionKey);
            if (l_Row == null) return Result.NoDataFound;
            Read(l_Row);
            return Result.Success;
        }

        internal void Read(DataRow p_Row)
        {
            AccountServicePositionKey = BillingData.Int(p_Row, "AccountServicePositionKey");
            AccountServiceKey = BillingData.Int(p_Row, "AccountServiceKey");
            Position = BillingData.Int(p_Row, "Position");
            Address.AddressKey = BillingData.Int(p_Row, "AddressKey");
            StartDateTime = BillingData.Date(p_Row, "StartDateTime");
            StopDateTime = BillingData.Date(p_Row, "StopDateTime");
            IsSubtractive = BillingData.Bool(p_Row, "IsSubtractive");
            UseForDaysBetweenReadings = BillingData.Bool(p_Row, "UseForDaysBetweenReadings");
            IncludeUsageHistoryInBillOutput = BillingData.Bool(p_Row, "IncludeUsageHistoryInBillOutput");
            IsGraphable = BillingData.Bool(p_Row, "IsGraphable");
            HideReadingsOnBill = BillingData.Bool(p_Row, "HideReadingsOnBill");
        }
    }

    /// <summary>The positions of an account service.</summary>
    public class AccountServicePositionCollection : List<IAccountServicePosition>
    {
        internal void LoadForService(int p_AccountServiceKey)
        {
            Clear();
            foreach (DataRow l_Row in BillingData.Rows("AccountServicePosition", "AccountServiceKey", p_AccountServiceKey))
            {
                AccountServicePosition l_Position = new AccountServicePosition();
                l_Position.Read(l_Row);
                Add(l_Position);
            }
        }
    }
}
