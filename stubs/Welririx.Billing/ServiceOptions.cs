// Stand-in for the business tier's service options and service definition components (Welririx.Billing).
namespace Welririx.Billing
{
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    /// <summary>The kind of asset (meter) a service is measured by; one kind has one value.</summary>
    public enum ServiceDefinitionAssetType
    {
        None = 0,
        Water = 1,
        Sewer = 2,
        Storm = 3,
        StormWater = Storm,
    }

    /// <summary>How often a service is billed; the value is its one-letter code.</summary>
    public enum BillingFrequency
    {
        None = ' ',
        Monthly = 'M',
        Quarterly = 'Q',
        Annually = 'A',
    }

    /// <summary>A custom field of a service: shown where it has a title.</summary>
    public class ServiceField
    {
        public ServiceField()
        {
            Title = "";
        }

        public string Title { get; set; }
    }

    public interface IServiceOptions
    {
        int ServiceOptionsKey { get; set; }
        ServiceField ServiceField1 { get; }
        ServiceField ServiceField2 { get; }
        ServiceField ServiceField3 { get; }
        bool IsFixedChargeInAdvance { get; }
        bool IsProratedWhenServiceStarts { get; }
        bool IsProratedWhenServiceStops { get; }
        BillingFrequency Frequency { get; }
        ServiceDefinitionAssetType AssetType { get; set; }
        IServiceDefinition ServiceDefinition { get; }
        Result LoadByKey();
    }

    public interface IServiceDefinition
    {
        int ServiceDefinitionKey { get; set; }
        string Service { get; }
        string Description { get; }
        Result LoadByKey();
    }

    public class ServiceOptions : IServiceOptions
    {
        public ServiceOptions()
        {
            ServiceDefinition = new ServiceDefinition();
            ServiceField1 = new ServiceField();
            ServiceField2 = new ServiceField();
            ServiceField3 = new ServiceField();
        }

        public ServiceField ServiceField1 { get; private set; }
        public ServiceField ServiceField2 { get; private set; }
        public ServiceField ServiceField3 { get; private set; }
        public bool IsFixedChargeInAdvance { get; private set; }
        public bool IsProratedWhenServiceStarts { get; private set; }
        public bool IsProratedWhenServiceStops { get; private set; }
        public BillingFrequency Frequency { get; private set; }

        public int ServiceOptionsKey { get; set; }
        public ServiceDefinitionAssetType AssetType { get; set; }
        public IServiceDefinition ServiceDefinition { get; private set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("ServiceOptions", "ServiceOptionsKey", ServiceOptionsKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Service options " + ServiceOptionsKey + " not found");
            AssetType = BillingData.Enum<ServiceDefinitionAssetType>(l_Row, "AssetType");
            ServiceField1.Title = BillingData.Str(l_Row, "ServiceField1Title");
            ServiceField2.Title = BillingData.Str(l_Row, "ServiceField2Title");
            ServiceField3.Title = BillingData.Str(l_Row, "ServiceField3Title");
            IsFixedChargeInAdvance = BillingData.Bool(l_Row, "IsFixedChargeInAdvance");
            IsProratedWhenServiceStarts = BillingData.Bool(l_Row, "IsProratedWhenServiceStarts");
            IsProratedWhenServiceStops = BillingData.Bool(l_Row, "IsProratedWhenServiceStops");
            Frequency = BillingData.Enum<BillingFrequency>(l_Row, "Frequency");
            ServiceDefinition.ServiceDefinitionKey = BillingData.Int(l_Row, "ServiceDefinitionKey");
            return ServiceDefinition.LoadByKey();
        }
    }

    public class ServiceDefinition : IServiceDefinition
    {
        public int ServiceDefinitionKey { get; set; }
        public string Service { get; private set; }
        public string Description { get; private set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("ServiceDefinition", "ServiceDefinitionKey", ServiceDefinitionKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Service definition " + ServiceDefinitionKey + " not found");
            Service = BillingData.Str(l_Row, "Service");
            Description = BillingData.Str(l_Row, "Description");
            return Result.Success;
        }
    }
}
