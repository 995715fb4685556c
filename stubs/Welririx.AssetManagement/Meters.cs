// Stand-in for the asset management tier's meters and meter readings (Welririx.AssetManagement and
// its Water, Sewer and Storm namespaces), over the in-memory data.
namespace Welririx.AssetManagement
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Data;

    public class CodeAndDescription
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A meter of any kind, read from table Meter by its asset key.</summary>
    public class MeterBase
    {
        public MeterBase()
        {
            ServiceStatus = new CodeAndDescription();
        }

        public int AssetKey { get; set; }
        public string ID { get; private set; }
        public DateTime InstalledDate { get; private set; }
        public double AverageMonthlyUsage { get; private set; }
        public CodeAndDescription ServiceStatus { get; private set; }

        public virtual Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("Meter", "AssetKey", AssetKey);
            if (l_Row == null) return Result.NoDataFound;
            Read(l_Row);
            return Result.Success;
        }

        protected virtual void Read(DataRow p_Row)
        {
            ID = BillingData.Str(p_Row, "ID");
            InstalledDate = BillingData.Date(p_Row, "InstalledDate");
            AverageMonthlyUsage = BillingData.Dbl(p_Row, "AverageMonthlyUsage");
            ServiceStatus.Code = BillingData.Str(p_Row, "ServiceStatusCode");
            ServiceStatus.Description = BillingData.Str(p_Row, "ServiceStatusDescription");
        }
    }

    public class ReadingReason
    {
        public string Code { get; set; }
    }

    /// <summary>A reading of a meter, read from table MeterReading.</summary>
    public class MeterReadingBase
    {
        public MeterReadingBase()
        {
            Reason = new ReadingReason();
        }

        public int ReadingKey { get; set; }
        public DateTime ReadingDateTime { get; set; }
        public double Reading { get; set; }
        public double HighReading { get; set; }
        public double Usage { get; set; }
        public double BillableUsage { get; set; }
        public double CompoundUsage { get; set; }
        public double CompoundBillableUsage { get; set; }
        public ReadingReason Reason { get; private set; }

        internal void Read(DataRow p_Row)
        {
            ReadingKey = BillingData.Int(p_Row, "ReadingKey");
            ReadingDateTime = BillingData.Date(p_Row, "ReadingDateTime");
            Reading = BillingData.Dbl(p_Row, "Reading");
            HighReading = BillingData.Dbl(p_Row, "HighReading");
            Usage = BillingData.Dbl(p_Row, "Usage");
            BillableUsage = BillingData.Dbl(p_Row, "BillableUsage");
            CompoundUsage = BillingData.Dbl(p_Row, "CompoundUsage");
            CompoundBillableUsage = BillingData.Dbl(p_Row, "CompoundBillableUsage");
            Reason.Code = BillingData.Str(p_Row, "ReasonCode");
        }
    }

    /// <summary>The readings of one meter.</summary>
    public class MeterReadingCollectionBase<TReading> : IEnumerable where TReading : MeterReadingBase, new()
    {
        private readonly List<TReading> m_Items = new List<TReading>();

        protected Result LoadForAsset(int p_AssetKey)
        {
            m_Items.Clear();
            foreach (DataRow l_Row in BillingData.Rows("MeterReading", "AssetKey", p_AssetKey))
            {
                TReading l_Reading = new TReading();
                l_Reading.Read(l_Row);
                m_Items.Add(l_Reading);
            }
            return m_Items.Count == 0 ? Result.NoDataFound : Result.Success;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }
}

namespace Welririx.AssetManagement.Water
{
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public enum MeterRegisterConfig
    {
        Simple,
        Complex,
    }

    public class WaterUnitType : CodeAndDescription
    {
        public MeterRegisterConfig Configuration { get; set; }
    }

    public interface IWaterMeter
    {
        int AssetKey { get; set; }
        string ID { get; }
        System.DateTime InstalledDate { get; }
        double AverageMonthlyUsage { get; }
        WaterUnitType UnitType { get; }
        CodeAndDescription ServiceStatus { get; }
        Result LoadByKey();
    }

    public class WaterMeter : MeterBase, IWaterMeter
    {
        public WaterMeter()
        {
            UnitType = new WaterUnitType();
        }

        public WaterUnitType UnitType { get; private set; }

