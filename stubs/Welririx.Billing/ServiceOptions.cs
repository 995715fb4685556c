// Stand-in for the business tier's service options and service definition components (Welririx.Billing).
namespace Welririx.Billing
{
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Core.Data;

    /// <summary>
    /// What a service is measured or counted by; one kind has one value. Meters have the asset type
    /// number of the location history (positions are kept for them); values of 1 or less have no meter.
    /// </summary>
    public enum ServiceDefinitionAssetType
    {
        TradeWasteInWeight = -4,
        TradeWasteInVolume = -3,
        TradeWasteInBarrel = -2,
        Garbage = -1,
        GarbageContainer = Garbage,
        PropertyService = 0,
        Item = PropertyService,
        NoMeter = 1,
        Water = 22,
        WaterMeter = Water,
        WRKCNT = Water,
        Position = Water,
        Sewer = 23,
        SewerMeter = Sewer,
        Address = Sewer,
        Storm = 88,
        StormWater = Storm,
        StormMeter = Storm,
        Parcel = Storm,
    }

    /// <summary>
    /// The kinds of service definition; one kind has one value: a template whose positions the
    /// user sets (rendered as a template, saved as non-billing), an account-based service, a service.
    /// </summary>
    public enum ServiceDefinitionCategory
    {
        Service = 0,
        Fixed = 1,
        UserDefinedServiceTemplate = Fixed,
        NonBilling = Fixed,
        Account = 2,
        Accounts = Account,
        AccountBased = Account,
    }

    public enum ServiceDefinitionType
    {
        Flat = 0,
        MeteredWater = 1,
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
    public class ServiceField : Component
    {
        public ServiceField()
        {
            Title = "";
        }

        public int ServiceFieldKey { get; set; }
        public string Title { get; set; }
        public double DefaultValue { get; set; }

        /// <summary>Values must be one of the field's allowed values (ServiceFieldValueCollection).</summary>
        public bool IsValidateValue { get; set; }

        internal void Read(DataRow p_Row, int p_Number)
        {
            string l_Prefix = "ServiceField" + p_Number;
            ServiceFieldKey = BillingData.Int(p_Row, l_Prefix + "Key");
            Title = BillingData.Str(p_Row, l_Prefix + "Title");
            DefaultValue = BillingData.Dbl(p_Row, l_Prefix + "DefaultValue");
            IsValidateValue = BillingData.Bool(p_Row, l_Prefix + "IsValidateValue");
        }
    }

    public interface IServiceOptions : IComponent
    {
        int ServiceOptionsKey { get; set; }
        ServiceDefinitionAssetType AssetType { get; set; }
        IServiceDefinition ServiceDefinition { get; }
        ServiceField ServiceField1 { get; }
        ServiceField ServiceField2 { get; }
        ServiceField ServiceField3 { get; }
        bool IsFixedChargeInAdvance { get; }
        bool IsProratedWhenServiceStarts { get; }
        bool IsProratedWhenServiceStops { get; }
        BillingFrequency Frequency { get; }
        string AssetTypeDescription { get; }
        ServiceDefinitionType ServiceType { get; }
        bool IsBillImperviousAreaOnly { get; }
        bool IsTradeWaste { get; }
        bool IsWinterAveraging { get; }
        double TradeWasteMax { get; }
        ServiceCode ServiceDistrict { get; }
        ServiceCode Class { get; }
        ServiceClass ServiceClass1 { get; }
        ServiceClass ServiceClass2 { get; }
        double ConsumptionPercentage { get; }
        double ImperviousPercentage { get; }
        Result LoadByKey();
    }

    public interface IServiceDefinition : IComponent
    {
        int ServiceDefinitionKey { get; set; }
        string Service { get; set; }
        string Description { get; set; }
        ServiceDefinitionCategory ServiceCategory { get; }
        Result LoadByKey();
        Result LoadByID();
    }

    public class ServiceOptions : Component, IServiceOptions
    {
        public ServiceOptions()
        {
            ServiceDefinition = new ServiceDefinition { Owner = this };
            ServiceField1 = new ServiceField();
            ServiceField2 = new ServiceField();
            ServiceField3 = new ServiceField();
            ServiceDistrict = new ServiceCode("ServiceDistrict");
            Class = new ServiceCode("AccountClass");
            ServiceClass1 = new ServiceClass();
            ServiceClass2 = new ServiceClass();
        }

        public int ServiceOptionsKey { get; set; }
        public ServiceDefinitionAssetType AssetType { get; set; }
        public IServiceDefinition ServiceDefinition { get; private set; }
        public ServiceField ServiceField1 { get; private set; }
        public ServiceField ServiceField2 { get; private set; }
        public ServiceField ServiceField3 { get; private set; }
        public bool IsFixedChargeInAdvance { get; private set; }
        public bool IsProratedWhenServiceStarts { get; private set; }
        public bool IsProratedWhenServiceStops { get; private set; }
        public BillingFrequency Frequency { get; private set; }
        public ServiceDefinitionType ServiceType { get; private set; }
        public bool IsBillImperviousAreaOnly { get; private set; }
        public bool IsTradeWaste { get; private set; }
        public bool IsWinterAveraging { get; private set; }
        public double TradeWasteMax { get; private set; }
        public ServiceCode ServiceDistrict { get; private set; }
        public ServiceCode Class { get; private set; }
        public ServiceClass ServiceClass1 { get; private set; }
        public ServiceClass ServiceClass2 { get; private set; }
        public double ConsumptionPercentage { get; private set; }
        public double ImperviousPercentage { get; private set; }

        public string AssetTypeDescription
        {
            get { return (int)AssetType > 1 ? AssetType + " meter" : "No meter"; }
        }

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
            ServiceField1.Read(p_Row, 1);
            ServiceField2.Read(p_Row, 2);
            ServiceField3.Read(p_Row, 3);
            IsFixedChargeInAdvance = BillingData.Bool(p_Row, "IsFixedChargeInAdvance");
            IsProratedWhenServiceStarts = BillingData.Bool(p_Row, "IsProratedWhenServiceStarts");
            IsProratedWhenServiceStops = BillingData.Bool(p_Row, "IsProratedWhenServiceStops");
            Frequency = BillingData.Enum<BillingFrequency>(p_Row, "Frequency");
            ServiceType = BillingData.Enum<ServiceDefinitionType>(p_Row, "ServiceType");
            IsBillImperviousAreaOnly = BillingData.Bool(p_Row, "IsBillImperviousAreaOnly");
            IsTradeWaste = BillingData.Bool(p_Row, "IsTradeWaste");
            IsWinterAveraging = BillingData.Bool(p_Row, "IsWinterAveraging");
            TradeWasteMax = BillingData.Dbl(p_Row, "TradeWasteMax");
            ServiceDistrict.Read(BillingData.Str(p_Row, "ServiceDistrictCode"));
            Class.Read(BillingData.Str(p_Row, "ClassCode"));
            ServiceClass1.Read(BillingData.Str(p_Row, "ServiceClass1Code"));
            ServiceClass2.Read(BillingData.Str(p_Row, "ServiceClass2Code"));
            ConsumptionPercentage = BillingData.Dbl(p_Row, "ConsumptionPercentage");
            ImperviousPercentage = BillingData.Dbl(p_Row, "ImperviousPercentage");
        }
    }

    public class ServiceDefinition : Component, IServiceDefinition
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
        public ServiceDefinitionCategory ServiceCategory { get; private set; }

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
            ServiceCategory = BillingData.Enum<ServiceDefinitionCategory>(p_Row, "ServiceCategory");
        }
    }
}
