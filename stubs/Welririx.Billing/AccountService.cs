// Stand-in for the business tier's account service and address service components
// (Welririx.Billing), over the in-memory data.
namespace Welririx.Billing
{
    using System;
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.Data;

    public interface IAccountService : IComponent
    {
        int AccountServiceKey { get; set; }
        IAccountService AccountService { get; }
        IServiceOptions ServiceOptions { get; }
        IAddressService AddressService { get; }
        IAccount Account { get; }
        DateTime StartDateTime { get; set; }
        DateTime StopDateTime { get; set; }
        DateTime StatusDateTime { get; set; }
        ServiceStatus Status { get; }
        ServiceClass ServiceClass1 { get; }
        ServiceClass ServiceClass2 { get; }
        ServiceArea Area { get; }
        double ServiceField1Value { get; set; }
        double ServiceField2Value { get; set; }
        double ServiceField3Value { get; set; }
        double ConsumptionPercentage { get; set; }
        double ImperviousPercentage { get; set; }
        DateTime SuspendFromDate { get; set; }
        DateTime SuspendToDate { get; set; }
        string Comments { get; set; }
        double WinterAverage { get; set; }
        DateTime WinterAvgCalculationDate { get; set; }
        double AACMonthlyAverage { get; set; }
        DateTime AACCalculationDate { get; set; }
        IAccountServicePositionCollection AccountServicePositions { get; }
        AccountQuantityFieldCollection AccountQuantityFields { get; }
        AccountGarbageFieldCollection AccountGarbageFields { get; }
        LineItemCollection LineItems { get; }
        Result LoadByKey();
        Result Clear();
        Result SetClean();
        Result GetActiveAccountService(int p_AccountKey, int p_ServiceDefinitionKey);
        Result CreateAccountService(IAccountServicePosition p_UseForDaysPosition);
        Result IsServiceInBillingProcess(ref bool p_InBillingProcess);
        Result MaintainAccountService(DataTable p_Positions, IAccountServicePosition p_UseForDaysPosition);
        Result ManageAccountService(bool p_Suspend, bool p_UpdateAddressService, string p_Scenario, bool p_ChangedSuspendFrom, bool p_ChangedSuspendTo,
            DateTime p_OldSuspendFrom, DateTime p_OldSuspendTo, string p_Comments, ref decimal p_AdjustmentAmount, IAccountTWFieldCollection p_TradeWasteFields, bool p_ReversedCredit);
        Result StopAccountService();
        Result RemoveService();
        Result RemoveAccountService();
    }

    public class AccountService : Component, IAccountService
    {
        /// <summary>Result code of a removal refused because the service has activity.</summary>
        public const long HasActivity = 6012;

        public AccountService()
        {
            ServiceOptions = new ServiceOptions();
            AddressService = new AddressService();
            Status = new ServiceStatus();
            ServiceClass1 = new ServiceClass();
            ServiceClass2 = new ServiceClass();
            Area = new ServiceArea();
            AccountServicePositions = new AccountServicePositionCollection();
            AccountQuantityFields = new AccountQuantityFieldCollection();
            AccountGarbageFields = new AccountGarbageFieldCollection();
            LineItems = new LineItemCollection();
            Account = new Account();
            Comments = "";
        }

        public int AccountServiceKey { get; set; }
        public int AccountKey { get; set; }

        IAccountService IAccountService.AccountService
        {
            get { return this; }
        }

