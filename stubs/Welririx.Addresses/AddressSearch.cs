// Stand-in for the address tier's search (Welririx.Addresses): the addresses whose text contains
// the criteria, over the in-memory data.
namespace Welririx.Addresses
{
    using System.Data;
    using Welririx.Billing;
    using Welririx.Core;
    using Welririx.Core.Data;
    using Welririx.Search;

    public class AddressSearch : ISearchComponent
    {
        /// <summary>Rows with columns Address.AddressKey, Address.City and Address.Text.</summary>
        public Result Search(string p_Criteria, ref DataTable p_Rows)
        {
            p_Rows.Columns.Add("Address.AddressKey", typeof(int));
            p_Rows.Columns.Add("Address.City");
            p_Rows.Columns.Add("Address.Text");
            foreach (DataRow l_Row in BillingData.Rows("Address"))
            {
                Address l_Address = new Address { AddressKey = BillingData.Int(l_Row, "AddressKey") };
                string l_Text = "";
                l_Address.AsString(ref l_Text);
                if (l_Text.ToLowerInvariant().Contains((p_Criteria ?? "").Trim().ToLowerInvariant()))
                {
                    p_Rows.Rows.Add(l_Address.AddressKey, BillingData.Str(l_Row, "City"), l_Text);
                }
            }
            return p_Rows.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
        }
    }
}
