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

    public interface IServiceOptions
    {
        int ServiceOptionsKey { get; set; }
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
        }

        public int ServiceOptionsKey { get; set; }
        public ServiceDefinitionAssetType AssetType { get; set; }
        public IServiceDefinition ServiceDefinition { get; private set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("ServiceOptions", "ServiceOptionsKey", ServiceOptionsKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Service options " + ServiceOptionsKey + " not found");
            AssetType = BillingData.Enum<ServiceDefinitionAssetType>(l_Row, "AssetType");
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
