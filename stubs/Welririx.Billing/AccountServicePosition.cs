// Stand-in for the business tier's account service position component and collection, over the
// in-memory data.
namespace Welririx.Billing
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.Data;

    public interface IAccountServicePosition : IComponent
    {
        IAccountService AccountService { get; }
        ServiceDefinitionAssetType AssetType { get; set; }
        double ConsumptionPercentage { get; set; }
        int MoveInReading { get; set; }
        int MoveOutReading { get; set; }
        bool IsDirty();
        Result SetClean();
        Result Update();
        Result GetAllMeterReadings(DateTime p_From, DateTime p_To, MeterCollectionType p_Type, ref IComponentCollection p_Readings);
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
        Result Clear();
        Result CopyFrom(object p_Positions);
        Result RemoveByKey(int p_AccountServicePositionKey);
    }

    /// <summary>Which meter readings of a position to get.</summary>
    public enum MeterCollectionType
    {
        All,
        Billable,
    }

    public class AccountServicePosition : Component, IAccountServicePosition
    {
        public AccountServicePosition()
        {
            Address = new Address();
        }

        private IAccountService m_AccountService;

        /// <summary>The service the position belongs to (an empty one until it is loaded with it).</summary>
        public IAccountService AccountService
        {
            get { return m_AccountService ?? (m_AccountService = new AccountService()); }
            internal set { m_AccountService = value; }
        }
        public ServiceDefinitionAssetType AssetType { get; set; }
        public double ConsumptionPercentage { get; set; }
        /// <summary>Key of the meter reading the position starts with.</summary>
        public int MoveInReading { get; set; }

        /// <summary>Key of the meter reading the position stops with.</summary>
        public int MoveOutReading { get; set; }

        /// <summary>Writes the position to its row.</summary>
        public Result Update()
        {
            DataRow l_Row = BillingData.Row("AccountServicePosition", "AccountServicePositionKey", AccountServicePositionKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Account service position " + AccountServicePositionKey + " not found");
            Write(l_Row);
            SetClean();
            return Result.Success;
        }

        /// <summary>The readings, in the period, of the meters that stood at the position (those billed: all readings here).</summary>
        public Result GetAllMeterReadings(DateTime p_From, DateTime p_To, MeterCollectionType p_Type, ref IComponentCollection p_Readings)
        {
            int l_AssetType = (int)(AssetType == 0 ? AccountService.ServiceOptions.AssetType : AssetType);
            List<int> l_Assets = BillingData.Rows("LocationHistory").Where(r => BillingData.Int(r, "AddressKey") == Address.AddressKey
                && BillingData.Int(r, "Position") == Position && BillingData.Int(r, "AssetType") == l_AssetType).Select(r => BillingData.Int(r, "AssetKey")).ToList();
            Welririx.AssetManagement.IMeterReadingLoader l_Loader = p_Readings as Welririx.AssetManagement.IMeterReadingLoader;
            return l_Loader == null ? Result.NoDataFound : l_Loader.LoadForAssets(l_Assets, p_From, p_To);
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
            AssetType = 0;
            ConsumptionPercentage = 0;
            MoveInReading = MoveOutReading = 0;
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
                if (!Welririx.Billing.AccountService.IsActive(l_Service)) continue;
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
            if (AssetType == 0)
            {
                DataRow l_Service = BillingData.Row("AccountService", "AccountServiceKey", AccountServiceKey);
                AssetType = BillingData.Enum<ServiceDefinitionAssetType>(BillingData.Row("ServiceOptions", "ServiceOptionsKey", BillingData.Int(l_Service, "ServiceOptionsKey")), "AssetType");
            }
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
            BillingData.Set(p_Row, "ConsumptionPercentage", ConsumptionPercentage);
            BillingData.Set(p_Row, "MoveInReading", MoveInReading);
            BillingData.Set(p_Row, "MoveOutReading", MoveOutReading);
            BillingData.Set(p_Row, "AssetType", AssetType);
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
            ConsumptionPercentage = BillingData.Dbl(p_Row, "ConsumptionPercentage");
            MoveInReading = BillingData.Int(p_Row, "MoveInReading");
            MoveOutReading = BillingData.Int(p_Row, "MoveOutReading");
            AssetType = BillingData.Enum<ServiceDefinitionAssetType>(p_Row, "AssetType");
            SetClean();
        }
    }

    /// <summary>The positions of an account service.</summary>
    public class AccountServicePositionCollection : ComponentCollection<IAccountServicePosition>, IAccountServicePositionCollection
    {
        public Result RemoveByKey(int p_AccountServicePositionKey)
        {
            Items.RemoveAll(p => p.AccountServicePositionKey == p_AccountServicePositionKey);
            return Result.Success;
        }

        internal void LoadForService(int p_AccountServiceKey, IAccountService p_Service)
        {
            Clear();
            foreach (DataRow l_Row in BillingData.Rows("AccountServicePosition", "AccountServiceKey", p_AccountServiceKey))
            {
                AccountServicePosition l_Position = new AccountServicePosition { AccountService = p_Service };
                l_Position.Read(l_Row);
                Add(l_Position);
            }
        }
    }
}

namespace Welririx.Billing
{
    using System.Data;
    using Welririx.Core.Business;
    using Welririx.Core.Data;

    /// <summary>A position of a service defined at an address.</summary>
    public interface IAddressServicePosition
    {
        IAddress Address { get; }
        int Position { get; }
        bool IsSubtractive { get; }
        double ConsumptionPercentage { get; set; }
        ServiceDefinitionAssetType AssetType { get; }
    }

    public class AddressServicePosition : Component, IAddressServicePosition
    {
        public AddressServicePosition()
        {
            Address = new Address();
        }

        public IAddress Address { get; private set; }
        public int Position { get; private set; }
        public bool IsSubtractive { get; private set; }
        public double ConsumptionPercentage { get; set; }
        public ServiceDefinitionAssetType AssetType { get; private set; }

        internal int AddressServicePositionKey { get; private set; }

        internal void Read(DataRow p_Row)
        {
            AddressServicePositionKey = BillingData.Int(p_Row, "AddressServicePositionKey");
            Address.AddressKey = BillingData.Int(p_Row, "AddressKey");
            Position = BillingData.Int(p_Row, "Position");
            IsSubtractive = BillingData.Bool(p_Row, "IsSubtractive");
            ConsumptionPercentage = BillingData.Dbl(p_Row, "ConsumptionPercentage");
            AssetType = BillingData.Enum<ServiceDefinitionAssetType>(p_Row, "AssetType");
        }
    }

    public class AddressServicePositionCollection : ComponentCollection<IAddressServicePosition>
    {
        internal void LoadForAddressService(int p_AddressServiceKey)
        {
            Items.Clear();
            foreach (DataRow l_Row in BillingData.Rows("AddressServicePosition", "AddressServiceKey", p_AddressServiceKey))
            {
                AddressServicePosition l_Position = new AddressServicePosition();
                l_Position.Read(l_Row);
                Items.Add(l_Position);
            }
        }
    }
}

namespace Welririx.FinancialManagement.Billing
{
    /// <summary>The account service position as the financial management tier names it.</summary>
    public interface IAccountServicePosition : Welririx.Billing.IAccountServicePosition
    {
    }

    public class AccountServicePosition : Welririx.Billing.AccountServicePosition, IAccountServicePosition
    {
    }
}