        protected override void Read(DataRow p_Row)
        {
            base.Read(p_Row);
            UnitType.Code = BillingData.Str(p_Row, "UnitTypeCode");
            UnitType.Description = BillingData.Str(p_Row, "UnitTypeDescription");
            UnitType.Configuration = BillingData.Enum<MeterRegisterConfig>(p_Row, "Configuration");
        }
    }

    public interface IMeterReading
    {
        int ReadingKey { get; }
        System.DateTime ReadingDateTime { get; }
        double Reading { get; }
        double HighReading { get; }
        double Usage { get; }
        double BillableUsage { get; }
        double CompoundUsage { get; }
        double CompoundBillableUsage { get; }
        ReadingReason Reason { get; }
    }

    public class MeterReading : MeterReadingBase, IMeterReading
    {
    }

    public interface IMeterReadingCollection : System.Collections.IEnumerable
    {
        Result GetCurrentMeterReadings(int p_AssetKey, bool p_IncludeEstimates);
    }

    public class MeterReadingCollection : MeterReadingCollectionBase<MeterReading>, IMeterReadingCollection
    {
        public Result GetCurrentMeterReadings(int p_AssetKey, bool p_IncludeEstimates)
        {
            return LoadForAsset(p_AssetKey);
        }
    }
}

namespace Welririx.AssetManagement.Sewer
{
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public interface ISewerMeter
    {
        int AssetKey { get; set; }
        string ID { get; }
        System.DateTime InstalledDate { get; }
        double AverageMonthlyUsage { get; }
        CodeAndDescription UnitType { get; }
        CodeAndDescription ServiceStatus { get; }
        Result LoadByKey();
    }

    public class SewerMeter : MeterBase, ISewerMeter
    {
        public SewerMeter()
        {
            UnitType = new CodeAndDescription();
        }

        public CodeAndDescription UnitType { get; private set; }

        protected override void Read(DataRow p_Row)
        {
            base.Read(p_Row);
            UnitType.Code = BillingData.Str(p_Row, "UnitTypeCode");
            UnitType.Description = BillingData.Str(p_Row, "UnitTypeDescription");
        }
    }

    public interface IMeterReading
    {
        int ReadingKey { get; }
        System.DateTime ReadingDateTime { get; }
        double Reading { get; }
        double Usage { get; }
        double BillableUsage { get; }
        ReadingReason Reason { get; }
    }

    public class MeterReading : MeterReadingBase, IMeterReading
    {
    }

    public interface IMeterReadingCollection : System.Collections.IEnumerable
    {
        Result GetCurrentMeterReadings(int p_AssetKey);
    }

    public class MeterReadingCollection : MeterReadingCollectionBase<MeterReading>, IMeterReadingCollection
    {
        public Result GetCurrentMeterReadings(int p_AssetKey)
        {
            return LoadForAsset(p_AssetKey);
        }
    }
}

namespace Welririx.AssetManagement.Storm
{
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public interface IStormMeter
    {
        int AssetKey { get; set; }
        string ID { get; }
        System.DateTime InstalledDate { get; }
        double AverageMonthlyUsage { get; }
        CodeAndDescription UnitType { get; }
        CodeAndDescription ServiceStatus { get; }
        Result LoadByKey();
    }

    public class StormMeter : MeterBase, IStormMeter
    {
        public StormMeter()
        {
            UnitType = new CodeAndDescription();
        }

        public CodeAndDescription UnitType { get; private set; }

        protected override void Read(DataRow p_Row)
        {
            base.Read(p_Row);
            UnitType.Code = BillingData.Str(p_Row, "UnitTypeCode");
            UnitType.Description = BillingData.Str(p_Row, "UnitTypeDescription");
        }
    }

    public interface IMeterReading
    {
        int ReadingKey { get; }
        System.DateTime ReadingDateTime { get; }
        double Reading { get; }
        double Usage { get; }
        double BillableUsage { get; }
        ReadingReason Reason { get; }
    }

    public class MeterReading : MeterReadingBase, IMeterReading
    {
    }

    public interface IMeterReadingCollection : System.Collections.IEnumerable
    {
        Result GetCurrentMeterReadings(int p_AssetKey);
    }

    public class MeterReadingCollection : MeterReadingCollectionBase<MeterReading>, IMeterReadingCollection
    {
        public Result GetCurrentMeterReadings(int p_AssetKey)
        {
            return LoadForAsset(p_AssetKey);
        }
    }
}
