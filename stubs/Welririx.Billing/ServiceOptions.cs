// Stand-in for the business tier's service options and service definition components (Welririx.Billing).
namespace Welririx.Billing
{
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Data;

    /// <summary>The kind of asset (meter) a service is measured by; one kind has one value.</summary>
    /// <summary>
    /// The kind of asset (meter) a service is measured by; one kind has one value, the asset type
    /// number of the location history (1 or less: no meter).
    /// </summary>
    public enum ServiceDefinitionAssetType
    {
        NoMeter = 1,
        Water = 22,
        WaterMeter = Water,
        Sewer = 23,
        SewerMeter = Sewer,
        Storm = 88,
        StormWater = Storm,
        StormMeter = Storm,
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
        string AssetTypeDescription { get; }
        ServiceDefinitionAssetType AssetType { get; set; }
        IServiceDefinition ServiceDefinition { get; }
        Result LoadByKey();
    }

    public interface IServiceDefinition
    {
        int ServiceDefinitionKey { get; set; }
        string Service { get; set; }
        string Description { get; set; }
        Result LoadByKey();
        Result LoadByID();
    }

    public class ServiceOptions : IServiceOptions
    {
        public ServiceOptions()
        {
            ServiceDefinition = new ServiceDefinition { Owner = this };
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

        public string AssetTypeDescription
        {
            get { return (int)AssetType > 1 ? AssetType + " meter" : "No meter"; }
        }

        public int ServiceOptionsKey { get; set; }
        public ServiceDefinitionAssetType AssetType { get; set; }
        public IServiceDefinition ServiceDefinition { get; private set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("ServiceOptions", "ServiceOptionsKey", ServiceOptionsKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Service options " + ServiceOptionsKey + " not found");
            Read(l_Row);
            ServiceDefinition.ServiceDefinitionKey = BillingData.Int(l_Row, "ServiceDefinitionKey");
            return ServiceDefinition.LoadByKey();
        }

        /// <summary>Takes the options of a definition (its first options row).</summary>
        internal void ReadForDefinition(int p_ServiceDefinitionKey)
        {
            DataRow l_Row = BillingData.Rows("ServiceOptions", "ServiceDefinitionKey", p_ServiceDefinitionKey).FirstOrDefault();
            if (l_Row != null) Read(l_Row);
        }

        private void Read(DataRow p_Row)
        {
            ServiceOptionsKey = BillingData.Int(p_Row, "ServiceOptionsKey");
            AssetType = BillingData.Enum<ServiceDefinitionAssetType>(p_Row, "AssetType");
            ServiceField1.Title = BillingData.Str(p_Row, "ServiceField1Title");
            ServiceField2.Title = BillingData.Str(p_Row, "ServiceField2Title");
            ServiceField3.Title = BillingData.Str(p_Row, "ServiceField3Title");
            IsFixedChargeInAdvance = BillingData.Bool(p_Row, "IsFixedChargeInAdvance");
            IsProratedWhenServiceStarts = BillingData.Bool(p_Row, "IsProratedWhenServiceStarts");
            IsProratedWhenServiceStops = BillingData.Bool(p_Row, "IsProratedWhenServiceStops");
            Frequency = BillingData.Enum<BillingFrequency>(p_Row, "Frequency");
        }
    }

    public class ServiceDefinition : IServiceDefinition
    {
        public ServiceDefinition()
        {
            Service = "";
            Description = "";
        }

        /// <summary>The options this definition belongs to.</summary>
        internal ServiceOptions Owner { get; set; }

        public int ServiceDefinitionKey { get; set; }
        public string Service { get; set; }
        public string Description { get; set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("ServiceDefinition", "ServiceDefinitionKey", ServiceDefinitionKey);
            if (l_Row == null) return new Result(this, 1, ResultSeverity.Error, "Service definition " + ServiceDefinitionKey + " not found");
            Read(l_Row);
            return Result.Success;
        }

        /// <summary>Loads the definition of the service code, with its options.</summary>
        public Result LoadByID()
        {
            DataRow l_Row = BillingData.Rows("ServiceDefinition").FirstOrDefault(r => BillingData.Str(r, "Service") == Service);
            if (l_Row == null) return Result.NoDataFound;
            Read(l_Row);
            if (Owner != null) Owner.ReadForDefinition(ServiceDefinitionKey);
            return Result.Success;
        }

        private void Read(DataRow p_Row)
        {
            ServiceDefinitionKey = BillingData.Int(p_Row, "ServiceDefinitionKey");
            Service = BillingData.Str(p_Row, "Service");
            Description = BillingData.Str(p_Row, "Description");
        }
    }
}
