// Stand-in for the business tier's account service component (Welririx.Billing), over the in-memory data.
namespace Welririx.Billing
{
    using System;
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public interface IAccountService
    {
        int AccountServiceKey { get; set; }
        IServiceOptions ServiceOptions { get; }
        IAddressService AddressService { get; }
        DateTime StartDateTime { get; set; }
        DateTime StopDateTime { get; set; }
        ServiceStatus Status { get; }
        ServiceClass ServiceClass1 { get; }
        ServiceArea Area { get; }
        double ServiceField1Value { get; set; }
        double ServiceField2Value { get; set; }
        double ServiceField3Value { get; set; }
        IAccountServicePositionCollection AccountServicePositions { get; }
        IAccount Account { get; }
        Result LoadByKey();
        Result GetActiveAccountService(int p_AccountKey, int p_ServiceDefinitionKey);
        Result CreateAccountService(IAccountServicePosition p_UseForDaysPosition);
        Result IsServiceInBillingProcess(ref bool p_InBillingProcess);
        Result MaintainAccountService(DataTable p_Positions, IAccountServicePosition p_UseForDaysPosition);
        Result StopAccountService();
        Result RemoveService();
        Result Clear();
    }

    public class AccountService : IAccountService
    {
        public AccountService()
        {
            ServiceOptions = new ServiceOptions();
            AddressService = new AddressService();
            Status = new ServiceStatus();
            ServiceClass1 = new ServiceClass();
            Area = new ServiceArea();
            AccountServicePositions = new AccountServicePositionCollection();
            Account = new Account();
        }

        public IAccount Account { get; private set; }

        public int AccountServiceKey { get; set; }
        public int AccountKey { get; set; }
        public IServiceOptions ServiceOptions { get; private set; }
        public IAddressService AddressService { get; private set; }
        public DateTime StartDateTime { get; set; }
        public DateTime StopDateTime { get; set; }
        public ServiceStatus Status { get; private set; }
        public ServiceClass ServiceClass1 { get; private set; }
        public ServiceArea Area { get; private set; }
        public double ServiceField1Value { get; set; }
        public double ServiceField2Value { get; set; }
        public double ServiceField3Value { get; set; }
        public IAccountServicePositionCollection AccountServicePositions { get; private set; }

        /// <summary>Whether a row is a service in force: not stopped before today.</summary>
        internal static bool IsActive(DataRow p_Row)
        {
            DateTime l_Stop = BillingData.Date(p_Row, "StopDateTime");
            return l_Stop == DateTime.MinValue || l_Stop >= DateTime.Today;
        }

        /// <summary>Takes the key of the account's active service of the definition; 0 when there is none.</summary>
        public Result GetActiveAccountService(int p_AccountKey, int p_ServiceDefinitionKey)
        {
            AccountServiceKey = 0;
            foreach (DataRow l_Row in BillingData.Rows("AccountService", "AccountKey", p_AccountKey))
            {
                DataRow l_Options = BillingData.Row("ServiceOptions", "ServiceOptionsKey", BillingData.Int(l_Row, "ServiceOptionsKey"));
                if (IsActive(l_Row) && BillingData.Int(l_Options, "ServiceDefinitionKey") == p_ServiceDefinitionKey)
                {
                    AccountServiceKey = BillingData.Int(l_Row, "AccountServiceKey");
                    return Result.Success;
                }
            }
            return Result.NoDataFound;
        }

        /// <summary>
        /// Adds the service for its account with its positions, and writes the cleared
        /// use-for-days flag of the account's stored position.
        /// </summary>
        public Result CreateAccountService(IAccountServicePosition p_UseForDaysPosition)
        {
            if (Account.AccountKey <= 1 || ServiceOptions.ServiceDefinition.ServiceDefinitionKey <= 1)
            {
                return new Result(this, 1, ResultSeverity.Error, "The service has no account or definition");
            }
            lock (BillingData.SyncRoot)
            {
                DataRow l_Row = BillingData.NewRow("AccountService", "AccountServiceKey");
                AccountServiceKey = BillingData.Int(l_Row, "AccountServiceKey");
                AccountKey = Account.AccountKey;
                BillingData.Set(l_Row, "AccountKey", AccountKey);
                BillingData.Set(l_Row, "ServiceOptionsKey", ServiceOptions.ServiceOptionsKey);
                Write(l_Row);
                foreach (AccountServicePosition l_Position in AccountServicePositions)
                {
                    l_Position.AccountServiceKey = AccountServiceKey;
                    l_Position.Insert();
                }
                WriteUseForDays(p_UseForDaysPosition);
            }
            return Result.Success;
        }

