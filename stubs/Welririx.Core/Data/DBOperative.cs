// Stand-in for the framework's query conditions (Welririx.Core.Data): a collection of
// "path compared with value" conditions that a business collection's Load applies to its table.
namespace Welririx.Core.Data
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public enum ComparisonOperator
    {
        Equal,
        NotEqual,
        Equals = Equal,
    }

    public class IDOperativeByCommonID
    {
        public IDOperativeByCommonID(string p_Module, string p_Path, ComparisonOperator p_Operator, object p_Value)
        {
            Module = p_Module;
            Path = p_Path;
            Operator = p_Operator;
            Value = p_Value;
        }

        public string Module { get; private set; }
        public string Path { get; private set; }
        public ComparisonOperator Operator { get; private set; }
        public object Value { get; private set; }

        /// <summary>
        /// The column the path names in its table: its last part, or that part with "Key"
        /// ("WaterTrackedReading.MeterReading" is column MeterReadingKey of table WaterTrackedReading).
        /// </summary>
        internal bool Matches(DataRow p_Row)
        {
            string l_Last = Path.Split('.').Last();
            string l_Column = p_Row.Table.Columns.Contains(l_Last) ? l_Last : l_Last + "Key";
            bool l_Equal = BillingData.Str(p_Row, l_Column) == Converter.CastToString(Value);
            return Operator == ComparisonOperator.NotEqual ? !l_Equal : l_Equal;
        }

        internal string Table
        {
            get { return Path.Split('.')[0]; }
        }
    }

    public class DBOperativeCollection : List<IDOperativeByCommonID>
    {
        private readonly List<System.Delegate> m_Predicates = new List<System.Delegate>();

        /// <summary>A condition on the components a collection loads.</summary>
        public void Add<T>(System.Linq.Expressions.Expression<System.Func<T, bool>> p_Condition)
        {
            m_Predicates.Add(p_Condition.Compile());
        }

        /// <summary>Whether a component meets the conditions added as expressions.</summary>
        public bool Meets<T>(T p_Component)
        {
            return m_Predicates.OfType<System.Func<T, bool>>().All(p => p(p_Component));
        }

        /// <summary>The rows of the table the conditions name that meet them all.</summary>
        public IEnumerable<DataRow> Select()
        {
            return Count == 0 ? new DataRow[0] : BillingData.Rows(this[0].Table).Where(r => this.All(o => o.Matches(r))).ToArray();
        }
    }
}
