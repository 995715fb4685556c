// Stand-in for the business tier's account service position component and collection, over the
// in-memory data.
namespace Welririx.Billing
{
    using System;
    using System.Collections;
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
        double WinterAverage { get; set; }
        Result LoadByKey();
        Result GetUseForDaysServicePosition(int p_AccountKey);
        Result Clear();
        Result LoadAssociatedServicePosition(int p_AccountServiceKey, int p_AddressKey, int p_Position);
    }

    public interface IAccountServicePositionCollection : IEnumerable
    {
        int Count { get; }
        Result Add(IAccountServicePosition p_Position);
        void Clear();
        Result CopyFrom(IAccountServicePositionCollection p_Positions);
        Result RemoveByKey(int p_AccountServicePositionKey);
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
        public double WinterAverage { get; set; }

        public Result Clear()
        {
            AccountServicePositionKey = 0;
            AccountServiceKey = 0;
            Position = 0;
            Address.AddressKey = 0;
            StartDateTime = DateTime.MinValue;
            StopDateTime = DateTime.MinValue;
            IsSubtractive = UseForDaysBetweenReadings = IncludeUsageHistoryInBillOutput = IsGraphable = HideReadingsOnBill = false;
            WinterAverage = 0;
            return Result.Success;
        }

        /// <summary>Loads the stored position of the service at the address and position; no data when there is none.</summary>
        public Result LoadAssociatedServicePosition(int p_AccountServiceKey, int p_AddressKey, int p_Position)
        {
            foreach (DataRow l_Row in BillingData.Rows("AccountServicePosition", "AccountServiceKey", p_AccountServiceKey))
            {
                if (BillingData.Int(l_Row, "AddressKey") == p_AddressKey && BillingData.Int(l_Row, "Position") == p_Position)
                {
                    Read(l_Row);
                    return Result.Success;
                }
            }
            return Result.NoDataFound;
        }

        /// <summary>Loads the position of the account's services in force that is used for days between readings.</summary>
        public Result GetUseForDaysServicePosition(int p_AccountKey)
        {
            foreach (DataRow l_Service in BillingData.Rows("AccountService", "AccountKey", p_AccountKey))
            {
                if (!AccountService.IsActive(l_Service)) continue;
                foreach (DataRow l_Row in BillingData.Rows("AccountServicePosition", "AccountServiceKey", BillingData.Int(l_Service, "AccountServiceKey")))
                {
                    if (BillingData.Bool(l_Row, "UseForDaysBetweenReadings"))
                    {
                        Read(l_Row);
                        return Result.Success;
                    }
                }
            }
            return Result.NoDataFound;
        }

        /// <summary>Adds the position as a new row of its service.</summary>
        internal void Insert()
        {
            DataRow l_Row = BillingData.NewRow("AccountServicePosition", "AccountServicePositionKey");
            AccountServicePositionKey = BillingData.Int(l_Row, "AccountServicePositionKey");
            Write(l_Row);
        }

        internal void Write(DataRow p_Row)
        {
            BillingData.Set(p_Row, "AccountServiceKey", AccountServiceKey);
            BillingData.Set(p_Row, "AddressKey", Address.AddressKey);
            BillingData.Set(p_Row, "Position", Position);
            BillingData.Set(p_Row, "StartDateTime", StartDateTime);
            BillingData.Set(p_Row, "StopDateTime", StopDateTime);
            BillingData.Set(p_Row, "WinterAverage", WinterAverage);
            BillingData.Set(p_Row, "IsSubtractive", IsSubtractive);
            BillingData.Set(p_Row, "UseForDaysBetweenReadings", UseForDaysBetweenReadings);
            BillingData.Set(p_Row, "IncludeUsageHistoryInBillOutput", IncludeUsageHistoryInBillOutput);
            BillingData.Set(p_Row, "IsGraphable", IsGraphable);
            BillingData.Set(p_Row, "HideReadingsOnBill", HideReadingsOnBill);
        }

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
            WinterAverage = BillingData.Dbl(p_Row, "WinterAverage");
        }
    }

    /// <summary>The positions of an account service.</summary>
    public class AccountServicePositionCollection : IAccountServicePositionCollection
    {
        private readonly List<IAccountServicePosition> m_Items = new List<IAccountServicePosition>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        public IAccountServicePosition this[int p_Index]
        {
            get { return m_Items[p_Index]; }
        }

        public Result Add(IAccountServicePosition p_Position)
        {
            m_Items.Add(p_Position);
            return Result.Success;
        }

        public void Clear()
        {
            m_Items.Clear();
        }

        public Result CopyFrom(IAccountServicePositionCollection p_Positions)
        {
            m_Items.Clear();
            foreach (IAccountServicePosition l_Position in p_Positions) m_Items.Add(l_Position);
            return Result.Success;
        }

        public Result RemoveByKey(int p_AccountServicePositionKey)
        {
            m_Items.RemoveAll(p => p.AccountServicePositionKey == p_AccountServicePositionKey);
            return Result.Success;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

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
