// Stand-in for the meter management tier's route addresses (Welririx.MeterManagement.Water): the
// route and sequence an address and position are read on; over the in-memory data.
namespace Welririx.MeterManagement.Water
{
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Data;

    public class Route
    {
        public Route() { RouteId = ""; }
        public string RouteId { get; set; }
    }

    public interface IRouteAddresses
    {
        int SequenceNumber { get; }
        Route Route { get; }
        Result Load(DBOperativeCollection p_Conditions);
        Result GetRouteAddressInformation(int p_AddressKey, int p_Position);
    }

    public class RouteAddresses : IRouteAddresses
    {
        public RouteAddresses()
        {
            Route = new Route();
        }

        public int SequenceNumber { get; private set; }
        public Route Route { get; private set; }

        /// <summary>Loads the route address of the address and position.</summary>
        public Result GetRouteAddressInformation(int p_AddressKey, int p_Position)
        {
            DBOperativeCollection l_Conditions = new DBOperativeCollection();
            l_Conditions.Add(new IDOperativeByCommonID("MeterManagement.Water", "RouteAddresses.Address.AddressKey", ComparisonOperator.Equal, p_AddressKey));
            l_Conditions.Add(new IDOperativeByCommonID("MeterManagement.Water", "RouteAddresses.Position", ComparisonOperator.Equal, p_Position));
            return Load(l_Conditions);
        }

        /// <summary>Loads the first route address that meets the conditions.</summary>
        public Result Load(DBOperativeCollection p_Conditions)
        {
            DataRow l_Row = p_Conditions.Select().FirstOrDefault();
            if (l_Row == null) return Result.NoDataFound;
            SequenceNumber = BillingData.Int(l_Row, "SequenceNumber");
            Route.RouteId = BillingData.Str(l_Row, "RouteId");
            return Result.Success;
        }
    }
}
