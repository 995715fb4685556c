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
        public CodeAndDescription() { Code = Description = ""; }
        public string Code { get; set; }
        public string Description { get; set; }
    }

    /// <summary>What a caller reads of a meter of any kind.</summary>
    public interface IMeter
    {
        int AssetKey { get; set; }
        string ID { get; set; }
        Result LoadByID();
        DateTime InstalledDate { get; }
        double AverageMonthlyUsage { get; }
        CodeAndDescription ServiceStatus { get; }
        Result LoadByKey();
    }

    /// <summary>What a caller reads of a sewer or storm meter.</summary>
    public interface IMeterWithUnitType : IMeter
    {
        CodeAndDescription UnitType { get; }
    }

    /// <summary>A meter of any kind, read from table Meter by its asset key.</summary>
    public class MeterBase
    {
        public MeterBase()
        {
            ServiceStatus = new CodeAndDescription();
            ID = "";
        }

        public int AssetKey { get; set; }
        public string ID { get; set; }

        /// <summary>Loads the meter of the ID.</summary>
        public Result LoadByID()
        {
            DataRow l_Row = BillingData.Rows("Meter").FirstOrDefault(r => BillingData.Str(r, "ID") == ID);
            if (l_Row == null) return Result.NoDataFound;
            AssetKey = BillingData.Int(l_Row, "AssetKey");
            Read(l_Row);
            return Result.Success;
        }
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

    /// <summary>A meter whose unit type is a code and description (sewer and storm meters).</summary>
    public class MeterWithUnitType : MeterBase
    {
        public MeterWithUnitType()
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

    public class ReadingReason
    {
        public ReadingReason() { Code = ""; }
        public string Code { get; set; }
    }

    public class Reader
    {
        public Reader() { Name = ""; }
        public string Name { get; set; }
    }

    /// <summary>A collection that loads the readings of meters in a period (the readings of a service position).</summary>
    public interface IMeterReadingLoader
    {
        Result LoadForAssets(List<int> p_AssetKeys, DateTime p_From, DateTime p_To);
    }

    /// <summary>What a caller reads of a reading of any kind of meter.</summary>
    public interface IMeterReadingBase
    {
        int ReadingKey { get; set; }
        Result LoadByKey();
        bool IsCycle { get; }
        bool IsEstimate { get; }
        bool IsInitial { get; }
        bool IsFinal { get; }
        bool IsReadyToBill { get; }
        ReadingReason ReaderCode { get; }
        Reader ReadBy { get; }
        ReadingReason Source { get; }
        string FieldNotes { get; }
        int Inspection { get; }
        DateTime ReadingDateTime { get; }
        double Reading { get; }
        double Usage { get; }
        double BillableUsage { get; }
        ReadingReason Reason { get; }
    }

    /// <summary>What a caller asks of the readings of a sewer or storm meter.</summary>
    public interface IMeterReadingCollectionBase : Welririx.Core.Business.IComponentCollection
    {
        object this[int p_Index] { get; }
        Result GetCurrentMeterReadings(int p_AssetKey);
        Result GetLatestMeterReading(int p_AddressKey, int p_Position, int p_AssetKey, DateTime p_From, DateTime p_To);
    }

    /// <summary>A reading of a meter, read from table MeterReading.</summary>
    public class MeterReadingBase
    {
        public MeterReadingBase()
        {
            Reason = new ReadingReason();
            Source = new ReadingReason();
            ProblemCode = new ReadingReason();
            ReadBy = new Reader();
            ReaderCode = new ReadingReason();
            FieldNotes = "";
        }

        public int ReadingKey { get; set; }
        public int AssetKey { get; set; }
        public bool IsCycle { get; set; }
        public bool IsEstimate { get; set; }
        public bool IsInitial { get; set; }
        public bool IsFinal { get; set; }
        public bool IsReadyToBill { get; set; }
        public bool IsNoRead { get; set; }
        public bool IsAudit { get; set; }
        public ReadingReason ReaderCode { get; private set; }
        public Reader ReadBy { get; private set; }
        public ReadingReason Source { get; private set; }
        public ReadingReason ProblemCode { get; private set; }
        public string FieldNotes { get; set; }
        public int Inspection { get; set; }

        public Result LoadByKey()
        {
            DataRow l_Row = BillingData.Row("MeterReading", "ReadingKey", ReadingKey);
            if (l_Row == null) return Result.NoDataFound;
            Read(l_Row);
            return Result.Success;
        }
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
            AssetKey = BillingData.Int(p_Row, "AssetKey");
            IsCycle = BillingData.Bool(p_Row, "IsCycle");
            IsEstimate = BillingData.Bool(p_Row, "IsEstimate");
            IsInitial = BillingData.Bool(p_Row, "IsInitial");
            IsFinal = BillingData.Bool(p_Row, "IsFinal");
            IsReadyToBill = BillingData.Bool(p_Row, "IsReadyToBill");
            IsNoRead = BillingData.Bool(p_Row, "IsNoRead");
            IsAudit = BillingData.Bool(p_Row, "IsAudit");
            ReaderCode.Code = BillingData.Str(p_Row, "ReaderCode");
            ReadBy.Name = BillingData.Str(p_Row, "ReadBy");
            Source.Code = BillingData.Str(p_Row, "SourceCode");
            ProblemCode.Code = BillingData.Str(p_Row, "ProblemCode");
            FieldNotes = BillingData.Str(p_Row, "FieldNotes");
            Inspection = BillingData.Int(p_Row, "Inspection");
        }
    }

    /// <summary>The readings of one meter.</summary>
    public class MeterReadingCollectionBase<TReading> : Welririx.Core.Business.IComponentCollection, IMeterReadingLoader where TReading : MeterReadingBase, new()
    {
        private readonly List<TReading> m_Items = new List<TReading>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        public object this[int p_Index]
        {
            get { return m_Items[p_Index]; }
        }

        /// <summary>The readings of the meters in the period (open-ended where a date is not set), the oldest first.</summary>
        public Result LoadForAssets(List<int> p_AssetKeys, DateTime p_From, DateTime p_To)
        {
            if (p_To == DateTime.MinValue) p_To = DateTime.MaxValue;
            return Fill(BillingData.Rows("MeterReading").Where(r => p_AssetKeys.Contains(BillingData.Int(r, "AssetKey"))
                && BillingData.Date(r, "ReadingDateTime") >= p_From && BillingData.Date(r, "ReadingDateTime") <= p_To).OrderBy(r => BillingData.Date(r, "ReadingDateTime")));
        }

        /// <summary>The latest reading of the meter in the period.</summary>
        public Result GetLatestMeterReading(int p_AddressKey, int p_Position, int p_AssetKey, DateTime p_From, DateTime p_To)
        {
            Result l_Result = LoadForAssets(new List<int> { p_AssetKey }, p_From, p_To);
            if (m_Items.Count > 1) m_Items.RemoveRange(0, m_Items.Count - 1);
            return l_Result;
        }

        /// <summary>The readings of the meter.</summary>
        public Result GetCurrentMeterReadings(int p_AssetKey)
        {
            return Fill(BillingData.Rows("MeterReading", "AssetKey", p_AssetKey));
        }

        /// <summary>Holds a reading of each row, in their order.</summary>
        private Result Fill(IEnumerable<DataRow> p_Rows)
        {
            m_Items.Clear();
            foreach (DataRow l_Row in p_Rows)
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
        Compound = Complex,
    }

    public class WaterUnitType : CodeAndDescription
    {
        public WaterUnitType() { UnitOfMeasure = ""; }

        public MeterRegisterConfig Configuration { get; set; }
        public string UnitOfMeasure { get; set; }
    }

    public interface IWaterMeter : IMeter
    {
        WaterUnitType UnitType { get; }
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
            UnitType.UnitOfMeasure = BillingData.Str(p_Row, "UnitOfMeasure");
        }
    }

    public interface IMeterReading : IMeterReadingBase
    {
        double HighReading { get; }
        double CompoundUsage { get; }
        double CompoundBillableUsage { get; }
        bool IsNoRead { get; }
        bool IsAudit { get; }
        ReadingReason ProblemCode { get; }
        IWaterMeter WaterMeter { get; }
    }

    public class MeterReading : MeterReadingBase, IMeterReading
    {
        public IWaterMeter WaterMeter
        {
            get { WaterMeter l_Meter = new WaterMeter { AssetKey = AssetKey }; l_Meter.LoadByKey(); return l_Meter; }
        }
    }

    public interface IMeterReadingCollection : Welririx.Core.Business.IComponentCollection
    {
        object this[int p_Index] { get; }
        Result GetCurrentMeterReadings(int p_AssetKey, bool p_IncludeEstimates);
        Result GetLatestMeterReading(int p_AddressKey, int p_Position, int p_AssetKey, System.DateTime p_From, System.DateTime p_To, bool p_IncludeEstimates);
    }

    public class MeterReadingCollection : MeterReadingCollectionBase<MeterReading>, IMeterReadingCollection
    {
        public Result GetCurrentMeterReadings(int p_AssetKey, bool p_IncludeEstimates)
        {
            return GetCurrentMeterReadings(p_AssetKey);
        }

        public Result GetLatestMeterReading(int p_AddressKey, int p_Position, int p_AssetKey, System.DateTime p_From, System.DateTime p_To, bool p_IncludeEstimates)
        {
            return GetLatestMeterReading(p_AddressKey, p_Position, p_AssetKey, p_From, p_To);
        }
    }
}

