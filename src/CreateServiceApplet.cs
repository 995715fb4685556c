/*
 * Runs a multi-page modal wizard that adds a service to an account, collects its service
 * positions, and then creates the service together with those positions. InitView loads the
 * account and opens the first page. After that, each request runs InitialLoad, which rebuilds
 * whichever page is named in the CurrentPage state value. Click handlers validate the input,
 * update state and call SetCurrentPage to move on. Positions live in one DataTable kept in state,
 * and rows are addressed by their gcCurrentIndex column and the stored current index. Every
 * handler shares two CompList components: the service being built and the account's existing
 * use-for-days position.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Welririx.UI.Web.Events;

using Welririx.AssetManagement;
using Welririx.AssetManagement.Water;
using Welririx.AssetManagement.Sewer;
using Welririx.AssetManagement.Storm;
using Welririx.MeterManagement.Water;

using Label = Welririx.UI.Web.Controls.Label;

namespace Welririx.Billing
{
    /// <summary>
    /// Create Service
    /// </summary>
    public class CreateServiceApplet : ChildVisualApplet
    {
        #region "Constants"

        /*
          * The names used in this Applet adhere to the following guidelines. Thank You.
          * Name pattern: m_XXX
          *      m_TTT               Constants
          *      m_SV...             Constants - StateValues
          *      m_DD...             DropDownBox's of controls (DD)
          *      m_ID...             Component IDs as defined
          */
        private const string m_SERVICE = "AccountService";
        /// <summary>
        /// CompList ID of the second component that SetDefaultValues registers. It is a service
        /// position loaded with the account's existing use-for-days position. Its key and flag are
        /// checked before any new position may carry that flag, and the object itself is passed to
        /// CreateAccountService when the service is created.
        /// </summary>
        private const string m_USE_FOR_DAYS_SERVICE_POSITION = "UserForDaysServicePosition";

        /// <summary>
        /// Monikers handed to NewComponent. The AccountService moniker is also set as the Moniker
        /// of most edit boxes built in RenderServicePage, RenderServiceSummaryPage and
        /// SetServiceCustomField.
        /// </summary>
        private const string m_MONIKER_ASSETLOCATION = "Welririx.AssetManagement.AssetLocation";
        private const string m_MONIKER_LOCATION_HISTORY = "Welririx.AssetManagement.LocationHistory";
        private const string m_MONIKER_ROUTE_ADDRESSES = "Welririx.MeterManagement.Water.RouteAddresses";
        private const string m_MONIKER_SERVICE = "Welririx.Billing.AccountService";
        private const string m_MONIKER_SERVICE_POSITION = "Welririx.Billing.AccountServicePosition";
        private const string m_MONIKER_SERVICE_AREAS = "Welririx.Billing.ServiceAreaCollection";
        private const string m_MONIKER_SERVICE_CLASSES = "Welririx.Billing.ServiceClassCollection";
        private const string m_MONIKER_SERVICE_STATUSS = "Welririx.Billing.ServiceStatusCollection";
        private const string m_MONIKER_SERVICE_DEFINITIONS = "Welririx.Billing.ServiceDefinitionCollection";

        /// <summary>
        /// Child applet opened by OnClickAddressPopUp. Its selection comes back through the
        /// OnAddressPopUpClose delegate.
        /// </summary>
        private const string m_APPLET_ADDRESS_POPUP = "Welririx.Billing.ServicePositionAddressPopUpApplet";

        /// <summary>
        /// Page and user control names. The .aspx names are also the values stored under the
        /// CurrentPage state key, and InitialLoad switches on them. Renaming one therefore changes
        /// which branch runs when the page is rebuilt.
        /// </summary>
        private const string m_PAGE_ADDRESSSELECTION = "ServicePositionAddressSelection.ascx";
        private const string m_PAGE_CREATESERVICE = "CreateServiceInformation.aspx";
        private const string m_PAGE_CREATESERVICEPOSITION = "CreateServicePositionInformation.aspx";
        private const string m_PAGE_READONLY_ADDRESSPOSITION = "ServicePositionAddressReadOnly.ascx";
        private const string m_PAGE_SERVICEPOSITION_MESSAGE = "ServicePositionInformationMessage.ascx";
        private const string m_PAGE_SERVICESUMMARY = "CreateServiceInformationSummary.aspx";
        private const string m_PAGE_SERVICEPOSITION_CONFIRMATION = "ServicePositionConfirmation.aspx";

        /// <summary>
        /// Keys for values kept in applet state between requests. CleanUpStateSettings clears all
        /// three.
        /// </summary>
        private const string m_SV_CurrentPage = "CurrentPage";
        /// <summary>
        /// Holds the DataTable built in CreateServicePositionDataTable. It has one row per
        /// collected service position and survives across requests until the state is cleaned up.
        /// </summary>
        private const string m_SV_ServicePositionDataTable = "Account ServicePosition DataTable";
        /// <summary>
        /// Zero-based index of the position row currently shown. It is matched against the
        /// gcCurrentIndex column, and OnSelectPositionDropDown also uses it as a position within
        /// the Rows collection.
        /// </summary>
        private const string m_SV_CurrentPositionIndex = "Current Position";

        /// <summary>
        /// Control IDs. Most pass through GetDecoratedName before lookup, but boolean values
        /// written by SetFormControlValue send the raw ID in a client command.
        /// </summary>
        private const string m_ID_btnMapDrawer = "btnMapDrawer";
        private const string m_ID_chkDontUseServicePosition = "chkDontUseService";
        private const string m_ID_chkHideReadingOnBill = "chkHideReadingOnBill";
        private const string m_ID_chkIncludeReadingInUsageHistory = "chkIncludeReadingInUsageHistory";
        private const string m_ID_chkSubtractive = "chkSubtractive";
        private const string m_ID_chkUseFordaysBetweenReading = "chkUseFordaysBetweenReading";
        private const string m_ID_ebAddress = "ebAddress";
        private const string m_ID_ebAssetType = "ebAssetType";
        /// <summary>
        /// The same ID is used for the positions drop-down on the address-selection view and for
        /// the position edit box on the read-only view, so code that reads or writes it works in
        /// either layout. It also serves as the label text of the summary's position box.
        /// </summary>
        private const string m_ID_eb_ddb_Position = "Position";
        private const string m_ID_ebMeterID = "ebCurrentMeterId";
        private const string m_ID_ebRoute = "ebRoute";
        private const string m_ID_ebSequence = "ebSequence";
        private const string m_ID_ebServicePeriodFromInfo = "ebServicePeriodFromInfo";
        private const string m_ID_ebServicePeriodToInfo = "ebServicePeriodToInfo";
        private const string m_ID_ebWinterAverage = "ebWinterAverage";
        private const string m_ID_lblMessage = "lblMessage";
        private const string m_ID_MessageContainer = "uccMessage";
        private const string m_ID_nbServicePosition = "nbServicePosition";
        private const string m_ID_PositionContainer = "uccPosition";
        private const string m_ID_chkIsGraphable = "chkIsGraphable";
        #endregion

        #region "Constructor"

        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateServiceApplet() { }

        #endregion

        #region "Overriden Properties and Methods"

        /// <summary>
        /// Get the URL for this applets page, based on the inherited property PagePath
        /// </summary>
        protected override string PageUrl
        {
            // Builds the URL of the first wizard page, which InitView opens in the modal window.
            get
            {
                return PagePath + "/" + m_PAGE_CREATESERVICE;
            }
        }

        /// <summary>
        /// Clears out all Values stored in session state that pertain to this Applet, i.e
        /// Only removes values with a key that starts with the Applet prefix
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Clears the wizard's three keys first and then lets the base class clear its own
            // state.
            ClearStateValue(m_SV_CurrentPage);
            ClearStateValue(m_SV_ServicePositionDataTable);
            ClearStateValue(m_SV_CurrentPositionIndex);
            base.CleanUpStateSettings();
        }

        /// <summary>
        /// Registers the two components that every handler fetches from CompList, but only when the
        /// base defaults succeed. A component NewComponent cannot create is left out without an
        /// error here. Later handlers then add NULLCompList errors when they look it up.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            res += base.SetDefaultValues();
            if (res.IsSuccess)
            {
                //AccountService and UseForDaysServicePosition can only be used with VisualApplets since their access might be limited
                IAccountService objService = NewComponent(m_MONIKER_SERVICE, this.CurrentUser) as IAccountService;
                if (objService != null)
                {
                    this.CompList.Add(objService, m_SERVICE);
                }
                IAccountServicePosition objServicePosition = NewComponent(m_MONIKER_SERVICE_POSITION, this.CurrentUser) as IAccountServicePosition;
                if (objServicePosition != null)
                {
                    this.CompList.Add(objServicePosition, m_USE_FOR_DAYS_SERVICE_POSITION);
                }
            }
            return res;
        }

        #endregion

        #region "Public Methods"

        /// <summary>
        /// Initializes the Applet with the parameters
        /// </summary>
        /// <param name="p_iAccountKey">Account Key</param>
        /// <returns>Result: Indicates success or failure</returns>
        public Result InitView(int p_iAccountKey)
        {
            Result res = Result.Success;
            // Without access for the current user, the method returns success without loading
            // anything or opening the window.
            if (this.CurrentUser.HasAccess(10048))
            {
                if (res.IsSuccess)
                {
                    IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
                    if (objService != null)
                    {
                        //Fetch Account information
                        objService.Account.AccountKey = p_iAccountKey;
                        // Loads the account by the given key into the service's Account. Later
                        // steps take the account key and address from it, for example to generate
                        // position rows at the account address.
                        res += objService.Account.LoadByKey();
                        if (res.IsSuccess)
                        {
                            // Loads any existing use-for-days position for the account into the
                            // shared component. ValidateUseForDaysBetweenReadingFlag later reads
                            // its key and flag from there without querying again.
                            IAccountServicePosition objServicePosition = this.CompList.GetByID(m_USE_FOR_DAYS_SERVICE_POSITION) as IAccountServicePosition;
                            if (objServicePosition != null)
                            {
                                //check if the use for days between reading flag has already been set for any existing account service
                                res += objServicePosition.GetUseForDaysServicePosition(p_iAccountKey);
                            }
                            else
                            {
                                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                    "Unable to get Service Position object from CompList in InitView()."
                                    );
                            }
                        }
                    }
                    else
                    {
                        res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                            "Unable to get Service object from CompList in InitView()."
                            );
                    }
                }
                if (res.IsSuccess)
                {
                    // The page name is saved before the window opens, so the first InitialLoad
                    // inside the modal window renders the service page. The window is 800 by 516.
                    SaveStateValue(m_SV_CurrentPage, m_PAGE_CREATESERVICE);
                    res += OpenModalWindow(this.PageUrl, 800, 516, "Add Service");
                }
            }
            return res;
        }

        #endregion

        #region "Overriden Event Handler Methods"

        /// <summary>
        /// Gets called by base.OnInit() in the event life cycle for the applet to
        /// perform any initialization. Note that the applet should restore all its 
        /// state in this method as at this point, the components have been restored, 
        /// loaded
        /// </summary>
        /// <returns>A result object that describes the error</returns>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            // Assigns instead of adding, so the base result replaces the initial success value.
            res = base.InitialLoad();
            if (res.IsSuccess)
            {
                string strCurrentPage = NullDefault.StringDefault;
                // If no CurrentPage value is stored, this returns an error Result and no page is
                // rebuilt.
                res += GetStringStateValue(m_SV_CurrentPage, ref strCurrentPage);
                if (res.IsSuccess)
                {
                    // Every wizard page is rebuilt from state on every request. A stored page name
                    // that is not listed here matches no case, and nothing is rendered for it.
                    switch (strCurrentPage)
                    {
                        case m_PAGE_CREATESERVICE:
                            res += SetCreateServicePage();
                            break;
                        case m_PAGE_CREATESERVICEPOSITION:
                            res += SetCreateServicePositionPage();
                            break;
                        // The confirmation page only needs its question text, which depends on
                        // whether any rows exist yet.
                        case m_PAGE_SERVICEPOSITION_CONFIRMATION:
                            res += ResetAddMoreServicePositionMessage();
                            break;
                        case m_PAGE_SERVICESUMMARY:
                            res += SetServiceSummaryPage();
                            break;
                    }
                }
            }
            return res;
        }

        #endregion

        #region "Specific Event Handlers"

        /// <summary>
        /// Add Service
        /// </summary>
        /// <returns>A result object</returns>
        public Result OnClickCreateServiceDone()
        {
            Result res = Result.Success;
            // Each step runs only when the page's own control validation passes. Otherwise the
            // handler returns success and the page stays as it is.
            if (ValidatePageControls())
            {
                IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
                if (objService != null)
                {
                    bool bIsValid = true;

                    // bIsValid comes back false when an active service with this definition
                    // already exists or the dates are out of order. The messages for both cases
                    // are shown inside the validation.
                    res += ValidateCreateServiceData(objService, ref bIsValid);

                    if (res.IsSuccess)
                    {
                        if (bIsValid)
                        {
                            // Done skips the position pages: the index is reset and the summary
                            // shows whatever rows the table already holds. Example: with an empty
                            // table, the summary shows the no-position notice.
                            SaveStateValue(m_SV_CurrentPositionIndex, 0);
                            res += SetCurrentPage(m_PAGE_SERVICESUMMARY);
                        }
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                        "Unable to get Service object from CompList in OnClickCreateServiceNext()."
                        );
                }
            }
            return res;
        }

        /// <summary>
        /// Select Service Position for the meter
        /// </summary>
        /// <returns>A result object</returns>
        public Result OnClickCreateServiceNext()
        {
            Result res = Result.Success;
            if (ValidatePageControls())
            {
                IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
                if (objService != null)
                {
                    bool bIsValid = true;

                    res += ValidateCreateServiceData(objService, ref bIsValid);

                    if (res.IsSuccess)
                    {
                        if (bIsValid)
                        {
                            string strNextPage = NullDefault.StringDefault;
                            // Picks the position page, the confirmation page or the summary. When
                            // the table is empty, it may first fill it with one row per position
                            // at the account address.
                            res += FindNextCreateServicePage(objService, out strNextPage);
                            if (res.IsSuccess)
                            {
                                // Position paging always starts at the first row, whichever page
                                // comes next.
                                SaveStateValue(m_SV_CurrentPositionIndex, 0);
                                res += SetCurrentPage(strNextPage);
                            }
                        }
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                        "Unable to get Service object from CompList in OnClickCreateServiceNext()."
                        );
                }
            }
            return res;
        }

        public Result OnChangeService()
        {
            // Runs when the service code box changes. It looks up the definitions whose Service
            // equals the typed code. Exactly one match loads that definition; none or several
            // blank the description and the custom field titles. If the definition key then
            // differs from before, the collected position rows are dropped. The custom field
            // section is rebuilt at the end.
            Result res = Result.Success;
            IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                // Captured before the lookup so that a change of definition can be detected
                // afterwards.
                int iPreviousServiceDefinitionKey = objService.ServiceOptions.ServiceDefinition.ServiceDefinitionKey;
                int iCurrentServiceDefinitionKey = NullDefault.IntDefault;

                IServiceDefinitionCollection objServiceDefinitionCollection = this.NewComponent(m_MONIKER_SERVICE_DEFINITIONS, CurrentUser) as IServiceDefinitionCollection;
                if (objServiceDefinitionCollection != null)
                {
                    // The filter compares ServiceDefinition.Service for equality with the code
                    // currently held on the service.
                    objServiceDefinitionCollection.MaxCollectionRecords = 0;
                    DBOperativeCollection objOperativeCollection = new DBOperativeCollection();
                    objOperativeCollection.Add(new IDOperativeByCommonID(
                                "Billing",
                                "ServiceDefinition.Service",
                                ComparisonOperator.Equal,
                                objService.ServiceOptions.ServiceDefinition.Service
                                ));

                    res += objServiceDefinitionCollection.Load(objOperativeCollection);
                    if (res.IsSuccess)
                    {
                        // Only an unambiguous match loads the full definition into the service.
                        if (objServiceDefinitionCollection.Count == 1)
                        {
                            //now populate the selected item 
                            res += objService.ServiceOptions.ServiceDefinition.LoadByID();
                        }
                        if (res.IsSuccess)
                        {
                            // IsNoDataFound comes from the collection load when no definition has
                            // the code. More than one match is handled the same way.
                            if (res.IsNoDataFound || objServiceDefinitionCollection.Count > 1)
                            {
                                //zero out the description but not the ID, the user is still typing
                                res += SetFormControlValue("ebServiceDescription", NullDefault.StringDefault);
                                objService.ServiceOptions.ServiceDefinition.Description = NullDefault.StringDefault;
                                //zero out the property values
                                objService.ServiceOptions.ServiceField1.Title = NullDefault.StringDefault;
                                objService.ServiceOptions.ServiceField2.Title = NullDefault.StringDefault;
                                objService.ServiceOptions.ServiceField3.Title = NullDefault.StringDefault;
                                //zero out the PK to allow for insert
                                objService.ServiceOptions.ServiceDefinition.ServiceDefinitionKey = 1;
                            }
                            else
                            {
                                //assign the found service to the page so it remains in the applet state
                                res += SetFormControlValue("ebServiceDescription", objService.ServiceOptions.ServiceDefinition.Description);
                            }
                            // With no match or several, this reads the 1 assigned just above. A
                            // previously loaded definition therefore counts as changed.
                            iCurrentServiceDefinitionKey = objService.ServiceOptions.ServiceDefinition.ServiceDefinitionKey;
                        }
                        // Example: a previous key of 7 and a newly matched key of 9 clear the
                        // rows, while retyping the same code keeps them. Position rows are built
                        // for one definition's asset type, which is why a change drops them.
                        if (iCurrentServiceDefinitionKey != iPreviousServiceDefinitionKey)
                        {
                            //different service definition is selected on change of service. Clear the ServicePosition DataTable
                            DataTable dtServicePosition;
                            res += GetDataTableStateValue(out dtServicePosition);
                            if (res.IsSuccess)
                            {
                                if (dtServicePosition.Rows.Count > 0)
                                {
                                    // Rows are cleared on the table held in state.
                                    // FindNextCreateServicePage only fills an empty table, so the
                                    // next Next click builds fresh rows for the new definition.
                                    dtServicePosition.Rows.Clear();
                                }
                            }
                        }
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                        "Unable to create Service Definition collection object in OnChangeService()."
                        );
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service object from CompList in OnChangeService()."
                    );
            }
            // Runs whether or not a definition matched. With blanked titles, SetServiceCustomField
            // adds no field boxes, so the old custom fields disappear.
            if (res.IsSuccess)
            {
                res += SetServiceCustomField(
                        objService.ServiceOptions.ServiceField1.Title,
                        objService.ServiceOptions.ServiceField2.Title,
                        objService.ServiceOptions.ServiceField3.Title
                    );
            }
            return res;
        }

        /// <summary>
        /// Event to capture the onchange event for the Service Area control
        /// </summary>
        /// <returns>A result object</returns>
        public Result OnChangeServiceArea()
        {
            // Runs when the service area box changes. It checks the typed code against the area
            // collection. One match loads the full area into the service; no match or several
            // clear the description. The status and class handlers below follow the same pattern.
            Result res = Result.Success;
            IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                //create a collection and see if the value set to service area is valid
                IServiceAreaCollection objServiceAreaCollection = this.NewComponent(m_MONIKER_SERVICE_AREAS, CurrentUser) as IServiceAreaCollection;
                if (objServiceAreaCollection != null)
                {
                    objServiceAreaCollection.MaxCollectionRecords = 0;
                    // The area code held on the service, which the ebServiceAreaName box binds to,
                    // becomes the collection filter.
                    objServiceAreaCollection.Code = objService.Area.Code;
                    res += objServiceAreaCollection.Load();
                    if (res.IsSuccess && objServiceAreaCollection.Count == 1)
                    {
                        res += objService.Area.LoadByID();
                    }


                    // An unmatched or ambiguous code keeps the typed code but drops the
                    // description, so no description from an earlier code stays on the service.
                    if (res.IsSuccess && (res.IsNoDataFound || objServiceAreaCollection.Count > 1))
                    {
                        objService.Area.Description = NullDefault.StringDefault;
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                        "Unable to create Service area collection object in OnChangeServiceArea()."
                        );
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service object from CompList in OnChangeServiceArea()."
                    );
            }
            return res;
        }

        /// <summary>
        /// Event to capture the onchange event for the Service Status control
        /// </summary>
        /// <returns>A result object</returns>
        public Result OnChangeServiceStatus()
        {
            // Same lookup as OnChangeServiceArea, for the service status code bound to
            // ebServiceStatusName.
            Result res = Result.Success;
            IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                //create a collection and see if the value set to service status is valid
                IServiceStatusCollection objServiceStatusCollection = this.NewComponent(m_MONIKER_SERVICE_STATUSS, CurrentUser) as IServiceStatusCollection;
                if (objServiceStatusCollection != null)
                {
                    objServiceStatusCollection.MaxCollectionRecords = 0;
                    objServiceStatusCollection.Code = objService.Status.Code;
                    res += objServiceStatusCollection.Load();
                    if (res.IsSuccess && objServiceStatusCollection.Count == 1)
                    {
                        res += objService.Status.LoadByID();
                    }


                    // An unmatched or ambiguous status code only loses its description.
                    if (res.IsSuccess && (res.IsNoDataFound || objServiceStatusCollection.Count > 1))
                    {
                        objService.Status.Description = NullDefault.StringDefault;
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                        "Unable to create Service Status collection object in OnChangeServiceStatus()."
                        );
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service object from CompList in OnChangeServiceStatus()."
                    );
            }
            return res;
        }

        /// <summary>
        /// Event to capture the onchange event for the Service Class control
        /// </summary>
        /// <returns>A result object</returns>
        public Result OnChangeServiceClass()
        {
            // Same lookup as OnChangeServiceArea, for the first service class code bound to
            // ebServiceClassName.
            Result res = Result.Success;
            IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                //create a collection and see if the value set to service class is valid
                IServiceClassCollection objServiceClassCollection = this.NewComponent(m_MONIKER_SERVICE_CLASSES, CurrentUser) as IServiceClassCollection;
                if (objServiceClassCollection != null)
                {
                    objServiceClassCollection.MaxCollectionRecords = 0;
                    objServiceClassCollection.Code = objService.ServiceClass1.Code;
                    res += objServiceClassCollection.Load();
                    if (res.IsSuccess && objServiceClassCollection.Count == 1)
                    {
                        res += objService.ServiceClass1.LoadByID();
                    }


                    // An unmatched or ambiguous class code only loses its description.
                    if (res.IsSuccess && (res.IsNoDataFound || objServiceClassCollection.Count > 1))
                    {
                        objService.ServiceClass1.Description = NullDefault.StringDefault;
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                        "Unable to create Service Class collection object in OnChangeServiceClass()."
                        );
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service object from CompList in OnChangeServiceClass()."
                    );
            }
            return res;
        }

        public Result OnAddressPopUpClose(params object[] p_arrSelectedAddress)
        {
            // Callback of the address pop-up. Only a GridState first argument is handled. Any
            // other argument, or a grid with no selected row, leaves everything unchanged and
            // returns success.
            Result res = Result.Success;
            if (p_arrSelectedAddress != null &&
                p_arrSelectedAddress.Length > 0 &&
                p_arrSelectedAddress[0] is GridState)
            {
                GridState gridState = p_arrSelectedAddress[0] as GridState;
                object objAddress = null;
                object objAddressKey = null;
                if (gridState.SelectedRows.Count > 0)
                {
                    GridState.GridRow gridRow = gridState.SelectedRows[0];
                    // The address text comes from the column bound to the third cell of the first
                    // selected row. The key comes from the column bound to Address.AddressKey.
                    objAddress = gridRow.Cells[gridRow.Cells[2].Column.Bind].Value;
                    objAddressKey = gridRow.Cells[gridRow.Cells["Address.AddressKey"].Column.Bind].Value;
                }
                if (objAddress != null && objAddressKey != null)
                {
                    int iAddressKey = Converter.CastToInt(objAddressKey);
                    int iMeterPosition = NullDefault.IntDefault;
                    // Switches the position area to the drop-down view and fills it for the chosen
                    // address, selecting the first entry.
                    res += PopulatePositionsDropDown(iAddressKey, 0);
                    if (res.IsSuccess)
                    {
                        // When positions were found, position 1 is taken and its route, sequence
                        // and installed meter are shown. Otherwise the row keeps the default
                        // position.
                        if (!res.IsNoDataFound)
                        {
                            iMeterPosition = 1;
                            res += DisplayRouteSequenceInstalledMeterID(iMeterPosition, iAddressKey);
                        }
                        if (res.IsSuccess)
                        {
                            // Replaces the current row with one for the chosen address, marked as
                            // a new address. ValidateSelectedAddressPosition later checks such
                            // rows for duplicate address and position pairs.
                            res += AddSelectedNonAccountAddressRow(iAddressKey, iMeterPosition, Converter.CastToString(objAddress), true);
                        }
                        if (res.IsSuccess)
                        {
                            // Writes the chosen address text into the address box of the newly
                            // swapped view.
                            res += SetFormControlValue(m_ID_ebAddress, Converter.CastToString(objAddress));
                        }
                    }
                }
            }
            return res;
        }

        public Result OnClickCreateServicePositionDone()
        {
            // Saves the current position row and, if it was accepted, goes straight to the summary
            // without visiting the remaining rows.
            Result res = Result.Success;
            if (ValidatePageControls())
            {
                bool bIsUpdated = true;
                int iCurrentIndex = NullDefault.IntDefault;
                res += GetIntStateValue(m_SV_CurrentPositionIndex, ref iCurrentIndex);
                if (res.IsSuccess)
                {
                    // bIsUpdated comes back false when a check fails or a use-for-days question
                    // box is open. The page then stays where it is.
                    res += ValidateAndUpdateServicePositionInformation(iCurrentIndex, out bIsUpdated);
                }
                if (res.IsSuccess)
                {
                    if (bIsUpdated)
                    {
                        res += SetCurrentPage(m_PAGE_SERVICESUMMARY);
                    }
                }
            }
            return res;
        }

        public Result OnClickCreateServicePositionNext()
        {
            // Saves the current row, then either shows the next row on the same page or leaves for
            // the confirmation page.
            Result res = Result.Success;
            if (ValidatePageControls())
            {
                bool bIsUpdated = true;
                int iCurrentIndex = NullDefault.IntDefault;
                res += GetIntStateValue(m_SV_CurrentPositionIndex, ref iCurrentIndex);
                if (res.IsSuccess)
                {
                    // A rejected row stops navigation, so the user stays on the same row with the
                    // message shown.
                    res += ValidateAndUpdateServicePositionInformation(iCurrentIndex, out bIsUpdated);
                }
                if (res.IsSuccess)
                {
                    if (bIsUpdated)
                    {
                        string strNextPage = NullDefault.StringDefault;
                        // This also stores index + 1 as the current index. Example: with three
                        // rows, index 1 gives the position page and row 2. Index 2 gives the
                        // confirmation page and a stored index of 3, which is the gcCurrentIndex
                        // that a row added by the confirmation Yes button will get.
                        res += FindNextCreateServicePositionPage(iCurrentIndex, ref strNextPage);
                        if (res.IsSuccess)
                        {
                            if (strNextPage.Equals(m_PAGE_CREATESERVICEPOSITION))
                            {
                                // Stays on the same page and only refreshes the controls from the
                                // next row.
                                res += DisplayServicePositionInformation(iCurrentIndex + 1);
                            }
                            else
                            {
                                //Re-enable the Done button before leaving the page
                                res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnDone", false));

                                res += SetCurrentPage(strNextPage);
                            }
                        }
                    }
                }
            }
            return res;
        }

        public Result OnClickCreateServicePositionPrevious()
        {
            // Saves the current row, then shows the previous row, or returns to the service page
            // when already on the first row.
            Result res = Result.Success;
            if (ValidatePageControls())
            {
                bool bIsUpdated = true;
                int iCurrentIndex = NullDefault.IntDefault;
                res += GetIntStateValue(m_SV_CurrentPositionIndex, ref iCurrentIndex);
                if (res.IsSuccess)
                {
                    res += ValidateAndUpdateServicePositionInformation(iCurrentIndex, out bIsUpdated);
                }
                if (res.IsSuccess)
                {
                    if (bIsUpdated)
                    {
                        string strPreviousPage = NullDefault.StringDefault;
                        // Only decides the target page. DisplayServicePositionInformation stores
                        // the lower index itself when it shows the row.
                        res += FindPreviousCreateServicePositionPage(iCurrentIndex, ref strPreviousPage);
                        if (res.IsSuccess)
                        {
                            if (strPreviousPage.Equals(m_PAGE_CREATESERVICEPOSITION))
                            {
                                res += DisplayServicePositionInformation(iCurrentIndex - 1);
                            }
                            else
                            {
                                res += SetCurrentPage(strPreviousPage);
                            }
                        }
                    }
                }
            }
            return res;
        }

        public Result OnClickAddressPopUp()
        {
            // Opens the address search. Its selection is delivered to OnAddressPopUpClose, and
            // null is passed as the child's extra argument.
            Result res = Result.Success;
            res += CallChildApplet(m_APPLET_ADDRESS_POPUP, new EventDelegate(this.OnAddressPopUpClose), null);
            return res;
        }

        public Result OnClickServicePositionSearchKnowledgeBase()
        {
            // Returns success without doing anything.
            Result res = Result.Success;
            return res;
        }

        public Result OnClickUseForDaysErrorMessageBoxClose(params object[] p_objResponse)
        {
            // Callback of the use-for-days question box, which is shown either on the position
            // page or on the summary. The stored current page decides which flag gets cleared. On
            // the summary, both answers then go on to create the service.
            Result res = Result.Success;
            string strCurrentPage = NullDefault.StringDefault;
            res += GetStringStateValue(m_SV_CurrentPage, ref strCurrentPage);
            if (res.IsSuccess)
            {
                // The first response element is read as text. Only "Yes" is handled specially;
                // every other answer takes the default branch.
                string strResponse = Converter.CastToString(p_objResponse[0]);
                switch (strResponse)
                {
                    case "Yes":
                        //user wants to replace existing use for days service position
                        res += SetExistingServicePositionUseForDaysFlagFalse();
                        if (res.IsSuccess)
                        {
                            // On the position page, Yes also clears the flag on the first table
                            // row that carries it. The row being edited is not saved here, so the
                            // user must submit the page again to keep the flag on it.
                            if (!strCurrentPage.Equals(m_PAGE_SERVICESUMMARY))
                            {
                                res += SetEnteredUseForDaysFlagFalse();
                            }
                        }
                        break;

                    default:
                        //No responce
                        /*custom message boxes have to be handled only on the page where this user has chosen UseForDaysBetweenReadings flag
                         as on the summary DB is not updated until the end of the process*/
                        if (strCurrentPage.Equals(m_PAGE_SERVICESUMMARY))
                        {
                            // On the summary, declining clears the flag on the first flagged row,
                            // so the service is created without replacing the existing position's
                            // flag.
                            res += SetEnteredUseForDaysFlagFalse();
                        }
                        else
                        {
                            // On the position page, declining just unchecks the box, so the row
                            // can be saved without the flag on the next submit.
                            res += SetFormControlValue(m_ID_chkUseFordaysBetweenReading, false);
                        }
                        break;
                }

                // On the summary, both answers end by creating the service. The existing
                // position's flag is cleared only after Yes.
                if (res.IsSuccess && strCurrentPage.Equals(m_PAGE_SERVICESUMMARY))
                {
                    res += StartAccountService();
                }
            }
            return res;
        }

        public Result OnSelectPositionDropDown()
        {
            // Runs when another position is picked in the drop-down. It refreshes the route,
            // sequence and installed meter for that address and position.
            Result res = Result.Success;

            //fetch existing service position information datatable
            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);

            if (res.IsSuccess)
            {
                //fetch current Position and Address key
                int iCurrentPosition = NullDefault.IntDefault;
                int iCurrentAddressKey = NullDefault.IntDefault;
                int iSelectedPosition = NullDefault.IntDefault;
                res += GetIntStateValue(m_SV_CurrentPositionIndex, ref iCurrentPosition);
                if (res.IsSuccess)
                {
                    // Indexes Rows by position rather than filtering on gcCurrentIndex. It relies
                    // on the rows staying in index order, which AddSelectedNonAccountAddressRow
                    // keeps by inserting its replacement at the same place.
                    iCurrentAddressKey = Converter.CastToInt(dtServicePosition.Rows[iCurrentPosition]["gcAddressKey"]);
                    res += GetFormControlValue(m_ID_eb_ddb_Position, ref iSelectedPosition);
                }

                if (res.IsSuccess)
                {
                    //fetch route/sequence/installed meter information and display on the page
                    res += DisplayRouteSequenceInstalledMeterID(iSelectedPosition, iCurrentAddressKey);
                }
            }
            return res;
        }

        public Result OnSelectDoNotUseServicePosition()
        {
            // Checking do-not-use makes the position, address and service-from controls optional.
            // Unchecking makes them required again.
            Result res = Result.Success;

            bool bDontUseServicePosition = false;
            res += GetFormControlValue(m_ID_chkDontUseServicePosition, ref bDontUseServicePosition);

            if (res.IsSuccess)
            {
                // Always passes true, so the drop-down form of the position control is the one
                // updated.
                res += ResetRequiredProperty(true, bDontUseServicePosition);
            }

            return res;
        }

        public Result OnClickServicePositionConfirmationNext()
        {
            // Next on the confirmation page goes to the summary without adding a row.
            Result res = Result.Success;

            res += SetCurrentPage(m_PAGE_SERVICESUMMARY);

            return res;
        }

        public Result OnClickServicePositionConfirmationNo()
        {
            // No on the confirmation page behaves exactly like Next.
            Result res = Result.Success;

            res += SetCurrentPage(m_PAGE_SERVICESUMMARY);

            return res;
        }

        public Result OnClickServicePositionConfirmationPrevious()
        {
            // Goes back from the confirmation page. With no rows it shows the service page;
            // otherwise it shows the last row. Example: three rows store index 2.
            Result res = Result.Success;

            //fetch existing service position information datatable
            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);

            if (res.IsSuccess)
            {
                if (dtServicePosition.Rows.Count <= 0)
                {
                    res += SetCurrentPage(m_PAGE_CREATESERVICE);
                }
                else
                {
                    SaveStateValue(m_SV_CurrentPositionIndex, dtServicePosition.Rows.Count - 1);
                    res += SetCurrentPage(m_PAGE_CREATESERVICEPOSITION);
                }
            }

            return res;
        }

        public Result OnClickServicePositionConfirmationYes()
        {
            // Adds an empty row for a further position, with no address or position yet and marked
            // as a new address. It then shows the position page, whose InitialLoad renders that
            // row through the stored current index.
            Result res = Result.Success;

            IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                // The row gets gcCurrentIndex equal to the row count before the add. That matches
                // the index FindNextCreateServicePositionPage stored, or the 0 stored by
                // OnClickCreateServiceNext when the table was empty.
                res += AddServicePositionInformationRow(objService.StartDateTime.Date, NullDefault.IntDefault, NullDefault.IntDefault, NullDefault.StringDefault, true);
                if (res.IsSuccess)
                {
                    res += SetCurrentPage(m_PAGE_CREATESERVICEPOSITION);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service object from CompList in OnClickServicePositionConfirmationYes()."
                    );
            }

            return res;
        }

        public Result OnClickRemoveServicePositionLink()
        {
            // Handles the Remove link on the summary. The clicked label's ID was built in
            // DisplayServicePositionSummary as lblRemoveServicePosition-address-position. When
            // split on '-', elements 1 and 2 are taken as the address key and the position.
            Result res = Result.Success;

            string strControlID = this.VContext.SourceID;
            string[] arrIDValue = strControlID.Split('-');
            if (arrIDValue.Length >= 3)
            {
                // Example: lblRemoveServicePosition-120-2 gives the filter "gcAddressKey =120 AND
                // gcPosition =2".
                string strFilterExpression = "gcAddressKey =" + arrIDValue[1];
                string strFilterPosition = "gcPosition =" + arrIDValue[2];
                string strFilter = strFilterExpression + " AND " + strFilterPosition;

                //fetch existing service position information datatable
                DataTable dtServicePosition;
                res += GetDataTableStateValue(out dtServicePosition);

                if (res.IsSuccess)
                {
                    //update the datatable
                    DataRow[] arrServicePosition = dtServicePosition.Select(strFilter);
                    // Only the first matching row is changed. An ID with fewer than three parts,
                    // or with no match, does nothing.
                    if (arrServicePosition.Length > 0)
                    {
                        // The row is marked do-not-use instead of being deleted, so row indexes
                        // stay stable. The summary skips it and StartAccountService does not
                        // create it.
                        arrServicePosition[0]["gcDoNotUse"] = true;
                        dtServicePosition.AcceptChanges();
                        // Rebuilds the summary straight away so the removed group disappears.
                        res += SetServiceSummaryPage();
                    }
                }
            }

            return res;
        }

        public Result OnClickServiceInformationSummaryDone()
        {
            // Finishes the wizard. If any kept row carries the use-for-days flag and the account
            // already has a flagged position, a Yes/No/Cancel box asks first and
            // OnClickUseForDaysErrorMessageBoxClose continues. Otherwise the service is created
            // right away.
            Result res = Result.Success;

            bool bIsUseForDaysFlagSelected = false;
            bool bIsExistingPositionExists = false;

            res += CheckEnteredUseForDaysFlag(m_PAGE_SERVICESUMMARY, ref bIsUseForDaysFlagSelected);
            if (res.IsSuccess)
            {
                if (bIsUseForDaysFlagSelected)
                {
                    //fetch existing useForDaysService Position
                    IAccountServicePosition objServicePosition = this.CompList.GetByID(m_USE_FOR_DAYS_SERVICE_POSITION) as IAccountServicePosition;
                    if (objServicePosition != null)
                    {
                        IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
                        if (objService != null)
                        {
                            // Queries the account's flagged position again into the shared
                            // component, so the check uses the current stored state rather than
                            // what InitView loaded.
                            res += objServicePosition.GetUseForDaysServicePosition(objService.Account.AccountKey);
                        }
                        else
                        {
                            res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                "Unable to get Service object from CompList in OnClickServiceInformationSummaryDone()."
                                );
                        }

                        // With no data found, the flag stays false and no question is asked.
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            bIsExistingPositionExists = objServicePosition.UseForDaysBetweenReadings;
                        }
                    }
                    else
                    {
                        res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                            "Unable to get Service Position object from CompList in OnClickServiceInformationSummaryDone()."
                            );
                    }
                }
            }
            if (res.IsSuccess)
            {
                // Both conditions must hold for the question. A flagged row alone, or an existing
                // flagged position alone, goes straight to creation.
                if (bIsUseForDaysFlagSelected && bIsExistingPositionExists != false)
                {
                    res += DisplayMessage("FOUNDUseForDaysReadingFlag", NullDefault.StringDefault, new EventDelegate(OnClickUseForDaysErrorMessageBoxClose));
                }
                else
                {
                    res += StartAccountService();
                }
            }

            return res;
        }

        public Result OnClickServiceInformationSummaryPrevious()
        {
            // Same navigation as Previous on the confirmation page: no rows returns to the service
            // page, otherwise the last row is shown.
            Result res = Result.Success;

            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);

            if (res.IsSuccess)
            {
                if (dtServicePosition.Rows.Count <= 0)
                {
                    res += SetCurrentPage(m_PAGE_CREATESERVICE);
                }
                else
                {
                    SaveStateValue(m_SV_CurrentPositionIndex, dtServicePosition.Rows.Count - 1);
                    res += SetCurrentPage(m_PAGE_CREATESERVICEPOSITION);
                }
            }

            return res;
        }

        public Result OnClickServiceSummarySearchKnowledgeBase()
        {
            // Returns success without doing anything.
            Result res = Result.Success;
            return res;
        }
        #endregion

        #region "Service Page Methods"

        private Result SetCreateServicePage()
        {
            // Rebuilds the first page. It makes sure the position table exists, then adds the
            // service edit boxes.
            Result res = Result.Success;

            IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                // Creating the table here guarantees that later GetDataTableStateValue calls find
                // it. The table is created once and kept while the user moves between pages.
                res += CreateServicePositionDataTable();
                res += RenderServicePage();
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service object from CompList in SetCreateServicePage()."
                    );
            }

            return res;
        }

        private Result SetServiceCustomFieldLabels(string p_strFieldTitle1, string p_strFieldTitle2, string p_strFieldTitle3)
        {
            // Sets the three custom field labels. Any title that trims to the default string falls
            // back to SRVVAL1, SRVVAL2 or SRVVAL3.
            Result res = Result.Success;

            string strServiceField1Label = "SRVVAL1";
            string strServiceField2Label = "SRVVAL2";
            string strServiceField3Label = "SRVVAL3";

            if (p_strFieldTitle1.Trim() != NullDefault.StringDefault)
            {
                strServiceField1Label = p_strFieldTitle1;
            }
            if (p_strFieldTitle2.Trim() != NullDefault.StringDefault)
            {
                strServiceField2Label = p_strFieldTitle2;
            }
            if (p_strFieldTitle3.Trim() != NullDefault.StringDefault)
            {
                strServiceField3Label = p_strFieldTitle3;
            }

            res += SetLabelValue("lblServiceCustomLabel1", strServiceField1Label);
            res += SetLabelValue("lblServiceCustomLabel2", strServiceField2Label);
            res += SetLabelValue("lblServiceCustomLabel3", strServiceField3Label);

            return res;
        }

        private Result CheckActiveAccountService(int p_iAccountKey, int p_iServiceDefinitionKey, ref bool p_bServiceExists)
        {
            // Reports whether the account already has an active service for the given definition.
            // The answer starts as true, so a missing component counts as an existing service and
            // blocks the wizard. Only a key of 1 or less after a successful lookup counts as none.
            Result res = Result.Success;
            bool bActiveAccountServiceExists = true;
            IAccountService objAccountService = NewComponent(m_MONIKER_SERVICE, CurrentUser) as IAccountService;
            if (objAccountService != null)
            {
                res += objAccountService.GetActiveAccountService(p_iAccountKey, p_iServiceDefinitionKey);
                // Example: a key of 0 or 1 means no active service, while a key of 35 means one
                // exists.
                if (res.IsSuccess && objAccountService.AccountServiceKey <= 1)
                {
                    bActiveAccountServiceExists = false;
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                    "Unable to create service object in CheckActiveAccountService()."
                    );
            }
            p_bServiceExists = bActiveAccountServiceExists;

            return res;
        }

        private Result CreateServicePositionDataTable()
        {
            Result res = Result.Success;

            //One time operation - DataTable for Account ServicePosition - create the datatable
            Object objServiceDataTable = GetStateValue(m_SV_ServicePositionDataTable);
            // The table persists in state, so this branch runs only when none is stored yet. Rows
            // collected earlier are kept when the service page is rebuilt, for example after
            // Previous.
            if (objServiceDataTable == null)
            {
                DataTable dtServicePosition = new DataTable();
                // Column order matters. AddServicePositionInformationRow adds values by position,
                // and AddSelectedNonAccountAddressRow overwrites element 0 of ItemArray, treating
                // it as gcCurrentIndex.
                dtServicePosition.Columns.Add(new DataColumn("gcCurrentIndex", typeof(int)));
                dtServicePosition.Columns.Add(new DataColumn("gcAddressKey", typeof(int)));
                dtServicePosition.Columns.Add(new DataColumn("gcAddress", typeof(string)));
                dtServicePosition.Columns.Add(new DataColumn("gcPosition", typeof(int)));
                dtServicePosition.Columns.Add(new DataColumn("gcMeterID", typeof(string)));
                dtServicePosition.Columns.Add(new DataColumn("gcStartDate", typeof(DateTime)));
                dtServicePosition.Columns.Add(new DataColumn("gcStopDate", typeof(DateTime)));
                dtServicePosition.Columns.Add(new DataColumn("gcRoute", typeof(string)));
                dtServicePosition.Columns.Add(new DataColumn("gcSequence", typeof(int)));
                dtServicePosition.Columns.Add(new DataColumn("gcWinterAverage", typeof(double)));
                dtServicePosition.Columns.Add(new DataColumn("gcSubtractive", typeof(bool)));
                dtServicePosition.Columns.Add(new DataColumn("gcHideReading", typeof(bool)));
                dtServicePosition.Columns.Add(new DataColumn("gcIncludeReading", typeof(bool)));
                dtServicePosition.Columns.Add(new DataColumn("gcUseForDays", typeof(bool)));
                dtServicePosition.Columns.Add(new DataColumn("gcDoNotUse", typeof(bool)));
                dtServicePosition.Columns.Add(new DataColumn("gcNewAddress", typeof(bool)));
                dtServicePosition.Columns.Add(new DataColumn("gcGraphable", typeof(bool)));

                SaveStateValue(m_SV_ServicePositionDataTable, dtServicePosition);
            }

            return res;
        }

        private Result FindNextCreateServicePage(IAccountService p_objService, out string p_strNextPage)
        {
            // Chooses the page that follows the service page. Rows are generated only when the
            // table is empty. Otherwise the position page is returned and the existing rows are
            // reused.
            Result res = Result.Success;
            string strNextPage = m_PAGE_CREATESERVICEPOSITION;
            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);
            if (res.IsSuccess && dtServicePosition.Rows.Count == 0)
            {
                int iMaxPosition = NullDefault.IntDefault;
                int iAssetType = (int)p_objService.ServiceOptions.AssetType;
                // Asset types above NoMeter have positions to choose. NoMeter and anything below
                // it go straight to the summary with no rows.
                if (iAssetType > (int)ServiceDefinitionAssetType.NoMeter)
                {
                    //if asset type is found
                    int iAddressKey = p_objService.Account.Address.AddressKey;
                    // Looks up the highest position for this asset type at the account's own
                    // address.
                    res += GetMaximumPosition(iAssetType, iAddressKey, ref iMaxPosition);
                    // A maximum of 0, or the default when no location is found, leads to the
                    // question about adding a position at another address.
                    if (res.IsSuccess && iMaxPosition > 0)
                    {
                        //Faster to populate account address information
                        string strAccountAddress = NullDefault.StringDefault;
                        res += p_objService.Account.Address.AsString(ref strAccountAddress);
                        // Adds one row per position at the account address, all sharing its text.
                        // Example: a maximum of 3 adds rows with indexes 0, 1 and 2 for positions
                        // 1, 2 and 3, each marked as not a new address.
                        for (int i = 1; i <= iMaxPosition; i++)
                        {
                            res += AddServicePositionInformationRow(p_objService.StartDateTime.Date, iAddressKey, i, strAccountAddress, false);
                        }
                    }
                    else
                    {
                        //found no route addresses
                        strNextPage = m_PAGE_SERVICEPOSITION_CONFIRMATION;
                    }
                }
                else
                {
                    //if asset type is no asset type, skip selecting position
                    strNextPage = m_PAGE_SERVICESUMMARY;
                }
            }

            p_strNextPage = strNextPage;

            return res;
        }

        private Result GetMaximumPosition(int p_iAssetType, int p_iAddressKey, ref int p_iMaxPosition)
        {
            // Asks the asset location for the highest position of the given asset type at the
            // address. With no data found, the default is returned.
            Result res = Result.Success;
            int iMaxPosition = NullDefault.IntDefault;
            IAssetLocation objAssetLocation = NewComponent(m_MONIKER_ASSETLOCATION, CurrentUser) as IAssetLocation;
            if (objAssetLocation != null)
            {
                objAssetLocation.Address.AddressKey = p_iAddressKey;
                objAssetLocation.AssetType.AssetType = p_iAssetType;
                res += objAssetLocation.GetMaxPosition();
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    iMaxPosition = objAssetLocation.Position;
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                    "Unable to create objAssetLocation object in GetMaximumPosition()."
                    );
            }
            p_iMaxPosition = iMaxPosition;

            return res;
        }

        private Result ValidateCreateServiceData(IAccountService p_objService, ref bool p_bIsValid)
        {
            // Checks the service page. An active service with the same definition shows
            // EXISTService. Only when there is none are the dates checked, and GREATERTODate is
            // shown when the start is not before a set stop date. Either problem sets p_bIsValid
            // to false.
            Result res = Result.Success;
            bool bIsValid = true;
            bool bIsServiceActive = true;
            res += CheckActiveAccountService(p_objService.Account.AccountKey, p_objService.ServiceOptions.ServiceDefinition.ServiceDefinitionKey, ref bIsServiceActive);
            if (res.IsSuccess)
            {
                if (bIsServiceActive)
                {
                    res += DisplayMessage("EXISTService", NullDefault.StringDefault, null);
                }
            }

            // Starts false so that a skipped date check counts as failed.
            bool bIsDateRangeValid = false;
            if (res.IsSuccess && !bIsServiceActive)
            {
                bIsDateRangeValid = ValidateDate(p_objService.StartDateTime, p_objService.StopDateTime);
                if (!bIsDateRangeValid)
                {
                    res += DisplayMessage("GREATERTODate", NullDefault.StringDefault, null);
                }
            }

            // Example: no active service and a valid range give true; an active service gives
            // false even if the dates are fine.
            if (bIsServiceActive || !bIsDateRangeValid)
            {
                bIsValid = false;
            }

            p_bIsValid = bIsValid;
            return res;
        }

        #endregion

        #region "Service Position Methods"

        private Result SetCreateServicePositionPage()
        {
            // Rebuilds the position page from state. It shows the service's asset type
            // description, then the row at the stored index.
            Result res = Result.Success;

            IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                string strAssetTypeDescription = Converter.CastToString(objService.ServiceOptions.AssetTypeDescription);
                res += SetFormControlValue(m_ID_ebAssetType, strAssetTypeDescription);
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service object from CompList in SetCreateServicePositionPage()."
                    );
            }
            if (res.IsSuccess)
            {
                int iCurrentPositionIndex = NullDefault.IntDefault;
                res += GetIntStateValue(m_SV_CurrentPositionIndex, ref iCurrentPositionIndex);
                if (res.IsSuccess)
                {
                    res += DisplayServicePositionInformation(iCurrentPositionIndex);
                }
            }
            return res;
        }

        private Result DisplayRouteSequenceInstalledMeterID(int p_iPosition, int p_iAddressKey)
        {
            // Looks up the route, sequence and installed meter ID for one address and position and
            // writes them to the page. A default sequence is shown as blank.
            Result res = Result.Success;
            string strRoute = NullDefault.StringDefault;
            int iSequence = NullDefault.IntDefault;
            res += GetAddressRouteSequence(p_iAddressKey, p_iPosition, ref strRoute, ref iSequence);

            if (res.IsSuccess)
            {
                if (iSequence != NullDefault.IntDefault)
                {
                    res += SetFormControlValue(m_ID_ebSequence, iSequence);
                }
                else
                {
                    res += SetFormControlValue(m_ID_ebSequence, NullDefault.StringDefault);
                }
                res += SetFormControlValue(m_ID_ebRoute, strRoute);
            }

            if (res.IsSuccess)
            {
                string strMeterID = NullDefault.StringDefault;
                // The meter lookup uses the asset type of the service's options, so it finds only
                // assets of that type.
                res += GetCurrentInstalledMeterID(p_iAddressKey, p_iPosition, ref strMeterID);
                if (res.IsSuccess)
                {
                    res += SetFormControlValue(m_ID_ebMeterID, strMeterID);
                }
            }

            return res;
        }

        private Result DisplayServicePositionMessage(string p_strMsgID)
        {
            // Swaps in the message control, then fills its label with the localized text for the
            // message ID, shown in red.
            Result res = Result.Success;

            //change page to message view
            res += this.SwapView(m_ID_MessageContainer, PagePath + "/" + m_PAGE_SERVICEPOSITION_MESSAGE);

            if (res.IsSuccess)
            {
                Label lblMessage = FindControl(m_ID_lblMessage) as Label;
                if (lblMessage != null)
                {
                    // The text variable starts as the message ID before the localized lookup
                    // writes into it.
                    string strMsgContent = p_strMsgID;
                    res += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strMsgContent, this, p_strMsgID);

                    if (res.IsSuccess)
                    {
                        lblMessage.Text = "<Font color=Red >" + strMsgContent + "</Font>";
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error,
                        "Unable to find lblMessage in DisplayServicePositionMessage()."
                        );
                }
            }
            return res;
        }

        private Result FillPositionsDropDown(int p_iMaxPosition, int p_iSelectedIndex)
        {
            // Adds items 1 to p_iMaxPosition, with text and value equal, then selects an item by
            // zero-based index. Example: a maximum of 3 and index 1 selects "2".
            Result res = Result.Success;

            DropDownBox ddbPositions = FindControl(m_ID_eb_ddb_Position) as DropDownBox;
            if (ddbPositions != null)
            {
                for (int i = 1; i <= p_iMaxPosition; i++)
                {
                    DropDownItem item = new DropDownItem();
                    item.Text = Converter.CastToString(i);
                    item.Value = Converter.CastToString(i);
                    ddbPositions.AddItem(item);
                }
                ddbPositions.SelectedIndex = p_iSelectedIndex;
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error,
                    "Unable to find position dropdown control in FillPositionsDropDown()."
                    );
            }

            return res;
        }

        private Result PopulatePositionsDropDown(int p_iAddressKey, int p_iSelectedIndex)
        {
            // Switches the position area to the drop-down view and fills it for the address. A
            // default address key only swaps the view. When no position exists, a NOPositionFound
            // validation message is attached to the drop-down instead of filling it.
            Result res = Result.Success;

            //change page to page with dropdown
            res += this.SwapView(m_ID_PositionContainer, PagePath + "/" + m_PAGE_ADDRESSSELECTION);

            if (res.IsSuccess && p_iAddressKey != NullDefault.IntDefault)
            {
                IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
                if (objService != null)
                {
                    //now see if the positions are there to fill - the service asset will be known by now
                    int iMaxPosition = NullDefault.IntDefault;
                    int iAssetType = (int)objService.ServiceOptions.AssetType;
                    res += GetMaximumPosition(iAssetType, p_iAddressKey, ref iMaxPosition);
                    if (res.IsSuccess)
                    {
                        //if there are positions to fill in
                        if (iMaxPosition.Equals(NullDefault.IntDefault))
                        {
                            res += DisplayMessage("NOPositionFound", this.GetDecoratedName(m_ID_eb_ddb_Position), null);
                        }
                        else
                        {
                            res += FillPositionsDropDown(iMaxPosition, p_iSelectedIndex);
                        }
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service object from CompList in PopulatePositionsDropDown()."
                    );
                }
                // Applies the required flags from the current state of the do-not-use checkbox to
                // the freshly swapped controls.
                if (res.IsSuccess)
                {
                    //explicitely clear out the message for no meter position for 
                    res += OnSelectDoNotUseServicePosition();
                }
            }

            return res;
        }

        private Result AddSelectedNonAccountAddressRow(int p_iAddressKey, int p_iPosition, string p_strAddress, bool p_bIsNewAddressPosition)
        {
            // Puts a row for another address in place of the current row. It keeps the current
            // gcCurrentIndex and the same place in the Rows collection.
            Result res = Result.Success;

            //fetch existing service position information datatable
            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);

            if (res.IsSuccess)
            {
                int iCurrentPosition = NullDefault.IntDefault;
                res += GetIntStateValue(m_SV_CurrentPositionIndex, ref iCurrentPosition);

                if (res.IsSuccess)
                {
                    //remove the existing row (the account addres) and replace with new address 
                    string strFilter = "gcCurrentIndex = " + iCurrentPosition;
                    // Finds the row being replaced by its index value, not by its position in
                    // Rows.
                    DataRow[] arrServicePosition = dtServicePosition.Select(strFilter);
                    if (arrServicePosition.Length > 0)
                    {
                        // The existing row at the current index is removed; the replacement row
                        // takes its place and its index below.
                        arrServicePosition[0].Delete();
                        dtServicePosition.AcceptChanges();
                    }

                    //add the newly found addreess/position to the existing datatable with other positions 
                    IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
                    if (objService != null)
                    {
                        // The new row is appended with gcCurrentIndex equal to the row count.
                        // Example: rows 0, 1 and 2 with current index 1. After the delete two rows
                        // remain, so the appended row gets 2 until it is moved below.
                        res += AddServicePositionInformationRow(objService.StartDateTime.Date, p_iAddressKey, p_iPosition, p_strAddress, p_bIsNewAddressPosition);
                        if (res.IsSuccess)
                        {
                            DataRow drAdded = dtServicePosition.Rows[dtServicePosition.Rows.Count - 1];
                            object[] arrAddedValues = drAdded.ItemArray;
                            // Element 0 is gcCurrentIndex. The row is rebuilt with the current
                            // index and inserted at that position in Rows, so row order matches
                            // the index again. In the example, the row returns to index 1 between
                            // rows 0 and 2.
                            arrAddedValues[0] = iCurrentPosition;
                            dtServicePosition.Rows.Remove(drAdded);
                            DataRow drReplacement = dtServicePosition.NewRow();
                            drReplacement.ItemArray = arrAddedValues;
                            dtServicePosition.Rows.InsertAt(drReplacement, iCurrentPosition);
                            dtServicePosition.AcceptChanges();
                        }
                    }
                    else
                    {
                        res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                         "Unable to get Service object from CompList in AddSelectedNonAccountAddressRow()."
                         );
                    }
                }
            }

            return res;
        }

        private Result AddServicePositionInformationRow(DateTime dtServiceStartDate, int p_iAddressKey, int p_iPosition, string p_strAddress, bool p_bIsNewAddressPosition)
        {
            // Appends a row for one address and position. Route, sequence and meter ID are looked
            // up only when the position is above 0, so the empty row added from the confirmation
            // page keeps the defaults.
            Result res = Result.Success;

            int iSequence = NullDefault.IntDefault;
            string strRoute = NullDefault.StringDefault;
            string strMeterID = NullDefault.StringDefault;

            if (res.IsSuccess && p_iPosition > 0)
            {
                res += GetAddressRouteSequence(p_iAddressKey, p_iPosition, ref strRoute, ref iSequence);
                if (res.IsSuccess)
                {
                    res += GetCurrentInstalledMeterID(p_iAddressKey, p_iPosition, ref strMeterID);
                }
            }

            if (res.IsSuccess)
            {
                //fetch existing service position information datatable
                DataTable dtServicePosition;
                res += GetDataTableStateValue(out dtServicePosition);

                if (res.IsSuccess)
                {
                    // Values follow the column order of CreateServicePositionDataTable.
                    // gcCurrentIndex is the row count before the add, and the stop date and winter
                    // average start at their defaults. Of the flags, only include-reading starts
                    // true, and new-address comes from the argument.
                    dtServicePosition.Rows.Add(dtServicePosition.Rows.Count, p_iAddressKey, p_strAddress, p_iPosition, strMeterID,
                    dtServiceStartDate, NullDefault.DateTimeDefault, strRoute, iSequence, NullDefault.DoubleDefault,
                    false, false, true, false, false, p_bIsNewAddressPosition, false);

                    dtServicePosition.AcceptChanges();
                }
            }

            return res;
        }

        private Result ClearServicePositionPage()
        {
            // Resets every position control before a row is loaded, so values from the previously
            // shown row do not carry over into fields the new row leaves at default.
            Result res = Result.Success;
            res += base.SetControlValueContaining(m_ID_ebMeterID, NullDefault.StringDefault);
            res += base.SetControlValueContaining(m_ID_ebRoute, NullDefault.StringDefault);
            res += base.SetControlValueContaining(m_ID_ebSequence, NullDefault.StringDefault);
            res += base.SetControlValueContaining(m_ID_ebServicePeriodFromInfo, "");
            res += base.SetControlValueContaining(m_ID_ebServicePeriodToInfo, "");
            res += SetFormControlValue(m_ID_ebWinterAverage, NullDefault.DoubleDefault);
            res += SetFormControlValue(m_ID_chkUseFordaysBetweenReading, false);
            res += SetFormControlValue(m_ID_chkHideReadingOnBill, false);
            res += SetFormControlValue(m_ID_chkIncludeReadingInUsageHistory, false);
            res += SetFormControlValue(m_ID_chkSubtractive, false);
            res += SetFormControlValue(m_ID_chkIsGraphable, false);
            res += base.SetControlValueContaining(this.GetDecoratedName(m_ID_chkDontUseServicePosition), false);
            return res;
        }

        private Result DisplayServicePositionInformation(int p_iCurrentPositionIndex)
        {
            // Shows the row whose gcCurrentIndex equals the given index. New-address rows get the
            // address-selection view with a positions drop-down; rows at the account address get a
            // read-only view. The index is stored only when a row is found, so an index with no
            // row leaves the stored index unchanged.
            Result res = Result.Success;
            res += ClearServicePositionPage();

            //fetch existing service position information datatable
            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);

            if (res.IsSuccess)
            {
                //show xth row
                string strFilter = "gcCurrentIndex = " + p_iCurrentPositionIndex;
                DataRow[] arrServicePosition = dtServicePosition.Select(strFilter);
                if (arrServicePosition.Length > 0)
                {
                    int iPosition = Converter.CastToInt(arrServicePosition[0]["gcPosition"]);
                    bool bDoNotUse = (bool)arrServicePosition[0]["gcDoNotUse"];
                    bool bIsNewAddress = (bool)arrServicePosition[0]["gcNewAddress"];
                    bool bHideNextButton = false;
                    if (bIsNewAddress)
                    {
                        res += DisplayServicePositionMessage("NOMeterPositionFound");
                        if (res.IsSuccess)
                        {
                            // Reads column gcAddresskey. A DataRow name lookup falls back to a
                            // case-insensitive match, so this resolves to gcAddressKey.
                            int iAddressKey = Converter.CastToInt(arrServicePosition[0]["gcAddresskey"]);
                            // A row added by the confirmation Yes button has a default key and
                            // position, so it gets no drop-down. Example: position 2 selects
                            // drop-down index 1.
                            if (iAddressKey != NullDefault.IntDefault && iPosition != NullDefault.IntDefault)
                            {
                                res += PopulatePositionsDropDown(iAddressKey, iPosition - 1);
                            }
                            else
                            {
                                //not positions available, hide the Next button
                                bHideNextButton = true;
                                // Without a known address, only the empty address-selection view
                                // is shown. The user picks an address through the pop-up.
                                res += this.SwapView(m_ID_PositionContainer, PagePath + "/" + m_PAGE_ADDRESSSELECTION);
                            }
                        }
                    }
                    else
                    {
                        // Account address rows cannot change address, so the position is only
                        // displayed.
                        res += this.SwapView(m_ID_PositionContainer, PagePath + "/" + m_PAGE_READONLY_ADDRESSPOSITION);
                        if (res.IsSuccess)
                        {
                            res += SetFormControlValue(m_ID_eb_ddb_Position, Converter.CastToString(iPosition));
                            res += DisplayServicePositionMessage("FOUNDPosition");
                        }
                    }

                    // Passes bHideNextButton as the visibility argument for btnMapDrawer on the
                    // nbServicePosition bar.
                    if (res.IsSuccess)
                    {
                        //handle Next button
                        res += VisibleNavigationButton(m_ID_nbServicePosition, m_ID_btnMapDrawer, bHideNextButton);
                    }

                    //populate other controls
                    if (res.IsSuccess)
                    {
                        // Stored before the controls are filled, so later handlers on this page
                        // work on the row just shown.
                        SaveStateValue(m_SV_CurrentPositionIndex, p_iCurrentPositionIndex);
                        res += SetServicePositionPageControls(arrServicePosition, bDoNotUse);
                    }
                }
            }

            return res;
        }

        private Result FindNextCreateServicePositionPage(int p_iCurrentPositionIndex, ref string p_strNextPage)
        {
            // Decides what follows the current row: the confirmation page after the last row,
            // otherwise the position page. It stores index + 1 whatever the result.
            Result res = Result.Success;
            string strNextPage = m_PAGE_CREATESERVICEPOSITION;

            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);

            if (res.IsSuccess)
            {
                //check if the current position is the last one in the datatable initially set from route addresses
                if (p_iCurrentPositionIndex >= (dtServicePosition.Rows.Count - 1))
                {
                    // Example: with three rows, index 2 (or any higher index) leads to
                    // confirmation.
                    strNextPage = m_PAGE_SERVICEPOSITION_CONFIRMATION;
                }
            }

            SaveStateValue(m_SV_CurrentPositionIndex, p_iCurrentPositionIndex + 1);

            p_strNextPage = strNextPage;

            return res;
        }

        private Result FindPreviousCreateServicePositionPage(int p_iCurrentPositionIndex, ref string p_strPreviousPage)
        {
            // An index of 0 or less returns to the service page; any other index stays on the
            // position page. State is not changed.
            Result res = Result.Success;

            string strPreviousPage = m_PAGE_CREATESERVICEPOSITION;
            if (p_iCurrentPositionIndex <= 0)
            {
                strPreviousPage = m_PAGE_CREATESERVICE;
            }

            p_strPreviousPage = strPreviousPage;

            return res;
        }

        private Result GetAddressRouteSequence(int p_iAddressKey, int p_iPosition, ref string p_strRoute, ref int p_iSequence)
        {
            // Gets the route ID and sequence for an address and position. A sequence of 0 or below
            // stays at the default, which callers show as blank.
            Result res = Result.Success;
            string strRoute = NullDefault.StringDefault;
            int iSequence = NullDefault.IntDefault;
            IRouteAddresses objRouteAddresses = NewComponent(m_MONIKER_ROUTE_ADDRESSES, CurrentUser) as IRouteAddresses;
            if (objRouteAddresses != null)
            {
                res += objRouteAddresses.GetRouteAddressInformation(p_iAddressKey, p_iPosition);
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    strRoute = objRouteAddresses.Route.RouteId;
                    if (objRouteAddresses.SequenceNumber > 0)
                    {
                        iSequence = objRouteAddresses.SequenceNumber;
                    }
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                    "Unable to create object of Route Addresses in GetAddressRouteSequence()."
                    );
            }
            p_strRoute = strRoute;
            p_iSequence = iSequence;

            return res;
        }

        private Result GetCurrentInstalledMeterID(int p_iAddressKey, int p_iPosition, ref string p_strMeterID)
        {
            // Finds the asset currently installed at the address and position for the service's
            // asset type. It returns that asset's ID, or the default when none is found.
            Result res = Result.Success;
            string strMeterID = NullDefault.StringDefault;
            ILocationHistory objLocationHistory = NewComponent(m_MONIKER_LOCATION_HISTORY, CurrentUser) as ILocationHistory;
            if (objLocationHistory != null)
            {
                IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
                if (objService != null)
                {
                    int iAssetType = (int)objService.ServiceOptions.AssetType;
                    res += objLocationHistory.GetCurrentAsset(p_iAddressKey, p_iPosition, iAssetType);
                    if (res.IsSuccess && !res.IsNoDataFound)
                    {
                        strMeterID = objLocationHistory.Asset.ID;
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service object from CompList in GetCurrentInstalledMeterID()."
                    );
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                    "Unable to create Location History object in GetCurrentInstalledMeterID()."
                    );
            }
            p_strMeterID = strMeterID;

            return res;
        }

        private Result ResetRequiredProperty(bool p_bSelectedAddress, bool p_bRequired)
        {
            // Sets Required to the opposite of p_bRequired on the position control, the address
            // box and the service-from box. Callers pass the do-not-use state, so true makes these
            // fields optional. A control that cannot be found on the server gets a client command
            // instead.
            Result res = Result.Success;

            //position is required in both dropdown or editbox control with corresponding address
            if (p_bSelectedAddress) //dropdown
            {
                // Position is a drop-down for new addresses and an edit box for account addresses,
                // so p_bSelectedAddress chooses which control type to cast to.
                DropDownBox objDropDownBox = FindControl(m_ID_eb_ddb_Position) as DropDownBox;
                if (objDropDownBox != null)
                {
                    objDropDownBox.Required = !p_bRequired;
                }
                else
                {
                    res += Page.Commands.Add(new CmdSetControlAttribute(this.GetDecoratedName(m_ID_eb_ddb_Position), "Required", !p_bRequired), true, "");
                }
            }
            else //editbox
            {
                EditBox objEditBox = FindControl(m_ID_eb_ddb_Position) as EditBox;
                if (objEditBox != null)
                {
                    objEditBox.Required = !p_bRequired;
                }
                else
                {
                    res += Page.Commands.Add(new CmdSetControlAttribute(this.GetDecoratedName(m_ID_eb_ddb_Position), "Required", !p_bRequired), true, "");
                }
            }

            // The address box follows the same rule, whether or not the address can be chosen.
            EditBox objAddressEditBox = FindControl(m_ID_ebAddress) as EditBox;
            if (objAddressEditBox != null)
            {
                objAddressEditBox.Required = !p_bRequired;
            }
            else
            {
                res += Page.Commands.Add(new CmdSetControlAttribute(this.GetDecoratedName(m_ID_ebAddress), "Required", !p_bRequired), true, "");
            }

            EditBox objServicePeriodFromInfo = FindControl(m_ID_ebServicePeriodFromInfo) as EditBox;
            if (objServicePeriodFromInfo != null)
            {
                objServicePeriodFromInfo.Required = !p_bRequired;
            }
            else
            {
                res += Page.Commands.Add(new CmdSetControlAttribute(this.GetDecoratedName(m_ID_ebServicePeriodFromInfo), "Required", !p_bRequired), true, "");
            }

            return res;
        }

        private Result SetServicePositionPageControls(DataRow[] p_drServicePosition, bool p_bDoNotUseServicePosition)
        {
            // Copies a row's stored values into the position controls. Check boxes are sent as
            // client commands and edit box text is set on the server.
            Result res = Result.Success;

            res += SetFormControlValue(m_ID_chkHideReadingOnBill, (bool)p_drServicePosition[0]["gcHideReading"]);
            res += SetFormControlValue(m_ID_chkIncludeReadingInUsageHistory, (bool)p_drServicePosition[0]["gcIncludeReading"]);
            res += SetFormControlValue(m_ID_chkUseFordaysBetweenReading, (bool)p_drServicePosition[0]["gcUseForDays"]);
            res += SetFormControlValue(m_ID_chkSubtractive, (bool)p_drServicePosition[0]["gcSubtractive"]);
            res += SetFormControlValue(m_ID_ebWinterAverage, Converter.CastToDouble(p_drServicePosition[0]["gcWinterAverage"]));
            res += SetFormControlValue(m_ID_ebServicePeriodFromInfo, Convert.ToDateTime(p_drServicePosition[0]["gcStartDate"]));
            res += SetFormControlValue(m_ID_ebServicePeriodToInfo, Convert.ToDateTime(p_drServicePosition[0]["gcStopDate"]));
            res += SetFormControlValue(m_ID_ebMeterID, Converter.CastToString(p_drServicePosition[0]["gcMeterID"]));
            res += SetFormControlValue(m_ID_ebRoute, Converter.CastToString(p_drServicePosition[0]["gcRoute"]));
            res += SetFormControlValue(m_ID_ebAddress, Converter.CastToString(p_drServicePosition[0]["gcAddress"]));
            res += SetFormControlValue(m_ID_chkIsGraphable, (bool)p_drServicePosition[0]["gcGraphable"]);
            //if DoNotUseFlag is used before, the below if block has to take place before resetting;
            //because used to we set the validation attribute of Required field, which is not needed anymore
            res += base.SetControlValueContaining(this.GetDecoratedName(m_ID_chkDontUseServicePosition), p_bDoNotUseServicePosition);
            res += ResetRequiredProperty((bool)p_drServicePosition[0]["gcNewAddress"], p_bDoNotUseServicePosition);

            // A default sequence is written as an empty string, so the box shows blank rather than
            // the default number.
            if (Converter.CastToInt(p_drServicePosition[0]["gcSequence"]) != NullDefault.IntDefault)
            {
                res += SetFormControlValue(m_ID_ebSequence, Converter.CastToInt(p_drServicePosition[0]["gcSequence"]));
            }
            else
            {
                res += SetFormControlValue(m_ID_ebSequence, "");
            }

            // The asset type is shown again here because DisplayServicePositionInformation is also
            // reached without SetCreateServicePositionPage, for example on Next and Previous.
            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                string strAssetTypeDescription = Converter.CastToString(objService.ServiceOptions.AssetTypeDescription);
                res += SetFormControlValue(m_ID_ebAssetType, strAssetTypeDescription);
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service object from CompList in SetServicePositionPageControls()."
                    );
            }
            return res;
        }

        private Result UpdateServicePositionInformationRow(int p_iCurrentPositionIndex)
        {
            // Reads the position controls back into the row with the given gcCurrentIndex.
            // GetFormControlValue leaves a variable at its default when its control is empty, so
            // an emptied field stores the default. Address, address key and the new-address flag
            // are not taken from the form.
            Result res = Result.Success;

            //fetch existing service position DataTable
            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);

            if (res.IsSuccess)
            {
                //fetch current data row
                string strFilter = "gcCurrentIndex = " + p_iCurrentPositionIndex;
                DataRow[] arrServicePosition = dtServicePosition.Select(strFilter);
                if (arrServicePosition.Length > 0)
                {
                    bool bSubtractive = false;
                    bool bHideReadingOnBill = false;
                    bool bUseForDaysBetweenReading = false;
                    bool bIncludeReadingInUsageHistory = false;
                    bool bDontUseServicePosition = false;
                    DateTime dtStartDate = NullDefault.DateTimeDefault;
                    DateTime dtStopDate = NullDefault.DateTimeDefault;
                    double dWinterAverage = NullDefault.DoubleDefault;
                    int iPosition = NullDefault.IntDefault;
                    string strMeterID = NullDefault.StringDefault;
                    string strRoute = NullDefault.StringDefault;
                    int iSequence = NullDefault.IntDefault;
                    bool bGraphable = false;

                    // Reads all values first so the row is changed in one step below.
                    res += GetFormControlValue(m_ID_chkSubtractive, ref bSubtractive);
                    res += GetFormControlValue(m_ID_chkHideReadingOnBill, ref bHideReadingOnBill);
                    res += GetFormControlValue(m_ID_chkUseFordaysBetweenReading, ref bUseForDaysBetweenReading);
                    res += GetFormControlValue(m_ID_chkIncludeReadingInUsageHistory, ref bIncludeReadingInUsageHistory);
                    res += GetFormControlValue(m_ID_chkDontUseServicePosition, ref bDontUseServicePosition);
                    res += GetFormControlValue(m_ID_eb_ddb_Position, ref iPosition);
                    res += GetFormControlValue(m_ID_ebMeterID, ref strMeterID);
                    res += GetFormControlValue(m_ID_ebRoute, ref strRoute);
                    res += GetFormControlValue(m_ID_ebSequence, ref iSequence);
                    res += GetFormControlValue(m_ID_ebServicePeriodFromInfo, ref dtStartDate);
                    res += GetFormControlValue(m_ID_ebServicePeriodToInfo, ref dtStopDate);
                    res += GetFormControlValue(m_ID_ebWinterAverage, ref dWinterAverage);
                    res += GetFormControlValue(m_ID_chkIsGraphable, ref bGraphable);


                    // Nothing is written unless every read succeeded, so a missing control leaves
                    // the whole row unchanged.
                    if (res.IsSuccess)
                    {
                        arrServicePosition[0]["gcPosition"] = iPosition;
                        arrServicePosition[0]["gcStartDate"] = dtStartDate;
                        arrServicePosition[0]["gcStopDate"] = dtStopDate;
                        arrServicePosition[0]["gcWinterAverage"] = dWinterAverage;
                        arrServicePosition[0]["gcSubtractive"] = bSubtractive;
                        arrServicePosition[0]["gcHideReading"] = bHideReadingOnBill;
                        arrServicePosition[0]["gcIncludeReading"] = bIncludeReadingInUsageHistory;
                        arrServicePosition[0]["gcUseForDays"] = bUseForDaysBetweenReading;
                        arrServicePosition[0]["gcMeterID"] = strMeterID;
                        arrServicePosition[0]["gcRoute"] = strRoute;
                        arrServicePosition[0]["gcSequence"] = iSequence;
                        arrServicePosition[0]["gcDoNotUse"] = bDontUseServicePosition;
                        arrServicePosition[0]["gcGraphable"] = bGraphable;

                        dtServicePosition.AcceptChanges();

                    }
                }
            }

            return res;
        }

        private Result ValidateAndUpdateServicePositionInformation(int p_iCurrentPositionIndex, out bool p_bIsUpdated)
        {
            // Validates the shown row and saves it only when every check passes. With do-not-use
            // checked, all checks are skipped and the row is saved with that flag. Otherwise the
            // checks run in order, each only when the earlier ones passed: duplicate address and
            // position, then date range, then the use-for-days flag.
            Result res = Result.Success;
            bool bIsUpdated = true;
            bool bIsValid = true;

            //Are we saving or deleting the service position?
            bool bDontUseServicePosition = false;
            // Read first because a row marked do-not-use needs none of the later checks.
            res += GetFormControlValue(m_ID_chkDontUseServicePosition, ref bDontUseServicePosition);
            if (res.IsSuccess && !bDontUseServicePosition)
            {
                bool bIsPositionSelected = false;
                //check if the selected address already has selected this position
                res += ValidateSelectedAddressPosition(p_iCurrentPositionIndex, out bIsPositionSelected);
                // A duplicate has already shown its message inside the check. Here it only marks
                // the row invalid.
                if (res.IsSuccess)
                {
                    if (bIsPositionSelected)
                    {
                        bIsValid = !bIsPositionSelected;
                    }
                }

                if (res.IsSuccess)
                {
                    //check the validation of date range
                    if (bIsValid)
                    {
                        DateTime ServicePeriodFrom = NullDefault.DateTimeDefault;
                        DateTime ServicePeriodTo = NullDefault.DateTimeDefault;

                        res += GetFormControlValue(m_ID_ebServicePeriodFromInfo, ref ServicePeriodFrom);
                        res += GetFormControlValue(m_ID_ebServicePeriodToInfo, ref ServicePeriodTo);

                        if (res.IsSuccess)
                        {
                            // The same rule as the service dates: a set stop date must come after
                            // the start.
                            bIsValid = ValidateDate(ServicePeriodFrom, ServicePeriodTo);
                        }

                        if (res.IsSuccess && !bIsValid)
                        {
                            res += DisplayMessage("GREATERTODate", NullDefault.StringDefault, null);
                        }
                    }
                }

                if (res.IsSuccess)
                {
                    //check if the use for days between reading flag is already set for any existing account service and the account service
                    if (bIsValid)
                    {
                        //if user wants to keep use for day flag checked for existing or current service position
                        bool bUseFordaysBetweenReading = false;
                        // The flag check runs only when the box is checked, so unchecking never
                        // raises the question.
                        res += GetFormControlValue(m_ID_chkUseFordaysBetweenReading, ref bUseFordaysBetweenReading);
                        if (res.IsSuccess)
                        {
                            if (bUseFordaysBetweenReading)
                            {
                                // A conflict keeps bIsValid true but turns bIsUpdated false. The
                                // row is not saved, and the message box callback decides what
                                // happens next.
                                res += ValidateUseForDaysBetweenReadingFlag(ref bIsUpdated);
                                if (res.IsSuccess && !bIsUpdated)
                                {
                                    //Set the continuing function for messagebox on closing
                                    res += DisplayMessage("FOUNDUseForDaysReadingFlag", NullDefault.StringDefault, new EventDelegate(OnClickUseForDaysErrorMessageBoxClose));
                                }
                            }
                        }
                    }
                }
            }
            if (res.IsSuccess)
            {
                // The row is saved only when it passed validation and no question is pending. Any
                // other outcome reports not updated, so callers do not navigate.
                if (bIsValid && bIsUpdated)
                {
                    res += UpdateServicePositionInformationRow(p_iCurrentPositionIndex);
                }
                else
                {
                    bIsUpdated = false;
                }
            }

            p_bIsUpdated = bIsUpdated;
            return res;
        }

        private Result ValidateSelectedAddressPosition(int p_iCurrentPositionIndex, out bool p_bPositionFound)
        {
            // Only rows for another address are checked. The chosen position must not already be
            // used by a different, kept row at the same address. Example: rows 0 and 2 are both at
            // address 120; choosing position 1 on row 2 while row 0 holds position 1 and is kept
            // shows FOUNDServicePosition.
            Result res = Result.Success;
            bool bPositionFound = false;

            //fetch existing service position information datatable
            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);

            if (res.IsSuccess)
            {
                string strFilter = "gcCurrentIndex = " + p_iCurrentPositionIndex;
                DataRow[] arrServicePosition = dtServicePosition.Select(strFilter);

                //if the address is not account address, check for previously selected position for that account
                if (arrServicePosition.Length > 0 && (bool)arrServicePosition[0]["gcNewAddress"] == true)
                {
                    // The position is read from the form because it has not been saved to the row
                    // yet.
                    int iPosition = NullDefault.IntDefault;
                    res += GetFormControlValue(m_ID_eb_ddb_Position, ref iPosition);
                    if (res.IsSuccess)
                    {
                        // The boolean becomes the text False inside the filter, which DataTable
                        // filter expressions accept as a literal.
                        string strSearchFilter = "gcAddressKey = " + arrServicePosition[0]["gcAddressKey"] + " AND gcPosition = " + iPosition + " AND gcCurrentIndex <> " + p_iCurrentPositionIndex + " AND gcDoNotUse = " + false;
                        DataRow[] arrFoundServicePosition = dtServicePosition.Select(strSearchFilter);
                        if (arrFoundServicePosition.Length > 0)
                        {
                            bPositionFound = true;
                            res += DisplayMessage("FOUNDServicePosition", NullDefault.StringDefault, null);
                        }
                    }
                }
            }

            p_bPositionFound = bPositionFound;

            return res;
        }

        private Result CheckEnteredUseForDaysFlag(string p_strCurrentPage, ref bool p_bIsUseForDayFlagEntered)
        {
            // Reports whether any kept row carries the use-for-days flag. p_strCurrentPage decides
            // whether the row being edited is counted.
            Result res = Result.Success;
            bool bIsUseForDayFlagEntered = false;

            //fetch existing service position information datatable
            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);

            if (res.IsSuccess)
            {
                string strSearch = NullDefault.StringDefault;
                if (p_strCurrentPage.Equals(m_PAGE_CREATESERVICEPOSITION))
                {
                    int iCurrentPositionIndex = NullDefault.IntDefault;
                    res += GetIntStateValue(m_SV_CurrentPositionIndex, ref iCurrentPositionIndex);
                    if (res.IsSuccess)
                    {
                        // On the position page, the row being edited is ignored, so re-saving the
                        // row that already carries the flag does not count as a second flagged
                        // position. Rows marked do-not-use are ignored as well.
                        strSearch = "gcUseForDays = " + true + " AND gcCurrentIndex <> " + iCurrentPositionIndex + " AND gcDoNotUse <> " + true;
                    }
                }
                else
                {
                    // Any other page name counts every row that is not marked do-not-use.
                    strSearch = "gcUseForDays = " + true + " AND gcDoNotUse <> " + true;
                }

                //check for entered
                if (res.IsSuccess)
                {
                    // One matching row is enough to report the flag as entered.
                    DataRow[] arrUseForDaysServicePosition = dtServicePosition.Select(strSearch);
                    if (arrUseForDaysServicePosition.Length > 0)
                    {
                        bIsUseForDayFlagEntered = true;
                    }
                }
            }

            p_bIsUseForDayFlagEntered = bIsUseForDayFlagEntered;
            return res;
        }

        private Result SetExistingServicePositionUseForDaysFlagFalse()
        {
            // Clears the flag only on the existing position held in CompList. It is not saved
            // here; StartAccountService later passes this object to CreateAccountService.
            Result res = Result.Success;

            //fetch existing useForDaysService Position
            IAccountServicePosition objServicePosition = this.CompList.GetByID(m_USE_FOR_DAYS_SERVICE_POSITION) as IAccountServicePosition;
            if (objServicePosition != null)
            {
                // A key of 1 or less is treated as no existing position, so nothing changes.
                if (objServicePosition.AccountServicePositionKey > 1)
                {
                    if (objServicePosition.UseForDaysBetweenReadings)
                    {
                        objServicePosition.UseForDaysBetweenReadings = false;
                    }
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service Position object from CompList in SetExistingServicePositionUseForDaysFlagFalse()."
                    );
            }

            return res;
        }

        private Result SetEnteredUseForDaysFlagFalse()
        {
            // Turns the use-for-days flag off on the first table row holding it. At most one row
            // changes per call, whether or not that row is marked do-not-use.
            Result res = Result.Success;

            //fetch existing service position information datatable
            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);

            if (res.IsSuccess)
            {
                //search for row first
                string strSearch = "gcUseForDays = " + true;
                DataRow[] arrUseForDaysServicePosition = dtServicePosition.Select(strSearch);
                if (arrUseForDaysServicePosition.Length > 0)
                {
                    arrUseForDaysServicePosition[0]["gcUseForDays"] = false;
                    dtServicePosition.AcceptChanges();
                }
            }

            return res;
        }

        private Result ValidateUseForDaysBetweenReadingFlag(ref bool p_bIsUseForDaysReadingValid)
        {
            // Returns false when the account's existing position already carries the flag, or when
            // another kept row in the table does.
            Result res = Result.Success;
            bool bIsValid = true;

            bool bIsUseForDaysFlagChecked = false;

            //fetch existing useForDaysService Position
            IAccountServicePosition objServicePosition = this.CompList.GetByID(m_USE_FOR_DAYS_SERVICE_POSITION) as IAccountServicePosition;
            if (objServicePosition != null)
            {
                // An existing position counts only with a key above 1 and its flag set.
                if (objServicePosition.AccountServicePositionKey > 1)
                {
                    if (objServicePosition.UseForDaysBetweenReadings)
                    {
                        bIsUseForDaysFlagChecked = true;
                    }
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service Position object from CompList in ValidateUseForDaysBetweenReadingFlag()."
                    );
            }

            //check if the use for days between readings has been already checked for another position
            bool bUseForDaysFlagSet = false;
            if (res.IsSuccess)
            {
                // Uses the position page rule, so the row being edited does not count against
                // itself.
                res += CheckEnteredUseForDaysFlag(m_PAGE_CREATESERVICEPOSITION, ref bUseForDaysFlagSet);
            }

            if (res.IsSuccess)
            {
                if (bIsUseForDaysFlagChecked || bUseForDaysFlagSet)
                {
                    bIsValid = false;
                }
            }

            p_bIsUseForDaysReadingValid = bIsValid;
            return res;
        }

        private Result ResetAddMoreServicePositionMessage()
        {
            // Picks the wording of the confirmation question: the first wording when there are no
            // rows, the "another" wording otherwise.
            Result res = Result.Success;

            DataTable dtServicePosition;
            res += GetDataTableStateValue(out dtServicePosition);
            if (res.IsSuccess)
            {
                if (dtServicePosition.Rows.Count <= 0)
                {
                    res += SetLabelValue("lblConfirmation", "Do you want to add Service Position for this service?");
                }
                else
                {
                    res += SetLabelValue("lblConfirmation", "Do you want to add another Service Position for this service?");
                }
            }

            return res;
        }
        #endregion

        #region "Create control helper methods"

        private EditBox CreateEditBox(string p_strControlID, bool p_bIsEnabled, int p_iLabelOffSet, string p_strLabelText, int p_iWidth, object p_oTextValue, string strLabelTip, EditBox.TextFormats p_ebFormat)
        {
            // Factory for the disabled boxes on the summary. With the DateTime format,
            // p_oTextValue must be a boxed DateTime for the cast, and the default date produces
            // empty text.
            EditBox objEditBox = new EditBox();
            objEditBox.ID = p_strControlID;
            objEditBox.Enabled = p_bIsEnabled;
            objEditBox.LabelOffset = Unit.Pixel(p_iLabelOffSet);
            objEditBox.LabelText = p_strLabelText;
            objEditBox.Width = p_iWidth;
            objEditBox.FormatType = p_ebFormat;

            string strTextValue = NullDefault.StringDefault;
            // Other formats are shown as converted text without date formatting.
            if (p_ebFormat == EditBox.TextFormats.DateTime)
            {
                DateTime dtTextValue = (DateTime)p_oTextValue;
                if (dtTextValue != NullDefault.DateTimeDefault)
                {
                    strTextValue = dtTextValue.ToShortDateString();
                }
            }
            else
            {
                strTextValue = Converter.CastToString(p_oTextValue);
            }
            objEditBox.Text = strTextValue;
            return objEditBox;
        }

        private Label CreateLabel(string p_strControlID, string p_strText, string p_strInfoViewer, string p_strBind)
        {
            // SetInnerHtml lets the font markup that callers pass render as HTML. InfoViewer and
            // Bind are passed through; for the remove link, InfoViewer carries the name
            // OnClickRemoveServicePositionLink.
            Label objLabel = new Label();
            objLabel.ID = p_strControlID;
            objLabel.Text = p_strText;
            objLabel.SetInnerHtml = true;
            objLabel.InfoViewer = p_strInfoViewer;
            objLabel.Bind = p_strBind;
            return objLabel;
        }

        private GroupArea CreateGroupArea(string p_strControlID, string p_strTitle, string p_strIconUrl)
        {
            // Factory for a titled group area with an icon. Callers add it to a parent group
            // themselves.
            GroupArea objGroupArea = new GroupArea();
            objGroupArea.ID = p_strControlID;
            objGroupArea.Title = p_strTitle;
            objGroupArea.IconUrl = p_strIconUrl;
            return objGroupArea;
        }

        /// <summary>
        ///Displays a message indicating no service existed after validation
        /// </summary>
        /// <param name="p_gaMainServicePositions">GroupArea control in the MainApplet UCC container</param>
        private void DisplayNoServicePositionCreatedMessage(GroupArea p_gaMainServicePositions)
        {
            // Builds one group holding the red notice and appends it as a new row of the main
            // summary group.
            string strMessage = "<Font color=Red > No service position created!</Font>";

            GroupArea group = CreateGroupArea("gaServicePosition" + 1, "Service Position", "\\Billing\\32x32_ServicePosition.gif");

            TextTemplate ttMessage = CreateTextTemplate("ttNoServicePosition" + 1, strMessage);
            group.PositionedControls.AddAtPosition(ttMessage, 1, 0);

            //add GroupArea into the PositionedCollection collection
            p_gaMainServicePositions.PositionedControls.AddControlRow(group);
        }

        /// <summary>
        /// Create and Populate contros of the service-position confirmation page
        /// </summary>
        /// <param name="p_drServicePosition">DataRow containing one requried service-position information</param>
        /// <param name="p_gaMainServicePositions">GroupArea control in the MainApplet UCC container</param>
        /// <param name="p_iRowPosition">Row Position key accumulated through adding another service-position</param>
        /// <returns></returns>
        private Result DisplayServicePositionSummary(DataRow p_drServicePosition, GroupArea p_gaMainServicePositions, int p_iRowPosition, int p_iAssetType)
        {
            // Builds one summary group for a kept row: address with a remove link, position,
            // service period, route and sequence, one line per set flag, then a meter group or a
            // no-meter notice. iServicePositionRowIndex tracks the next free row inside the group.
            Result res = Result.Success;

            //Retrieve the information while looping through the service-position
            bool bIncludeReadingInUsageHistory = (bool)p_drServicePosition["gcIncludeReading"];
            bool bHideReadingsOnBills = (bool)p_drServicePosition["gcHideReading"];
            bool bIsSubtractive = (bool)p_drServicePosition["gcSubtractive"];
            bool bIsGraphable = (bool)p_drServicePosition["gcGraphable"];
            bool bIsUseForDays = (bool)p_drServicePosition["gcUseForDays"];
            DateTime dtStopDate = Convert.ToDateTime(p_drServicePosition["gcStopDate"]).Date;
            DateTime dtStartDate = Convert.ToDateTime(p_drServicePosition["gcStartDate"]).Date;
            int iAddressKey = Converter.CastToInt(p_drServicePosition["gcAddressKey"]);
            int iPosition = Converter.CastToInt(p_drServicePosition["gcPosition"]);
            string strAddress = Converter.CastToString(p_drServicePosition["gcAddress"]);
            string strMeterID = Converter.CastToString(p_drServicePosition["gcMeterID"]);
            string strRoute = Converter.CastToString(p_drServicePosition["gcRoute"]);
            string strSequence = Converter.CastToString(p_drServicePosition["gcSequence"]);
            // The address key and position form the ID suffix for every control of this row.
            // Example: address 120 and position 2 give 120-2, and the remove label
            // lblRemoveServicePosition-120-2 is what OnClickRemoveServicePositionLink splits.
            string strUniqueNumber = Converter.CastToString(iAddressKey) + "-" + Converter.CastToString(iPosition);

            //create group area container for each service position
            GroupArea group = CreateGroupArea("gaServicePosition" + strUniqueNumber, "Service Position", "\\Billing\\32x32_ServicePosition.gif");

            //Populate the service position information
            int iServicePositionRowIndex = 0;

            //  Service Position address
            EditBox ebServicePositionAddress = CreateEditBox("ebServicePositionAddress" + strUniqueNumber, false, 107, "Address", 513, strAddress, NullDefault.StringDefault, EditBox.TextFormats.General);

            // Column 1 holds values; the remove link in column 3 shares the first row.
            group.PositionedControls.AddAtPosition(ebServicePositionAddress, 1, iServicePositionRowIndex);

            //label for remove link
            Label lblRemoveLink = CreateLabel("lblRemoveServicePosition-" + strUniqueNumber, "<Font color=Blue >Remove Service Position</Font>", "OnClickRemoveServicePositionLink", Converter.CastToString(iPosition));
            group.PositionedControls.AddAtPosition(lblRemoveLink, 3, iServicePositionRowIndex);

            iServicePositionRowIndex++;

            //  Position
            EditBox ebServicePositionSerial = CreateEditBox("ebServicePositionSerial" + strUniqueNumber, false, 107, m_ID_eb_ddb_Position, 150, iPosition, "Position of service", EditBox.TextFormats.General);

            group.PositionedControls.AddAtPosition(ebServicePositionSerial, 1, iServicePositionRowIndex);

            iServicePositionRowIndex++;

            // Service date from + to 
            string strServicePositionTo = NullDefault.StringDefault;
            // A default stop date shows only the start. Otherwise the text is the start date, then
            // "   To ", then the stop date, both in short date form.
            if (dtStopDate != NullDefault.DateTimeDefault)
            {
                strServicePositionTo = "   To " + dtStopDate.Date.ToShortDateString();
            }

            string strServicePositionPeriod = dtStartDate.Date.ToShortDateString() + strServicePositionTo;
            EditBox ebServicePeriodInformation = CreateEditBox("ebServicePeriodFrom" + strUniqueNumber, false, 105, "Service Period", 270, strServicePositionPeriod, "Service Position start date", EditBox.TextFormats.General);

            group.PositionedControls.AddAtPosition(ebServicePeriodInformation, 1, iServicePositionRowIndex);

            iServicePositionRowIndex++;

            //route code -  Sequence
            string strRouteCodeAndSequence = NullDefault.StringDefault;
            // Without a route, the box stays empty even when a sequence exists.
            if (strRoute != NullDefault.StringDefault)
            {
                strRouteCodeAndSequence = strRoute + " - " + strSequence;
            }
            EditBox ebRouteCodeSequence = CreateEditBox(m_ID_ebSequence + strUniqueNumber, false, 107, "Route - Sequence", 300, strRouteCodeAndSequence, "Route code - Route sequence number", EditBox.TextFormats.General);
            group.PositionedControls.AddAtPosition(ebRouteCodeSequence, 1, iServicePositionRowIndex);

            iServicePositionRowIndex++;

            //check for the task boxes
            if (bIsSubtractive)
            {
                // Each set flag adds one text line and moves the row index down. When flags are
                // off, the lines below and the meter group sit higher in the group.
                string strIsSubtractive = "Service Position is Subtractive";
                TextTemplate ttIsSubtractive = CreateTextTemplate("ttIsSubtractive" + strUniqueNumber, strIsSubtractive);
                group.PositionedControls.AddAtPosition(ttIsSubtractive, 1, iServicePositionRowIndex);
                iServicePositionRowIndex++;
            }
            if (bIsUseForDays)
            {
                string strIsUseForDays = "Service Position used for Days Between Readings Evaluation";
                TextTemplate ttIsUseForDays = CreateTextTemplate("ttIsUseForDays" + strUniqueNumber, strIsUseForDays);
                group.PositionedControls.AddAtPosition(ttIsUseForDays, 1, iServicePositionRowIndex);
                iServicePositionRowIndex++;
            }
            if (bIncludeReadingInUsageHistory)
            {
                string strIncludeReadingInUsageHistory = " Include this Service's Readings in Usage History";
                TextTemplate ttAreReadingsIncluded = CreateTextTemplate("ttAreReadingsIncluded" + strUniqueNumber, strIncludeReadingInUsageHistory);
                group.PositionedControls.AddAtPosition(ttAreReadingsIncluded, 1, iServicePositionRowIndex);
                iServicePositionRowIndex++;
            }
            if (bIsGraphable)
            {
                string strIsGraphable = " Include this Service's Readings in Consumption Graph";
                TextTemplate ttAreReadingsGraphable = CreateTextTemplate("ttAreReadingsGraphable" + strUniqueNumber, strIsGraphable);
                group.PositionedControls.AddAtPosition(ttAreReadingsGraphable, 1, iServicePositionRowIndex);
                iServicePositionRowIndex++;
            }
            if (bHideReadingsOnBills)
            {
                string strHideReadingOnBill = "Readings are not shown on Bill";
                TextTemplate ttHideReadingsOnBill = CreateTextTemplate("ttHideReadings" + strUniqueNumber, strHideReadingOnBill);
                group.PositionedControls.AddAtPosition(ttHideReadingsOnBill, 1, iServicePositionRowIndex);
                iServicePositionRowIndex++;
            }
            // The whole group is placed at the caller's row index in the main summary group, in
            // column 1.
            p_gaMainServicePositions.PositionedControls.AddAtPosition(group, 1, p_iRowPosition);

            //populate the meter information
            if (strMeterID != NullDefault.StringDefault || strMeterID.Trim().Length > 0)
            {
                ILocationHistory objLocationHistory = NewComponent(m_MONIKER_LOCATION_HISTORY, CurrentUser) as ILocationHistory;
                if (objLocationHistory != null)
                {
                    // The meter is looked up again by address and position for the given asset
                    // type. A LocationKey of 0 or less adds nothing for this row.
                    res += objLocationHistory.GetCurrentAsset(iAddressKey, iPosition, p_iAssetType);
                    if (res.IsSuccess && objLocationHistory.LocationKey > 0)
                    {
                        //populate meter information
                        res += DisplayCurrentInstalledMeterSummary(group, objLocationHistory.Asset.AssetKey, dtStartDate, dtStopDate, iServicePositionRowIndex, p_iAssetType);
                    }
                }
            }
            else
            {
                //if no installed meter is found
                DisplayNoInstalledMeterFoundInformation(group, strUniqueNumber, iServicePositionRowIndex);
            }
            return res;
        }

        /// <summary>
        /// Populate meter controls to display the current-installed-meter information
        /// </summary>
        /// <param name="p_gaMainServicePositions">GroupArea control in the MainApplet UCC container</param>
        /// <param name="p_iAssetKey">Asset key of the Asset</param>
        /// <param name="p_dtStartDate">Meter installation date</param>
        /// <param name="p_dtStopDate">Meter removal date</param>
        /// <param name="p_iRowPosition">Row Position key accumulated through adding another service-position</param>
        /// <returns></returns>
        private Result DisplayCurrentInstalledMeterSummary(GroupArea p_gaMainServicePositions, int p_iAssetKey, DateTime p_dtStartDate, DateTime p_dtStopDate, int p_iRowPosition, int p_iAssetType)
        {
            // Loads meter details into a hashtable for the asset type and lays them out in a METER
            // INFORMATION group at p_iRowPosition of the given group. Asset types other than
            // water, sewer and storm leave the hashtable empty, which shows the no-meter notice.
            Result res = Result.Success;
            Hashtable htMeterInformation = new Hashtable();

            switch (p_iAssetType)
            {
                case (int)ServiceDefinitionAssetType.WaterMeter:
                    res += GetCurrentInstalledWaterMeterInformation(p_iAssetKey, htMeterInformation);
                    break;

                case (int)ServiceDefinitionAssetType.SewerMeter:
                    res += GetCurrentInstalledSewerMeterInformation(p_iAssetKey, htMeterInformation);
                    break;

                case (int)ServiceDefinitionAssetType.StormMeter:
                    res += GetCurrentInstalledStormMeterInformation(p_iAssetKey, htMeterInformation);
                    break;
            }

            if (res.IsSuccess)
            {
                // A non-empty hashtable means one of the loaders found the meter. The no-meter
                // branch below uses a suffix starting with '-', so its IDs differ from those built
                // with an address-position suffix.
                if (htMeterInformation.Count > 0)
                {
                    // The hashtable keys are the ones the three GetCurrentInstalled...Information
                    // methods fill. A key renamed there must be renamed here too.
                    int iAssetKey = Converter.CastToInt(htMeterInformation["AssetKey"]);

                    GroupArea group = CreateGroupArea("gaMeter" + iAssetKey, "METER INFORMATION", "\\Billing\\32x32_Meters.gif");

                    EditBox ebMeterID = CreateEditBox("ebMeterID" + iAssetKey, false, 107, "Current Meter ID", 200, Converter.CastToString(htMeterInformation["MeterID"]), "Unique identifier for meter", EditBox.TextFormats.General);
                    group.PositionedControls.AddAtPosition(ebMeterID, 1, 0);

                    EditBox ebMeterType = CreateEditBox("ebMeterType" + iAssetKey, false, 107, "Meter Type", 200, Converter.CastToString(htMeterInformation["UnitType"]), "Specific type of meter", EditBox.TextFormats.General);
                    group.PositionedControls.AddAtPosition(ebMeterType, 1, 1);

                    EditBox ebMeterTypeDescription = CreateEditBox("ebMeterTypeDescription" + iAssetKey, false, 0, NullDefault.StringDefault, 272, Converter.CastToString(htMeterInformation["UnitTypeDescription"]), "Description of meter", EditBox.TextFormats.General);
                    group.PositionedControls.AddAtPosition(ebMeterTypeDescription, 2, 1);

                    // Service from and to come from the position row passed in, while the install
                    // date comes from the meter.
                    EditBox ebMeterServiceFrom = CreateEditBox("ebServiceFrom" + iAssetKey, false, 107, "Service From", 175, p_dtStartDate, "Added date", EditBox.TextFormats.DateTime);
                    group.PositionedControls.AddAtPosition(ebMeterServiceFrom, 1, 2);

                    EditBox ebMeterServiceTo = CreateEditBox("ebServiceTo" + iAssetKey, false, 20, "To", 94, p_dtStopDate, "Date the entry is no longer valid", EditBox.TextFormats.DateTime);
                    group.PositionedControls.AddAtPosition(ebMeterServiceTo, 2, 2);

                    EditBox ebMeterInstalled = CreateEditBox("ebMeterInstalled" + iAssetKey, false, 107, "Installed", 200, Convert.ToDateTime(htMeterInformation["InstallDate"]).Date, "Installation date of asset", EditBox.TextFormats.DateTime);
                    group.PositionedControls.AddAtPosition(ebMeterInstalled, 1, 3);

                    EditBox ebMeterServiceStatus = CreateEditBox("ebMeterServiceStatus" + iAssetKey, false, 107, "Service Status", 200, Converter.CastToString(htMeterInformation["ServiceStatusCode"]), "Operational state of asset", EditBox.TextFormats.General);
                    group.PositionedControls.AddAtPosition(ebMeterServiceStatus, 1, 4);

                    EditBox ebMeterServiceStatusDescriptive = CreateEditBox("ebMeterServiceStatusDescription" + iAssetKey, false, 0, NullDefault.StringDefault, 272, Converter.CastToString(htMeterInformation["ServiceStatusDescription"]), "Service status description", EditBox.TextFormats.General);
                    group.PositionedControls.AddAtPosition(ebMeterServiceStatusDescriptive, 2, 4);

                    EditBox ebMeterAvgMonthlyUsage = CreateEditBox("ebMeterAvgMonthlyUsage" + iAssetKey, false, 107, "Avg Monthly Usage", 200, Convert.ToDecimal(htMeterInformation["AverageMonthlyUsages"]), "Average monthly usage", EditBox.TextFormats.Balance);
                    // The Balance format passed in is replaced straight away, so the box is shown
                    // as Number.
                    ebMeterAvgMonthlyUsage.FormatType = EditBox.TextFormats.Number;
                    group.PositionedControls.AddAtPosition(ebMeterAvgMonthlyUsage, 1, 5);

                    // The meter group goes into the position group at the row after its last text
                    // line.
                    p_gaMainServicePositions.PositionedControls.AddAtPosition(group, 1, p_iRowPosition);
                }
                else
                {
                    //Found no meter at all
                    DisplayNoInstalledMeterFoundInformation(p_gaMainServicePositions, "-" + Converter.CastToString(p_iAssetKey), 111);
                }
            }

            return res;
        }

        /// <summary>
        /// No meter found for the service position typed on Create Service Page
        /// </summary>
        /// <param name="p_gaMainServicePositions">GroupArea control in the MainApplet UCC container</param>
        /// <param name="p_strUniqueNumber">Unique number</param>
        /// <param name="p_iRowPosition">Row Position key accumulated through adding another service-position</param>
        private void DisplayNoInstalledMeterFoundInformation(GroupArea p_gaMainServicePositions, string p_strUniqueNumber, int p_iRowPosition)
        {
            //Create group area container for each service position
            GroupArea group = CreateGroupArea("gaMeter" + p_strUniqueNumber, "METER INFORMATION", "\\Billing\\32x32_Meters.gif");

            // Adds a group with a red notice at p_iRowPosition. The ID suffix keeps groups for
            // different rows apart.
            string strSummaryMessage = "<Font color=Red > No current meter found!</Font>";
            Label labelNoMeter = CreateLabel("lblNoMeter" + p_strUniqueNumber, strSummaryMessage, NullDefault.StringDefault, NullDefault.StringDefault);
            group.PositionedControls.AddAtPosition(labelNoMeter, 1, 0);

            p_gaMainServicePositions.PositionedControls.AddAtPosition(group, 1, p_iRowPosition);
        }

        /// <summary>
        /// Get current-installed-watermeter information
        /// </summary>
        /// <param name="p_iAssetKey">Asset key of the meter</param>
        /// <param name="p_htMeterInformation">hashtable of the meter</param>
        /// <returns></returns>
        private Result GetCurrentInstalledWaterMeterInformation(int p_iAssetKey, Hashtable p_htMeterInformation)
        {
            // Loads the water meter by asset key. When found, it copies eight fields into the
            // caller's hashtable under the keys DisplayCurrentInstalledMeterSummary reads; with no
            // data the hashtable stays empty.
            Result res = Result.Success;
            IWaterMeter objMeter = NewComponent("Welririx.AssetManagement.Water.WaterMeter", CurrentUser) as IWaterMeter;
            if (objMeter != null)
            {
                objMeter.AssetKey = p_iAssetKey;
                res += objMeter.LoadByKey();
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    //add meter fields into hashtable
                    p_htMeterInformation.Add("AssetKey", objMeter.AssetKey);
                    p_htMeterInformation.Add("MeterID", objMeter.ID);
                    p_htMeterInformation.Add("UnitType", objMeter.UnitType.Code);
                    p_htMeterInformation.Add("UnitTypeDescription", objMeter.UnitType.Description);
                    p_htMeterInformation.Add("InstallDate", objMeter.InstalledDate);
                    p_htMeterInformation.Add("ServiceStatusCode", objMeter.ServiceStatus.Code);
                    p_htMeterInformation.Add("ServiceStatusDescription", objMeter.ServiceStatus.Description);
                    p_htMeterInformation.Add("AverageMonthlyUsages", objMeter.AverageMonthlyUsage);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                    "Unable to create water meter object in GetCurrentInstalledWaterMeterInformation()."
                    );
            }

            return res;
        }

        private Result GetCurrentInstalledSewerMeterInformation(int p_iAssetKey, Hashtable p_htMeterInformation)
        {
            // Same as the water version, for sewer meters and the same eight keys.
            Result res = Result.Success;
            ISewerMeter objMeter = NewComponent("Welririx.AssetManagement.Sewer.SewerMeter", CurrentUser) as ISewerMeter;
            if (objMeter != null)
            {
                objMeter.AssetKey = p_iAssetKey;
                res += objMeter.LoadByKey();
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    //add meter fields into hashtable
                    p_htMeterInformation.Add("AssetKey", objMeter.AssetKey);
                    p_htMeterInformation.Add("MeterID", objMeter.ID);
                    p_htMeterInformation.Add("UnitType", objMeter.UnitType.Code);
                    p_htMeterInformation.Add("UnitTypeDescription", objMeter.UnitType.Description);
                    p_htMeterInformation.Add("InstallDate", objMeter.InstalledDate);
                    p_htMeterInformation.Add("ServiceStatusCode", objMeter.ServiceStatus.Code);
                    p_htMeterInformation.Add("ServiceStatusDescription", objMeter.ServiceStatus.Description);
                    p_htMeterInformation.Add("AverageMonthlyUsages", objMeter.AverageMonthlyUsage);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                    "Unable to create sewer meter object in GetCurrentInstalledSewerMeterInformation()."
                    );
            }

            return res;
        }

        /// <summary>
        /// Get current-installed-stormmeter information
        /// </summary>
        /// <param name="p_iAssetKey">Asset key of the meter</param>
        /// <param name="p_htMeterInformation">hashtable of the meter</param>
        /// <returns></returns>
        private Result GetCurrentInstalledStormMeterInformation(int p_iAssetKey, Hashtable p_htMeterInformation)
        {
            // Same as the water version, for storm meters. The direct cast here throws instead of
            // yielding null if the component has another type.
            Result res = Result.Success;

            IStormMeter objMeter = (IStormMeter)NewComponent("Welririx.AssetManagement.Storm.StormMeter"
                                                                    , CurrentUser);
            if (objMeter != null)
            {
                objMeter.AssetKey = p_iAssetKey;
                res += objMeter.LoadByKey();
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    //add meter fields into hashtable
                    p_htMeterInformation.Add("AssetKey", objMeter.AssetKey);
                    p_htMeterInformation.Add("MeterID", objMeter.ID);
                    p_htMeterInformation.Add("UnitType", objMeter.UnitType.Code);
                    p_htMeterInformation.Add("UnitTypeDescription", objMeter.UnitType.Description);
                    p_htMeterInformation.Add("InstallDate", objMeter.InstalledDate);
                    p_htMeterInformation.Add("ServiceStatusCode", objMeter.ServiceStatus.Code);
                    p_htMeterInformation.Add("ServiceStatusDescription", objMeter.ServiceStatus.Description);
                    p_htMeterInformation.Add("AverageMonthlyUsages", objMeter.AverageMonthlyUsage);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                    "Unable to create storm meter object in GetCurrentInstalledStormMeterInformation()."
                    );
            }

            return res;
        }
        #endregion

        /// <summary>
        /// Wraps a label in a bulleted template 450 pixels wide. The template ID is the label ID
        /// prefixed with tt.
        /// </summary>
        private TextTemplate CreateTextTemplate(string p_strControlID, string p_strText)
        {
            //create a label object
            Label objLabel = CreateLabel(p_strControlID, p_strText, NullDefault.StringDefault, NullDefault.StringDefault);
            TextTemplate textTemplate = new TextTemplate();
            textTemplate.ID = "tt" + p_strControlID;
            textTemplate.Labels.Add(objLabel);
            textTemplate.Template = "{img:BulletImage.gif}      {0}";
            textTemplate.Width = Unit.Pixel(450);
            return textTemplate;
        }

        #region Summary Page
        private Result SetServiceSummaryPage()
        {
            // Rebuilds the summary page. It swaps in the meter information control, renders the
            // read-only service fields, then adds one group per kept row at consecutive row
            // indexes. Example: three rows with the middle one marked do-not-use place groups at 0
            // and 1 and count one skipped row.
            Result res = Result.Success;

            res += this.SwapView("UccServiceSummary", PagePath + "/" + "ServicePositionMeterInformation.ascx");

            if (res.IsSuccess)
            {
                IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
                if (objService != null)
                {
                    //Populate information about service
                    res += RenderServiceSummaryPage();
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                        "Unable to get Service object from CompList in SetServiceSummaryPage()."
                        );
                }

                //create group area control to hold the information about service positions
                if (res.IsSuccess)
                {
                    GroupArea uccMainSummaryPage = FindControl("gaServicePositions") as GroupArea;
                    if (uccMainSummaryPage != null)
                    {
                        int iEmptyDTCount = NullDefault.IntDefault;
                        DataTable dtServicePositions;
                        res += GetDataTableStateValue(out dtServicePositions);
                        if (res.IsSuccess && dtServicePositions.Rows.Count > 0)
                        {
                            bool bDoNotUsePosition = false;
                            int iRowIndex = 0;
                            int iAssetType = (int)objService.ServiceOptions.AssetType;
                            foreach (DataRow drServicePosition in dtServicePositions.Rows)
                            {
                                bDoNotUsePosition = (bool)drServicePosition["gcDoNotUse"];
                                if (!bDoNotUsePosition)
                                {
                                    // The row index advances only for shown groups, so skipped
                                    // rows leave no gaps.
                                    res += DisplayServicePositionSummary(drServicePosition, uccMainSummaryPage, iRowIndex++, iAssetType);
                                }
                                else
                                {
                                    iEmptyDTCount += 1;
                                }
                            }
                        }
                        // The no-position notice appears when rendering failed, when the table is
                        // empty, or when every row was skipped.
                        if (!res.IsSuccess || dtServicePositions.Rows.Count <= 0 || iEmptyDTCount == dtServicePositions.Rows.Count)
                        {
                            DisplayNoServicePositionCreatedMessage(uccMainSummaryPage);
                        }
                    }
                    else
                    {
                        res += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error,
                        "Unable to find gaServicePositions grouparea control in SetServiceSummaryPage()."
                        );
                    }
                }
            }

            return res;
        }
        #endregion

        private Result StartAccountService()
        {
            // Creates the service. One position object per kept row is added to the service,
            // custom field values without a title are reset, then CreateAccountService runs with
            // the existing use-for-days position. Finally the modal window closes with Refresh.
            Result res = Result.Success;

            IAccountService objService = this.CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                DataTable dtServicePosition;
                res += GetDataTableStateValue(out dtServicePosition);
                if (res.IsSuccess)
                {
                    // Rows marked do-not-use are left out. Each kept row supplies its address key,
                    // position, dates, winter average and four flags.
                    string strFilter = "gcDoNotUse = false";
                    DataRow[] arrFoundDataRows = dtServicePosition.Select(strFilter);
                    foreach (DataRow odr in arrFoundDataRows)
                    {
                        IAccountServicePosition objServicePosition = NewComponent(m_MONIKER_SERVICE_POSITION, CurrentUser) as IAccountServicePosition;
                        if (objServicePosition != null)
                        {
                            objServicePosition.Address.AddressKey = Converter.CastToInt(odr["gcAddressKey"]);
                            objServicePosition.Position = Converter.CastToInt(odr["gcPosition"]);
                            objServicePosition.StartDateTime = Convert.ToDateTime(odr["gcStartDate"]);
                            objServicePosition.StopDateTime = Convert.ToDateTime(odr["gcStopDate"]);
                            objServicePosition.WinterAverage = Converter.CastToDouble(odr["gcWinterAverage"]);
                            objServicePosition.IsSubtractive = (bool)odr["gcSubtractive"];
                            objServicePosition.HideReadingsOnBill = (bool)odr["gcHideReading"];
                            objServicePosition.IncludeUsageHistoryInBillOutput = (bool)odr["gcIncludeReading"];
                            objServicePosition.UseForDaysBetweenReadings = (bool)odr["gcUseForDays"];
                            res += objService.AccountServicePositions.Add(objServicePosition);
                        }
                        else
                        {
                            res += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error,
                                "Unable to create Service Position object in StartAccountService()."
                                );
                        }
                    }
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service object from CompList in StartAccountService()."
                    );
            }
            if (res.IsSuccess)
            {
                //AssignServicefieldvalue
                IAccountServicePosition objServicePositionFunction = this.CompList.GetByID(m_USE_FOR_DAYS_SERVICE_POSITION) as IAccountServicePosition;
                if (objServicePositionFunction != null)
                {
                    // A field whose title equals the default string gets the default value, so
                    // fields without a title carry the default.
                    if (objService.ServiceOptions.ServiceField1.Title == NullDefault.StringDefault)
                    {
                        objService.ServiceField1Value = NullDefault.DoubleDefault;
                    }

                    if (objService.ServiceOptions.ServiceField2.Title == NullDefault.StringDefault)
                    {
                        objService.ServiceField2Value = NullDefault.DoubleDefault;
                    }

                    if (objService.ServiceOptions.ServiceField3.Title == NullDefault.StringDefault)
                    {
                        objService.ServiceField3Value = NullDefault.DoubleDefault;
                    }
                    // The existing position travels with the call. Its flag may have been cleared
                    // after a Yes answer.
                    res += objService.CreateAccountService(objServicePositionFunction);
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get Service Position object from CompList in StartAccountService()."
                );
                }
            }
            if (res.IsSuccess)
            {
                // Assigns instead of adding, so only the close result is returned.
                res = this.CloseModalView(true, "Refresh");
            }

            return res;
        }

        private Result GetFormControlValue(string p_strControlName, ref bool p_bControlValue)
        {
            // Reads a checkbox by decorated name. Empty text leaves the caller's value unchanged,
            // while a missing control returns an error. The string, int and DateTime overloads
            // below find controls by partial name through GetControlValueContaining.
            Result res = Result.Success;
            object objControlValue = GetControlValue(this.GetDecoratedName(p_strControlName));

            if (objControlValue != null)
            {
                string strControlValue = Converter.CastToString(objControlValue);
                if (strControlValue.Length > 0)
                {
                    p_bControlValue = Converter.StringToBoolean(strControlValue);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error,
                    "Unable to get value of " + p_strControlName + " control in GetFormControlValue()."
                    );
            }
            return res;
        }

        private Result GetFormControlValue(string p_strControlName, ref double p_dControlValue)
        {
            // Same rule for numbers: empty text keeps the caller's starting value.
            Result res = Result.Success;
            object objControlValue = GetControlValue(this.GetDecoratedName(p_strControlName));

            if (objControlValue != null)
            {
                string strControlValue = Converter.CastToString(objControlValue);
                if (strControlValue.Length > 0)
                {
                    p_dControlValue = Converter.CastToDouble(objControlValue);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error,
                    "Unable to get value of " + p_strControlName + " control in GetFormControlValue()."
                    );
            }
            return res;
        }

        private Result GetFormControlValue(string p_strControlName, ref string p_strControlValue)
        {
            // Reads text by partial control name. Empty text keeps the caller's starting value.
            Result res = Result.Success;
            object objControlValue = GetControlValueContaining(p_strControlName);
            if (objControlValue != null)
            {
                string strControlValue = Converter.CastToString(objControlValue);
                if (strControlValue.Length > 0)
                {
                    p_strControlValue = Converter.CastToString(objControlValue);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error,
                    "Unable to get value of " + p_strControlName + " control in GetFormControlValue()."
                    );
            }
            return res;
        }

        private Result GetFormControlValue(string p_strControlName, ref int p_iControlValue)
        {
            // Reads an integer by partial name. Empty text, for example a blank sequence, keeps
            // the caller's default.
            Result res = Result.Success;
            object objControlValue = GetControlValueContaining(p_strControlName);
            if (objControlValue != null)
            {
                string strControlValue = Converter.CastToString(objControlValue);
                if (strControlValue.Length > 0)
                {
                    p_iControlValue = Converter.CastToInt(objControlValue);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error,
                    "Unable to get value of " + p_strControlName + " control in GetFormControlValue()."
                    );
            }
            return res;
        }

        private Result GetFormControlValue(string p_strControlName, ref DateTime p_dtControlValue)
        {
            // Reads a date by partial name. An empty date box keeps the caller's default date.
            Result res = Result.Success;
            object objControlValue = GetControlValueContaining(p_strControlName);
            if (objControlValue != null)
            {
                string strControlValue = Converter.CastToString(objControlValue);
                if (strControlValue.Length > 0)
                {
                    p_dtControlValue = Convert.ToDateTime(objControlValue);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error,
                    "Unable to get value of " + p_strControlName + " control in GetFormControlValue()."
                    );
            }

            return res;
        }

        private Result GetDataTableStateValue(out DataTable p_dtServicePosition)
        {
            // Returns the position table stored in state. When none is stored, an empty table
            // without columns comes back with an error, so callers must check the Result before
            // reading columns. Callers change rows on the returned table without saving it back.
            Result res = Result.Success;

            DataTable dtServicePosition = new DataTable();
            Object objStateValue = GetStateValue(m_SV_ServicePositionDataTable);
            if (objStateValue != null)
            {
                dtServicePosition = (DataTable)objStateValue;
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLStateValue, ResultSeverity.Error,
                    "Unable to get ServicePosition DataTable from state in GetDataTableStateValue()."
                    );
            }

            p_dtServicePosition = dtServicePosition;
            return res;
        }

        private Result GetIntStateValue(string p_strStateObject, ref int p_iStateValue)
        {
            // A missing value gives the default and an error.
            Result res = Result.Success;

            int iStateValue = NullDefault.IntDefault;
            Object objStateValue = GetStateValue(p_strStateObject);
            if (objStateValue != null)
            {
                iStateValue = Converter.CastToInt(objStateValue);
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLStateValue, ResultSeverity.Error,
                    "Unable to get " + p_strStateObject + " from state in GetIntStateValue()."
                    );
            }
            p_iStateValue = iStateValue;

            return res;
        }

        private Result GetStringStateValue(string p_strStateObject, ref string p_strStateValue)
        {
            // A stored value that is not a string gives the default with success. Only a missing
            // value is an error.
            Result res = Result.Success;

            string strStateValue = NullDefault.StringDefault;
            Object objStateValue = GetStateValue(p_strStateObject);
            if (objStateValue != null)
            {
                if (objStateValue is string)
                {
                    strStateValue = Converter.CastToString(objStateValue);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLStateValue, ResultSeverity.Error,
                    "Unable to get " + p_strStateObject + " from state in GetStringStateValue()."
                    );
            }
            p_strStateValue = strStateValue;

            return res;
        }

        private Result SetFormControlValue(string p_strControlName, object p_objControlValue)
        {
            // Booleans become a client "checked" command using the raw ID. For an edit box found
            // by decorated name, strings and ints set the text, doubles go out as a TextValue
            // command, and dates set short-date text unless they are the default; other types are
            // ignored. Without an edit box, the value goes through SetControlValueContaining.
            Result res = Result.Success;

            if (p_objControlValue is bool)
            {
                res += Page.AddCommand(new CmdSetControlAttribute(p_strControlName, "checked", p_objControlValue));
            }
            else
            {
                EditBox objEditBox = FindControl(this.GetDecoratedName(p_strControlName)) as EditBox;
                if (objEditBox != null)
                {
                    if (p_objControlValue is string)
                    {
                        objEditBox.Text = Converter.CastToString(p_objControlValue);
                    }
                    else if (p_objControlValue is int)
                    {
                        objEditBox.Text = Converter.CastToInt(p_objControlValue).ToString();
                    }
                    else if (p_objControlValue is double)
                    {
                        double dControlValue = Converter.CastToDouble(p_objControlValue);
                        res += Page.AddCommand(new CmdSetControlAttribute(p_strControlName, "TextValue", dControlValue));
                    }
                    else if (p_objControlValue is DateTime)
                    {
                        if (Convert.ToDateTime(p_objControlValue) != NullDefault.DateTimeDefault)
                        {
                            objEditBox.Text = Convert.ToDateTime(p_objControlValue).ToShortDateString();
                        }
                    }
                }
                else
                {
                    res += SetControlValueContaining(p_strControlName, p_objControlValue);
                }
            }
            return res;
        }

        private Result SetLabelValue(string p_strLabelName, string p_strLabelValue)
        {
            // Sets the text on a server label when one is found, otherwise goes through
            // SetControlValue by decorated name.
            Result res = Result.Success;
            Label objLabel = FindControl(this.GetDecoratedName(p_strLabelName)) as Label;
            if (objLabel != null)
            {
                objLabel.Text = p_strLabelValue;
            }
            else
            {
                res += SetControlValue(this.GetDecoratedName(p_strLabelName), p_strLabelValue);
            }
            return res;
        }

        private EditBox CreateEditBox(string p_sID,
                                        string p_sLabelText,
                                        string p_sLabelTip,
                                        string p_sMoniker,
                                        string p_sBind,
                                        EditBox.TextFormats p_eTextFormat,
                                        bool p_bHasPopup,
                                        bool p_bEnabled,
                                        int p_iWidth,
                                        int p_iLabelOffset)
        {
            // Factory for the bound boxes on the service, summary and custom field pages. It sets
            // the moniker and Bind path along with label, tip, format, popup button, enabled
            // state, width and label offset.
            EditBox eb = new EditBox();
            eb.LabelOffset = new Unit(160d, UnitType.Pixel);
            eb.Width = new Unit(p_iWidth, UnitType.Pixel);
            eb.Enabled = p_bEnabled;
            eb.HasPopupButton = p_bHasPopup;
            eb.LabelOffset = p_iLabelOffset;
            eb.ID = p_sID;
            eb.LabelText = p_sLabelText;
            eb.LabelTip = p_sLabelTip;
            eb.Moniker = p_sMoniker;
            eb.Bind = p_sBind;
            eb.FormatType = p_eTextFormat;
            return eb;
        }

        private Result DisplayMessage(string p_strMsgID, string p_strControlID, EventDelegate p_Delegate)
        {
            // Shows a localized message. With a delegate, it opens a Yes/No/Cancel box defaulting
            // to No, and that result replaces res. Without one, a control ID attaches the text as
            // a validation message, and the default ID opens an OK box. Failing to load the text
            // returns UNABLEToReadResource.
            Result res = Result.Success;

            string strMsgText = p_strMsgID;
            res += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strMsgText, this, p_strMsgID);
            if (res.IsSuccess)
            {
                if (p_Delegate != null)
                {
                    res = this.OpenMessageBox(strMsgText, CmdShowMessageBox.MessageBoxType.YesNoCancel, p_Delegate,
                        CmdShowMessageBox.MessageBoxButton.No
                        );
                }
                else
                {
                    // Compared with the default string, so callers pass NullDefault.StringDefault
                    // for a plain OK box.
                    if (p_strControlID.Equals(NullDefault.StringDefault))
                    {
                        res += this.OpenMessageBox(strMsgText, CmdShowMessageBox.MessageBoxType.OKOnly);
                    }
                    else
                    {
                        res += this.SetValidationMessage(p_strControlID, strMsgText);
                    }
                }

                if (!res.IsSuccess)
                {
                    res += new Result(this, ResultCodesApplet.FAILOperation, ResultSeverity.Error,
                        "Display Message failed in DisplayMessage()."
                        );
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.UNABLEToReadResource, ResultSeverity.Error,
                    "Unable to read resource file in DisplayMessage()."
                    );
            }
            return res;
        }

        private Result SetCurrentPage(string p_strPageName)
        {
            // Stores the page name first, so the next InitialLoad rebuilds this page, then loads
            // the page.
            Result res = Result.Success;

            SaveStateValue(m_SV_CurrentPage, p_strPageName);
            res += SetViewPage(PagePath + "/" + p_strPageName);

            return res;
        }

        private bool ValidateDate(DateTime p_dtStartDate, DateTime p_dtStopDate)
        {
            // A stop date at DateTime.MinValue counts as not set and always passes. Otherwise the
            // start must be strictly before the stop. Example: equal start and stop fail.
            bool bIsValid = true;
            if (p_dtStopDate > DateTime.MinValue)
            {
                if (p_dtStartDate >= p_dtStopDate)
                {
                    bIsValid = false;
                }
            }
            return bIsValid;
        }

        private Result VisibleNavigationButton(string p_strNavigationBar, string p_strNavButton, bool p_bVisible)
        {
            // Sends a client command, so the change is made on the page in the browser rather than
            // on a server control.
            Result res = Result.Success;

            res += Page.AddCommand(new CmdSetInternalButtonVisible(p_strNavigationBar, p_strNavButton, p_bVisible));

            return res;
        }

        private Result RenderServicePage()
        {
            // Builds the editable service page in gaMain with two controls per row: a code in
            // column 1 and its description in column 2, with iRow advancing after the second.
            // OnTextChangedRule names the handler that runs when each code changes.
            Result res = Result.Success;

            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                int iValueOffset = 95;
                int iRow = 0;

                // the container's main section
                GroupArea uccMain = FindControl(GetDecoratedName("gaMain")) as GroupArea;
                if (uccMain != null)
                {
                    //Service
                    EditBox ebServiceName = CreateEditBox(
                         "ebServiceName",
                         "Service",
                         "Code for the service.",
                         m_MONIKER_SERVICE,
                         "AccountService.ServiceOptions.ServiceDefinition.Service",
                         EditBox.TextFormats.General,
                         true,
                         true,
                         200,
                         iValueOffset);
                    // Service and start date are the only required fields on this page.
                    ebServiceName.Required = true;
                    ebServiceName.MaxLength = 15;
                    ebServiceName.OnTextChangedRule = "OnChangeService";
                    uccMain.PositionedControls.AddAtPosition(ebServiceName, 1, iRow);

                    //Service Description
                    EditBox ebServiceDescription = CreateEditBox(
                         "ebServiceDescription",
                         "",
                         "",
                         m_MONIKER_SERVICE,
                         "AccountService.ServiceOptions.ServiceDefinition.Description",
                         EditBox.TextFormats.General,
                         false,
                         false,
                         274,
                         0);
                    ebServiceDescription.MaxLength = 30;
                    uccMain.PositionedControls.AddAtPosition(ebServiceDescription, 2, iRow++);

                    //Service From
                    EditBox ebServiceFromDate = CreateEditBox(
                         "ebServiceFromDate",
                         "Service From",
                         "Date indicating the start of the service.",
                         m_MONIKER_SERVICE,
                         "AccountService.StartDateTime",
                         EditBox.TextFormats.DateTime,
                         true,
                         true,
                         200,
                         iValueOffset);
                    ebServiceFromDate.Required = true;
                    uccMain.PositionedControls.AddAtPosition(ebServiceFromDate, 1, iRow);

                    //Service To
                    EditBox ebServiceToDate = CreateEditBox(
                         "ebServiceToDate",
                         "To",
                         "Date  indicating the stop of the service.",
                         m_MONIKER_SERVICE,
                         "AccountService.StopDateTime",
                         EditBox.TextFormats.DateTime,
                         true,
                         true,
                         125,
                         17);
                    uccMain.PositionedControls.AddAtPosition(ebServiceToDate, 2, iRow++);

                    //Service Status
                    EditBox ebServiceStatusName = CreateEditBox(
                         "ebServiceStatusName",
                         "Service Status",
                         "Code for the Service Status.",
                         m_MONIKER_SERVICE,
                         "AccountService.Status.Code",
                         EditBox.TextFormats.General,
                         true,
                         true,
                         200,
                         iValueOffset);
                    ebServiceStatusName.MaxLength = 6;
                    ebServiceStatusName.OnTextChangedRule = "OnChangeServiceStatus";
                    uccMain.PositionedControls.AddAtPosition(ebServiceStatusName, 1, iRow);

                    //Service Status Description
                    EditBox ebServiceStatusDescription = CreateEditBox(
                         "ebServiceStatusDescription",
                         "",
                         "",
                         m_MONIKER_SERVICE,
                         "AccountService.Status.Description",
                         EditBox.TextFormats.General,
                         false,
                         false,
                         274,
                         0);
                    ebServiceStatusDescription.MaxLength = 30;
                    uccMain.PositionedControls.AddAtPosition(ebServiceStatusDescription, 2, iRow++);

                    //Service Class
                    EditBox ebServiceClassName = CreateEditBox(
                         "ebServiceClassName",
                         "Service Class",
                         "Code for the service class.",
                         m_MONIKER_SERVICE,
                         "AccountService.ServiceClass1.Code",
                         EditBox.TextFormats.General,
                         true,
                         true,
                         200,
                         iValueOffset);
                    ebServiceClassName.MaxLength = 6;
                    ebServiceClassName.OnTextChangedRule = "OnChangeServiceClass";
                    uccMain.PositionedControls.AddAtPosition(ebServiceClassName, 1, iRow);

                    //Service Class Description
                    EditBox ebServiceClassDescription = CreateEditBox(
                         "ebServiceClassDescription",
                         "",
                         "",
                         m_MONIKER_SERVICE,
                         "AccountService.ServiceClass1.Description",
                         EditBox.TextFormats.General,
                         false,
                         false,
                         274,
                         0);
                    ebServiceClassDescription.Enabled = false;
                    ebServiceClassDescription.MaxLength = 30;
                    uccMain.PositionedControls.AddAtPosition(ebServiceClassDescription, 2, iRow++);

                    //Service Area
                    EditBox ebServiceAreaName = CreateEditBox(
                         "ebServiceAreaName",
                         "Service Area",
                         "Code for the service area.",
                         m_MONIKER_SERVICE,
                         "AccountService.Area.Code",
                         EditBox.TextFormats.General,
                         true,
                         true,
                         200,
                         iValueOffset);
                    ebServiceAreaName.OnTextChangedRule = "OnChangeServiceArea";
                    ebServiceAreaName.MaxLength = 10;
                    uccMain.PositionedControls.AddAtPosition(ebServiceAreaName, 1, iRow);

                    //Service Area Description
                    EditBox ebServiceAreaDescription = CreateEditBox(
                         "ebServiceAreaDescription",
                         "",
                         "",
                         m_MONIKER_SERVICE,
                         "AccountService.Area.Description",
                         EditBox.TextFormats.General,
                         false,
                         false,
                         274,
                         0);
                    ebServiceAreaDescription.MaxLength = 30;
                    uccMain.PositionedControls.AddAtPosition(ebServiceAreaDescription, 2, iRow++);

                    //Custom fields
                    if (objService.ServiceOptions.ServiceDefinition.ServiceDefinitionKey > 1)
                    {
                        // add the custom fields of the already selected service definition
                        res += SetServiceCustomField(objService.ServiceOptions.ServiceField1.Title,
                                                objService.ServiceOptions.ServiceField2.Title,
                                                objService.ServiceOptions.ServiceField3.Title);
                    }
                }
            }
            return res;
        }

        private Result SetServiceCustomField(string p_sField1, string p_sField2, string p_sField3)
        {
            // Swaps in the custom field control and adds a Balance box for each title that is not
            // blank, in order on consecutive rows. Values above the default are prefilled. If all
            // titles are blank, the section stays empty.
            Result res = Result.Success;

            res += this.SwapView("UCCCustomFields", PagePath + "/" + "ServiceCustomField.ascx");
            if (res.IsSuccess)
            {
                if ((p_sField1.Trim() != NullDefault.StringDefault) ||
                    (p_sField2.Trim() != NullDefault.StringDefault) ||
                    (p_sField3.Trim() != NullDefault.StringDefault))
                {
                    IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                    if (objService != null)
                    {
                        int iValueOffset = 92;
                        int iRow = 0;

                        GroupArea uccCustomField = FindControl(GetDecoratedName("gaServiceCustomField")) as GroupArea;

                        if (p_sField1.Trim() != NullDefault.StringDefault)
                        {
                            //ServiceField1Value
                            EditBox ebCustomField1 = CreateEditBox(
                             "ebCustomField1",
                             p_sField1,
                             "Service Custom Field",
                             m_MONIKER_SERVICE,
                             "AccountService.ServiceField1Value",
                             EditBox.TextFormats.Balance,
                             true,
                             true,
                             200,
                             iValueOffset);
                            // Only a value above the default is shown, so a default value leaves
                            // the box empty for input.
                            if (objService.ServiceField1Value > NullDefault.DoubleDefault)
                            {
                                ebCustomField1.Text = objService.ServiceField1Value.ToString();
                            }
                            ebCustomField1.MaxLength = 12;
                            ebCustomField1.RangeMinValid = "0";
                            ebCustomField1.DecimalPlaces = 2;

                            uccCustomField.PositionedControls.AddAtPosition(ebCustomField1, 1, iRow);
                            iRow++;
                        }

                        if (p_sField2.Trim() != NullDefault.StringDefault)
                        {
                            //ServiceField2Value
                            EditBox ebCustomField2 = CreateEditBox(
                             "ebCustomField2",
                             p_sField2,
                             "Service Custom Field",
                             m_MONIKER_SERVICE,
                             "AccountService.ServiceField2Value",
                             EditBox.TextFormats.Balance,
                             true,
                             true,
                             200,
                             iValueOffset);
                            if (objService.ServiceField2Value > NullDefault.DoubleDefault)
                            {
                                ebCustomField2.Text = objService.ServiceField2Value.ToString();
                            }
                            ebCustomField2.MaxLength = 12;
                            ebCustomField2.RangeMinValid = "0";
                            ebCustomField2.DecimalPlaces = 2;

                            uccCustomField.PositionedControls.AddAtPosition(ebCustomField2, 1, iRow);
                            iRow++;
                        }

                        if (p_sField3.Trim() != NullDefault.StringDefault)
                        {
                            //ServiceField3Value
                            EditBox ebCustomField3 = CreateEditBox(
                             "ebCustomField3",
                             p_sField3,
                             "Service Custom Field",
                             m_MONIKER_SERVICE,
                             "AccountService.ServiceField3Value",
                             EditBox.TextFormats.Balance,
                             true,
                             true,
                             200,
                             iValueOffset);
                            ebCustomField3.RangeMinValid = "0";
                            ebCustomField3.DecimalPlaces = 2;
                            ebCustomField3.MaxLength = 12;
                            if (objService.ServiceField3Value > NullDefault.DoubleDefault)
                            {
                                ebCustomField3.Text = objService.ServiceField3Value.ToString();
                            }
                            uccCustomField.PositionedControls.AddAtPosition(ebCustomField3, 1, iRow);
                            iRow++;

                        }
                    }
                }
            }

            return res;
        }

        private Result RenderServiceSummaryPage()
        {
            // Builds the read-only summary header in gaMain with the same layout as
            // RenderServicePage. Each box's text is set directly from the service object, and
            // custom fields appear for titles that differ from the default.
            Result res = Result.Success;

            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                int iValueOffset = 95;
                int iRow = 0;
                // the container's main section
                GroupArea uccMain = FindControl(GetDecoratedName("gaMain")) as GroupArea;
                if (uccMain != null)
                {
                    //ServiceDefinitionKey
                    EditBox ebServiceName = CreateEditBox(
                            "ebServiceName",
                            "Service",
                            "Code for the service.",
                            m_MONIKER_SERVICE,
                            "AccountService.ServiceOptions.ServiceDefinition.Service",
                            EditBox.TextFormats.General,
                            false,
                            false,
                            200,
                            iValueOffset);
                    ebServiceName.MaxLength = 8;
                    ebServiceName.Text = objService.ServiceOptions.ServiceDefinition.Service;
                    uccMain.PositionedControls.AddAtPosition(ebServiceName, 1, iRow);

                    EditBox ebServiceDescription = CreateEditBox(
                        "ebServiceDescription",
                        "",
                        "",
                        m_MONIKER_SERVICE,
                        "AccountService.ServiceOptions.ServiceDefinition.Description",
                        EditBox.TextFormats.General,
                        false,
                        false,
                        274,
                        0);
                    ebServiceDescription.MaxLength = 30;
                    ebServiceDescription.Text = objService.ServiceOptions.ServiceDefinition.Description;
                    uccMain.PositionedControls.AddAtPosition(ebServiceDescription, 2, iRow++);

                    //Service From
                    EditBox ebServiceFromDate = CreateEditBox(
                            "ebServiceFromDate",
                            "Service From",
                            "Date indicating the start of the service.",
                            m_MONIKER_SERVICE,
                            "AccountService.StartDateTime",
                            EditBox.TextFormats.DateTime,
                            false,
                            false,
                            200,
                            iValueOffset);
                    ebServiceFromDate.Required = false;
                    ebServiceFromDate.Text = objService.StartDateTime.Date.ToShortDateString();
                    uccMain.PositionedControls.AddAtPosition(ebServiceFromDate, 1, iRow);

                    //Service To
                    EditBox ebServiceToDate = CreateEditBox(
                            "ebServiceToDate",
                            "To",
                            "Date  indicating the stop of the service.",
                            "Welririx.Billing.Service",
                            "Service.StopDateTime",
                            EditBox.TextFormats.DateTime,
                            false,
                            false,
                            125,
                            17);
                    // A MinValue stop date leaves the To box empty.
                    if (objService.StopDateTime != DateTime.MinValue)
                    {
                        ebServiceToDate.Text = objService.StopDateTime.Date.ToShortDateString();
                    }
                    uccMain.PositionedControls.AddAtPosition(ebServiceToDate, 2, iRow++);

                    //Service Status
                    EditBox ebServiceStatusName = CreateEditBox(
                            "ebServiceStatusName",
                            "Service Status",
                            "Code for the Service Status.",
                            m_MONIKER_SERVICE,
                            "AccountService.Status.Code",
                            EditBox.TextFormats.General,
                            false,
                            false,
                            200,
                            iValueOffset);
                    ebServiceStatusName.MaxLength = 6;
                    ebServiceStatusName.Text = objService.Status.Code;
                    ebServiceStatusName.OnTextChangedRule = "OnChangeServiceStatus";
                    uccMain.PositionedControls.AddAtPosition(ebServiceStatusName, 1, iRow);

                    EditBox ebServiceStatusDescription = CreateEditBox(
                            "ebServiceStatusDescription",
                            "",
                            "",
                            m_MONIKER_SERVICE,
                            "AccountService.Status.Description",
                            EditBox.TextFormats.General,
                            false,
                            false,
                            274,
                            0);
                    ebServiceStatusDescription.MaxLength = 30;
                    ebServiceStatusDescription.Text = objService.Status.Description;
                    uccMain.PositionedControls.AddAtPosition(ebServiceStatusDescription, 2, iRow++);

                    //Service Class
                    EditBox ebServiceClassName = CreateEditBox(
                            "ebServiceClassName",
                            "Service Class",
                            "Code for the service class.",
                            m_MONIKER_SERVICE,
                            "AccountService.ServiceClass1.Code",
                            EditBox.TextFormats.General,
                            false,
                            false,
                            200,
                            iValueOffset);
                    ebServiceClassName.MaxLength = 6;
                    ebServiceClassName.Text = objService.ServiceClass1.Code;
                    ebServiceClassName.OnTextChangedRule = "OnChangeServiceClass";
                    uccMain.PositionedControls.AddAtPosition(ebServiceClassName, 1, iRow);

                    EditBox ebServiceClassDescription = CreateEditBox(
                            "ebServiceClassDescription",
                            "",
                            "",
                            m_MONIKER_SERVICE,
                            "AccountService.ServiceClass1.Description",
                            EditBox.TextFormats.General,
                            false,
                            false,
                            274,
                            0);
                    ebServiceClassDescription.Text = objService.ServiceClass1.Description;
                    ebServiceClassDescription.MaxLength = 30;
                    uccMain.PositionedControls.AddAtPosition(ebServiceClassDescription, 2, iRow++);

                    //Service Area
                    EditBox ebServiceAreaName = CreateEditBox(
                            "ebServiceAreaName",
                            "Service Area",
                            "Code for the service area.",
                            m_MONIKER_SERVICE,
                            "AccountService.Area.Code",
                            EditBox.TextFormats.General,
                            false,
                            false,
                            200,
                            iValueOffset);
                    ebServiceAreaName.OnTextChangedRule = "OnChangeServiceArea";
                    ebServiceAreaName.Text = objService.Area.Code;
                    ebServiceAreaName.MaxLength = 10;
                    uccMain.PositionedControls.AddAtPosition(ebServiceAreaName, 1, iRow);

                    EditBox ebServiceAreaDescription = CreateEditBox(
                            "ebServiceAreaDescription",
                            "",
                            "",
                            "Welririx.Billing.Service",
                            "Service.Area.Description",
                            EditBox.TextFormats.General,
                            false,
                            false,
                            274,
                            0);
                    ebServiceAreaDescription.MaxLength = 30;
                    ebServiceAreaDescription.Text = objService.Area.Description;
                    uccMain.PositionedControls.AddAtPosition(ebServiceAreaDescription, 2, iRow++);

                    //custom fields
                    if (objService.ServiceOptions.ServiceField1.Title != NullDefault.StringDefault)
                    {
                        EditBox ebCustomField1 = CreateEditBox(
                            "ebCustomField1",
                            objService.ServiceOptions.ServiceField1.Title,
                            "Service Custom Field",
                            m_MONIKER_SERVICE,
                            "AccountService.ServiceField1Value",
                            EditBox.TextFormats.Balance,
                            false,
                            false,
                            200,
                            iValueOffset);
                        if (objService.ServiceField1Value > NullDefault.DoubleDefault)
                        {
                            ebCustomField1.Text = objService.ServiceField1Value.ToString();
                        }
                        ebCustomField1.MaxLength = 12;
                        ebCustomField1.RangeMinValid = "0";
                        ebCustomField1.DecimalPlaces = 2;
                        uccMain.PositionedControls.AddAtPosition(ebCustomField1, 1, iRow);
                        iRow += 1;
                    }

                    if (objService.ServiceOptions.ServiceField2.Title != NullDefault.StringDefault)
                    {
                        EditBox ebCustomField2 = CreateEditBox(
                            "ebCustomField2",
                            objService.ServiceOptions.ServiceField2.Title,
                            "Service Custom Field",
                            m_MONIKER_SERVICE,
                            "AccountService.ServiceField2Value",
                            EditBox.TextFormats.Balance,
                            false,
                            false,
                            200,
                            iValueOffset);
                        if (objService.ServiceField2Value > NullDefault.DoubleDefault)
                        {
                            ebCustomField2.Text = objService.ServiceField2Value.ToString();
                        }
                        ebCustomField2.MaxLength = 12;
                        ebCustomField2.RangeMinValid = "0";
                        ebCustomField2.DecimalPlaces = 2;
                        uccMain.PositionedControls.AddAtPosition(ebCustomField2, 1, iRow++);
                    }

                    if (objService.ServiceOptions.ServiceField3.Title != NullDefault.StringDefault)
                    {
                        //ServiceField3Value
                        EditBox ebCustomField3 = CreateEditBox(
                            "ebCustomField3",
                            objService.ServiceOptions.ServiceField3.Title,
                            "Service Custom Field",
                            m_MONIKER_SERVICE,
                            "AccountService.ServiceField3Value",
                            EditBox.TextFormats.Balance,
                            false,
                            false,
                            200,
                            iValueOffset);
                        ebCustomField3.RangeMinValid = "0";
                        ebCustomField3.DecimalPlaces = 2;
                        ebCustomField3.MaxLength = 12;
                        if (objService.ServiceField3Value > NullDefault.DoubleDefault)
                        {
                            ebCustomField3.Text = objService.ServiceField3Value.ToString();
                        }
                        uccMain.PositionedControls.AddAtPosition(ebCustomField3, 1, iRow++);
                        ++iRow;
                    }
                }
            }
            return res;
        }

        #region "Result Codes"

        /// <summary>
        /// Result Codes - hold the result codes for this applet.
        /// </summary>
        public struct ResultCodesApplet
        {
            /// <summary>
            /// Codes attached to the error Results this applet raises, for example NULLCompList
            /// when a CompList lookup returns null.
            /// </summary>
            public const Int64 NULLCompList = 0;
            public const Int64 NOTFoundControl = 1;
            public const Int64 NULLStateValue = 2;
            public const Int64 UNABLEToReadResource = 3;
            public const Int64 NOMEMORYAllocation = 4;
            public const Int64 FAILOperation = 5;
        }
        #endregion
    }
}