        public IAccount Account { get; private set; }
        public IServiceOptions ServiceOptions { get; private set; }
        public IAddressService AddressService { get; private set; }
        public DateTime StartDateTime { get; set; }
        public DateTime StopDateTime { get; set; }
        public DateTime StatusDateTime { get; set; }
        public ServiceStatus Status { get; private set; }
        public ServiceClass ServiceClass1 { get; private set; }
        public ServiceClass ServiceClass2 { get; private set; }
        public ServiceArea Area { get; private set; }
        public double ServiceField1Value { get; set; }
        public double ServiceField2Value { get; set; }
        public double ServiceField3Value { get; set; }
        public double ConsumptionPercentage { get; set; }
        public double ImperviousPercentage { get; set; }
        public DateTime SuspendFromDate { get; set; }
        public DateTime SuspendToDate { get; set; }
        public string Comments { get; set; }
        public double WinterAverage { get; set; }
        public DateTime WinterAvgCalculationDate { get; set; }
        public double AACMonthlyAverage { get; set; }
        public DateTime AACCalculationDate { get; set; }
        public IAccountServicePositionCollection AccountServicePositions { get; private set; }
        public AccountQuantityFieldCollection AccountQuantityFields { get; private set; }
        public AccountGarbageFieldCollection AccountGarbageFields { get; private set; }
        public LineItemCollection LineItems { get; private set; }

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
                Insert();
                foreach (AccountServicePosition l_Position in AccountServicePositions)
                {
                    l_Position.AccountServiceKey = AccountServiceKey;
                    l_Position.Insert();
                }
                WriteUseForDays(p_UseForDaysPosition);
            }
            return Result.Success;
        }

        private void Insert()
        {
            DataRow l_Row = BillingData.NewRow("AccountService", "AccountServiceKey");
            AccountServiceKey = BillingData.Int(l_Row, "AccountServiceKey");
            AccountKey = Account.AccountKey;
            BillingData.Set(l_Row, "AccountKey", AccountKey);
            BillingData.Set(l_Row, "ServiceOptionsKey", ServiceOptions.ServiceOptionsKey);
            BillingData.Set(l_Row, "AddressServiceKey", AddressService.AddressServiceKey);
            Write(l_Row);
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
                        AccountServicePosition l_Position = new AccountServicePosition();
                        if (l_Stored != null) l_Position.Read(l_Stored);
                        l_Position.AccountServicePositionKey = l_Key;
                        l_Position.AccountServiceKey = AccountServiceKey;
                        l_Position.Position = Converter.CastToInt(l_Entry["gcPosition"]);
                        l_Position.StartDateTime = Convert.ToDateTime(l_Entry["gcStartDate"]);
                        l_Position.StopDateTime = Convert.ToDateTime(l_Entry["gcStopDate"]);
                        l_Position.WinterAverage = Converter.CastToDouble(l_Entry["gcWinterAverage"]);
                        l_Position.IsSubtractive = (bool)l_Entry["gcSubtractive"];
                        l_Position.HideReadingsOnBill = (bool)l_Entry["gcHideReading"];
                        l_Position.IncludeUsageHistoryInBillOutput = (bool)l_Entry["gcIncludeReading"];
                        l_Position.UseForDaysBetweenReadings = (bool)l_Entry["gcUseForDays"];
                        l_Position.IsGraphable = (bool)l_Entry["gcGraphable"];
                        l_Position.Address.AddressKey = Converter.CastToInt(l_Entry["gcAddressKey"]);
                        if (l_Stored != null) l_Position.Write(l_Stored);
                        else l_Position.Insert();
                    }
                }
                WriteUseForDays(p_UseForDaysPosition);
            }
            return Result.Success;
        }

        /// <summary>
        /// Saves the service with its positions, quantities, garbage amounts and trade waste types;
        /// a new service (key 1 or less) is added; asked to, its address service is saved too. A
        /// suspension changed on the page gives an adjustment: the daily charge of the options for
        /// each day suspended (a credit), and, when the credit of the old range is reversed, for each
        /// day of the old range.
        /// </summary>
        public Result ManageAccountService(bool p_Suspend, bool p_UpdateAddressService, string p_Scenario, bool p_ChangedSuspendFrom, bool p_ChangedSuspendTo,
            DateTime p_OldSuspendFrom, DateTime p_OldSuspendTo, string p_Comments, ref decimal p_AdjustmentAmount, IAccountTWFieldCollection p_TradeWasteFields, bool p_ReversedCredit)
        {
            lock (BillingData.SyncRoot)
            {
                DataRow l_Row = BillingData.Row("AccountService", "AccountServiceKey", AccountServiceKey);
                if (l_Row == null) Insert();
                else Write(l_Row);
                l_Row = BillingData.Row("AccountService", "AccountServiceKey", AccountServiceKey);
                if (!string.IsNullOrEmpty(p_Comments)) BillingData.Set(l_Row, "Comments", p_Comments);
                foreach (AccountServicePosition l_Position in AccountServicePositions)
                {
                    l_Position.AccountServiceKey = AccountServiceKey;
                    if (BillingData.Row("AccountServicePosition", "AccountServicePositionKey", l_Position.AccountServicePositionKey) == null) l_Position.Insert();
                    else l_Position.Update();
                }
                AccountQuantityFields.Save(AccountServiceKey);
                AccountGarbageFields.Save(AccountServiceKey);
                if (p_TradeWasteFields != null)
                {
                    foreach (IAccountTWField l_Field in p_TradeWasteFields)
                    {
                        l_Field.AccountService.AccountServiceKey = AccountServiceKey;
                        l_Field.Update();
                    }
                }
                if (p_UpdateAddressService && AddressService.AddressServiceKey > 1) ((AddressService)AddressService).Save();
                if (p_Suspend && (p_ChangedSuspendFrom || p_ChangedSuspendTo))
                {
                    decimal l_Daily = (decimal)BillingData.Dbl(BillingData.Row("ServiceOptions", "ServiceOptionsKey", ServiceOptions.ServiceOptionsKey), "DailyCharge");
                    p_AdjustmentAmount = -Days(SuspendFromDate, SuspendToDate) * l_Daily;
                    if (p_ReversedCredit) p_AdjustmentAmount += Days(p_OldSuspendFrom, p_OldSuspendTo) * l_Daily;
                }
            }
            return Result.Success;
        }

        private static int Days(DateTime p_From, DateTime p_To)
        {
            return p_From == DateTime.MinValue || p_To < p_From ? 0 : (p_To.Date - p_From.Date).Days + 1;
        }

        /// <summary>Writes the service's own values to its row.</summary>
        internal void Write(DataRow p_Row)
        {
            BillingData.Set(p_Row, "ServiceOptionsKey", ServiceOptions.ServiceOptionsKey);
            BillingData.Set(p_Row, "StartDateTime", StartDateTime);
            BillingData.Set(p_Row, "StopDateTime", StopDateTime);
            BillingData.Set(p_Row, "StatusDateTime", StatusDateTime);
            BillingData.Set(p_Row, "StatusCode", Status.Code);
            BillingData.Set(p_Row, "ServiceClass1Code", ServiceClass1.Code);
            BillingData.Set(p_Row, "ServiceClass2Code", ServiceClass2.Code);
            BillingData.Set(p_Row, "AreaCode", Area.Code);
            BillingData.Set(p_Row, "ServiceField1Value", ServiceField1Value);
            BillingData.Set(p_Row, "ServiceField2Value", ServiceField2Value);
            BillingData.Set(p_Row, "ServiceField3Value", ServiceField3Value);
            BillingData.Set(p_Row, "ConsumptionPercentage", ConsumptionPercentage);
            BillingData.Set(p_Row, "ImperviousPercentage", ImperviousPercentage);
            BillingData.Set(p_Row, "SuspendFromDate", SuspendFromDate);
            BillingData.Set(p_Row, "SuspendToDate", SuspendToDate);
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

        /// <summary>Deletes the service unless it has account activity (code 6012).</summary>
        public Result RemoveAccountService()
        {
            if (BillingData.Rows("AccountActivity", "AccountServiceKey", AccountServiceKey).Any())
            {
                return new Result(this, HasActivity, ResultSeverity.Error, "The service has account activity");
            }
            return RemoveService();
        }

        /// <summary>Empties the component.</summary>
        public Result Clear()
        {
            AccountServiceKey = 0;
            AccountKey = 0;
            StartDateTime = StopDateTime = StatusDateTime = SuspendFromDate = SuspendToDate = DateTime.MinValue;
            ServiceField1Value = ServiceField2Value = ServiceField3Value = ConsumptionPercentage = ImperviousPercentage = 0;
            Comments = "";
            AccountServicePositions.Clear();
            AccountQuantityFields.Clear();
            AccountGarbageFields.Clear();
            return Result.Success;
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
            StatusDateTime = BillingData.Date(l_Row, "StatusDateTime");
            Status.Read(BillingData.Str(l_Row, "StatusCode"));
            ServiceClass1.Read(BillingData.Str(l_Row, "ServiceClass1Code"));
            ServiceClass2.Read(BillingData.Str(l_Row, "ServiceClass2Code"));
            Area.Read(BillingData.Str(l_Row, "AreaCode"));
            ServiceField1Value = BillingData.Dbl(l_Row, "ServiceField1Value");
            ServiceField2Value = BillingData.Dbl(l_Row, "ServiceField2Value");
            ServiceField3Value = BillingData.Dbl(l_Row, "ServiceField3Value");
            ConsumptionPercentage = BillingData.Dbl(l_Row, "ConsumptionPercentage");
            ImperviousPercentage = BillingData.Dbl(l_Row, "ImperviousPercentage");
            SuspendFromDate = BillingData.Date(l_Row, "SuspendFromDate");
            SuspendToDate = BillingData.Date(l_Row, "SuspendToDate");
            Comments = BillingData.Str(l_Row, "Comments");
            WinterAverage = BillingData.Dbl(l_Row, "WinterAverage");
            WinterAvgCalculationDate = BillingData.Date(l_Row, "WinterAvgCalculationDate");
            AACMonthlyAverage = BillingData.Dbl(l_Row, "AACMonthlyAverage");
            AACCalculationDate = BillingData.Date(l_Row, "AACCalculationDate");
            ((AccountServicePositionCollection)AccountServicePositions).LoadForService(AccountServiceKey, this);
            AccountQuantityFields.LoadForService(AccountServiceKey);
            AccountGarbageFields.LoadForService(AccountServiceKey);
            LineItems.LoadForService(AccountServiceKey);
            AddressService.AddressServiceKey = BillingData.Int(l_Row, "AddressServiceKey");
            Result l_Result = AddressService.AddressServiceKey > 1 ? AddressService.LoadByKey() : Result.Success;
            ServiceOptions.ServiceOptionsKey = BillingData.Int(l_Row, "ServiceOptionsKey");
            return l_Result + ServiceOptions.LoadByKey();
        }
    }

    /// <summary>The line items billed for a service.</summary>
    public class LineItemCollection : ComponentCollection<int>
    {
        internal void LoadForService(int p_AccountServiceKey)
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("LineItem", "AccountServiceKey", p_AccountServiceKey).Select(r => BillingData.Int(r, "LineItemKey")));
        }
    }

    public interface IAddressService : IComponent
    {
        int AddressServiceKey { get; set; }
        DateTime FixedChargeFromDate { get; }
        DateTime FixedChargeToDate { get; }
        IServiceOptions ServiceOptions { get; }
        ServiceClass ServiceClass1 { get; }
        ServiceClass ServiceClass2 { get; }
        double ConsumptionPercentage { get; set; }
        double ImperviousPercentage { get; set; }
        double ServiceField1Value { get; set; }
        double ServiceField2Value { get; set; }
        double ServiceField3Value { get; set; }
        AddressServicePositionCollection AddressServicePositions { get; }
        AddressQuantityFieldCollection AddressQuantityFields { get; }
        AddressGarbageFieldCollection AddressGarbageFields { get; }
        Result LoadByKey();
    }

    /// <summary>A service defined at an address: its options, the values and positions a new account service takes from it, and the period its fixed charge was last billed.</summary>
    public class AddressService : Component, IAddressService
    {
        public AddressService()
        {
            ServiceOptions = new ServiceOptions();
            ServiceClass1 = new ServiceClass();
            ServiceClass2 = new ServiceClass();
            AddressServicePositions = new AddressServicePositionCollection();
            AddressQuantityFields = new AddressQuantityFieldCollection();
            AddressGarbageFields = new AddressGarbageFieldCollection();
        }

        public int AddressServiceKey { get; set; }
        public int AddressKey { get; private set; }
        public DateTime FixedChargeFromDate { get; private set; }
        public DateTime FixedChargeToDate { get; private set; }
        public IServiceOptions ServiceOptions { get; private set; }
        public ServiceClass ServiceClass1 { get; private set; }
        public ServiceClass ServiceClass2 { get; private set; }
        public double ConsumptionPercentage { get; set; }
        public double ImperviousPercentage { get; set; }
        public double ServiceField1Value { get; set; }
        public double ServiceField2Value { get; set; }
        public double ServiceField3Value { get; set; }
        public AddressServicePositionCollection AddressServicePositions { get; private set; }
        public AddressQuantityFieldCollection AddressQuantityFields { get; private set; }
        public AddressGarbageFieldCollection AddressGarbageFields { get; private set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("AddressService", "AddressServiceKey", AddressServiceKey);
            if (l_Row == null) return Result.NoDataFound;
            AddressKey = BillingData.Int(l_Row, "AddressKey");
            FixedChargeFromDate = BillingData.Date(l_Row, "FixedChargeFromDate");
            FixedChargeToDate = BillingData.Date(l_Row, "FixedChargeToDate");
            ServiceClass1.Read(BillingData.Str(l_Row, "ServiceClass1Code"));
            ServiceClass2.Read(BillingData.Str(l_Row, "ServiceClass2Code"));
            ConsumptionPercentage = BillingData.Dbl(l_Row, "ConsumptionPercentage");
            ImperviousPercentage = BillingData.Dbl(l_Row, "ImperviousPercentage");
            ServiceField1Value = BillingData.Dbl(l_Row, "ServiceField1Value");
            ServiceField2Value = BillingData.Dbl(l_Row, "ServiceField2Value");
            ServiceField3Value = BillingData.Dbl(l_Row, "ServiceField3Value");
            AddressServicePositions.LoadForAddressService(AddressServiceKey);
            AddressQuantityFields.LoadForAddressService(AddressServiceKey);
            AddressGarbageFields.LoadForAddressService(AddressServiceKey);
            ServiceOptions.ServiceOptionsKey = BillingData.Int(l_Row, "ServiceOptionsKey");
            return ServiceOptions.LoadByKey();
        }

        /// <summary>Writes the values an account service's page may have copied onto the address service.</summary>
        internal void Save()
        {
            DataRow l_Row = BillingData.Row("AddressService", "AddressServiceKey", AddressServiceKey);
            BillingData.Set(l_Row, "ServiceClass1Code", ServiceClass1.Code);
            BillingData.Set(l_Row, "ServiceClass2Code", ServiceClass2.Code);
            BillingData.Set(l_Row, "ConsumptionPercentage", ConsumptionPercentage);
            BillingData.Set(l_Row, "ImperviousPercentage", ImperviousPercentage);
            BillingData.Set(l_Row, "ServiceField1Value", ServiceField1Value);
            BillingData.Set(l_Row, "ServiceField2Value", ServiceField2Value);
            BillingData.Set(l_Row, "ServiceField3Value", ServiceField3Value);
            foreach (AddressServicePosition l_Position in AddressServicePositions)
            {
                BillingData.Set(BillingData.Row("AddressServicePosition", "AddressServicePositionKey", l_Position.AddressServicePositionKey), "ConsumptionPercentage", l_Position.ConsumptionPercentage);
            }
            AddressQuantityFields.Save(AddressServiceKey);
            AddressGarbageFields.Save(AddressServiceKey);
        }
    }
}
