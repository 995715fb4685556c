// Stand-in for the business tier's database: one in-memory DataSet, read at first use from
// App_Data/BillingData.xml (the module's seed data). Writes stay for the life of the application.
namespace Welririx.Core.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Web;

    public static class BillingData
    {
        private static DataSet s_Data;
        public static readonly object SyncRoot = new object();

        public static DataSet Data
        {
            get
            {
                lock (SyncRoot)
                {
                    if (s_Data == null)
                    {
                        DataSet l_Data = new DataSet("BillingData");
                        l_Data.ReadXml(DataFile(), XmlReadMode.InferSchema);
                        s_Data = l_Data;
                    }
                    return s_Data;
                }
            }
        }

        private static string DataFile()
        {
            string l_Root = HttpRuntime.AppDomainAppPath;
            return Path.Combine(Path.Combine(l_Root, "App_Data"), "BillingData.xml");
        }

        public static IEnumerable<DataRow> Rows(string p_Table)
        {
            DataTable l_Table = Data.Tables[p_Table];
            return l_Table == null ? new DataRow[0] : l_Table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToArray();
        }

        public static IEnumerable<DataRow> Rows(string p_Table, string p_Column, int p_Value)
        {
            return Rows(p_Table).Where(r => Int(r, p_Column) == p_Value).ToArray();
        }

        public static DataRow Row(string p_Table, string p_KeyColumn, int p_Key)
        {
            return p_Key <= 0 ? null : Rows(p_Table, p_KeyColumn, p_Key).FirstOrDefault();
        }

        public static string Str(DataRow p_Row, string p_Column)
        {
            return p_Row == null || !p_Row.Table.Columns.Contains(p_Column) ? "" : Converter.CastToString(p_Row[p_Column]);
        }

        public static int Int(DataRow p_Row, string p_Column)
        {
            return Converter.CastToInt(Str(p_Row, p_Column));
        }

        public static double Dbl(DataRow p_Row, string p_Column)
        {
            double l_Value;
            return double.TryParse(Str(p_Row, p_Column), NumberStyles.Float, CultureInfo.InvariantCulture, out l_Value) ? l_Value : 0;
        }

        public static bool Bool(DataRow p_Row, string p_Column)
        {
            string l_Value = Str(p_Row, p_Column).Trim().ToLowerInvariant();
            return l_Value == "true" || l_Value == "1" || l_Value == "y";
        }

        public static DateTime Date(DataRow p_Row, string p_Column)
        {
            DateTime l_Value;
            return DateTime.TryParse(Str(p_Row, p_Column), CultureInfo.InvariantCulture, DateTimeStyles.None, out l_Value) ? l_Value : DateTime.MinValue;
        }

        /// <summary>An enum value the seed data holds by name (or number); the default when empty.</summary>
        public static T Enum<T>(DataRow p_Row, string p_Column) where T : struct
        {
            T l_Value;
            return System.Enum.TryParse(Str(p_Row, p_Column), true, out l_Value) ? l_Value : default(T);
        }

        /// <summary>Writes a value as the seed data holds it: dates as ISO text, DateTime.MinValue as empty.</summary>
        public static void Set(DataRow p_Row, string p_Column, object p_Value)
        {
            lock (SyncRoot)
            {
                if (!p_Row.Table.Columns.Contains(p_Column)) p_Row.Table.Columns.Add(p_Column);
                string l_Text;
                if (p_Value is DateTime) l_Text = (DateTime)p_Value == DateTime.MinValue ? "" : ((DateTime)p_Value).ToString("s", CultureInfo.InvariantCulture);
                else if (p_Value is bool) l_Text = (bool)p_Value ? "true" : "false";
                else if (p_Value is System.Enum) l_Text = p_Value.ToString();
                else l_Text = Converter.CastToString(p_Value);
                p_Row[p_Column] = l_Text;
            }
        }

        /// <summary>Adds a row whose key is the table's largest plus one.</summary>
        public static DataRow NewRow(string p_Table, string p_KeyColumn)
        {
            lock (SyncRoot)
            {
                DataTable l_Table = Data.Tables[p_Table] ?? Data.Tables.Add(p_Table);
                int l_Key = Rows(p_Table).Select(r => Int(r, p_KeyColumn)).DefaultIfEmpty(0).Max() + 1;
                DataRow l_Row = l_Table.NewRow();
                l_Table.Rows.Add(l_Row);
                Set(l_Row, p_KeyColumn, l_Key);
                return l_Row;
            }
        }

        public static void Delete(DataRow p_Row)
        {
            lock (SyncRoot)
            {
                p_Row.Delete();
            }
        }
    }
}
