// Stand-in for the asset management tier's location history (Welririx.AssetManagement): which meter
// (asset) stood at an address and position, and when; over the in-memory data.
namespace Welririx.AssetManagement
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Data;

    /// <summary>The kinds of meter, as the asset type numbers of the location history.</summary>
    public enum MtrPrimaryParameterID
    {
        WaterMeter = 22,
        SewerMeter = 23,
        StormMeter = 88,
    }

    public class Asset
    {
        public int AssetKey { get; set; }

        /// <summary>The meter ID of the asset.</summary>
        public string ID
        {
            get { return BillingData.Str(BillingData.Row("Meter", "AssetKey", AssetKey), "ID"); }
        }
    }

    public interface ILocationHistory
    {
        int LocationKey { get; }
        Asset Asset { get; }
        DateTime InstalledDate { get; }
        DateTime RemovedDate { get; }
        Result GetCurrentAsset(int p_AddressKey, int p_Position, int p_AssetType);
        Result GetWaterMeterAtLocation(DateTime p_Date, int p_AddressKey, int p_Position, ref int p_AssetKey);
    }

    public interface ILocationHistoryCollection : IEnumerable
    {
        int Count { get; }
        object this[int p_Index] { get; }
        Result GetHistoricalMeters(int p_AddressKey, int p_Position, int p_AssetType);
        Result GetAssetOnThisDate(DateTime p_Date, int p_AddressKey, int p_Position, int p_AssetType);
        Result GetMeterReadings(DateTime p_From, DateTime p_To, int p_Position, int p_AddressKey, int p_AssetType, ref DataTable p_Readings);
    }

    public class LocationHistory : ILocationHistory
    {
        public LocationHistory()
        {
            Asset = new Asset();
        }

        public int LocationKey { get; private set; }
        public Asset Asset { get; private set; }
        public DateTime InstalledDate { get; private set; }
        public DateTime RemovedDate { get; private set; }

        internal static IEnumerable<DataRow> At(int p_AddressKey, int p_Position, int p_AssetType)
        {
            return BillingData.Rows("LocationHistory").Where(r => BillingData.Int(r, "AddressKey") == p_AddressKey
                && BillingData.Int(r, "Position") == p_Position && BillingData.Int(r, "AssetType") == p_AssetType);
        }

        internal void Read(DataRow p_Row)
        {
            LocationKey = BillingData.Int(p_Row, "LocationKey");
            Asset.AssetKey = BillingData.Int(p_Row, "AssetKey");
            InstalledDate = BillingData.Date(p_Row, "InstalledDate");
            RemovedDate = BillingData.Date(p_Row, "RemovedDate");
        }

        /// <summary>The water meter that stood at the address and position on the date.</summary>
        public Result GetWaterMeterAtLocation(DateTime p_Date, int p_AddressKey, int p_Position, ref int p_AssetKey)
        {
            DataRow l_Row = OnDate(p_Date, p_AddressKey, p_Position, (int)MtrPrimaryParameterID.WaterMeter).FirstOrDefault();
            if (l_Row == null) return Result.NoDataFound;
            Read(l_Row);
            p_AssetKey = Asset.AssetKey;
            return Result.Success;
        }

        internal static IEnumerable<DataRow> OnDate(DateTime p_Date, int p_AddressKey, int p_Position, int p_AssetType)
        {
            return At(p_AddressKey, p_Position, p_AssetType).Where(r => BillingData.Date(r, "InstalledDate") <= p_Date
                && (BillingData.Date(r, "RemovedDate") == DateTime.MinValue || BillingData.Date(r, "RemovedDate") > p_Date));
        }

        /// <summary>The meter installed at the address and position and not removed.</summary>
        public Result GetCurrentAsset(int p_AddressKey, int p_Position, int p_AssetType)
        {
            DataRow l_Row = At(p_AddressKey, p_Position, p_AssetType).FirstOrDefault(r => BillingData.Date(r, "RemovedDate") == DateTime.MinValue);
            if (l_Row == null) return Result.NoDataFound;
            Read(l_Row);
            return Result.Success;
        }
    }

    public class LocationHistoryCollection : ILocationHistoryCollection
    {
        private readonly List<ILocationHistory> m_Items = new List<ILocationHistory>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        public object this[int p_Index]
        {
            get { return m_Items[p_Index]; }
        }

        /// <summary>The meter that stood at the address and position on the date.</summary>
        public Result GetAssetOnThisDate(DateTime p_Date, int p_AddressKey, int p_Position, int p_AssetType)
        {
            m_Items.Clear();
            foreach (DataRow l_Row in LocationHistory.OnDate(p_Date, p_AddressKey, p_Position, p_AssetType))
            {
                LocationHistory l_History = new LocationHistory();
                l_History.Read(l_Row);
                m_Items.Add(l_History);
            }
            return m_Items.Count == 0 ? Result.NoDataFound : Result.Success;
        }

        /// <summary>The readings in the period of the meters that stood at the address and position, in the popup's columns.</summary>
        public Result GetMeterReadings(DateTime p_From, DateTime p_To, int p_Position, int p_AddressKey, int p_AssetType, ref DataTable p_Readings)
        {
            List<int> l_Assets = LocationHistory.At(p_AddressKey, p_Position, p_AssetType).Select(r => BillingData.Int(r, "AssetKey")).ToList();
            foreach (DataRow l_Row in BillingData.Rows("MeterReading").Where(r => l_Assets.Contains(BillingData.Int(r, "AssetKey"))
                && BillingData.Date(r, "ReadingDateTime") >= p_From && BillingData.Date(r, "ReadingDateTime") <= p_To).OrderBy(r => BillingData.Date(r, "ReadingDateTime")))
            {
                DataRow l_Entry = p_Readings.NewRow();
                Set(l_Entry, "gcReadingKey", BillingData.Int(l_Row, "ReadingKey"));
                Set(l_Entry, "gcReadingDate", BillingData.Date(l_Row, "ReadingDateTime"));
                Set(l_Entry, "gcMeterID", BillingData.Str(BillingData.Row("Meter", "AssetKey", BillingData.Int(l_Row, "AssetKey")), "ID"));
                Set(l_Entry, "gcReading", BillingData.Dbl(l_Row, "Reading"));
                Set(l_Entry, "gcUsage", BillingData.Dbl(l_Row, "Usage"));
                Set(l_Entry, "gcBillable", BillingData.Dbl(l_Row, "BillableUsage"));
                Set(l_Entry, "gcCycle", BillingData.Bool(l_Row, "IsCycle"));
                Set(l_Entry, "gcNoRead", BillingData.Bool(l_Row, "IsNoRead"));
                Set(l_Entry, "gcAudit", BillingData.Bool(l_Row, "IsAudit"));
                Set(l_Entry, "gcReaderCode", BillingData.Str(l_Row, "ReaderCode"));
                Set(l_Entry, "gcProbCode", BillingData.Str(l_Row, "ProblemCode"));
                Set(l_Entry, "gcEstimate", BillingData.Bool(l_Row, "IsEstimate"));
                Set(l_Entry, "gcInitial", BillingData.Bool(l_Row, "IsInitial"));
                Set(l_Entry, "gcFinal", BillingData.Bool(l_Row, "IsFinal"));
                Set(l_Entry, "gcReadyToBill", BillingData.Bool(l_Row, "IsReadyToBill"));
                Set(l_Entry, "gcReadBy", BillingData.Str(l_Row, "ReadBy"));
                Set(l_Entry, "gcSource", BillingData.Str(l_Row, "SourceCode"));
                Set(l_Entry, "gcReason", BillingData.Str(l_Row, "ReasonCode"));
                Set(l_Entry, "gcFieldNotes", BillingData.Str(l_Row, "FieldNotes"));
                Set(l_Entry, "gcInspection", BillingData.Int(l_Row, "Inspection"));
                p_Readings.Rows.Add(l_Entry);
            }
            return p_Readings.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
        }

        private static void Set(DataRow p_Row, string p_Column, object p_Value)
        {
            if (p_Row.Table.Columns.Contains(p_Column)) p_Row[p_Column] = p_Value;
        }

        /// <summary>The meters removed from the address and position, the last removed first.</summary>
        public Result GetHistoricalMeters(int p_AddressKey, int p_Position, int p_AssetType)
        {
            m_Items.Clear();
            foreach (DataRow l_Row in LocationHistory.At(p_AddressKey, p_Position, p_AssetType)
                .Where(r => BillingData.Date(r, "RemovedDate") != DateTime.MinValue).OrderByDescending(r => BillingData.Date(r, "RemovedDate")))
            {
                LocationHistory l_History = new LocationHistory();
                l_History.Read(l_Row);
                m_Items.Add(l_History);
            }
            return m_Items.Count == 0 ? Result.NoDataFound : Result.Success;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }
}

