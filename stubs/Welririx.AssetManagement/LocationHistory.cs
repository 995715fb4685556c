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
    }

    public interface ILocationHistoryCollection : IEnumerable
    {
        int Count { get; }
        Result GetHistoricalMeters(int p_AddressKey, int p_Position, int p_AssetType);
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
