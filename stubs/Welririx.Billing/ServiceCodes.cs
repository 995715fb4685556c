// Stand-in for the business tier's code tables (Welririx.Billing): service status, class and area,
// each a code with a description, and their collections; read from the data.
namespace Welririx.Billing
{
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Data;

    public class ServiceCode : Welririx.Core.Business.Component
    {
        private readonly string m_Table;

        public ServiceCode(string p_Table)
        {
            m_Table = p_Table;
            Code = "";
            Description = "";
        }

        public string Code { get; set; }
        public string Description { get; set; }

        internal void Read(string p_Code)
        {
            Code = p_Code;
            DataRow l_Row = BillingData.Rows(m_Table).FirstOrDefault(r => BillingData.Str(r, "Code") == p_Code);
            Description = BillingData.Str(l_Row, "Description");
        }

        /// <summary>Loads the description of the code.</summary>
        public Result LoadByID()
        {
            Read(Code);
            return Description == "" ? Result.NoDataFound : Result.Success;
        }
    }

    public class ServiceStatus : ServiceCode
    {
        public ServiceStatus() : base("ServiceStatus") { }
    }

    public class ServiceClass : ServiceCode
    {
        public ServiceClass() : base("ServiceClass") { }
    }

    public class ServiceArea : ServiceCode
    {
        public ServiceArea() : base("ServiceArea") { }
    }

    /// <summary>The codes of a table equal to Code.</summary>
    public class ServiceCodeCollection
    {
        private readonly string m_Table;

        protected ServiceCodeCollection(string p_Table)
        {
            m_Table = p_Table;
            Code = "";
        }

        public string Code { get; set; }
        public int MaxCollectionRecords { get; set; }
        public int Count { get; private set; }

        public Result Load()
        {
            Count = BillingData.Rows(m_Table).Count(r => BillingData.Str(r, "Code") == Code);
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }

    public interface IServiceStatusCollection
    {
        string Code { get; set; }
        int MaxCollectionRecords { get; set; }
        int Count { get; }
        Result Load();
    }

    public interface IServiceClassCollection : IServiceStatusCollection { }
    public interface IServiceAreaCollection : IServiceStatusCollection { }

    public class ServiceStatusCollection : ServiceCodeCollection, IServiceStatusCollection
    {
        public ServiceStatusCollection() : base("ServiceStatus") { }
    }

    public class ServiceClassCollection : ServiceCodeCollection, IServiceClassCollection
    {
        public ServiceClassCollection() : base("ServiceClass") { }
    }

    public class ServiceAreaCollection : ServiceCodeCollection, IServiceAreaCollection
    {
        public ServiceAreaCollection() : base("ServiceArea") { }
    }

    public interface IServiceDefinitionCollection
    {
        int MaxCollectionRecords { get; set; }
        int Count { get; }
        Result Load(DBOperativeCollection p_Conditions);
    }

    public class ServiceDefinitionCollection : IServiceDefinitionCollection
    {
        public int MaxCollectionRecords { get; set; }
        public int Count { get; private set; }

        /// <summary>The definitions that meet the conditions.</summary>
        public Result Load(DBOperativeCollection p_Conditions)
        {
            Count = p_Conditions.Select().Count();
            return Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }
}
