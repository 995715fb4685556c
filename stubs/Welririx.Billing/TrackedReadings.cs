// Stand-in for the business tier's tracked readings (Welririx.Billing): which bill a meter reading
// of a service position was billed on; tables WaterTrackedReading, SewerTrackedReading and
// StormTrackedReading of the in-memory data.
namespace Welririx.Billing
{
    using System.Collections.Generic;
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public class Bill
    {
        public int BillKey { get; set; }
    }

    public class TrackedReading
    {
        public TrackedReading()
        {
            Bill = new Bill();
        }

        public Bill Bill { get; private set; }

        /// <summary>Rows (ReadingKey, <kind>TRACKEDREADINGKEY, BILLKEY) of the readings' tracked entries, from the kind's table.</summary>
        public Result LoadByMeterReadingKeys(List<int> p_ReadingKeys, ref DataTable p_Tracked)
        {
            string l_Table = GetType().Name;
            string l_KeyColumn = l_Table.ToUpperInvariant() + "KEY";
            if (p_Tracked == null) p_Tracked = new DataTable();
            foreach (string l_Column in new[] { "ReadingKey", l_KeyColumn, "BILLKEY" })
            {
                if (!p_Tracked.Columns.Contains(l_Column)) p_Tracked.Columns.Add(l_Column);
            }
            foreach (DataRow l_Row in BillingData.Rows(l_Table))
            {
                int l_Reading = BillingData.Int(l_Row, "MeterReadingKey");
                if (p_ReadingKeys.Contains(l_Reading)) p_Tracked.Rows.Add(l_Reading, BillingData.Int(l_Row, "TrackedReadingKey"), BillingData.Int(l_Row, "BillKey"));
            }
            return Result.Success;
        }
    }

    public class TrackedReadingCollection
    {
        private readonly List<object> m_Items = new List<object>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        public object this[int p_Index]
        {
            get { return m_Items[p_Index]; }
        }

        public Result Clear()
        {
            m_Items.Clear();
            return Result.Success;
        }

        protected Result Load<TReading>(DBOperativeCollection p_Conditions) where TReading : TrackedReading, new()
        {
            foreach (DataRow l_Row in p_Conditions.Select())
            {
                TReading l_Reading = new TReading();
                l_Reading.Bill.BillKey = BillingData.Int(l_Row, "BillKey");
                m_Items.Add(l_Reading);
            }
            return Result.Success;
        }
    }

    public interface IWaterTrackedReading
    {
        Bill Bill { get; }
        Result LoadByMeterReadingKeys(List<int> p_ReadingKeys, ref DataTable p_Tracked);
    }

    public interface ISewerTrackedReading : IWaterTrackedReading { }
    public interface IStormTrackedReading : IWaterTrackedReading { }

    public interface IWaterTrackedReadingCollection
    {
        int Count { get; }
        object this[int p_Index] { get; }
        Result Clear();
        Result Load(DBOperativeCollection p_Conditions);
    }

    public interface ISewerTrackedReadingCollection : IWaterTrackedReadingCollection { }
    public interface IStormTrackedReadingCollection : IWaterTrackedReadingCollection { }

    public class WaterTrackedReading : TrackedReading, IWaterTrackedReading { }
    public class SewerTrackedReading : TrackedReading, ISewerTrackedReading { }
    public class StormTrackedReading : TrackedReading, IStormTrackedReading { }

    public class WaterTrackedReadingCollection : TrackedReadingCollection, IWaterTrackedReadingCollection
    {
        public Result Load(DBOperativeCollection p_Conditions) { return Load<WaterTrackedReading>(p_Conditions); }
    }

    public class SewerTrackedReadingCollection : TrackedReadingCollection, ISewerTrackedReadingCollection
    {
        public Result Load(DBOperativeCollection p_Conditions) { return Load<SewerTrackedReading>(p_Conditions); }
    }

    public class StormTrackedReadingCollection : TrackedReadingCollection, IStormTrackedReadingCollection
    {
        public Result Load(DBOperativeCollection p_Conditions) { return Load<StormTrackedReading>(p_Conditions); }
    }

    /// <summary>Rights of the water billing process.</summary>
    public enum WaterBillingProc
    {
        SERV_Services = 10060,
    }
}
