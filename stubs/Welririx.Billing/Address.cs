// Stand-in for the business tier's address component, over the in-memory data.
namespace Welririx.Billing
{
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public interface IAddress
    {
        int AddressKey { get; set; }
        bool AllowDuplicateServices { get; }
        Result LoadByKey();
        Result AsString(ref string p_Text);
    }

    public class Address : Welririx.Core.Business.Component, IAddress
    {
        public int AddressKey { get; set; }

        /// <summary>Whether services of one kind may be added more than once at the address.</summary>
        public bool AllowDuplicateServices
        {
            get { return BillingData.Bool(BillingData.Row("Address", "AddressKey", AddressKey), "AllowDuplicateServices"); }
        }

        public Result LoadByKey()
        {
            return BillingData.Row("Address", "AddressKey", AddressKey) == null ? Result.NoDataFound : Result.Success;
        }

        /// <summary>The address on one line: number, street, city and postal code.</summary>
        public Result AsString(ref string p_Text)
        {
            DataRow l_Row = BillingData.Row("Address", "AddressKey", AddressKey);
            p_Text = l_Row == null ? "" : (BillingData.Str(l_Row, "StreetNumber") + " " + BillingData.Str(l_Row, "StreetName") + ", "
                + BillingData.Str(l_Row, "City") + " " + BillingData.Str(l_Row, "PostalCode")).Trim();
            return Result.Success;
        }
    }
}
