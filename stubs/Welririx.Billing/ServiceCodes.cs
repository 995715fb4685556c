// Stand-in for the business tier's code tables (Welririx.Billing): service status, class and area,
// each a code with a description, read from the data.
namespace Welririx.Billing
{
    using System.Data;
    using System.Linq;
    using Welririx.Core.Data;

    public class ServiceCode
    {
        private readonly string m_Table;

        protected ServiceCode(string p_Table)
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
}
