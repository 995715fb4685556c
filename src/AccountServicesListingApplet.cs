namespace Welririx.Billing
{
    using System;
    using System.Data.Common;
    using System.Data;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.Search;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
	  using Welririx.UI.Web.Events;   

    /// <summary>
    /// AccountServicesListingApplet
    /// </summary>
    public class AccountServicesListingApplet : ChildVisualApplet
    {
        /// <summary>
        /// Account Services listing applet struct
        /// </summary>
        public struct AppletResultCodes
        {
            /// <summary>
            /// Result codes passed with errors: NULLComponent when a component cannot be created,
            /// FAILEDOperation when a step fails.
            /// </summary>
            public static long NULLComponent = 0;
            public static long FAILEDOperation = 1;
        }

        #region Constants

        /// <summary>
        /// Holds the Name of the Page
        /// </summary>
        private const string m_PAGENAME = "AccountServiceListing.aspx";

        /// <summary>
        /// Name of the AccountKey key to be stored in internal state
        /// </summary>
        private const string m_SVACCOUNTKEY = "AccountKey";

        /// <summary>
        /// Name of the CallerLink key to be stored in internal state
        /// </summary>
        private const string m_SVCALLERLINK = "CallerLink";

        /// <summary>
        /// Holds Account Services Grid
        /// </summary>
        private const string m_ACCOUNTGRID = "gdAccountServices";

        /// <summary>
        /// Holds AccountService Component
        /// </summary>
        private const string m_ACCOUNTSERVICEMONIKER = "Welririx.Billing.AccountService";

        /// <summary>
        /// Holds AccountServiceCollection Component
        /// </summary>
        private const string m_ACCOUNTSERVICECOLLECTIONMONIKER = "Welririx.Billing.AccountServiceCollection";

        /// <summary>
        /// Holds AccountService CompList Key
        /// </summary>
        private const string m_ACCOUNTSERVICE = "AccountService";

        /// <summary>
        /// Holds AccountServiceCollection CompList Key
        /// </summary>
        private const string m_ACCOUNTSERVICES = "AccountServiceCollection";

        #endregion

        /// <summary>
        /// Get the url of the page to use when we open this applet in Infoviewer/Popup mode.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                // Pages for this applet live beside the applet, so the URL is the base path joined
                // to the page name.
                return base.PagePath + "/" + m_PAGENAME;
            }
        }

        /// <summary>
        /// Called by the framework for the Applet to Clean up any state variables if the applet has to live past the page lifetime.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // The account key and caller link are applet state, so they are cleared along with the
            // base state when the applet ends.
            base.CleanUpStateSettings();
            this.ClearStateValue(m_SVACCOUNTKEY);
            this.ClearStateValue(m_SVCALLERLINK);
        }

        /// <summary>
        /// Set the default values for the applet.	This is called when it loads.
        /// </summary>
        /// <returns>AccountService and AccountServiceCollection Set to CompList</returns>
        protected override Result SetDefaultValues()
        {
            Result l_Result = Result.Success;
            // Set the default values from the base applet.
            l_Result += base.SetDefaultValues();

            // The components are only created if the base defaults succeeded; later steps fetch
            // them from CompList by key and expect them there.
            if (l_Result.IsSuccess)
            {
                //Initialize Values
                SaveStateValue(m_SVACCOUNTKEY, 1);

                // Create AccountService Object
                IAccountService l_AccountService = NewComponent(m_ACCOUNTSERVICEMONIKER, CurrentUser) as IAccountService;

                if (l_AccountService != null)
                {
                    // Stored under m_ACCOUNTSERVICE so GetSelectedService can fetch it again.
                    CompList.Add(l_AccountService, m_ACCOUNTSERVICE);
                }
                else
                {
                    l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create AccountService object in SetDefaultValues()");
                }

                // Create AccountServiceCollection
                IAccountServiceCollection l_AccountServiceCollection = NewComponent(m_ACCOUNTSERVICECOLLECTIONMONIKER, CurrentUser) as IAccountServiceCollection;
                if (l_AccountServiceCollection != null)
                {
                    // Stored under m_ACCOUNTSERVICES so LoadAccountServicesListing can fetch it
                    // again.
                    CompList.Add(l_AccountServiceCollection, m_ACCOUNTSERVICES);
                }
                else
                {
                    l_Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create AccountServiceCollection object in SetDefaultValues()");
                }
            }
            return l_Result;
        }

        /// <summary>
        /// Initialize and open the applet in a modal window
        /// </summary>
        /// <param name="p_objAccountKey"></param>
        /// <param name="p_sPageOpener"></param>
        /// <returns></returns>
        public Result InitView(object p_objAccountKey, string p_sPageOpener)
        {
            Result l_Result = Result.Success;
            // The key and opener are saved before the window opens, so the loads that follow can
            // read them from state.
            SaveStateValue(m_SVACCOUNTKEY, p_objAccountKey);
            SaveStateValue(m_SVCALLERLINK, p_sPageOpener);

            //open modal window
            l_Result += OpenModalWindow(PageUrl, 650, 436, "Account Services");

            return l_Result;
        }

        /// <summary>
        /// Initial load of applet, display grids
        /// </summary>
        /// <returns>AccountService DataTable with Account Services</returns>
        protected override Result InitialLoad()
        {
            Result l_Result = Result.Success;
            DataTable l_AccountService = new DataTable();
            // Perform Page Load Logic from the base applet.
            l_Result += base.InitialLoad();

            if (l_Result.IsSuccess)
            {
                //Load Data to Grids
                l_Result += LoadAccountServicesListing(ref l_AccountService);
            }

            // Add data to the grid
            if (l_Result.IsSuccess)
            {
                // The grid is found by its decorated name, because the applet prefixes control
                // names.
                Grid l_Grid = FindControl(GetDecoratedName(m_ACCOUNTGRID)) as Grid;
                l_Result += l_Grid.AddData(l_AccountService);
            }

            return l_Result;
        }

        /// <summary>
        /// Load ServicesGrid With the Account Services
        /// </summary>
        /// <param name="p_dtAccountService"></param>
        /// <returns></returns>
        public Result LoadAccountServicesListing(ref DataTable p_dtAccountService)
        {
            Result l_Result = Result.Success;

            IAccountServiceCollection l_AccountServiceCollection = CompList.GetByID(m_ACCOUNTSERVICES) as IAccountServiceCollection;
            int l_AccountKey = Converter.CastToInt(GetStateValue(m_SVACCOUNTKEY));

            // When the state holds no valid key (1 or less), the query is skipped, so the table
            // stays empty and has no columns.
            if (l_AccountKey > 1)
            {
                // The caller link decides whether asset or non-asset services are returned, so a
                // different caller changes the list.
                l_Result += l_AccountServiceCollection.GetAccountServices(l_AccountKey, GetAssetOrNonAsset());

                if (l_Result.IsSuccess)
                {
                    // The columns are only added when data was found; the rows below need these
                    // three columns, in this order.
                    if (!l_Result.IsNoDataFound)
                    {
                        p_dtAccountService.Columns.Add("gdcPrimaryKey");
                        p_dtAccountService.Columns.Add("gdcServicesName");
                        p_dtAccountService.Columns.Add("gdcDescription");
                    }

                    // Each row is key, service name, description; the key column is read back as
                    // gdcPrimaryKey when a row is selected.
                    foreach (IAccountService l_AccountService in l_AccountServiceCollection)
                    {
                        p_dtAccountService.Rows.Add(new object[] { l_AccountService.AccountServiceKey,
                                                                   l_AccountService.ServiceOptions.ServiceDefinition.Service,
                                                                   l_AccountService.ServiceOptions.ServiceDefinition.Description });
                    }
                }
            }

            return l_Result;
        }

        /// <summary>
        ///  onclick select
        /// </summary>
        public Result OnClickSelect()
        {
            Result l_Result = Result.Success;
            // A null grid state counts as an error, but a grid with no selected row just returns
            // success and does nothing.
            GridState l_gsAccountService = (this.GetControlValue(m_ACCOUNTGRID) as GridState);

            if (l_gsAccountService != null)
            {
                if (l_gsAccountService.SelectedRows.Count > 0)
                {
                    l_Result += GetSelectedService(l_gsAccountService);
                }
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Error in method OnClickSelect");
            }

            return l_Result;
        }

        /// <summary>
        /// This function gets the selected account service from the account service listing
        /// </summary>
        /// <param name="p_gsAccountService"></param>
        /// <returns></returns>
        private Result GetSelectedService(GridState p_gsAccountService)
        {
            Result l_Result = Result.Success;
            IAccountService l_AccountService = CompList.GetByID(m_ACCOUNTSERVICE) as IAccountService;

            if (l_AccountService != null)
            {
                // Only the first selected row is used, even when several rows are selected.
                int l_iAccountServiceKey = Converter.CastToInt(p_gsAccountService.SelectedRows[0].Cells["gdcPrimaryKey"].Value);

                // When the key cannot be converted, the method returns success without loading or
                // navigating.
                if (l_iAccountServiceKey != NullDefault.IntDefault)
                {
                    l_AccountService.AccountServiceKey = l_iAccountServiceKey;
                    l_Result += l_AccountService.LoadByKey();

                    if (l_Result.IsSuccess)
                    {
                        bool l_bAssetOrNonAsset = GetAssetOrNonAsset();

                        // A trade waste sample caller opens the sample applet with only the key;
                        // any other caller opens the information applet with the whole loaded
                        // service.
                        if (l_bAssetOrNonAsset)
                        {
                            l_Result += CallChildApplet("Welririx.Billing.TradeWasteSampleApplet", null, l_AccountService.AccountServiceKey);
                        }
                        else
                        {
                            l_Result += CallChildApplet("Welririx.Billing.ManageAccountTradeWasteInformationApplet", null, l_AccountService);
                        }
                    }
                    else
                    {
                        l_Result += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Error in method OnClickSelect");
                    }
                }
            }
            else
            {
                l_Result += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Error in method OnClickSelect");
            }
            return l_Result;
        }

        /// <summary>
        /// Get value of asset or non-asset from internalstate
        /// Used to check if TW Sample or TW Conductivity - Meter based type of service -  is selected
        /// </summary>
        /// <returns>true/false</returns>
        private bool GetAssetOrNonAsset()
        {
            bool l_bAssetOrNonAsset = false;

            // Without a caller link, this falls back to false, meaning non-asset.
            object l_oCaller = GetStateValue(m_SVCALLERLINK);
            if (l_oCaller != null)
            {
                string l_sCaller = Converter.CastToString(l_oCaller);
                // The comparison is exact and case-sensitive, so only the text "TradeWasteSample"
                // selects the asset path.
                if (l_sCaller == "TradeWasteSample")
                {
                    l_bAssetOrNonAsset = true;
                }
            }

            return l_bAssetOrNonAsset;
        }
    }
}
