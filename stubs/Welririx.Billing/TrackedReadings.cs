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

    public interface IWaterTrackedReading { Bill Bill { get; } }
    public interface ISewerTrackedReading { Bill Bill { get; } }
    public interface IStormTrackedReading { Bill Bill { get; } }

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
