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
        AccountServicePositionCollection AccountServicePositions { get; }
        Result LoadByKey();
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
        }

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
        public AccountServicePositionCollection AccountServicePositions { get; private set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("AccountService", "AccountServiceKey", AccountServiceKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Account service " + AccountServiceKey + " not found");
            AccountKey = BillingData.Int(l_Row, "AccountKey");
            StartDateTime = BillingData.Date(l_Row, "StartDateTime");
            StopDateTime = BillingData.Date(l_Row, "StopDateTime");
            Status.Read(BillingData.Str(l_Row, "StatusCode"));
            ServiceClass1.Read(BillingData.Str(l_Row, "ServiceClass1Code"));
            Area.Read(BillingData.Str(l_Row, "AreaCode"));
            ServiceField1Value = BillingData.Dbl(l_Row, "ServiceField1Value");
            ServiceField2Value = BillingData.Dbl(l_Row, "ServiceField2Value");
            ServiceField3Value = BillingData.Dbl(l_Row, "ServiceField3Value");
            AccountServicePositions.LoadForService(AccountServiceKey);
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
