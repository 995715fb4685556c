// Stand-in for the business tier's lookups the manage account services page checks against
// (Welririx.Billing): allowed service field values, the average annual consumption setup, account
// activity and line item rates of a service, the services defined at an address, and active
// duplicates of a service; over the in-memory data.
namespace Welririx.Billing
{
    using System.Collections;
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.Data;

    public interface IServiceFieldValue
    {
        double Value { get; }
    }

    public class ServiceFieldValue : Component, IServiceFieldValue
    {
        public double Value { get; internal set; }
    }

    public interface IServiceFieldValueCollection : IEnumerable
    {
        int ServiceField { get; set; }
        Result Load();
    }

    /// <summary>The values allowed for a service field.</summary>
    public class ServiceFieldValueCollection : ComponentCollection<IServiceFieldValue>, IServiceFieldValueCollection
    {
        public int ServiceField { get; set; }

        public Result Load()
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("ServiceFieldValue", "ServiceFieldKey", ServiceField).Select(r => (IServiceFieldValue)new ServiceFieldValue { Value = BillingData.Dbl(r, "Value") }));
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }

    public interface IAvgAnnualConsumptionSetup : IComponent
    {
        double DiscountPercentage { get; }
    }

    public class AvgAnnualConsumptionSetup : Component, IAvgAnnualConsumptionSetup
    {
        public double DiscountPercentage { get; internal set; }
    }

    public interface IAvgAnnualConsumptionSetupCollection
    {
        int Count { get; }
        IAvgAnnualConsumptionSetup this[int p_Index] { get; }
        Result Load();
    }

    public class AvgAnnualConsumptionSetupCollection : ComponentCollection<IAvgAnnualConsumptionSetup>, IAvgAnnualConsumptionSetupCollection
    {
        public Result Load()
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("AvgAnnualConsumptionSetup").Select(r => (IAvgAnnualConsumptionSetup)new AvgAnnualConsumptionSetup { DiscountPercentage = BillingData.Dbl(r, "DiscountPercentage") }));
            return Result.Success;
        }
    }

    public interface IAccountActivity
    {
        IAccountService AccountService { get; }
    }

    public class AccountActivity : Component, IAccountActivity
    {
        public AccountActivity() { AccountService = new AccountService(); }
        public IAccountService AccountService { get; private set; }
    }

    public interface IAccountActivityCollection
    {
        int AccountService { get; set; }
        int Count { get; }
        Result Load();
        Result Load(object p_Select, DBOperativeCollection p_Where);
    }

    /// <summary>The account activity (charges, payments) of a service.</summary>
    public class AccountActivityCollection : ComponentCollection<IAccountActivity>, IAccountActivityCollection
    {
        public int AccountService { get; set; }

        public Result Load()
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("AccountActivity", "AccountServiceKey", AccountService).Select(Read));
            return Result.Success;
        }

        public Result Load(object p_Select, DBOperativeCollection p_Where)
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("AccountActivity").Select(Read).Where(a => p_Where == null || p_Where.Meets(a)));
            return Result.Success;
        }

        private static IAccountActivity Read(DataRow p_Row)
        {
            AccountActivity l_Activity = new AccountActivity();
            l_Activity.AccountService.AccountServiceKey = BillingData.Int(p_Row, "AccountServiceKey");
            return l_Activity;
        }
    }

    public interface ILineItemRateCollection
    {
        int AccountService { get; set; }
        int Count { get; }
        Result Load();
    }

    /// <summary>The rates set for the line items of a service.</summary>
    public class LineItemRateCollection : ComponentCollection<int>, ILineItemRateCollection
    {
        public int AccountService { get; set; }

        public Result Load()
        {
            Items.Clear();
            Items.AddRange(BillingData.Rows("LineItemRate", "AccountServiceKey", AccountService).Select(r => BillingData.Int(r, "LineItemRateKey")));
            return Result.Success;
        }
    }

    public interface IAddressServiceCollection
    {
        Result GetServices(int p_AddressKey, bool p_Occupant, ref DataTable p_Services);
    }

    /// <summary>The services defined at an address, as rows of the definitions popup.</summary>
    public class AddressServiceCollection : IAddressServiceCollection
    {
        public Result GetServices(int p_AddressKey, bool p_Occupant, ref DataTable p_Services)
        {
            foreach (DataRow l_Row in BillingData.Rows("AddressService", "AddressKey", p_AddressKey))
            {
                AddressService l_Service = new AddressService { AddressServiceKey = BillingData.Int(l_Row, "AddressServiceKey") };
                if (!l_Service.LoadByKey().IsSuccess) continue;
                DataRow l_Entry = p_Services.NewRow();
                l_Entry["gcAddressServiceKey"] = l_Service.AddressServiceKey;
                l_Entry["gcAddressKey"] = p_AddressKey;
                l_Entry["gcServiceOptionsKey"] = l_Service.ServiceOptions.ServiceOptionsKey;
                l_Entry["gcServiceCategory"] = l_Service.ServiceOptions.ServiceDefinition.ServiceCategory.ToString();
                l_Entry["gcService"] = l_Service.ServiceOptions.ServiceDefinition.Service + " - " + l_Service.ServiceOptions.ServiceDefinition.Description;
                if (p_Services.Columns.Contains("gcDistrict")) l_Entry["gcDistrict"] = l_Service.ServiceOptions.ServiceDistrict.Code;
                if (p_Services.Columns.Contains("gcAccountClass")) l_Entry["gcAccountClass"] = l_Service.ServiceOptions.Class.Code;
                p_Services.Rows.Add(l_Entry);
            }
            return p_Services.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }
}