namespace Welririx.AssetManagement
{
    using System.Linq;
    using Welririx.Billing;
    using Welririx.Core;
    using Welririx.Core.Data;

    public class AssetTypeOfLocation
    {
        public int AssetType { get; set; }
    }

    public interface IAssetLocation
    {
        IAddress Address { get; }
        AssetTypeOfLocation AssetType { get; }
        int Position { get; }
        Result GetMaxPosition();
    }

    /// <summary>The places at an address where meters of a kind stand, one per position (table AssetLocation).</summary>
    public class AssetLocation : IAssetLocation
    {
        public AssetLocation()
        {
            Address = new Address();
            AssetType = new AssetTypeOfLocation();
        }

        public IAddress Address { get; private set; }
        public AssetTypeOfLocation AssetType { get; private set; }
        public int Position { get; private set; }

        /// <summary>The highest position at the address for the asset type; no data when there is none.</summary>
        public Result GetMaxPosition()
        {
            Position = BillingData.Rows("AssetLocation", "AddressKey", Address.AddressKey)
                .Where(r => BillingData.Int(r, "AssetType") == AssetType.AssetType).Select(r => BillingData.Int(r, "Position")).DefaultIfEmpty(0).Max();
            return Position == 0 ? Result.NoDataFound : Result.Success;
        }
    }
}