namespace Welririx.AssetManagement.Sewer
{
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public interface ISewerMeter : IMeterWithUnitType
    {
    }

    public class SewerMeter : MeterWithUnitType, ISewerMeter
    {
    }

    public interface IMeterReading : IMeterReadingBase
    {
        ISewerMeter SewerMeter { get; }
    }

    public class MeterReading : MeterReadingBase, IMeterReading
    {
        public ISewerMeter SewerMeter
        {
            get { SewerMeter l_Meter = new SewerMeter { AssetKey = AssetKey }; l_Meter.LoadByKey(); return l_Meter; }
        }
    }

    public interface IMeterReadingCollection : IMeterReadingCollectionBase
    {
    }

    public class MeterReadingCollection : MeterReadingCollectionBase<MeterReading>, IMeterReadingCollection
    {
    }
}

namespace Welririx.AssetManagement.Storm
{
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public interface IStormMeter : IMeterWithUnitType
    {
    }

    public class StormMeter : MeterWithUnitType, IStormMeter
    {
    }

    public interface IMeterReading : IMeterReadingBase
    {
        IStormMeter StormMeter { get; }
    }

    public class MeterReading : MeterReadingBase, IMeterReading
    {
        public IStormMeter StormMeter
        {
            get { StormMeter l_Meter = new StormMeter { AssetKey = AssetKey }; l_Meter.LoadByKey(); return l_Meter; }
        }
    }

    public interface IMeterReadingCollection : IMeterReadingCollectionBase
    {
    }

    public class MeterReadingCollection : MeterReadingCollectionBase<MeterReading>, IMeterReadingCollection
    {
    }
}
