// Stand-in for the business tier's account service collection (Welririx.Billing), over the in-memory data.
namespace Welririx.Billing
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Data;

    public interface IAccountServiceCollection : IEnumerable
    {
        int Count { get; }
        Result GetAccountServices(int p_AccountKey, bool p_AssetOrNonAsset);
        Result GetActiveDuplicateServices(int p_AccountKey, int p_ServiceOptionsKey, int p_AddressServiceKey);
    }

    public class AccountServiceCollection : IAccountServiceCollection
    {
        private readonly List<IAccountService> m_Items = new List<IAccountService>();

        /// <summary>
        /// The account's services: those measured by an asset (meter based, trade waste sample) when
        /// the flag is set, the others when not; no-data-found when there are none.
        /// </summary>
        public Result GetAccountServices(int p_AccountKey, bool p_AssetOrNonAsset)
        {
            Result l_Result = Result.Success;
            m_Items.Clear();
            foreach (DataRow l_Row in BillingData.Rows("AccountService", "AccountKey", p_AccountKey))
            {
                AccountService l_Service = new AccountService { AccountServiceKey = BillingData.Int(l_Row, "AccountServiceKey") };
                l_Result += l_Service.LoadByKey();
                if (((int)l_Service.ServiceOptions.AssetType > 1) == p_AssetOrNonAsset) m_Items.Add(l_Service);
            }
            return l_Result.IsSuccess && m_Items.Count == 0 ? l_Result + Result.NoDataFound : l_Result;
        }

        public int Count
        {
            get { return m_Items.Count; }
        }

        /// <summary>The account's services in force of the same options (and address service, when one is given).</summary>
        public Result GetActiveDuplicateServices(int p_AccountKey, int p_ServiceOptionsKey, int p_AddressServiceKey)
        {
            m_Items.Clear();
            foreach (DataRow l_Row in BillingData.Rows("AccountService", "AccountKey", p_AccountKey))
            {
                if (AccountService.IsActive(l_Row) && BillingData.Int(l_Row, "ServiceOptionsKey") == p_ServiceOptionsKey
                    && (p_AddressServiceKey <= 1 || BillingData.Int(l_Row, "AddressServiceKey") == p_AddressServiceKey))
                {
                    AccountService l_Service = new AccountService { AccountServiceKey = BillingData.Int(l_Row, "AccountServiceKey") };
                    l_Service.LoadByKey();
                    m_Items.Add(l_Service);
                }
            }
            return Result.Success;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }
}