        /// <summary>Writes the use-for-days flag of the account's stored position, which the wizard may have cleared.</summary>
        private static void WriteUseForDays(IAccountServicePosition p_UseForDaysPosition)
        {
            if (p_UseForDaysPosition == null || p_UseForDaysPosition.AccountServicePositionKey <= 1) return;
            DataRow l_Stored = BillingData.Row("AccountServicePosition", "AccountServicePositionKey", p_UseForDaysPosition.AccountServicePositionKey);
            if (l_Stored != null) BillingData.Set(l_Stored, "UseForDaysBetweenReadings", p_UseForDaysPosition.UseForDaysBetweenReadings);
        }

        /// <summary>Whether the service is in a billing process (it has been billed).</summary>
        public Result IsServiceInBillingProcess(ref bool p_InBillingProcess)
        {
            p_InBillingProcess = BillingData.Bool(BillingData.Row("AccountService", "AccountServiceKey", AccountServiceKey), "InBillingProcess");
            return Result.Success;
        }

        /// <summary>
        /// Saves the service and its positions from the wizard's table: stored rows are updated,
        /// or removed when not to be used (kept with their to-date while in billing); new rows in
        /// use are added.
        /// </summary>
        public Result MaintainAccountService(DataTable p_Positions, IAccountServicePosition p_UseForDaysPosition)
        {
            DataRow l_Row = BillingData.Row("AccountService", "AccountServiceKey", AccountServiceKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Account service " + AccountServiceKey + " not found");
            bool l_InBilling = false;
            IsServiceInBillingProcess(ref l_InBilling);
            lock (BillingData.SyncRoot)
            {
                Write(l_Row);
                foreach (DataRow l_Entry in p_Positions.Rows)
                {
                    int l_Key = Converter.CastToInt(l_Entry["gcServicePositionKey"]);
                    bool l_DoNotUse = (bool)l_Entry["gcDoNotUse"];
                    DataRow l_Stored = l_Key > 1 ? BillingData.Row("AccountServicePosition", "AccountServicePositionKey", l_Key) : null;
                    if (l_Stored != null && l_DoNotUse && !l_InBilling)
                    {
                        BillingData.Delete(l_Stored);
                    }
                    else if (l_Stored != null || !l_DoNotUse)
                    {
                        AccountServicePosition l_Position = new AccountServicePosition
                        {
                            AccountServicePositionKey = l_Key,
                            AccountServiceKey = AccountServiceKey,
                            Position = Converter.CastToInt(l_Entry["gcPosition"]),
                            StartDateTime = Convert.ToDateTime(l_Entry["gcStartDate"]),
                            StopDateTime = Convert.ToDateTime(l_Entry["gcStopDate"]),
                            WinterAverage = Converter.CastToDouble(l_Entry["gcWinterAverage"]),
                            IsSubtractive = (bool)l_Entry["gcSubtractive"],
                            HideReadingsOnBill = (bool)l_Entry["gcHideReading"],
                            IncludeUsageHistoryInBillOutput = (bool)l_Entry["gcIncludeReading"],
                            UseForDaysBetweenReadings = (bool)l_Entry["gcUseForDays"],
                            IsGraphable = (bool)l_Entry["gcGraphable"],
                        };
                        l_Position.Address.AddressKey = Converter.CastToInt(l_Entry["gcAddressKey"]);
                        if (l_Stored != null) l_Position.Write(l_Stored);
                        else l_Position.Insert();
                    }
                }
                WriteUseForDays(p_UseForDaysPosition);
            }
            return Result.Success;
        }

        /// <summary>Writes the stop date of the service.</summary>
        public Result StopAccountService()
        {
            DataRow l_Row = BillingData.Row("AccountService", "AccountServiceKey", AccountServiceKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Account service " + AccountServiceKey + " not found");
            BillingData.Set(l_Row, "StopDateTime", StopDateTime);
            return Result.Success;
        }

        /// <summary>Deletes the service and its positions.</summary>
        public Result RemoveService()
        {
            DataRow l_Row = BillingData.Row("AccountService", "AccountServiceKey", AccountServiceKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Account service " + AccountServiceKey + " not found");
            lock (BillingData.SyncRoot)
            {
                foreach (DataRow l_Position in BillingData.Rows("AccountServicePosition", "AccountServiceKey", AccountServiceKey)) BillingData.Delete(l_Position);
                BillingData.Delete(l_Row);
            }
            return Result.Success;
        }

        /// <summary>Empties the component.</summary>
        public Result Clear()
        {
            AccountServiceKey = 0;
            AccountKey = 0;
            StartDateTime = StopDateTime = DateTime.MinValue;
            ServiceField1Value = ServiceField2Value = ServiceField3Value = 0;
            AccountServicePositions.Clear();
            return Result.Success;
        }

        /// <summary>Writes the service's own values to its row.</summary>
        internal void Write(DataRow p_Row)
        {
            BillingData.Set(p_Row, "StartDateTime", StartDateTime);
            BillingData.Set(p_Row, "StopDateTime", StopDateTime);
            BillingData.Set(p_Row, "StatusCode", Status.Code);
            BillingData.Set(p_Row, "ServiceClass1Code", ServiceClass1.Code);
            BillingData.Set(p_Row, "AreaCode", Area.Code);
            BillingData.Set(p_Row, "ServiceField1Value", ServiceField1Value);
            BillingData.Set(p_Row, "ServiceField2Value", ServiceField2Value);
            BillingData.Set(p_Row, "ServiceField3Value", ServiceField3Value);
        }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("AccountService", "AccountServiceKey", AccountServiceKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Account service " + AccountServiceKey + " not found");
            AccountKey = BillingData.Int(l_Row, "AccountKey");
            Account.AccountKey = AccountKey;
            Account.LoadByKey();
            StartDateTime = BillingData.Date(l_Row, "StartDateTime");
            StopDateTime = BillingData.Date(l_Row, "StopDateTime");
            Status.Read(BillingData.Str(l_Row, "StatusCode"));
            ServiceClass1.Read(BillingData.Str(l_Row, "ServiceClass1Code"));
            Area.Read(BillingData.Str(l_Row, "AreaCode"));
            ServiceField1Value = BillingData.Dbl(l_Row, "ServiceField1Value");
            ServiceField2Value = BillingData.Dbl(l_Row, "ServiceField2Value");
            ServiceField3Value = BillingData.Dbl(l_Row, "ServiceField3Value");
            ((AccountServicePositionCollection)AccountServicePositions).LoadForService(AccountServiceKey);
            AddressService.AddressServiceKey = BillingData.Int(l_Row, "AddressServiceKey");
            Result l_Result = AddressService.AddressServiceKey > 1 ? AddressService.LoadByKey() : Result.Success;
            ServiceOptions.ServiceOptionsKey = BillingData.Int(l_Row, "ServiceOptionsKey");
            return l_Result + ServiceOptions.LoadByKey();
        }
    }

    public interface IAddressService
    {
        int AddressServiceKey { get; set; }
        DateTime FixedChargeFromDate { get; }
        DateTime FixedChargeToDate { get; }
        Result LoadByKey();
    }

    /// <summary>A service defined at an address, with the period its fixed charge was last billed.</summary>
    public class AddressService : IAddressService
    {
        public int AddressServiceKey { get; set; }
        public DateTime FixedChargeFromDate { get; private set; }
        public DateTime FixedChargeToDate { get; private set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("AddressService", "AddressServiceKey", AddressServiceKey);
            if (l_Row == null) return Result.NoDataFound;
            FixedChargeFromDate = BillingData.Date(l_Row, "FixedChargeFromDate");
            FixedChargeToDate = BillingData.Date(l_Row, "FixedChargeToDate");
            return Result.Success;
        }
    }
}
