/*
 * Runs a modal wizard that edits an existing account service and its service positions, moving
 * through a service page, one position page per table row, an add-position confirmation page and a
 * summary. InitView must run first: it loads the service and the account's days-between-readings
 * position into the components that SetDefaultValues put in CompList. Between requests the flow
 * lives in three state values: the current page name, the index of the row being edited, and a
 * DataTable of position rows. InitialLoad re-renders the page that state names, and
 * ModifyAccountService saves the table through the service and closes the window. Results
 * accumulate with +=.
 */
using System;
using System.Collections;
using System.Data;
using Welririx;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Billing;
using Welririx.Core.Business;
using Welririx.AssetManagement;
using Welririx.AssetManagement.Water;
using Welririx.AssetManagement.Sewer;
using Welririx.AssetManagement.Storm;
using Welririx.MeterManagement.Water;
using Unit = System.Web.UI.WebControls.Unit;
using UnitType = System.Web.UI.WebControls.UnitType;

namespace Welririx.Billing
{
    /// <summary>
    /// Serves every page of the wizard from one applet and keeps no instance fields. Anything that
    /// must survive a postback goes into CompList or into one of the named state values, and a new
    /// state key must also be cleared in CleanUpStateSettings.
    /// </summary>
    public class ModifyServiceApplet : ChildVisualApplet
    {
        #region "ResultCodes"
        /// <summary>
        /// Codes attached to the Result objects this applet creates, one per kind of failure: a
        /// missing CompList entry, a control not found, an absent state value, a resource string
        /// that could not be loaded, a component NewComponent could not create, or a message
        /// display that failed.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NULLCompList = 0;
            public const long NOTFoundControl = 1;
            public const long NULLStateValue = 2;
            public const long UNABLEToReadResource = 3;
            public const long NOMEMORYAllocation = 4;
            public const long FAILOperation = 5;
        }
        #endregion

        #region "Constants"
        // Service component comp list string
        private const string m_SERVICE = "AccountService";

        // Service Position use for days comp list string
        private const string m_USE_FOR_DAYS_SERVICE_POSITION = "UserForDaysServicePosition";

        // Moniker
        private const string m_MONIKER_ASSETLOCATION = "Welririx.AssetManagement.AssetLocation";
        /// <summary>
        /// Monikers are type names handed to NewComponent with CurrentUser. Most call sites cast
        /// the returned object with as and report NOMEMORYAllocation when the cast yields null.
        /// </summary>
        private const string m_MONIKER_LOCATION_HISTORY = "Welririx.AssetManagement.LocationHistory";
        private const string m_MONIKER_ROUTE_ADDRESSES = "Welririx.MeterManagement.Water.RouteAddresses";
        private const string m_MONIKER_SERVICE = "Welririx.Billing.AccountService";
        private const string m_MONIKER_SERVICE_POSITION = "Welririx.Billing.AccountServicePosition";
        private const string m_MONIKER_SERVICE_POSITIONS = "Welririx.Billing.AccountServicePositionCollection";
        private const string m_MONIKER_SERVICE_AREAS = "Welririx.Billing.ServiceAreaCollection";
        private const string m_MONIKER_SERVICE_CLASSES = "Welririx.Billing.ServiceClassCollection";
        private const string m_MONIKER_SERVICE_STATUSS = "Welririx.Billing.ServiceStatusCollection";

        // Child Applet
        private const string m_APPLET_ADDRESS_POPUP = "Welririx.Billing.ServicePositionAddressPopUpApplet";

        // Pages
        private const string m_PAGE_ADDRESSSELECTION = "ServicePositionAddressSelection.ascx";
        /// <summary>
        /// Page names double as state values: DisplayPage stores the name under m_SV_CurrentPage
        /// and InitialLoad switches on the same constants, so renaming a page changes which render
        /// branch runs on load.
        /// </summary>
        private const string m_PAGE_MODIFY_SERVICE = "ModifyServiceInformation.aspx";
        private const string m_PAGE_MODIFY_SERVICEPOSITION = "ModifyServicePositionInformation.aspx";
        private const string m_PAGE_MODIFYSERVICE_SUMMARY = "ModifyServiceInformationSummary.aspx";
        /// <summary>
        /// The .ascx names are user controls swapped into containers on the position page: the
        /// address-selection control for rows whose address is still being chosen, the read-only
        /// one for rows that already have an address and position.
        /// </summary>
        private const string m_PAGE_READONLY_ADDRESSPOSITION = "ServicePositionAddressReadOnly.ascx";
        /// <summary>
        /// Swapped into the uccMessage container by DisplayServicePositionMessage before its label
        /// text is set.
        /// </summary>
        private const string m_PAGE_SERVICEPOSITION_MESSAGE = "ServicePositionInformationMessage.ascx";
        private const string m_PAGE_SERVICEPOSITION_CONFIRMATION = "ServicePositionConfirmation.aspx";

        // State Values
        private const string m_SV_CurrentPage = "CurrentPage";                      // holds the current page
        /// <summary>
        /// The index is both a row's place in the state DataTable and that row's gcCurrentIndex
        /// value; the Select filters and the InsertAt in AddSelectedAddressRow rely on the two
        /// matching.
        /// </summary>
        private const string m_SV_CurrentPositionIndex = "Current Position";        // holds index of the servce position in the datatable that is being processed
        /// <summary>
        /// The table is fetched through GetDataTableStateValue. Methods change its rows in place,
        /// and none of them saves it back to state afterwards.
        /// </summary>
        private const string m_SV_ServicePositionDataTable = "ServicePosition DataTable";   // holds services position information

        // IDs
        private const string m_ID_btnMapDrawer = "btnMapDrawer";
        private const string m_ID_chkDontUseServicePosition = "chkDontUseService";
        private const string m_ID_chkHideReadingOnBill = "chkHideReadingOnBill";
        private const string m_ID_chkIncludeReadingInUsageHistory = "chkIncludeReadingInUsageHistory";
        private const string m_ID_chkSubtractive = "chkSubtractive";
        private const string m_ID_chkUseFordaysBetweenReading = "chkUseFordaysBetweenReading";
        private const string m_ID_ebAddress = "ebAddress";
        private const string m_ID_ebAssetType = "ebAssetType";
        /// <summary>
        /// One ID serves either a drop-down or an edit box, depending on which user control is
        /// swapped into the position container. ResetRequiredProperty looks it up as whichever type
        /// the caller says is loaded.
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
        /// <summary>
        /// Navigation bar whose btnMapDrawer button DisplayServicePositionInformation shows only
        /// for a new-address row that lacks a known address or position.
        /// </summary>
        private const string m_ID_nbServicePosition = "nbServicePosition";
        private const string m_ID_PositionContainer = "uccPosition";
        private const string m_ID_chkIsGraphable = "chkIsGraphable";
        #endregion

        #region "Properties"
        protected override string PageUrl
        {
            // InitView opens the modal window at this URL, so the wizard always starts on the
            // service page. Later pages are reached through DisplayPage, not through this
            // property.
            get { return PagePath + "/" + m_PAGE_MODIFY_SERVICE; }
        }
        #endregion

        #region "Constructors..."
        /// <summary>
        /// Setup happens in SetDefaultValues and InitView, not here.
        /// </summary>
        public ModifyServiceApplet()
        { }
        #endregion

        #region Base Class Overrides
        /// <summary>
        /// Clears the three state keys this applet owns before the base cleanup runs. A state key
        /// added to this class must also be cleared here, since nothing else in the class removes
        /// them.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            ClearStateValue(m_SV_CurrentPage);
            ClearStateValue(m_SV_CurrentPositionIndex);
            ClearStateValue(m_SV_ServicePositionDataTable);
            base.CleanUpStateSettings();
        }

        /// <summary>
        /// Creates the service component and a second position component and registers them in
        /// CompList under the IDs that every later lookup uses. A component that cannot be created
        /// is simply not added, and the gap surfaces later as a NULLCompList error when its ID is
        /// looked up.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            // Track the progress
            result += base.SetDefaultValues();
            // The components are created only after the base defaults succeeded; otherwise
            // CompList is left without them.
            if (result.IsSuccess)
            {
                // create the component and add to comp list
                IAccountService objService = this.NewComponent(m_MONIKER_SERVICE, CurrentUser) as IAccountService;
                if (objService != null)
                {
                    CompList.Add(objService, m_SERVICE);
                }

                // create the component and add to comp list
                IAccountServicePosition objServicePosition = this.NewComponent(m_MONIKER_SERVICE_POSITION, CurrentUser) as IAccountServicePosition;
                if (objServicePosition != null)
                {
                    CompList.Add(objServicePosition, m_USE_FOR_DAYS_SERVICE_POSITION);
                }
            }

            // return the value
            return result;
        }

        public Result InitView(int p_iServiceKey)
        {
            Result result = Result.Success;
            // Without AccountService_Maintenance access the method returns Success having loaded
            // and opened nothing.
            if (CurrentUser.HasAccess((int)UserAccess.AccountService_Maintenance) == true)
            {
                IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                if (objService != null)
                {
                    // LoadByKey reads the key set on the component, so the key must be assigned
                    // first.
                    objService.AccountServiceKey = p_iServiceKey;
                    result += objService.LoadByKey();
                }
                if (result.IsSuccess)
                {
                    IAccountServicePosition objServicePosition = CompList.GetByID(m_USE_FOR_DAYS_SERVICE_POSITION) as IAccountServicePosition;
                    if (objServicePosition != null)
                    {
                        // Loads the account's current use-for-days position so later checks can
                        // compare it with the flags set in the wizard.
                        // OnClickServiceInformationSummaryDone loads it again before saving.
                        result += objServicePosition.GetUseForDaysServicePosition(objService.Account.AccountKey);
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service Position object from CompList in InitView().");
                    }
                }
                if (result.IsSuccess)
                {
                    // The page name is saved before the window opens because InitialLoad in the
                    // new window reads it to choose what to render.
                    SaveStateValue(m_SV_CurrentPage, m_PAGE_MODIFY_SERVICE);
                    result += OpenModalWindow(PageUrl, 800, 516, "Modify Account Service");
                }
            }
            return result;
        }

        /// <summary>
        /// Runs on each load of the wizard's window and renders the page that state names. A
        /// missing page value makes GetStringStateValue return an error, so nothing is rendered,
        /// and an unknown name renders nothing extra.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            // call the base class
            result = base.InitialLoad();

            if (result.IsSuccess)
            {
                string sCurrentPage = NullDefault.StringDefault;
                result += GetStringStateValue(m_SV_CurrentPage, ref sCurrentPage);
                if (result.IsSuccess)
                {
                    // The service page builds its edit boxes, the position page redraws the row at
                    // the saved index, the confirmation page only rewords its question, and the
                    // summary rebuilds all of its groups from the table.
                    switch (sCurrentPage)
                    {
                        case m_PAGE_MODIFY_SERVICE:
                            result += RenderServicePage();
                            break;
                        case m_PAGE_MODIFY_SERVICEPOSITION:
                            result += SetModifyServicePositionPage();
                            break;
                        case m_PAGE_SERVICEPOSITION_CONFIRMATION:
                            result += ResetAddMoreServicePositionMessage();
                            break;
                        case m_PAGE_MODIFYSERVICE_SUMMARY:
                            result += SetServiceSummaryPage();
                            break;
                        default:
                            break;
                    }
                }
            }
            return result;
        }
        #endregion

        #region "Event Handlers..."
        /// <summary>
        /// Leaves the service page straight for the summary without visiting any position page. The
        /// table is created if state has none but is not filled here, so rows gathered on an
        /// earlier pass through the wizard are kept and shown on the summary.
        /// </summary>
        public Result OnClickModifyServiceDone()
        {
            Result result = Result.Success;

            // When ValidatePageControls fails, the handler returns Success and the page stays as
            // it is.
            if (ValidatePageControls())
            {
                IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                if (objService != null)
                {
                    // check if service to date is set and if its date is greater than service from date
                    bool bIsValid = ValidateDate(objService.StartDateTime, objService.StopDateTime);
                    if (!bIsValid)
                    {
                        result += DisplayMessage("GREATERTODate", NullDefault.StringDefault, null);
                    }
                    else
                    {
                        result += CreateServicePositionDataTable();
                        if (result.IsSuccess)
                        {
                            // The saved index goes back to the first row before the page switch.
                            SaveStateValue(m_SV_CurrentPositionIndex, 0);
                            result += DisplayPage(m_PAGE_MODIFYSERVICE_SUMMARY);
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in OnClickModifyServiceNext().");
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the same checks as the Done handler. Afterwards FindNextModifyServicePage fills an
        /// empty table and picks the position page, the confirmation page or the summary.
        /// </summary>
        public Result OnClickModifyServiceNext()
        {
            Result result = Result.Success;

            if (ValidatePageControls())
            {
                IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                if (objService != null)
                {
                    // check if service to date is set and if its date is greater than service from date
                    bool bIsValid = ValidateDate(objService.StartDateTime, objService.StopDateTime);
                    if (!bIsValid)
                    {
                        result += DisplayMessage("GREATERTODate", NullDefault.StringDefault, null);
                    }
                    else
                    {
                        // The table must exist in state before FindNextModifyServicePage runs,
                        // because that method reads it through GetDataTableStateValue.
                        result += CreateServicePositionDataTable();
                        string sNextPage = NullDefault.StringDefault;
                        result += FindNextModifyServicePage(objService, out sNextPage);
                        if (result.IsSuccess)
                        {
                            // Starting at 0 makes the position page show the first row. When the
                            // confirmation page comes next with an empty table, 0 is also the
                            // gcCurrentIndex that the row added on Yes receives.
                            SaveStateValue(m_SV_CurrentPositionIndex, 0);
                            result += DisplayPage(sNextPage);
                        }
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in OnClickModifyServiceNext().");
                }
            }
            return result;
        }

        /// <summary>
        /// Runs from the area code box's OnTextChangedRule and searches areas by the code now in
        /// objService.Area.Code, with MaxCollectionRecords set to 0 before the load. Exactly one
        /// match loads that area in full so its description shows; no match or several matches
        /// blank the description. Example: a code matching three areas gives Count 3, so the
        /// description is cleared instead of one of the three being picked.
        /// </summary>
        public Result OnChangeServiceArea()
        {
            Result result = Result.Success;
            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                IServiceAreaCollection objServiceAreas = this.NewComponent(m_MONIKER_SERVICE_AREAS, CurrentUser) as IServiceAreaCollection;
                if (objServiceAreas != null)
                {
                    objServiceAreas.MaxCollectionRecords = 0;
                    objServiceAreas.Code = objService.Area.Code;
                    result += objServiceAreas.Load();
                    // LoadByID on the service's own Area object fills its description for the
                    // single match.
                    if (result.IsSuccess && objServiceAreas.Count == 1)
                    {
                        result += objService.Area.LoadByID();
                    }
                    // IsNoDataFound still counts as success, so a code with no match reaches this
                    // branch and clears the description instead of ending in an error.
                    if (result.IsSuccess && (result.IsNoDataFound || objServiceAreas.Count > 1))
                    {
                        objService.Area.Description = NullDefault.StringDefault;
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error, "Unable to create Service area collection object in OnChangeServiceArea().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in OnChangeServiceArea().");
            }
            return result;
        }

        /// <summary>
        /// Same lookup pattern as OnChangeServiceArea, for the status code: one match loads the
        /// status, and no match or several matches blank its description.
        /// </summary>
        public Result OnChangeServiceStatus()
        {
            Result result = Result.Success;
            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                IServiceStatusCollection objServiceStatuses = this.NewComponent(m_MONIKER_SERVICE_STATUSS, CurrentUser) as IServiceStatusCollection;
                if (objServiceStatuses != null)
                {
                    objServiceStatuses.MaxCollectionRecords = 0;
                    objServiceStatuses.Code = objService.Status.Code;
                    result += objServiceStatuses.Load();
                    if (result.IsSuccess && objServiceStatuses.Count == 1)
                    {
                        result += objService.Status.LoadByID();
                    }
                    if (result.IsSuccess && (result.IsNoDataFound || objServiceStatuses.Count > 1))
                    {
                        objService.Status.Description = NullDefault.StringDefault;
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error, "Unable to create Service Status collection object in OnChangeServiceStatus().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in OnChangeServiceStatus().");
            }
            return result;
        }

        /// <summary>
        /// Same lookup pattern for the first service class: a single match loads ServiceClass1 in
        /// full, and no match or several matches blank its description.
        /// </summary>
        public Result OnChangeServiceClass()
        {
            Result result = Result.Success;
            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                IServiceClassCollection objServieClass = this.NewComponent(m_MONIKER_SERVICE_CLASSES, CurrentUser) as IServiceClassCollection;
                if (objServieClass != null)
                {
                    objServieClass.MaxCollectionRecords = 0;
                    objServieClass.Code = objService.ServiceClass1.Code;
                    result += objServieClass.Load();
                    if (result.IsSuccess && objServieClass.Count == 1)
                    {
                        result += objService.ServiceClass1.LoadByID();
                    }
                    if (result.IsSuccess && (result.IsNoDataFound || objServieClass.Count > 1))
                    {
                        objService.ServiceClass1.Description = NullDefault.StringDefault;
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error, "Unable to create Service Class collection object in OnChangeServiceClass().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in OnChangeServiceClass().");
            }
            return result;
        }

        /// <summary>
        /// Receives the popup's closing arguments; the first must be a GridState, otherwise nothing
        /// changes. The display address and the address key come from the first selected row. With
        /// both present, the method rebuilds the position drop-down for that address, selects
        /// position 1 when positions exist and shows its route, sequence and meter, replaces the
        /// current table row with a new-address row, and puts the address text in the address box.
        /// </summary>
        public Result OnAddressPopUpClose(params object[] p_arrSelectedAddress)
        {
            Result result = Result.Success;

            if (p_arrSelectedAddress != null && p_arrSelectedAddress.Length > 0 && p_arrSelectedAddress[0] is GridState)
            {
                GridState editState = p_arrSelectedAddress[0] as GridState;
                object objSelectedAddress = null;
                object objAddressKey = null;
                if (editState.SelectedRows.Count > 0)
                {
                    GridState.GridRow selectedRow = editState.SelectedRows[0];
                    // The third cell's column supplies a Bind name, which is then used as the key
                    // to read the address value; the key cell is found directly by its bound name.
                    objSelectedAddress = selectedRow.Cells[selectedRow.Cells[2].Column.Bind].Value;
                    objAddressKey = selectedRow.Cells[selectedRow.Cells["Address.AddressKey"].Column.Bind].Value;
                }
                if (objSelectedAddress != null && objAddressKey != null)
                {
                    int iAddressKey = Converter.CastToInt(objAddressKey);
                    int iPosition = NullDefault.IntDefault;
                    // Selected index 0 is the first item, which FillPositionsDropDown always fills
                    // with position 1.
                    result += PopulatePositionsDropDown(iAddressKey, 0);
                    if (result.IsSuccess)
                    {
                        // IsNoDataFound here comes from the maximum-position lookup inside
                        // PopulatePositionsDropDown. Without positions, the row is added with the
                        // default position and no route or meter lookup is made.
                        if (result.IsSuccess && result.IsNoDataFound == false)
                        {
                            iPosition = 1;
                            result += DisplayRouteSequenceInstalledMeterID(iPosition, iAddressKey);
                        }
                        if (result.IsSuccess)
                        {
                            // AddSelectedAddressRow puts the new row into the current row's slot
                            // and keeps its index.
                            result += AddSelectedAddressRow(iAddressKey, iPosition, Converter.CastToString(objSelectedAddress));
                        }
                        if (result.IsSuccess)
                        {
                            result += SetFormControlValue(m_ID_ebAddress, Converter.CastToString(objSelectedAddress));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The popup's close event is routed to OnAddressPopUpClose together with the grid
        /// selection.
        /// </summary>
        public Result OnClickAddressPopUp()
        {
            Result result = Result.Success;
            result += CallChildApplet(m_APPLET_ADDRESS_POPUP, new EventDelegate(OnAddressPopUpClose), null);
            return result;
        }

        /// <summary>
        /// Saves the current row from the form and jumps to the summary. When validation refuses
        /// the row, bIsUpdated comes back false and the page stays, with the refusal already shown
        /// in a message box.
        /// </summary>
        public Result OnClickModifyServicePositionDone()
        {
            Result result = Result.Success;

            if (ValidatePageControls())
            {
                bool bIsUpdated = true;
                int iPositionIndex = NullDefault.IntDefault;
                result += GetIntStateValue(m_SV_CurrentPositionIndex, ref iPositionIndex);
                if (result.IsSuccess)
                {
                    result += ValidateAndUpdateServicePositionInformation(iPositionIndex, out bIsUpdated);
                }
                if (result.IsSuccess)
                {
                    if (bIsUpdated)
                    {
                        result += DisplayPage(m_PAGE_MODIFYSERVICE_SUMMARY);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Saves the current row, then moves forward. FindNextModifyServicePositionPage stores
        /// index+1 in state and names the position page, or the confirmation page when the saved
        /// row was the last. Example with three rows: from index 1 the next page is the position
        /// page for index 2, and from index 2 it is the confirmation page.
        /// </summary>
        public Result OnClickModifyServicePositionNext()
        {
            Result result = Result.Success;

            if (ValidatePageControls())
            {
                bool bIsUpdated = true;
                int iPositionIndex = NullDefault.IntDefault;
                result += GetIntStateValue(m_SV_CurrentPositionIndex, ref iPositionIndex);
                if (result.IsSuccess)
                {
                    result += ValidateAndUpdateServicePositionInformation(iPositionIndex, out bIsUpdated);
                }
                if (result.IsSuccess)
                {
                    if (bIsUpdated)
                    {
                        string sNextPage = NullDefault.StringDefault;
                        result += FindNextModifyServicePositionPage(iPositionIndex, ref sNextPage);
                        if (result.IsSuccess)
                        {
                            if (sNextPage.Equals(m_PAGE_MODIFY_SERVICEPOSITION))
                            {
                                // The next row is redrawn in place without DisplayPage, so the
                                // saved page name stays the position page.
                                result += DisplayServicePositionInformation(iPositionIndex + 1);
                            }
                            else
                            {
                                result += DisplayPage(sNextPage);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Saves the current row, then moves back: from index 0 to the service page, otherwise to
        /// the row before. FindPreviousModifyServicePositionPage stores no index.
        /// DisplayServicePositionInformation saves index-1 after drawing that row, and on the way
        /// to the service page the index is left as it was.
        /// </summary>
        public Result OnClickModifyServicePositionPrevious()
        {
            Result result = Result.Success;

            if (ValidatePageControls())
            {
                bool bIsUpdated = true;
                int iPositionIndex = NullDefault.IntDefault;
                result += GetIntStateValue(m_SV_CurrentPositionIndex, ref iPositionIndex);
                if (result.IsSuccess)
                {
                    result += ValidateAndUpdateServicePositionInformation(iPositionIndex, out bIsUpdated);
                }
                if (result.IsSuccess)
                {
                    if (bIsUpdated)
                    {
                        string sPreviousPage = NullDefault.StringDefault;
                        result += FindPreviousModifyServicePositionPage(iPositionIndex, ref sPreviousPage);
                        if (result.IsSuccess)
                        {
                            if (sPreviousPage.Equals(m_PAGE_MODIFY_SERVICEPOSITION))
                            {
                                result += DisplayServicePositionInformation(iPositionIndex - 1);
                            }
                            else
                            {
                                result += DisplayPage(sPreviousPage);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Receives the answer to the FOUNDUseForDaysReadingFlag Yes/No box, raised from the
        /// position page or the summary. Yes clears the flag on the account's existing use-for-days
        /// position component and, on the position page, on the first flagged table row. No clears
        /// the first flagged table row when on the summary, and otherwise only unticks the
        /// checkbox. From the summary, the service is saved after either answer.
        /// </summary>
        public Result OnClickUseForDaysErrorMessageBoxClose(params object[] p_objResponse)
        {
            Result result = Result.Success;
            string sCurrentPage = NullDefault.StringDefault;
            result += GetStringStateValue(m_SV_CurrentPage, ref sCurrentPage);
            if (result.IsSuccess)
            {
                // The first argument carries the pressed button as text; anything other than "Yes"
                // takes the No branches.
                string sResponse = Converter.CastToString(p_objResponse[0]);
                if (sResponse == "Yes")
                {
                    // Only the component changes here. The change goes out with it when
                    // ModifyAccountService passes the component to MaintainAccountService.
                    result += SetExistingServicePositionUseForDaysFlagFalse();
                    if (result.IsSuccess && !sCurrentPage.Equals(m_PAGE_MODIFYSERVICE_SUMMARY))
                    {
                        result += SetUseForDaysFlagFalse();
                    }
                }
                else if (sCurrentPage.Equals(m_PAGE_MODIFYSERVICE_SUMMARY))
                {
                    result += SetUseForDaysFlagFalse();
                }
                else
                {
                    // The table row is not touched; the unticked box is read back when the page is
                    // next saved.
                    result += SetFormControlValue(m_ID_chkUseFordaysBetweenReading, false);
                }
                if (result.IsSuccess && sCurrentPage.Equals(m_PAGE_MODIFYSERVICE_SUMMARY))
                {
                    result += ModifyAccountService();
                }
            }
            return result;
        }

        /// <summary>
        /// Runs when a position is picked and refreshes route, sequence and meter ID for the
        /// current row's address and the picked position. The table row changes only when the page
        /// is saved through UpdateServicePositionInformationRow.
        /// </summary>
        public Result OnSelectPositionDropDown()
        {
            Result result = Result.Success;

            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess)
            {
                int iCurrentPositionIndex = NullDefault.IntDefault;
                int iAddressKey = NullDefault.IntDefault;
                int iSelectedPosition = NullDefault.IntDefault;
                result += GetIntStateValue(m_SV_CurrentPositionIndex, ref iCurrentPositionIndex);
                if (result.IsSuccess)
                {
                    // The row is taken by its place in Rows, which matches its gcCurrentIndex.
                    iAddressKey = Converter.CastToInt(dtServicePosition.Rows[iCurrentPositionIndex]["gcAddressKey"]);
                    result += GetFormControlValue(m_ID_eb_ddb_Position, ref iSelectedPosition);
                }
                if (result.IsSuccess)
                {
                    result += DisplayRouteSequenceInstalledMeterID(iSelectedPosition, iAddressKey);
                }
            }
            return result;
        }

        /// <summary>
        /// Ticking the do-not-use box makes position, address and from-date optional, and unticking
        /// makes them required again. Passing true tells ResetRequiredProperty to treat the
        /// position control as the drop-down.
        /// </summary>
        public Result OnSelectDoNotUseServicePosition()
        {
            Result result = Result.Success;

            bool bDoNotUseServicePosition = false;
            result += GetFormControlValue(m_ID_chkDontUseServicePosition, ref bDoNotUseServicePosition);
            if (result.IsSuccess)
            {
                result += ResetRequiredProperty(true, bDoNotUseServicePosition);
            }
            return result;
        }

        /// <summary>
        /// Next and No both go to the summary without adding a row.
        /// </summary>
        public Result OnClickServicePositionConfirmationNext()
        {
            Result result = Result.Success;

            result += DisplayPage(m_PAGE_MODIFYSERVICE_SUMMARY);
            return result;
        }

        public Result OnClickServicePositionConfirmationNo()
        {
            Result result = Result.Success;
            result += DisplayPage(m_PAGE_MODIFYSERVICE_SUMMARY);
            return result;
        }

        /// <summary>
        /// Goes back from the confirmation page: with rows in the table, to the last row's position
        /// page; with none, to the service page. Example: three rows store index 2. The index is
        /// saved before DisplayPage because SetModifyServicePositionPage reads it when the page
        /// loads.
        /// </summary>
        public Result OnClickServicePositionConfirmationPrevious()
        {
            Result result = Result.Success;

            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess)
            {
                if (dtServicePosition.Rows.Count <= 0)
                {
                    result += DisplayPage(m_PAGE_MODIFY_SERVICE);
                }
                else
                {
                    SaveStateValue(m_SV_CurrentPositionIndex, dtServicePosition.Rows.Count - 1);
                    result += DisplayPage(m_PAGE_MODIFY_SERVICEPOSITION);
                }
            }
            return result;
        }

        /// <summary>
        /// Appends a blank new-address row, started on the service's start date and not flagged
        /// do-not-use, then shows the position page for it. On the paths shown, the index in state
        /// already equals the new row's gcCurrentIndex: FindNextModifyServicePositionPage stored
        /// one past the last row, or OnClickModifyServiceNext stored 0 for an empty table.
        /// </summary>
        public Result OnClickServicePositionConfirmationYes()
        {
            Result result = Result.Success;

            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                result += AddUnAssociatedServicePositionInformationRow(objService.StartDateTime.Date, NullDefault.IntDefault, NullDefault.IntDefault, NullDefault.StringDefault, false, true);
                if (result.IsSuccess)
                {
                    result += DisplayPage(m_PAGE_MODIFY_SERVICEPOSITION);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in OnClickServicePositionConfirmationYes().");
            }
            return result;
        }

        /// <summary>
        /// Handles the Remove link of a summary group. The link's ID ends in
        /// "-&lt;addressKey&gt;-&lt;position&gt;", so after splitting on '-' the parts [1] and [2]
        /// should hold them; for example, parts "1042" and "2" give the filter "gcAddressKey =1042
        /// AND gcPosition =2". The first matching row is flagged do-not-use and the summary is
        /// redrawn. The row stays in the table and goes out with it when saving.
        /// </summary>
        public Result OnClickRemoveServicePositionLink()
        {
            Result result = Result.Success;

            string sControlSource = VContext.SourceID;
            string[] arrSource = sControlSource.Split('-');
            // With fewer than three parts the ID carries no key and position, and nothing happens.
            if (arrSource.Length >= 3)
            {
                string strAddress = "gcAddressKey ="+arrSource[1];                
                string strPosition = "gcPosition =" + arrSource[2];
                string strExpression = strAddress + " AND " + strPosition;

                DataTable dtServicePosition;
                result += GetDataTableStateValue(out dtServicePosition);
                if (result.IsSuccess)
                {
                    bool bServiceInBillingProcess = false;
                    bool bDisplayToDateMessage = false;
                    DataRow[] rows = dtServicePosition.Select(strExpression);
                    if (rows.Length > 0)
                    {
                        // Keys above 1 mark positions that came from storage, as in
                        // FindNextModifyServicePage; only those rows go through the billing check.
                        if(Converter.CastToInt(rows[0]["gcServicePositionKey"])>1)
                        {
                            DateTime dtStopDate = Convert.ToDateTime(rows[0]["gcStopDate"]);                            
                            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                            if (objService != null)
                            {
                                result += objService.IsServiceInBillingProcess(ref bServiceInBillingProcess);
                                if (result.IsSuccess)
                                {
                                    // A saved position whose service is in a billing process needs
                                    // a stop date before it can be removed. Instead, PROVIDEToDate
                                    // is shown and the row is left unflagged.
                                    if (bServiceInBillingProcess && dtStopDate.Equals(NullDefault.DateTimeDefault))
                                    {
                                        bDisplayToDateMessage = true;
                                        result += DisplayMessage("PROVIDEToDate", NullDefault.StringDefault, null);
                                    }
                                }
                            }
                            else
                            {
                                result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in OnClickRemoveServicePositionLink().");
                            }                            
                        }
                        if (result.IsSuccess && !bDisplayToDateMessage)
                        {
                            rows[0]["gcDoNotUse"] = true;
                            // AcceptChanges commits the edit, as every other change to this table
                            // is committed.
                            dtServicePosition.AcceptChanges();
                            result += SetServiceSummaryPage();
                        }                        
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Final save from the summary. CheckEnteredUseForDaysFlag reports whether any usable row
        /// carries the use-for-days flag and returns the key of the first saved row that does. If
        /// one does, the account's current use-for-days position is loaded again. When that
        /// position is a different one still carrying the flag, the FOUNDUseForDaysReadingFlag
        /// Yes/No box is raised and saving is left to its answer. In every other case the service
        /// is saved at once.
        /// </summary>
        public Result OnClickServiceInformationSummaryDone()
        {
            Result result = Result.Success;

            bool bUseForDaysFlagEntered = false;
            bool bUseForDaysReadingValid = false;
            int iServicePositionKey = NullDefault.IntDefault;
            result += CheckEnteredUseForDaysFlag(ref iServicePositionKey, ref bUseForDaysFlagEntered);
            if (result.IsSuccess)
            {
                if (bUseForDaysFlagEntered)
                {
                    IAccountServicePosition objServicePosition = CompList.GetByID(m_USE_FOR_DAYS_SERVICE_POSITION) as IAccountServicePosition;
                    if (objServicePosition != null)
                    {
                        IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                        if (objService != null)
                        {
                            result += objServicePosition.GetUseForDaysServicePosition(objService.Account.AccountKey);
                        }
                        else
                        {
                            result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in OnClickServiceInformationSummaryDone().");
                        }
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            // Example: the table flags saved row 57 while the account's current
                            // position 31 still has the flag, so the user is asked. If the flagged
                            // row is 31 itself, there is no conflict. If only rows with key 1 or
                            // below carry the flag, the key is left at its default and the
                            // comparison is made against that.
                            if (!iServicePositionKey.Equals(objServicePosition.AccountServicePositionKey))
                            {
                                bUseForDaysReadingValid = objServicePosition.UseForDaysBetweenReadings;
                            }
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service Position object from CompList in OnClickServiceInformationSummaryDone().");
                    }
                }
            }

            if (result.IsSuccess)
            {
                if (bUseForDaysFlagEntered && bUseForDaysReadingValid == true)
                {
                    result += DisplayMessage("FOUNDUseForDaysReadingFlag", NullDefault.StringDefault, OnClickUseForDaysErrorMessageBoxClose);
                }
                else
                {
                    // With no conflict, the service is saved straight away.
                    result += ModifyAccountService();
                }
            }
            return result;
        }

        /// <summary>
        /// Routes like the confirmation page's Previous: to the last row's position page, or to the
        /// service page when the table is empty.
        /// </summary>
        public Result OnClickServiceInformationSummaryPrevious()
        {
            Result result = Result.Success;

            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess)
            {
                if (dtServicePosition.Rows.Count <= 0)
                {
                    result += DisplayPage(m_PAGE_MODIFY_SERVICE);
                }
                else
                {
                    SaveStateValue(m_SV_CurrentPositionIndex, dtServicePosition.Rows.Count - 1);
                    result += DisplayPage(m_PAGE_MODIFY_SERVICEPOSITION);
                }
            }
            return result;
        }

        public Result OnClickSearchKnowledgeBase()
        {
            Result result = Result.Success;

            return result;
        }
        #endregion

        #region "GENERAL..."
        /// <summary>
        /// Sets the three custom-field captions from the service options' titles, keeping the
        /// literals "SRVVAL1" to "SRVVAL3" where a title is blank after trimming.
        /// </summary>
        private Result SetServiceCustomFieldLabels()
        {
            Result result = Result.Success;
            string sServiceCustomField1 = "SRVVAL1";
            string sServiceCustomField2 = "SRVVAL2";
            string sServiceCustomField3 = "SRVVAL3";

            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                if (objService.ServiceOptions.ServiceField1.Title.Trim() != NullDefault.StringDefault)
                {
                    sServiceCustomField1 = objService.ServiceOptions.ServiceField1.Title;
                }
                if (objService.ServiceOptions.ServiceField2.Title.Trim() != NullDefault.StringDefault)
                {
                    sServiceCustomField2 = objService.ServiceOptions.ServiceField2.Title;
                }
                if (objService.ServiceOptions.ServiceField3.Title.Trim() != NullDefault.StringDefault)
                {
                    sServiceCustomField3 = objService.ServiceOptions.ServiceField3.Title;
                }

                result += SetLabelValue("lblServiceCustomLabel1", sServiceCustomField1);
                result += SetLabelValue("lblServiceCustomLabel2", sServiceCustomField2);
                result += SetLabelValue("lblServiceCustomLabel3", sServiceCustomField3);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in SetServiceCustomFieldLabels().");
            }

            return result;
        }

        // Modify Service Page Methods
        private Result CreateServicePositionDataTable()
        {
            Result result = Result.Success;
            // Builds the empty position table only when state holds none, so passing through the
            // service page again keeps the rows already gathered. Column order matters: both row
            // builders add rows as positional object arrays in exactly this order.
            object objServicePositionDataTable = GetStateValue(m_SV_ServicePositionDataTable);
            if (objServicePositionDataTable == null)
            {
                DataTable dtServicePosition = new DataTable();
                // gcCurrentIndex is set to the row count at insert time and rewritten by
                // AddSelectedAddressRow when a row is replaced. The Select filters and the Rows
                // indexes both depend on it.
                dtServicePosition.Columns.Add(new DataColumn("gcCurrentIndex", typeof(int)));
                // Keys above 1 come from saved positions; rows built in the wizard carry
                // NullDefault.IntDefault.
                dtServicePosition.Columns.Add(new DataColumn("gcServicePositionKey", typeof(int)));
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
                // gcUseForDays is the days-between-readings flag checked for conflicts. gcDoNotUse
                // keeps a row off the summary and, for rows with key 1 or below, out of those
                // conflict checks. gcNewAddress marks rows whose address is picked on the position
                // page.
                dtServicePosition.Columns.Add(new DataColumn("gcUseForDays", typeof(bool)));
                dtServicePosition.Columns.Add(new DataColumn("gcDoNotUse", typeof(bool)));
                dtServicePosition.Columns.Add(new DataColumn("gcNewAddress", typeof(bool)));
                dtServicePosition.Columns.Add(new DataColumn("gcGraphable", typeof(bool)));
                SaveStateValue(m_SV_ServicePositionDataTable, dtServicePosition);
            }
            return result;
        }

        private Result FindNextModifyServicePage(IAccountService p_objService, out string p_strNextPage)
        {
            Result result = Result.Success;

            // The position page is the default answer and is used as is when the table already has
            // rows.
            string strNextPage = m_PAGE_MODIFY_SERVICEPOSITION;
            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            // The table is filled only on the first pass; later passes through the service page
            // reuse its rows.
            if (result.IsSuccess && dtServicePosition.Rows.Count == 0)
            {
                int iMaxPosition = NullDefault.IntDefault;
                int iAddressKey = NullDefault.IntDefault;
                int iAssetType = (int)p_objService.ServiceOptions.AssetType;
                // Unmetered services, whose asset type is not above NoMeter, get no position rows
                // and go straight to the summary.
                if (iAssetType > (int)ServiceDefinitionAssetType.NoMeter)
                {
                    iAddressKey = p_objService.Account.Address.AddressKey;
                    // Positions are looked up at the account's own address.
                    result += GetMaximumPosition(iAssetType, iAddressKey, out iMaxPosition);
                    if (result.IsSuccess)
                    {
                        // Example: no positions at the address and no saved positions lead to the
                        // confirmation page. No positions at the address but two saved ones skip
                        // the loop, and both are added by the foreach below.
                        if (iMaxPosition <= 0 && p_objService.AccountServicePositions.Count <= 0)
                        {
                            strNextPage = m_PAGE_SERVICEPOSITION_CONFIRMATION;
                        }
                        else
                        {
                            string sAddress = NullDefault.StringDefault;
                            // The account address text labels the placeholder rows made for
                            // positions without a saved record.
                            result += p_objService.Account.Address.AsString(ref sAddress);

                            IAccountServicePositionCollection objServicePositions = this.NewComponent(m_MONIKER_SERVICE_POSITIONS, CurrentUser) as IAccountServicePositionCollection;
                            IAccountServicePosition objServicePosition = this.NewComponent(m_MONIKER_SERVICE_POSITION, CurrentUser) as IAccountServicePosition;
                            // Two components are used: one walks the positions at the address, and
                            // the other holds the service's saved positions minus those matched.
                            if (objServicePosition == null || objServicePositions == null)
                            {
                                result += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error, "Unable to create ServicePosition/ServicePositionCollection object in FindNextModifyServicePage().");
                            }

                            // copy contents of service account's service position collection into current collection
                            if (result.IsSuccess)
                            {
                                // Matched positions are removed from this collection, not from
                                // p_objService.AccountServicePositions.
                                result += objServicePositions.CopyFrom(p_objService.AccountServicePositions);

                                // Example: max 3 with saved positions at 1 and 3, plus one saved
                                // position at another address, gives the rows saved 1, placeholder
                                // 2, saved 3, then the other address's saved position.
                                for (int iPosition = 1; iPosition <= iMaxPosition; iPosition++)
                                {
                                    // The one component is reused for every position and cleared
                                    // first, so values from the previous position do not remain.
                                    result += objServicePosition.Clear();
                                    result += objServicePosition.LoadAssociatedServicePosition(p_objService.AccountServiceKey, iAddressKey, iPosition);
                                    if (result.IsSuccess)
                                    {
                                        if (objServicePosition.AccountServicePositionKey > 1)
                                        {
                                            // Existing Service Position: add its row and take it out of the objServicePositions collection
                                            // so that it is not added again below.
                                            result += AddAssociatedServicePositionInformationRow(objServicePosition);
                                            if (result.IsSuccess)
                                            {
                                                result += objServicePositions.RemoveByKey(objServicePosition.AccountServicePositionKey);
                                            }
                                        }
                                        else
                                        {
                                            // This Service Position was calculated on the fly.
                                            result += AddUnAssociatedServicePositionInformationRow(p_objService.StartDateTime, iAddressKey, iPosition, sAddress, true, false);
                                        }
                                    }
                                }

                                // Add to the dtServicePositions data table every remaining Service Position of the service
                                foreach (IAccountServicePosition itemServicePosition in objServicePositions)
                                {
                                    // Once a row fails to add, the remaining positions are
                                    // skipped.
                                    if (result.IsSuccess)
                                    {
                                        result += AddAssociatedServicePositionInformationRow(itemServicePosition);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    strNextPage = m_PAGE_MODIFYSERVICE_SUMMARY;
                }
            }
            // The out value is assigned on every path, even when the lookups failed.
            p_strNextPage = strNextPage;
            return result;
        }

        // Modify Service Postiion Page methods
        private Result SetModifyServicePositionPage()
        {
            Result result = Result.Success;
            // Render step for the position page: the asset type description first, then the row at
            // the saved index.
            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                string sAssetType = Converter.CastToString(objService.ServiceOptions.AssetTypeDescription);
                result += SetFormControlValue(m_ID_ebAssetType, sAssetType);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in SetModifyServicePositionPage().");
            }
            if (result.IsSuccess)
            {
                int iCurrentPositionIndex = NullDefault.IntDefault;
                result += GetIntStateValue(m_SV_CurrentPositionIndex, ref iCurrentPositionIndex);
                if (result.IsSuccess)
                {
                    result += DisplayServicePositionInformation(iCurrentPositionIndex);
                }
            }
            return result;
        }

        /// <summary>
        /// Fills route, sequence and current meter ID for one address and position.
        /// </summary>
        private Result DisplayRouteSequenceInstalledMeterID(int p_iPosition, int p_iAddressKey)
        {
            Result result = Result.Success;

            string sRouteID = NullDefault.StringDefault;
            int iSequence = NullDefault.IntDefault;
            result += GetAddressRouteSequence(p_iAddressKey, p_iPosition, out sRouteID, out iSequence);
            if (result.IsSuccess)
            {
                // GetAddressRouteSequence returns IntDefault when no sequence is found or it is
                // not positive, and that value shows as an empty box instead of a number.
                if (iSequence != NullDefault.IntDefault)
                {
                    result += SetFormControlValue(m_ID_ebSequence, iSequence);
                }
                else
                {
                    result += SetFormControlValue(m_ID_ebSequence, NullDefault.StringDefault);
                }
                result += SetFormControlValue(m_ID_ebRoute, sRouteID);
            }
            if (result.IsSuccess)
            {
                string sMeterID = NullDefault.StringDefault;
                // The meter lookup runs only when the route lookup succeeded.
                result += GetCurrentInstalledMeterID(p_iAddressKey, p_iPosition, out sMeterID);
                if (result.IsSuccess)
                {
                    result += SetFormControlValue(m_ID_ebMeterID, sMeterID);
                }
            }
            return result;
        }

        /// <summary>
        /// Shows a red message on the position page, taken from a localized resource.
        /// </summary>
        private Result DisplayServicePositionMessage(string p_strMsgID)
        {
            Result result = Result.Success;
            // The label is looked up after the swap, which places the message control into
            // uccMessage.
            result += SwapView(m_ID_MessageContainer, PagePath + "/" + m_PAGE_SERVICEPOSITION_MESSAGE);
            if (result.IsSuccess)
            {
                Label objMessageLabel = this.FindControl(m_ID_lblMessage) as Label;
                if (objMessageLabel != null)
                {
                    // The text starts as the resource ID and is passed by ref for LoadLocalString
                    // to replace.
                    string strResourceValue = p_strMsgID;
                    result += Strings.LoadLocalString(ref strResourceValue, this, p_strMsgID);
                    if (result.IsSuccess && strResourceValue != null)
                    {
                        // The text is wrapped in font markup.
                        objMessageLabel.Text = "<Font color=Red >" + strResourceValue + "</Font>";
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error, "Unable to find " + m_ID_lblMessage + " in DisplayServicePositionMessage().");
                }
            }
            return result;
        }

        /// <summary>
        /// Appends items 1 to p_iMaxPosition, with text and value both set to the number, so item i
        /// holds position i+1. For example, max 3 gives items 1, 2, 3, and a selected index of 1
        /// picks position 2. Items are added to whatever the box already holds.
        /// </summary>
        private Result FillPositionsDropDown(int p_iMaxPosition, int p_iSelectedIndex)
        {
            Result result = Result.Success;
            DropDownBox objPositionDropDownBox = this.FindControl(m_ID_eb_ddb_Position) as DropDownBox;
            if (objPositionDropDownBox != null)
            {
                for (int iPosition = 1; iPosition <= p_iMaxPosition; iPosition++)
                {
                    DropDownItem positionItem = new DropDownItem();
                    positionItem.Text = Converter.CastToString(iPosition);
                    positionItem.Value = Converter.CastToString(iPosition);
                    objPositionDropDownBox.AddItem(positionItem);
                }
                objPositionDropDownBox.SelectedIndex = p_iSelectedIndex;
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error, "Unable to find position dropdown control in FillPositionsDropDown().");
            }
            return result;
        }

        /// <summary>
        /// Swaps in the address-selection control and, for a known address, fills the position
        /// drop-down up to the highest position of the service's asset type at that address.
        /// </summary>
        private Result PopulatePositionsDropDown(int p_iAddressKey, int p_iSelectedIndex)
        {
            Result result = Result.Success;

            result += SwapView(m_ID_PositionContainer, PagePath + "/" + m_PAGE_ADDRESSSELECTION);
            if (result.IsSuccess)
            {
                // With no address yet, the control is swapped in empty.
                if (p_iAddressKey != NullDefault.IntDefault)
                {
                    IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                    if (objService != null)
                    {
                        int iMaxPosition = NullDefault.IntDefault;
                        int iAssetType = (int)objService.ServiceOptions.AssetType;
                        result += GetMaximumPosition(iAssetType, p_iAddressKey, out iMaxPosition);
                        if (result.IsSuccess)
                        {
                            // An IntDefault maximum means no position exists, so NOPositionFound
                            // is shown as a validation message on the decorated position control
                            // and the drop-down is not filled.
                            if (iMaxPosition.Equals(NullDefault.IntDefault))
                            {
                                result += DisplayMessage("NOPositionFound", GetDecoratedName(m_ID_eb_ddb_Position), null);
                            }
                            else
                            {
                                result += this.FillPositionsDropDown(iMaxPosition, p_iSelectedIndex);
                            }
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in PopulatePositionsDropDown().");
                    }
                    if (result.IsSuccess)
                    {
                        // Re-applies the required state from the do-not-use checkbox once the
                        // drop-down is loaded.
                        result += OnSelectDoNotUseServicePosition();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Appends a row for a saved position. Address text, route, sequence and installed meter
        /// are looked up, both dates are cut to their date part, and gcDoNotUse and gcNewAddress
        /// start false.
        /// </summary>
        private Result AddAssociatedServicePositionInformationRow(IAccountServicePosition p_objServicePosition)
        {
            Result result = Result.Success;
            int iSequence = NullDefault.IntDefault;
            string sRouteID = NullDefault.StringDefault;
            string sMeterID = NullDefault.StringDefault;
            string sAddress = NullDefault.StringDefault;
            // The address text comes from the position's own address, not from the account's.
            result += p_objServicePosition.Address.AsString(ref sAddress);
            if (result.IsSuccess)
            {
                result += GetAddressRouteSequence(p_objServicePosition.Address.AddressKey, p_objServicePosition.Position, out sRouteID, out iSequence);
                if (result.IsSuccess)
                {
                    result += GetCurrentInstalledMeterID(p_objServicePosition.Address.AddressKey, p_objServicePosition.Position, out sMeterID);
                }
            }
            if (result.IsSuccess)
            {
                DataTable dtServicePosition;
                result += GetDataTableStateValue(out dtServicePosition);
                if (result.IsSuccess)
                {
                    // The first value, the row count before adding, becomes gcCurrentIndex, so
                    // indexes run 0, 1, 2 in insertion order.
                    dtServicePosition.Rows.Add(new Object[]
					{
						dtServicePosition.Rows.Count,
						p_objServicePosition.AccountServicePositionKey,
						p_objServicePosition.Address.AddressKey,
						sAddress,
						p_objServicePosition.Position,
						sMeterID,
						p_objServicePosition.StartDateTime.Date,
						p_objServicePosition.StopDateTime.Date,
						sRouteID,
						iSequence,
						p_objServicePosition.WinterAverage,
						p_objServicePosition.IsSubtractive,
						p_objServicePosition.HideReadingsOnBill,
						p_objServicePosition.IncludeUsageHistoryInBillOutput,
						p_objServicePosition.UseForDaysBetweenReadings,
						false,
						false,
						p_objServicePosition.IsGraphable
					});
                    // Committing at once keeps every row Unchanged. AddSelectedAddressRow relies
                    // on Delete followed by AcceptChanges removing a row outright.
                    dtServicePosition.AcceptChanges();
                }
            }
            return result;
        }

        /// <summary>
        /// Appends a row with no saved position: key IntDefault, stop date DateTimeDefault, winter
        /// average DoubleDefault, include-reading true and the other reading flags false.
        /// p_bDoNotUseServicePosition marks placeholders built from positions at the address, and
        /// p_bIsNewAddressPosition marks rows whose address is chosen on the position page.
        /// </summary>
        private Result AddUnAssociatedServicePositionInformationRow(DateTime dtServiceStartDate, int p_iAddressKey, int p_iPosition, string p_strAddress, bool p_bDoNotUseServicePosition, bool p_bIsNewAddressPosition)
        {
            Result result = Result.Success;
            int iSequence = NullDefault.IntDefault;
            string sRouteID = NullDefault.StringDefault;
            string sMeterID = NullDefault.StringDefault;
            // Route, sequence and meter are looked up only for a positive position; otherwise they
            // keep their defaults.
            if (result.IsSuccess && p_iPosition > 0)
            {
                result += GetAddressRouteSequence(p_iAddressKey, p_iPosition, out sRouteID, out iSequence);
                if (result.IsSuccess)
                {
                    result += GetCurrentInstalledMeterID(p_iAddressKey, p_iPosition, out sMeterID);
                }
            }
            if (result.IsSuccess)
            {
                DataTable dtServicePosition;
                result += GetDataTableStateValue(out dtServicePosition);
                if (result.IsSuccess)
                {
                    dtServicePosition.Rows.Add(new Object[]
					{
						dtServicePosition.Rows.Count,
						NullDefault.IntDefault,
						p_iAddressKey,
						p_strAddress,
						p_iPosition,
						sMeterID,
						dtServiceStartDate,
						NullDefault.DateTimeDefault,
						sRouteID,
						iSequence,
						NullDefault.DoubleDefault,
						false,
						false,
						true,
						false,
						p_bDoNotUseServicePosition,
						p_bIsNewAddressPosition,
						false
					});
                    dtServicePosition.AcceptChanges();
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces the current row with a fresh new-address row for the chosen address and
        /// position, keeping its place and index. Example: rows 0, 1, 2 with current index 1.
        /// Deleting leaves 0, 2. The new row is appended with gcCurrentIndex 2 (the count),
        /// rewritten to 1 and inserted at place 1, giving 0, 1, 2 again.
        /// </summary>
        private Result AddSelectedAddressRow(int p_iAddressKey, int p_iPosition, string p_strAddress)
        {
            Result result = Result.Success;

            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess)
            {
                int iCurrentPositionIndex = NullDefault.IntDefault;
                result += GetIntStateValue(m_SV_CurrentPositionIndex, ref iCurrentPositionIndex);
                if (result.IsSuccess)
                {
                    // Rows are found by their stored gcCurrentIndex value, which is also their
                    // place in the Rows collection.
                    string strExprssion = "gcCurrentIndex = " + iCurrentPositionIndex;
                    DataRow[] row = dtServicePosition.Select(strExprssion);
                    if (row.Length > 0)
                    {
                        row[0].Delete();
                        dtServicePosition.AcceptChanges();
                    }
                    IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                    if (objService != null)
                    {
                        // The replacement row takes the place and the index of the deleted row.
                        result += AddUnAssociatedServicePositionInformationRow(objService.StartDateTime.Date, p_iAddressKey, p_iPosition, p_strAddress, false, true);
                        if (result.IsSuccess)
                        {
                            // The row just appended by
                            // AddUnAssociatedServicePositionInformationRow is the last one.
                            DataRow drAdded = dtServicePosition.Rows[dtServicePosition.Rows.Count - 1];
                            object[] arrAddedValues = drAdded.ItemArray;
                            arrAddedValues[0] = iCurrentPositionIndex;
                            // A DataRow still in the table cannot be passed to InsertAt, so it is
                            // removed and rebuilt from its values.
                            dtServicePosition.Rows.Remove(drAdded);
                            DataRow drReplacement = dtServicePosition.NewRow();
                            drReplacement.ItemArray = arrAddedValues;
                            // InsertAt puts the row back at the deleted row's place, which both
                            // the index filter and Rows[index] need.
                            dtServicePosition.Rows.InsertAt(drReplacement, iCurrentPositionIndex);
                            dtServicePosition.AcceptChanges();
                        }
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in AddSelectedAddressRow().");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Blanks every position-page field before a row is drawn, so values from the previously
        /// shown row do not carry over.
        /// </summary>
        private Result ClearServicePositionPage()
        {
            Result result = Result.Success;
            result += SetControlValueContaining(m_ID_ebMeterID, NullDefault.StringDefault);
            result += SetControlValueContaining(m_ID_ebRoute, NullDefault.StringDefault);
            result += SetControlValueContaining(m_ID_ebSequence, NullDefault.StringDefault);
            // From and To are blanked here because SetFormControlValue leaves a date box untouched
            // for DateTimeDefault.
            result += SetControlValueContaining(m_ID_ebServicePeriodFromInfo, string.Empty);
            result += SetControlValueContaining(m_ID_ebServicePeriodToInfo, string.Empty);
            // A double goes through a client TextValue command in SetFormControlValue, and bools
            // become "checked" commands.
            result += SetFormControlValue(m_ID_ebWinterAverage, NullDefault.DoubleDefault);
            result += SetFormControlValue(m_ID_chkUseFordaysBetweenReading, false);
            result += SetFormControlValue(m_ID_chkHideReadingOnBill, false);
            result += SetFormControlValue(m_ID_chkIncludeReadingInUsageHistory, false);
            result += SetFormControlValue(m_ID_chkSubtractive, false);
            result += SetFormControlValue(m_ID_chkIsGraphable, false);
            // The do-not-use checkbox is set through its decorated name.
            result += SetControlValueContaining(GetDecoratedName(m_ID_chkDontUseServicePosition), false);
            return result;
        }

        /// <summary>
        /// Draws the row whose gcCurrentIndex equals the argument; when no such row exists, the
        /// page is only cleared.
        /// </summary>
        private Result DisplayServicePositionInformation(int p_iCurrentPositionIndex)
        {
            Result result = Result.Success;
            result += ClearServicePositionPage();
            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess)
            {
                string strExpression = "gcCurrentIndex = " + p_iCurrentPositionIndex;
                DataRow[] dsServicePosition = dtServicePosition.Select(strExpression);
                if (dsServicePosition.Length > 0)
                {
                    int iPosition = Converter.CastToInt(dsServicePosition[0]["gcPosition"]);
                    bool bDoNotUseServicePosition = (bool)dsServicePosition[0]["gcDoNotUse"];
                    bool bNewAddress = (bool)dsServicePosition[0]["gcNewAddress"];
                    bool bMapDrawerVisible = false;
                    // New-address rows get the editable address control and the
                    // NOMeterPositionFound message; other rows get the read-only control and
                    // FOUNDPosition.
                    if (bNewAddress)
                    {
                        result += DisplayServicePositionMessage("NOMeterPositionFound");
                        if (result.IsSuccess)
                        {
                            int iAddressKey = Converter.CastToInt(dsServicePosition[0]["gcAddresskey"]);
                            if (iAddressKey != NullDefault.IntDefault && iPosition != NullDefault.IntDefault)
                            {
                                // Position p selects drop-down index p-1, since item i holds
                                // position i+1.
                                result += PopulatePositionsDropDown(iAddressKey, iPosition - 1);
                            }
                            else
                            {
                                // Without both a known address and a position, the selector is
                                // shown empty and the map-drawer button becomes visible.
                                bMapDrawerVisible = true;
                                result += this.SwapView(m_ID_PositionContainer, PagePath + "/" + m_PAGE_ADDRESSSELECTION);
                            }
                        }
                    }
                    else
                    {
                        result += this.SwapView(m_ID_PositionContainer, PagePath + "/" + m_PAGE_READONLY_ADDRESSPOSITION);
                        if (result.IsSuccess)
                        {
                            result += SetFormControlValue(m_ID_eb_ddb_Position, Converter.CastToString(iPosition));
                            result += DisplayServicePositionMessage("FOUNDPosition");
                        }
                    }
                    if (result.IsSuccess)
                    {
                        result += SetNavigationButtonVisible(m_ID_nbServicePosition, m_ID_btnMapDrawer, bMapDrawerVisible);
                    }
                    if (result.IsSuccess)
                    {
                        // The index is saved only after drawing succeeded, so Next and Previous
                        // read the row actually shown.
                        SaveStateValue(m_SV_CurrentPositionIndex, p_iCurrentPositionIndex);
                        result += this.SetServicePositionPageControls(dsServicePosition, bDoNotUseServicePosition);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Example with three rows: index 0 or 1 gives the position page, and index 2 (Count-1) or
        /// higher gives confirmation. With an empty table, every index of 0 or above gives
        /// confirmation.
        /// </summary>
        private Result FindNextModifyServicePositionPage(int p_iCurrentPositionIndex, ref string p_strNextPage)
        {
            Result result = Result.Success;
            string strNextPage = m_PAGE_MODIFY_SERVICEPOSITION;

            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess && p_iCurrentPositionIndex >= dtServicePosition.Rows.Count - 1)
            {
                strNextPage = m_PAGE_SERVICEPOSITION_CONFIRMATION;
            }
            // Index+1 is stored in both cases. After the last row it equals Rows.Count, the
            // gcCurrentIndex that a row added on the confirmation page's Yes receives.
            SaveStateValue(m_SV_CurrentPositionIndex, p_iCurrentPositionIndex + 1);
            p_strNextPage = strNextPage;
            return result;
        }

        private Result FindPreviousModifyServicePositionPage(int p_iCurrentPositionIndex, ref string p_strPreviousPage)
        {
            Result result = Result.Success;
            string strPreviousPage = m_PAGE_MODIFY_SERVICEPOSITION;

            // Index 0 or below leads back to the service page; otherwise the caller moves one row
            // back.
            if (p_iCurrentPositionIndex <= 0)
            {
                strPreviousPage = m_PAGE_MODIFY_SERVICE;
            }
            p_strPreviousPage = strPreviousPage;
            return result;
        }

        /// <summary>
        /// Asks an asset location for the highest position at the address for the asset type. On no
        /// data or failure the output stays IntDefault.
        /// </summary>
        private Result GetMaximumPosition(int p_iAssetType, int p_iAddressKey, out int p_iMaxPosition)
        {
            Result result = Result.Success;
            int iMaxPosition = NullDefault.IntDefault;
            IAssetLocation objLocation = this.NewComponent(m_MONIKER_ASSETLOCATION, CurrentUser) as IAssetLocation;
            if (objLocation != null)
            {
                objLocation.Address.AddressKey = p_iAddressKey;
                objLocation.AssetType.AssetType = p_iAssetType;
                result += objLocation.GetMaxPosition();
                // After GetMaxPosition, the highest position is read back from the location's
                // Position property.
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    iMaxPosition = objLocation.Position;
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error, "Unable to create objAssetLocation object in GetMaximumPosition().");
            }
            p_iMaxPosition = iMaxPosition;
            return result;
        }

        /// <summary>
        /// Returns the route ID and sequence for an address position; both outputs keep their
        /// defaults on failure or no data.
        /// </summary>
        private Result GetAddressRouteSequence(int p_iAddressKey, int p_iPosition, out string p_strRoute, out int p_iSequence)
        {
            Result result = Result.Success;
            string sRouteID = NullDefault.StringDefault;
            int iSequence = NullDefault.IntDefault;
            IRouteAddresses objRouteAddress = this.NewComponent(m_MONIKER_ROUTE_ADDRESSES, CurrentUser) as IRouteAddresses;
            if (objRouteAddress != null)
            {
                result += objRouteAddress.GetRouteAddressInformation(p_iAddressKey, p_iPosition);
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    sRouteID = objRouteAddress.Route.RouteId;
                    // A sequence of 0 or below stays IntDefault, which callers show as blank.
                    if (objRouteAddress.SequenceNumber > 0)
                    {
                        iSequence = objRouteAddress.SequenceNumber;
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error, "Unable to create Route Addresses object in GetAddressRouteSequence().");
            }
            p_strRoute = sRouteID;
            p_iSequence = iSequence;
            return result;
        }

        /// <summary>
        /// Returns the ID of the asset currently at the address and position for the service's
        /// asset type, or the default string when none is found.
        /// </summary>
        private Result GetCurrentInstalledMeterID(int p_iAddressKey, int p_iPosition, out string p_strMeterID)
        {
            Result result = Result.Success;
            string sMeterID = NullDefault.StringDefault;
            ILocationHistory objLocationHistory = this.NewComponent(m_MONIKER_LOCATION_HISTORY, CurrentUser) as ILocationHistory;
            if (objLocationHistory != null)
            {
                IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                if (objService != null)
                {
                    int iAssetType = (int)objService.ServiceOptions.AssetType;
                    result += objLocationHistory.GetCurrentAsset(p_iAddressKey, p_iPosition, iAssetType);
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        sMeterID = objLocationHistory.Asset.ID;
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in GetCurrentInstalledMeterID().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error, "Unable to create Location History object in GetCurrentInstalledMeterID().");
            }
            p_strMeterID = sMeterID;
            return result;
        }

        /// <summary>
        /// Sets Required on position, address and from-date to the opposite of p_bRequired, so
        /// passing true (do-not-use ticked) makes all three optional. p_bSelectedAddress says
        /// whether the position control is a DropDownBox or an EditBox. A control not found on the
        /// server side is reached through a client command that sets its Required attribute by
        /// decorated name.
        /// </summary>
        private Result ResetRequiredProperty(bool p_bSelectedAddress, bool p_bRequired)
        {
            Result result = Result.Success;

            // Reset Position required state
            if (p_bSelectedAddress)
            {
                DropDownBox objPosition = this.FindControl(m_ID_eb_ddb_Position) as DropDownBox;
                if (objPosition != null)
                {
                    objPosition.Required = !p_bRequired;
                }
                else
                {
                    result += this.Page.Commands.Add(new CmdSetControlAttribute(GetDecoratedName(m_ID_eb_ddb_Position), "Required", !p_bRequired), true, "");
                }
            }
            else
            {
                EditBox objPosition = this.FindControl(m_ID_eb_ddb_Position) as EditBox;
                if (objPosition != null)
                {
                    objPosition.Required = !p_bRequired;
                }
                else
                {
                    result += this.Page.Commands.Add(new CmdSetControlAttribute(GetDecoratedName(m_ID_eb_ddb_Position), "Required", !p_bRequired), true, "");
                }
            }

            // Reset Address required state
            EditBox objAddress = this.FindControl(m_ID_ebAddress) as EditBox;
            if (objAddress != null)
            {
                objAddress.Required = !p_bRequired;
            }
            else
            {
                result += this.Page.Commands.Add(new CmdSetControlAttribute(GetDecoratedName(m_ID_ebAddress), "Required", !p_bRequired), true, "");
            }

            // Reset Service Period From Info required state
            EditBox objFromInfo = this.FindControl(m_ID_ebServicePeriodFromInfo) as EditBox;
            if (objFromInfo != null)
            {
                objFromInfo.Required = !p_bRequired;
            }
            else
            {
                result += this.Page.Commands.Add(new CmdSetControlAttribute(GetDecoratedName(m_ID_ebServicePeriodFromInfo), "Required", !p_bRequired), true, "");
            }
            return result;
        }

        private Result SetServicePositionPageControls(DataRow[] p_drServicePosition, bool p_bDoNotUseServicePosition)
        {
            Result result = Result.Success;

            // Copies one row into the position page. The flag columns are unboxed directly, which
            // needs the bool values that both row builders supply.
            result += SetFormControlValue(m_ID_chkHideReadingOnBill, (bool)p_drServicePosition[0]["gcHideReading"]);
            result += SetFormControlValue(m_ID_chkIncludeReadingInUsageHistory, (bool)p_drServicePosition[0]["gcIncludeReading"]);
            result += SetFormControlValue(m_ID_chkUseFordaysBetweenReading, (bool)p_drServicePosition[0]["gcUseForDays"]);
            result += SetFormControlValue(m_ID_chkSubtractive, (bool)p_drServicePosition[0]["gcSubtractive"]);
            result += SetFormControlValue(m_ID_ebWinterAverage, Converter.CastToDouble(p_drServicePosition[0]["gcWinterAverage"]));
            result += SetFormControlValue(m_ID_ebServicePeriodFromInfo, Convert.ToDateTime(p_drServicePosition[0]["gcStartDate"]));
            result += SetFormControlValue(m_ID_ebServicePeriodToInfo, Convert.ToDateTime(p_drServicePosition[0]["gcStopDate"]));
            result += SetFormControlValue(m_ID_ebMeterID, Converter.CastToString(p_drServicePosition[0]["gcMeterID"]));
            result += SetFormControlValue(m_ID_ebRoute, Converter.CastToString(p_drServicePosition[0]["gcRoute"]));
            result += SetFormControlValue(m_ID_ebAddress, Converter.CastToString(p_drServicePosition[0]["gcAddress"]));
            result += SetFormControlValue(m_ID_chkIsGraphable, (bool)p_drServicePosition[0]["gcGraphable"]);
            result += SetControlValueContaining(GetDecoratedName(m_ID_chkDontUseServicePosition), p_bDoNotUseServicePosition);
            // Required states follow the do-not-use flag, and gcNewAddress tells which type of
            // position control is loaded.
            result += ResetRequiredProperty((bool)p_drServicePosition[0]["gcNewAddress"], p_bDoNotUseServicePosition);
            // A sequence equal to IntDefault is shown blank.
            if (Converter.CastToInt(p_drServicePosition[0]["gcSequence"]) != NullDefault.IntDefault)
            {
                result += SetFormControlValue(m_ID_ebSequence, Converter.CastToInt(p_drServicePosition[0]["gcSequence"]));
            }
            else
            {
                result += SetFormControlValue(m_ID_ebSequence, NullDefault.StringDefault);
            }
            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                string sAssetType = Converter.CastToString(objService.ServiceOptions.AssetTypeDescription);
                result += SetFormControlValue(m_ID_ebAssetType, sAssetType);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in SetServicePositionPageControls().");
            }
            return result;
        }

        /// <summary>
        /// Copies the position page back into the row with the matching gcCurrentIndex, writing
        /// only if every read succeeded. Each read keeps the local default when its box is empty,
        /// so a blank To date stores DateTimeDefault and a blank position stores IntDefault.
        /// Address key, address text and the new-address flag are not touched; the address changes
        /// only through AddSelectedAddressRow.
        /// </summary>
        private Result UpdateServicePositionInformationRow(int p_iCurrentPositionIndex)
        {
            Result result = Result.Success;

            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess)
            {
                string strExpression = "gcCurrentIndex = " + p_iCurrentPositionIndex;
                DataRow[] dsServicePosition = dtServicePosition.Select(strExpression);
                if (dsServicePosition.Length > 0)
                {
                    bool bSubtractive = false;
                    bool bHideReading = false;
                    bool bUseForDays = false;
                    bool bIncludeReading = false;
                    bool bDoNotUseServicePosition = false;
                    bool bGraphable = false;
                    DateTime dtStartDate = NullDefault.DateTimeDefault;
                    DateTime dtStopDate = NullDefault.DateTimeDefault;
                    double dWinterAverage = NullDefault.DoubleDefault;
                    int iPosition = NullDefault.IntDefault;
                    string strMeterID = NullDefault.StringDefault;
                    string strRoute = NullDefault.StringDefault;
                    int iSequence = NullDefault.IntDefault;

                    result += GetFormControlValue(m_ID_chkSubtractive, ref bSubtractive);
                    result += GetFormControlValue(m_ID_chkHideReadingOnBill, ref bHideReading);
                    result += GetFormControlValue(m_ID_chkUseFordaysBetweenReading, ref bUseForDays);
                    result += GetFormControlValue(m_ID_chkIncludeReadingInUsageHistory, ref bIncludeReading);
                    result += GetFormControlValue(m_ID_chkDontUseServicePosition, ref bDoNotUseServicePosition);
                    result += GetFormControlValue(m_ID_eb_ddb_Position, ref iPosition);
                    result += GetFormControlValue(m_ID_ebMeterID, ref strMeterID);
                    result += GetFormControlValue(m_ID_ebRoute, ref strRoute);
                    result += GetFormControlValue(m_ID_ebSequence, ref iSequence);
                    result += GetFormControlValue(m_ID_ebServicePeriodFromInfo, ref dtStartDate);
                    result += GetFormControlValue(m_ID_ebServicePeriodToInfo, ref dtStopDate);
                    result += GetFormControlValue(m_ID_ebWinterAverage, ref dWinterAverage);
                    result += GetFormControlValue(m_ID_chkIsGraphable, ref bGraphable);

                    if (result.IsSuccess)
                    {
                        dsServicePosition[0]["gcPosition"] = iPosition;
                        dsServicePosition[0]["gcStartDate"] = dtStartDate;
                        dsServicePosition[0]["gcStopDate"] = dtStopDate;
                        dsServicePosition[0]["gcWinterAverage"] = dWinterAverage;
                        dsServicePosition[0]["gcSubtractive"] = bSubtractive;
                        dsServicePosition[0]["gcHideReading"] = bHideReading;
                        dsServicePosition[0]["gcIncludeReading"] = bIncludeReading;
                        dsServicePosition[0]["gcUseForDays"] = bUseForDays;
                        dsServicePosition[0]["gcMeterID"] = strMeterID;
                        dsServicePosition[0]["gcRoute"] = strRoute;
                        dsServicePosition[0]["gcSequence"] = iSequence;
                        dsServicePosition[0]["gcDoNotUse"] = bDoNotUseServicePosition;
                        dsServicePosition[0]["gcGraphable"] = bGraphable;
                        dtServicePosition.AcceptChanges();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the position page against the current row and saves the row when valid;
        /// p_bIsUpdated reports whether it was saved. A saved position (key above 1) flagged
        /// do-not-use while its service is in billing with no To date is refused with
        /// STOPServicePosition. Rows with key 1 or below flagged do-not-use skip every check and
        /// are saved flagged. Other rows must not repeat another row's address and position when
        /// new, need From before any To, and may not set use-for-days while another position holds
        /// it.
        /// </summary>
        private Result ValidateAndUpdateServicePositionInformation(int p_iCurrentPositionIndex, out bool p_bIsUpdated)
        {
            Result result = Result.Success;
            bool bIsValid = true;
            bool bDoNotUseServicePosition = false;
            int iServicePositionKey = NullDefault.IntDefault;
            DateTime dtServiceFrom = NullDefault.DateTimeDefault;
            DateTime dtServiceTo = NullDefault.DateTimeDefault;
            result += GetFormControlValue(m_ID_ebServicePeriodFromInfo, ref dtServiceFrom);
            result += GetFormControlValue(m_ID_ebServicePeriodToInfo, ref dtServiceTo);
            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess)
            {
                string strExpression = "gcCurrentIndex = " + p_iCurrentPositionIndex;
                DataRow[] dsServicePosition = dtServicePosition.Select(strExpression);
                if (dsServicePosition.Length > 0)
                {
                    // Without a matching row, the key stays at its default.
                    iServicePositionKey = Converter.CastToInt(dsServicePosition[0]["gcServicePositionKey"]);
                    result += GetFormControlValue(m_ID_chkDontUseServicePosition, ref bDoNotUseServicePosition);
                }
                // Only a saved position marked do-not-use goes through the billing check.
                if (iServicePositionKey > 1)
                {
                    if (bDoNotUseServicePosition)
                    {
                        bool bServiceInBillingProcess = true;
                        IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                        if (objService != null)
                        {
                            result += objService.IsServiceInBillingProcess(ref bServiceInBillingProcess);
                            if (result.IsSuccess)
                            {
                                if (bServiceInBillingProcess && dtServiceTo.Equals(NullDefault.DateTimeDefault))
                                {
                                    bIsValid = false;
                                    result += DisplayMessage("STOPServicePosition", NullDefault.StringDefault, null);
                                }
                            }
                        }
                        else
                        {
                            result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in ValidateAndUpdateServicePositionInformation().");
                        }
                    }
                }
                // Passes when a saved position survived the billing check, or when a row with key
                // 1 or below is in use. A row with key 1 or below marked do-not-use skips every
                // check below.
                if ((bIsValid && iServicePositionKey > 1) || (iServicePositionKey <= 1 && !bDoNotUseServicePosition))
                {
                    // Only rows whose address was picked on the page are checked for duplicates.
                    if (iServicePositionKey <= 1 && (bool)dsServicePosition[0]["gcNewAddress"])
                    {
                        bool bPositionFound = false;
                        result += ValidateSelectedAddressPosition(dtServicePosition, Converter.CastToInt(dsServicePosition[0]["gcAddressKey"]), p_iCurrentPositionIndex, out bPositionFound);
                        if (result.IsSuccess)
                        {
                            // A duplicate address and position makes the row invalid; the message
                            // is shown inside ValidateSelectedAddressPosition.
                            bIsValid = !bPositionFound;
                        }
                    }
                    if (bIsValid)
                    {
                        // From equal to To fails, and a To date at DateTime.MinValue always
                        // passes.
                        bIsValid = ValidateDate(dtServiceFrom, dtServiceTo);
                        if (result.IsSuccess && !bIsValid)
                        {
                            result += DisplayMessage("GREATERTODate", NullDefault.StringDefault, null);
                        }
                    }
                    if (bIsValid)
                    {
                        bool bUseForDays = false;
                        result += GetFormControlValue(m_ID_chkUseFordaysBetweenReading, ref bUseForDays);
                        if (result.IsSuccess)
                        {
                            if (bUseForDays)
                            {
                                // A refused flag raises the Yes/No box handled by
                                // OnClickUseForDaysErrorMessageBoxClose, and the row is not saved
                                // on this click.
                                result += ValidateUseForDaysBetweenReadingFlag(p_iCurrentPositionIndex, iServicePositionKey, out bIsValid);
                                if (result.IsSuccess && !bIsValid)
                                {
                                    result += DisplayMessage("FOUNDUseForDaysReadingFlag", NullDefault.StringDefault, OnClickUseForDaysErrorMessageBoxClose);
                                }
                            }
                        }
                    }
                }
            }
            if (result.IsSuccess)
            {
                if (bIsValid)
                {
                    result += UpdateServicePositionInformationRow(p_iCurrentPositionIndex);
                }
            }
            // This is also false when the billing or duplicate check failed, even though the
            // result itself is a success.
            p_bIsUpdated = bIsValid;
            return result;
        }

        /// <summary>
        /// Another row (different gcCurrentIndex) with the same address key and the chosen position
        /// counts as a duplicate, whether or not it is flagged do-not-use. Example: editing index 3
        /// with address 1042 and position 2 while row 0 holds 1042 and 2 shows
        /// FOUNDServicePosition.
        /// </summary>
        private Result ValidateSelectedAddressPosition(DataTable p_dtServicePosition, int p_iAddressKey, int p_iCurrentPositionIndex, out bool p_bPositionFound)
        {
            Result result = Result.Success;
            bool bPositionFound = false;
            int iPosition = NullDefault.IntDefault;
            result += GetFormControlValue(m_ID_eb_ddb_Position, ref iPosition);
            if (result.IsSuccess)
            {
                string strExpression = "gcAddressKey = " + p_iAddressKey + " AND gcPosition = " + iPosition + " AND gcCurrentIndex <> " + p_iCurrentPositionIndex;
                DataRow[] dsServicePosition = p_dtServicePosition.Select(strExpression);
                if (dsServicePosition.Length > 0)
                {
                    bPositionFound = true;
                    result += DisplayMessage("FOUNDServicePosition", NullDefault.StringDefault, null);
                }
            }
            p_bPositionFound = bPositionFound;
            return result;
        }

        /// <summary>
        /// Returns true when another row carries the use-for-days flag: any saved row (key above
        /// 1), or a row with key 1 or below that is not flagged do-not-use. The current row is
        /// excluded so its own tick does not count.
        /// </summary>
        private Result CheckEnteredUseForDaysFlag(int p_iCurrentPositionIndex, ref bool p_bIsUseForDayFlagEntered)
        {
            Result result = Result.Success;
            bool bUseForDayFlagEntered = false;
            bool bEnteredInServicePosition = false;
            bool bEnteredInRecordGenerationRequest = false;

            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess)
            {
                // Concatenating true yields "True", so the filter reads, for example,
                // "gcUseForDays = True AND gcCurrentIndex <> 3 AND gcServicePositionKey > 1",
                // which DataTable filter syntax accepts.
                string strExpression = "gcUseForDays = " + true + " AND gcCurrentIndex <> " + p_iCurrentPositionIndex + " AND gcServicePositionKey > 1";
                DataRow[] dsServicePosition = dtServicePosition.Select(strExpression);
                if (dsServicePosition.Length > 0)
                {
                    bEnteredInServicePosition = true;
                }
                // Rows with key 1 or below count only while in use, so a placeholder flagged
                // do-not-use never conflicts.
                strExpression = "gcUseForDays = " + true + " AND gcCurrentIndex <> " + p_iCurrentPositionIndex + " AND gcServicePositionKey <= 1 AND gcDoNotUse = " + false;
                DataRow[] dsRecordGeneration = dtServicePosition.Select(strExpression);
                if (dsRecordGeneration.Length > 0)
                {
                    bEnteredInRecordGenerationRequest = true;
                }
                if (bEnteredInRecordGenerationRequest || bEnteredInServicePosition)
                {
                    bUseForDayFlagEntered = true;
                }
            }
            p_bIsUseForDayFlagEntered = bUseForDayFlagEntered;
            return result;
        }

        /// <summary>
        /// Runs the same test over all rows with no exclusion and also returns the key of the first
        /// saved flagged row. When only rows with key 1 or below carry the flag, or none do, the
        /// key keeps IntDefault.
        /// </summary>
        private Result CheckEnteredUseForDaysFlag(ref int p_iServicePositionKey, ref bool p_bIsUseForDayFlagEntered)
        {
            Result result = Result.Success;
            bool bUseForDayFlagEntered = false;
            bool bEnteredInServicePosition = false;
            bool bEnteredInRecordGenerationRequest = false;
            int iUseForDaysServicePositionKey = NullDefault.IntDefault;

            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess)
            {
                string strExpression = NullDefault.StringDefault;
                strExpression = "gcUseForDays = " + true + " AND gcServicePositionKey > 1";
                DataRow[] dsServicePosition = dtServicePosition.Select(strExpression);
                if (dsServicePosition.Length > 0)
                {
                    // The first match in table order wins when several saved rows carry the flag.
                    iUseForDaysServicePositionKey = Converter.CastToInt(dsServicePosition[0]["gcServicePositionKey"]);
                    bEnteredInServicePosition = true;
                }
                strExpression = "gcUseForDays = " + true + " AND gcServicePositionKey <= 1 AND gcDoNotUse = " + false;
                DataRow[] dsRecordGeneration = dtServicePosition.Select(strExpression);
                if (dsRecordGeneration.Length > 0)
                {
                    bEnteredInRecordGenerationRequest = true;
                }
                if (bEnteredInRecordGenerationRequest || bEnteredInServicePosition)
                {
                    bUseForDayFlagEntered = true;
                }
            }
            p_bIsUseForDayFlagEntered = bUseForDayFlagEntered;
            p_iServicePositionKey = iUseForDaysServicePositionKey;
            return result;
        }

        /// <summary>
        /// Clears the flag on the loaded account position only when it is a saved position (key
        /// above 1) that has the flag. ModifyAccountService passes this component to
        /// MaintainAccountService together with the table.
        /// </summary>
        private Result SetExistingServicePositionUseForDaysFlagFalse()
        {
            Result result = Result.Success;
            IAccountServicePosition objServicePosition = CompList.GetByID(m_USE_FOR_DAYS_SERVICE_POSITION) as IAccountServicePosition;
            if (objServicePosition != null)
            {
                if (objServicePosition.AccountServicePositionKey > 1 && objServicePosition.UseForDaysBetweenReadings)
                {
                    objServicePosition.UseForDaysBetweenReadings = false;
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service Position object from CompList in SetExistingServicePositionUseForDaysFlagFalse().");
            }
            return result;
        }

        /// <summary>
        /// Clears the flag on the first flagged row only; any further flagged rows keep it.
        /// </summary>
        private Result SetUseForDaysFlagFalse()
        {
            Result result = Result.Success;

            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess)
            {
                string strExpression = "gcUseForDays = " + true;
                DataRow[] dsServicePosition = dtServicePosition.Select(strExpression);
                if (dsServicePosition.Length > 0)
                {
                    dsServicePosition[0]["gcUseForDays"] = false;
                    dtServicePosition.AcceptChanges();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns invalid when the account's loaded use-for-days position is a different saved one
        /// still carrying the flag, or when another table row carries it. Example: editing saved
        /// row 57 while position 31 holds the flag is invalid; when editing 31 itself, only the
        /// other table rows decide.
        /// </summary>
        private Result ValidateUseForDaysBetweenReadingFlag(int p_iCurrentPositionIndex, int p_iServicePositionKey, out bool p_bIsUseForDaysReadingValid)
        {
            Result result = Result.Success;
            bool bIsUseForDaysReadingValid = true;
            bool bUseForDaysFlag = false;

            IAccountServicePosition objServicePosition = CompList.GetByID(m_USE_FOR_DAYS_SERVICE_POSITION) as IAccountServicePosition;
            if (objServicePosition != null)
            {
                if (!p_iServicePositionKey.Equals(objServicePosition.AccountServicePositionKey) && objServicePosition.AccountServicePositionKey > 1 && objServicePosition.UseForDaysBetweenReadings)
                {
                    bUseForDaysFlag = true;
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service Position object from CompList in ValidateUseForDaysBetweenReadingFlag().");
            }

            bool bNonExistingUseForDaysSelected = false;
            if (result.IsSuccess)
            {
                result += CheckEnteredUseForDaysFlag(p_iCurrentPositionIndex, ref bNonExistingUseForDaysSelected);
            }

            if (result.IsSuccess)
            {
                if (bUseForDaysFlag || bNonExistingUseForDaysSelected)
                {
                    bIsUseForDaysReadingValid = false;
                }
            }
            p_bIsUseForDaysReadingValid = bIsUseForDaysReadingValid;
            return result;
        }

        /// <summary>
        /// Rewords the confirmation question depending on whether the table is empty or already has
        /// rows.
        /// </summary>
        private Result ResetAddMoreServicePositionMessage()
        {
            Result result = Result.Success;

            DataTable dtServicePosition;
            result += GetDataTableStateValue(out dtServicePosition);
            if (result.IsSuccess)
            {
                if (dtServicePosition.Rows.Count <= 0)
                {
                    result += SetLabelValue("lblConfirmation", "Do you want to add Service Position for this service?");
                }
                else
                {
                    result += SetLabelValue("lblConfirmation", "Do you want to add another Service Position for this service?");
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a read-only display box for the summary groups. With the Date format, the value
        /// is unboxed as DateTime and DateTimeDefault shows as empty text, so a Date box must be
        /// given a DateTime; other formats use the value's string form.
        /// </summary>
        private EditBox CreateEditBox(string p_strControlID, bool p_bIsEnabled, int p_iLabelOffSet, string p_strLabelText, int p_iWidth, object p_oTextValue, string strLabelTip, EditBox.TextFormats p_ebFormat)
        {
            EditBox objEditBox = new EditBox();
            objEditBox.ID = p_strControlID;
            objEditBox.Enabled = p_bIsEnabled;
            objEditBox.LabelOffset = Unit.Pixel(p_iLabelOffSet);
            objEditBox.LabelText = p_strLabelText;
            objEditBox.Width = p_iWidth;
            objEditBox.FormatType = p_ebFormat;
            string strTextValue = NullDefault.StringDefault;
            if (p_ebFormat == EditBox.TextFormats.Date)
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

        /// <summary>
        /// SetInnerHtml lets callers pass font markup as the text. The Remove link passes its
        /// handler name as InfoViewer and the position as Bind.
        /// </summary>
        private Label CreateLabel(string p_strControlID, string p_strText, string p_strInfoViewer, string p_strBind)
        {
            Label objLabel = new Label();
            objLabel.ID = p_strControlID;
            objLabel.Text = p_strText;
            objLabel.SetInnerHtml = true;
            objLabel.InfoViewer = p_strInfoViewer;
            objLabel.Bind = p_strBind;
            return objLabel;
        }

        /// <summary>
        /// Plain group box with a title and an icon path.
        /// </summary>
        private GroupArea CreateGroupArea(string p_strControlID, string p_strTitle, string p_strIconUrl)
        {
            GroupArea objGroupArea = new GroupArea();
            objGroupArea.ID = p_strControlID;
            objGroupArea.Title = p_strTitle;
            objGroupArea.IconUrl = p_strIconUrl;
            return objGroupArea;
        }

        /// <summary>
        /// Adds a group with a red notice as a new control row of the positions group.
        /// </summary>
        private void DisplayNoServicePositionCreatedMessage(GroupArea p_gaMainServicePositions)
        {
            string sMessage = "<Font color=Red > No service position modified!</Font>";
            GroupArea objPositionGroupArea = CreateGroupArea("gaServicePosition" + 1, "Service Position", @"\Billing\32x32_ServicePosition.gif");
            TextTemplate objServicePosition = CreateTextTemplate("ttNoServicePosition" + 1, sMessage);
            objPositionGroupArea.PositionedControls.AddAtPosition(objServicePosition, 1, 0);
            p_gaMainServicePositions.PositionedControls.AddControlRow(new System.Web.UI.Control[] { objPositionGroupArea });
        }

        /// <summary>
        /// Builds the read-only summary group for one row and places it at p_iRowPosition in the
        /// parent group. The group shows the address with a Remove link, the position, the service
        /// period, route and sequence, then one bullet line for each flag that is set. Meter
        /// information follows below the last line.
        /// </summary>
        private Result DisplayServicePositionSummary(DataRow p_drServicePosition, GroupArea p_gaMainServicePositions, int p_iRowPosition, int p_iAssetType)
        {
            Result result = Result.Success;

            bool bAreReadingsIncluded = (bool)p_drServicePosition["gcIncludeReading"];
            bool bAreReadingsHidden = (bool)p_drServicePosition["gcHideReading"];
            bool bIsSubtractive = (bool)p_drServicePosition["gcSubtractive"];
            bool bIsGraphable = (bool)p_drServicePosition["gcGraphable"];
            bool bIsUseForDays = (bool)p_drServicePosition["gcUseForDays"];


            DateTime dtStopDate = Convert.ToDateTime(p_drServicePosition["gcStopDate"]).Date;
            DateTime dtStartDate = Convert.ToDateTime(p_drServicePosition["gcStartDate"]).Date;
            int iAddressKey = Converter.CastToInt(p_drServicePosition["gcAddressKey"]);
            int iPosition = Converter.CastToInt(p_drServicePosition["gcPosition"]);
            string strServicePositionAddress = Converter.CastToString(p_drServicePosition["gcAddress"]);
            string strMeterID = Converter.CastToString(p_drServicePosition["gcMeterID"]);
            string strRoute = Converter.CastToString(p_drServicePosition["gcRoute"]);
            string strSequence = Converter.CastToString(p_drServicePosition["gcSequence"]);
            // Example: address key 1042 and position 2 give "1042-2". Every control ID in the
            // group ends with it, so groups stay distinct and the Remove handler can split it back
            // out.
            string strUniqueNumber = Converter.CastToString(iAddressKey) + "-" + Converter.CastToString(iPosition);

            GroupArea objPositionGroupArea = CreateGroupArea("gaServicePosition" + strUniqueNumber, "Service Position", @"\Billing\32x32_ServicePosition.gif");
            int iLineItem = 0;
            EditBox ebServicePositionAddress = CreateEditBox("ebServicePositionAddress" + strUniqueNumber, false, 107, "Address", 513, strServicePositionAddress, NullDefault.StringDefault, EditBox.TextFormats.NONE);
            objPositionGroupArea.PositionedControls.AddAtPosition(ebServicePositionAddress, 1, iLineItem);

            // The link's ID has a dash before the pair, giving "lblRemoveServicePosition-1042-2",
            // which splits into three parts on '-'.
            Label lblRemove = CreateLabel("lblRemoveServicePosition-" + strUniqueNumber, "<Font color=Blue >Remove Service Position</Font>", "OnClickRemoveServicePositionLink", Converter.CastToString(iPosition));
            objPositionGroupArea.PositionedControls.AddAtPosition(lblRemove, 3, iLineItem);

            iLineItem++;
            EditBox ebServicePositionSerial = CreateEditBox("ebServicePositionSerial" + strUniqueNumber, false, 107, "Position", 150, iPosition, "Position of service", EditBox.TextFormats.NONE);
            objPositionGroupArea.PositionedControls.AddAtPosition(ebServicePositionSerial, 1, iLineItem);

            iLineItem++;
            string strTo = NullDefault.StringDefault;
            // The period shows the start alone, or the start followed by "   To " and the stop
            // when a stop date is set.
            if (dtStopDate != NullDefault.DateTimeDefault)
            {
                strTo = "   To " + dtStopDate.Date.ToShortDateString();
            }

            string strServicePositionInfo = dtStartDate.Date.ToShortDateString() + strTo;
            EditBox ebServiceInfo = CreateEditBox("ebServicePeriodFrom" + strUniqueNumber, false, 105, "Service Period", 270, strServicePositionInfo, "Service Position start date", EditBox.TextFormats.NONE);
            objPositionGroupArea.PositionedControls.AddAtPosition(ebServiceInfo, 1, iLineItem);

            iLineItem++;
            string strRouteSequenceInfo = NullDefault.StringDefault;
            // Without a route the box stays empty; otherwise it shows the route, " - " and the
            // sequence text.
            if (strRoute != NullDefault.StringDefault)
            {
                strRouteSequenceInfo = strRoute + " - " + strSequence;
            }
            EditBox ebRouteSequence = CreateEditBox("ebSequence" + strUniqueNumber, false, 107, "Route - Sequence", 300, strRouteSequenceInfo, "Route code - Route sequence number", EditBox.TextFormats.NONE);
            objPositionGroupArea.PositionedControls.AddAtPosition(ebRouteSequence, 1, iLineItem);

            // Flag lines take consecutive line numbers only when set, so the group's height
            // follows the flags.
            if (bIsSubtractive)
            {
                iLineItem++;
                string strSubtractive = "Service Position is Subtractive";
                TextTemplate ttIsSubtractive = CreateTextTemplate("ttIsSubtractive" + strUniqueNumber, strSubtractive);
                objPositionGroupArea.PositionedControls.AddAtPosition(ttIsSubtractive, 1, iLineItem);
            }

            if (bIsUseForDays)
            {
                iLineItem++;
                string strIncUseForDays = "Service Position used for Days Between Readings Evaluation";
                TextTemplate ttIsUseForDays = CreateTextTemplate("ttIsUseForDays" + strUniqueNumber, strIncUseForDays);
                objPositionGroupArea.PositionedControls.AddAtPosition(ttIsUseForDays, 1, iLineItem);
            }

            if (bAreReadingsIncluded)
            {
                iLineItem++;
                string strIncReading = " Include this Service's Readings in Usage History";
                TextTemplate ttAreReadingsIncluded = CreateTextTemplate("ttAreReadingsIncluded" + strUniqueNumber, strIncReading);
                objPositionGroupArea.PositionedControls.AddAtPosition(ttAreReadingsIncluded, 1, iLineItem);
            }
            if (bIsGraphable)
            {
                iLineItem++;
                string strGraphable = " Include this Service's Readings in Consumption Graph";
                TextTemplate ttAreReadingsGraphable = CreateTextTemplate("ttAreReadingsGraphable" + strUniqueNumber, strGraphable);
                objPositionGroupArea.PositionedControls.AddAtPosition(ttAreReadingsGraphable, 1, iLineItem);
            }
            if (bAreReadingsHidden)
            {
                iLineItem++;
                string strHideReading = "Readings are not shown on Bill";
                TextTemplate ttHideReadings = CreateTextTemplate("ttHideReadings" + strUniqueNumber, strHideReading);
                objPositionGroupArea.PositionedControls.AddAtPosition(ttHideReadings, 1, iLineItem);
            }
            // After this increment, iLineItem is the line under the last one drawn, where the
            // meter group goes.
            iLineItem++;

            p_gaMainServicePositions.PositionedControls.AddAtPosition(objPositionGroupArea, 1, p_iRowPosition);

            // When the meter ID differs from the default string or has non-blank text, the current
            // asset is looked up again, and a location key of 0 or below adds no meter group at
            // all. Otherwise the no-meter notice is added.
            if (strMeterID != NullDefault.StringDefault || strMeterID.Trim().Length > 0)
            {
                ILocationHistory objHist = this.NewComponent(m_MONIKER_LOCATION_HISTORY, CurrentUser) as ILocationHistory;
                if (objHist != null)
                {
                    result += objHist.GetCurrentAsset(iAddressKey, iPosition, p_iAssetType);
                    if (result.IsSuccess && objHist.LocationKey > 0)
                    {
                        result += DisplayCurrentInstalledMeterSummary(objPositionGroupArea, objHist.Asset.AssetKey, dtStartDate, dtStopDate, iLineItem, p_iAssetType);
                    }
                }
            }
            else
            {
                DisplayNoInstalledMeterFoundInformation(objPositionGroupArea, strUniqueNumber, iLineItem);
            }
            return result;
        }

        /// <summary>
        /// Loads the meter by asset key with the loader for the asset type; types other than water,
        /// sewer and storm leave the hashtable empty. Six lines then show ID, type and description,
        /// service from and to, install date, status and description, and average monthly usage. An
        /// empty hashtable, as when the meter record is not found, gives the no-meter notice
        /// instead.
        /// </summary>
        private Result DisplayCurrentInstalledMeterSummary(GroupArea p_gaMainServicePositions, int p_iAssetKey, DateTime p_dtStartDate, DateTime p_dtStopDate, int p_iRowPosition, int p_iAssetType)
        {
            Result result = Result.Success;
            Hashtable htMeterInformation = new Hashtable();
            switch ((ServiceDefinitionAssetType)p_iAssetType)
            {
                case ServiceDefinitionAssetType.Water:
                    result += GetCurrentInstalledWaterMeterInformation(p_iAssetKey, htMeterInformation);
                    break;
                case ServiceDefinitionAssetType.Sewer:
                    result += GetCurrentInstalledSewerMeterInformation(p_iAssetKey, htMeterInformation);
                    break;
                case ServiceDefinitionAssetType.Storm:
                    result += GetCurrentInstalledStormMeterInformation(p_iAssetKey, htMeterInformation);
                    break;
            }
            if (result.IsSuccess)
            {
                if (htMeterInformation.Count > 0)
                {
                    int iAssetKey = Converter.CastToInt(htMeterInformation["AssetKey"]);
                    GroupArea objPositionGroupArea = CreateGroupArea("gaMeter" + iAssetKey, "METER INFORMATION", @"\Billing\32x32_Meters.gif");

                    EditBox ebMeterID = CreateEditBox("ebMeterID" + iAssetKey, false, 107, "Current Meter ID", 200, Converter.CastToString(htMeterInformation["MeterID"]), "Unique identifier for meter", EditBox.TextFormats.NONE);
                    objPositionGroupArea.PositionedControls.AddAtPosition(ebMeterID, 1, 0);

                    EditBox ebUnitType = CreateEditBox("ebMeterType" + iAssetKey, false, 107, "Meter Type", 200, Converter.CastToString(htMeterInformation["UnitType"]), "Specific type of meter", EditBox.TextFormats.NONE);
                    objPositionGroupArea.PositionedControls.AddAtPosition(ebUnitType, 1, 1);

                    EditBox ebUnitTypeDescription = CreateEditBox("ebMeterTypeDescription" + iAssetKey, false, 0, NullDefault.StringDefault, 272, Converter.CastToString(htMeterInformation["UnitTypeDescription"]), "Description of meter", EditBox.TextFormats.NONE);
                    objPositionGroupArea.PositionedControls.AddAtPosition(ebUnitTypeDescription, 2, 1);

                    EditBox ebServiceFrom = CreateEditBox("ebServiceFrom" + iAssetKey, false, 107, "Service From", 175, p_dtStartDate, "Added date", EditBox.TextFormats.Date);
                    objPositionGroupArea.PositionedControls.AddAtPosition(ebServiceFrom, 1, 2);

                    EditBox ebServiceTo = CreateEditBox("ebServiceTo" + iAssetKey, false, 20, "To", 94, p_dtStopDate, "Date the entry is no longer valid", EditBox.TextFormats.Date);
                    objPositionGroupArea.PositionedControls.AddAtPosition(ebServiceTo, 2, 2);

                    EditBox ebMeterInstalled = CreateEditBox("ebMeterInstalled" + iAssetKey, false, 107, "Installed", 200, Convert.ToDateTime(htMeterInformation["InstallDate"]).Date, "Installation date of asset", EditBox.TextFormats.Date);
                    objPositionGroupArea.PositionedControls.AddAtPosition(ebMeterInstalled, 1, 3);

                    EditBox ebMeterServiceStatus = CreateEditBox("ebMeterServiceStatus" + iAssetKey, false, 107, "Service Status", 200, Converter.CastToString(htMeterInformation["ServiceStatusCode"]), "Operational state of asset", EditBox.TextFormats.NONE);
                    objPositionGroupArea.PositionedControls.AddAtPosition(ebMeterServiceStatus, 1, 4);

                    EditBox ebMeterServiceStatusDescription = CreateEditBox("ebMeterServiceStatusDescription" + iAssetKey, false, 0, NullDefault.StringDefault, 272, Converter.CastToString(htMeterInformation["ServiceStatusDescription"]), "Service status description", EditBox.TextFormats.NONE);
                    objPositionGroupArea.PositionedControls.AddAtPosition(ebMeterServiceStatusDescription, 2, 4);

                    EditBox ebMeterAvgMonthlyUsage = CreateEditBox("ebMeterAvgMonthlyUsage" + iAssetKey, false, 107, "Avg Monthly Usage", 200, Convert.ToDecimal(htMeterInformation["AverageMonthlyUsages"]), "Average monthly usage", EditBox.TextFormats.Numeric);
                    // The box is built as Numeric, so its text is the decimal's string form, and
                    // only then switched to MonthlyDefaultAvgF.
                    ebMeterAvgMonthlyUsage.FormatType = EditBox.TextFormats.MonthlyDefaultAvgF;
                    objPositionGroupArea.PositionedControls.AddAtPosition(ebMeterAvgMonthlyUsage, 1, 5);

                    p_gaMainServicePositions.PositionedControls.AddAtPosition(objPositionGroupArea, 1, p_iRowPosition);
                }
                else
                {
                    // The notice uses "-" plus the asset key as its ID suffix.
                    DisplayNoInstalledMeterFoundInformation(p_gaMainServicePositions, "-" + Converter.CastToString(p_iAssetKey), 111);
                }
            }
            return result;
        }

        private void DisplayNoInstalledMeterFoundInformation(GroupArea p_gaMainServicePositions, string p_strUniqueNumber, int p_iRowPosition)
        {
            GroupArea objPositionGroupArea = CreateGroupArea("gaMeter" + p_strUniqueNumber, "METER INFORMATION", @"\Billing\32x32_Meters.gif");
            string sMessage = "<Font color=Red > No current meter found!</Font>";
            Label lblMessage = CreateLabel("lblNoMeter" + p_strUniqueNumber, sMessage, NullDefault.StringDefault, NullDefault.StringDefault);
            objPositionGroupArea.PositionedControls.AddAtPosition(lblMessage, 1, 0);
            p_gaMainServicePositions.PositionedControls.AddAtPosition(objPositionGroupArea, 1, p_iRowPosition);
        }

        /// <summary>
        /// Fills the hashtable with the keys that DisplayCurrentInstalledMeterSummary reads. On no
        /// data nothing is added, which that caller treats as no meter. Hashtable.Add throws on a
        /// key already present, so the table passed in must start empty.
        /// </summary>
        private Result GetCurrentInstalledWaterMeterInformation(int p_iAssetKey, Hashtable p_htMeterInformation)
        {
            Result result = Result.Success;
            IWaterMeter objWaterMeter = this.NewComponent("Welririx.AssetManagement.Water.WaterMeter", CurrentUser) as IWaterMeter;
            if (objWaterMeter != null)
            {
                objWaterMeter.AssetKey = p_iAssetKey;
                result += objWaterMeter.LoadByKey();
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    p_htMeterInformation.Add("AssetKey", objWaterMeter.AssetKey);
                    p_htMeterInformation.Add("MeterID", objWaterMeter.ID);
                    p_htMeterInformation.Add("UnitType", objWaterMeter.UnitType.Code);
                    p_htMeterInformation.Add("UnitTypeDescription", objWaterMeter.UnitType.Description);
                    p_htMeterInformation.Add("InstallDate", objWaterMeter.InstalledDate);
                    p_htMeterInformation.Add("ServiceStatusCode", objWaterMeter.ServiceStatus.Code);
                    p_htMeterInformation.Add("ServiceStatusDescription", objWaterMeter.ServiceStatus.Description);
                    p_htMeterInformation.Add("AverageMonthlyUsages", objWaterMeter.AverageMonthlyUsage);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error, "Unable to create water meter object in GetCurrentInstalledWaterMeterInformation().");
            }
            return result;
        }

        /// <summary>
        /// Same as the water loader, for sewer meters.
        /// </summary>
        private Result GetCurrentInstalledSewerMeterInformation(int p_iAssetKey, Hashtable p_htMeterInformation)
        {
            Result result = Result.Success;
            ISewerMeter objSewerMeter = this.NewComponent("Welririx.AssetManagement.Sewer.SewerMeter", CurrentUser) as ISewerMeter;
            if (objSewerMeter != null)
            {
                objSewerMeter.AssetKey = p_iAssetKey;
                result += objSewerMeter.LoadByKey();
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    p_htMeterInformation.Add("AssetKey", objSewerMeter.AssetKey);
                    p_htMeterInformation.Add("MeterID", objSewerMeter.ID);
                    p_htMeterInformation.Add("UnitType", objSewerMeter.UnitType.Code);
                    p_htMeterInformation.Add("UnitTypeDescription", objSewerMeter.UnitType.Description);
                    p_htMeterInformation.Add("InstallDate", objSewerMeter.InstalledDate);
                    p_htMeterInformation.Add("ServiceStatusCode", objSewerMeter.ServiceStatus.Code);
                    p_htMeterInformation.Add("ServiceStatusDescription", objSewerMeter.ServiceStatus.Description);
                    p_htMeterInformation.Add("AverageMonthlyUsages", objSewerMeter.AverageMonthlyUsage);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error, "Unable to create sewer meter object in GetCurrentInstalledSewerMeterInformation().");
            }
            return result;
        }

        /// <summary>
        /// Same as the water loader, for storm meters.
        /// </summary>
        private Result GetCurrentInstalledStormMeterInformation(int p_iAssetKey, Hashtable p_htMeterInformation)
        {
            Result result = Result.Success;
            // A direct cast is used here, so an object of another type throws InvalidCastException
            // instead of reaching the null check.
            IStormMeter objStormMeter = (IStormMeter)this.NewComponent("Welririx.AssetManagement.Storm.StormMeter", CurrentUser);
            if (objStormMeter != null)
            {
                objStormMeter.AssetKey = p_iAssetKey;
                result += objStormMeter.LoadByKey();
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    p_htMeterInformation.Add("AssetKey", objStormMeter.AssetKey);
                    p_htMeterInformation.Add("MeterID", objStormMeter.ID);
                    p_htMeterInformation.Add("UnitType", objStormMeter.UnitType.Code);
                    p_htMeterInformation.Add("UnitTypeDescription", objStormMeter.UnitType.Description);
                    p_htMeterInformation.Add("InstallDate", objStormMeter.InstalledDate);
                    p_htMeterInformation.Add("ServiceStatusCode", objStormMeter.ServiceStatus.Code);
                    p_htMeterInformation.Add("ServiceStatusDescription", objStormMeter.ServiceStatus.Description);
                    p_htMeterInformation.Add("AverageMonthlyUsages", objStormMeter.AverageMonthlyUsage);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOMEMORYAllocation, ResultSeverity.Error, "Unable to create storm meter object in GetCurrentInstalledStormMeterInformation().");
            }
            return result;
        }

        /// <summary>
        /// Wraps a label in a 450-pixel-wide template that puts a bullet image before it. The
        /// template's ID is "tt" plus the label's ID, so passing "ttIsSubtractive1042-2" yields the
        /// template ID "ttttIsSubtractive1042-2".
        /// </summary>
        private TextTemplate CreateTextTemplate(string p_strControlID, string p_strText)
        {
            Label lblText = CreateLabel(p_strControlID, p_strText, NullDefault.StringDefault, NullDefault.StringDefault);
            TextTemplate ttTemplate = new TextTemplate();
            ttTemplate.ID = "tt" + p_strControlID;
            ttTemplate.Labels.Add(lblText);
            ttTemplate.Template = "{img:BulletImage.gif}      {0}";
            ttTemplate.Width = Unit.Pixel(450);
            return ttTemplate;
        }

        /// <summary>
        /// Renders the summary: swaps in the position and meter control, draws the read-only
        /// service fields, and for metered services adds one group per row not flagged do-not-use,
        /// in table order at consecutive line items. When rendering failed, the table is empty, or
        /// every row is flagged, the "No service position modified!" notice is added.
        /// </summary>
        private Result SetServiceSummaryPage()
        {
            Result result = Result.Success;
            result += SwapView("UccServiceSummary", PagePath + "/" + "ServicePositionMeterInformation.ascx");
            if (result.IsSuccess)
            {
                IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                if (objService != null)
                {
                    result += RenderServiceSummaryPage();
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in SetServiceSummaryPage().");
                }
                if (result.IsSuccess)
                {
                    int iAssetType = (int)objService.ServiceOptions.AssetType;
                    if (iAssetType > (int)ServiceDefinitionAssetType.NoMeter)
                    {
                        GroupArea objParentGroupArea = this.FindControl("gaServicePositions") as GroupArea;
                        if (objParentGroupArea != null)
                        {
                            int iUnusedPositions = NullDefault.IntDefault;
                            DataTable dtServicePosition;
                            result += GetDataTableStateValue(out dtServicePosition);
                            if (result.IsSuccess && dtServicePosition.Rows.Count > 0)
                            {
                                bool bIsUnUsed = false;
                                int iLineItem = 0;
                                foreach (System.Data.DataRow row in dtServicePosition.Rows)
                                {
                                    bIsUnUsed = (bool)row["gcDoNotUse"];
                                    if (bIsUnUsed == false)
                                    {
                                        // Line items advance only for drawn rows, so flagged rows
                                        // leave no gaps.
                                        result += DisplayServicePositionSummary(row, objParentGroupArea, iLineItem++, iAssetType);
                                    }
                                    else
                                    {
                                        iUnusedPositions++;
                                    }
                                }
                            }
                            // When state had no table, dtServicePosition is the empty table from
                            // GetDataTableStateValue, so Rows.Count can still be read here.
                            if (result.IsSuccess == false || dtServicePosition.Rows.Count <= 0 || iUnusedPositions == dtServicePosition.Rows.Count)
                            {
                                DisplayNoServicePositionCreatedMessage(objParentGroupArea);
                            }
                        }
                        else
                        {
                            result += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error, "Unable to find gaServicePositions grouparea control in SetServiceSummaryPage().");
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Saves the service. Custom field values whose titles are empty are first set to
        /// DoubleDefault, then MaintainAccountService receives the position table and the
        /// use-for-days component. On success the modal closes with a "Refresh" argument, and
        /// result is replaced by CloseModalView's result rather than added to.
        /// </summary>
        private Result ModifyAccountService()
        {
            Result result = Result.Success;
            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                DataTable dtServicePosition;
                result += GetDataTableStateValue(out dtServicePosition);
                if (result.IsSuccess)
                {
                    IAccountServicePosition objUseForDaysServicePostiion = CompList.GetByID(m_USE_FOR_DAYS_SERVICE_POSITION) as IAccountServicePosition;
                    if (objUseForDaysServicePostiion != null)
                    {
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
                        // The whole table is passed, including rows flagged do-not-use.
                        result += objService.MaintainAccountService(dtServicePosition, objUseForDaysServicePostiion);
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service Position object from CompList in ModifyAccountService().");
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in ModifyAccountService().");
            }
            if (result.IsSuccess)
            {
                result = CloseModalView(true, new object[] { "Refresh" });
            }
            return result;
        }

        /// <summary>
        /// Reads a checkbox by its decorated name. An empty value leaves the caller's value
        /// unchanged, and a null value, as when the control is not found, is an error.
        /// </summary>
        private Result GetFormControlValue(string p_strControlName, ref bool p_bControlValue)
        {
            Result result = Result.Success;
            object objControlValue = GetControlValue(GetDecoratedName(p_strControlName));
            if (objControlValue != null)
            {
                if (Converter.CastToString(objControlValue).Length > 0)
                {
                    p_bControlValue = Converter.StringToBoolean(Converter.CastToString(objControlValue));
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error, "Unable to get value of " + p_strControlName + " control in GetFormControlValue().");
            }
            return result;
        }

        /// <summary>
        /// Same rules for a double. The bool and double readers use the decorated name, while the
        /// string, int and date readers go through GetControlValueContaining with the plain name.
        /// </summary>
        private Result GetFormControlValue(string p_strControlName, ref double p_dControlValue)
        {
            Result result = Result.Success;
            object objControlValue = GetControlValue(GetDecoratedName(p_strControlName));
            if (objControlValue != null)
            {
                if (Converter.CastToString(objControlValue).Length > 0)
                {
                    p_dControlValue = Converter.CastToDouble(objControlValue);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error, "Unable to get value of " + p_strControlName + " control in GetFormControlValue().");
            }
            return result;
        }

        /// <summary>
        /// Empty text leaves the caller's default in place, which
        /// UpdateServicePositionInformationRow relies on.
        /// </summary>
        private Result GetFormControlValue(string p_strControlName, ref string p_strControlValue)
        {
            Result result = Result.Success;
            object objControlValue = GetControlValueContaining(p_strControlName);
            if (objControlValue != null)
            {
                if (Converter.CastToString(objControlValue).Length > 0)
                {
                    p_strControlValue = Converter.CastToString(objControlValue);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error, "Unable to get value of " + p_strControlName + " control in GetFormControlValue().");
            }
            return result;
        }

        private Result GetFormControlValue(string p_strControlName, ref int p_iControlValue)
        {
            Result result = Result.Success;
            object objControlValue = GetControlValueContaining(p_strControlName);
            if (objControlValue != null)
            {
                if (Converter.CastToString(objControlValue).Length > 0)
                {
                    p_iControlValue = Converter.CastToInt(objControlValue);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error, "Unable to get value of " + p_strControlName + " control in GetFormControlValue().");
            }
            return result;
        }

        /// <summary>
        /// Convert.ToDateTime throws FormatException for text that is not a date; only empty text
        /// is screened out.
        /// </summary>
        private Result GetFormControlValue(string p_strControlName, ref DateTime p_dtControlValue)
        {
            Result result = Result.Success;
            object objControlValue = GetControlValueContaining(p_strControlName);
            if (objControlValue != null)
            {
                if (Converter.CastToString(objControlValue).Length > 0)
                {
                    p_dtControlValue = Convert.ToDateTime(objControlValue);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFoundControl, ResultSeverity.Error, "Unable to get value of " + p_strControlName + " control in GetFormControlValue().");
            }
            return result;
        }

        /// <summary>
        /// When state holds no table, returns an error together with a new empty table, so callers
        /// can read Rows.Count without a null check.
        /// </summary>
        private Result GetDataTableStateValue(out DataTable p_dtServicePosition)
        {
            Result result = Result.Success;
            DataTable dtServicePosition = new DataTable();
            object objServicePositionDataTable = GetStateValue(m_SV_ServicePositionDataTable);
            if (objServicePositionDataTable != null)
            {
                dtServicePosition = (DataTable)objServicePositionDataTable;
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLStateValue, ResultSeverity.Error, "Unable to get ServicePosition DataTable from state in GetDataTableStateValue().");
            }
            p_dtServicePosition = dtServicePosition;
            return result;
        }

        /// <summary>
        /// A missing value yields IntDefault and an error.
        /// </summary>
        private Result GetIntStateValue(string p_strStateObject, ref int p_iStateValue)
        {
            Result result = Result.Success;
            int iStateValue = NullDefault.IntDefault;
            object objStateObject = GetStateValue(p_strStateObject);
            if (objStateObject != null)
            {
                iStateValue = Converter.CastToInt(objStateObject);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLStateValue, ResultSeverity.Error, "Unable to get " + p_strStateObject + " from state in GetIntStateValue().");
            }
            p_iStateValue = iStateValue;
            return result;
        }

        /// <summary>
        /// A missing value is an error; a value that is not a string yields the default string
        /// without an error.
        /// </summary>
        private Result GetStringStateValue(string p_strStateObject, ref string p_strStateValue)
        {
            Result result = Result.Success;
            string strStateValue = NullDefault.StringDefault;
            object objStateObject = GetStateValue(p_strStateObject);
            if (objStateObject != null)
            {
                if (objStateObject is string)
                {
                    strStateValue = Converter.CastToString(objStateObject);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLStateValue, ResultSeverity.Error, "Unable to get " + p_strStateObject + " from state in GetStringStateValue().");
            }
            p_strStateValue = strStateValue;
            return result;
        }

        /// <summary>
        /// Routes by value type. Bools become a client "checked" command on the plain name.
        /// Otherwise the edit box is found by decorated name: strings and ints set its text,
        /// doubles go through a client TextValue command, and dates show as short date text unless
        /// equal to DateTimeDefault, which leaves the text as it was. Without an edit box the value
        /// goes to SetControlValueContaining; other value types on a found box are ignored.
        /// </summary>
        private Result SetFormControlValue(string p_strControlName, object p_objControlValue)
        {
            Result result = Result.Success;
            if (p_objControlValue is bool)
            {
                result += this.Page.AddCommand(new CmdSetControlAttribute(p_strControlName, "checked", p_objControlValue));
            }
            else
            {
                EditBox objEditbox = this.FindControl(GetDecoratedName(p_strControlName)) as EditBox;
                if (objEditbox != null)
                {
                    if (p_objControlValue is string)
                    {
                        objEditbox.Text = Converter.CastToString(p_objControlValue);
                    }
                    else if (p_objControlValue is int)
                    {
                        objEditbox.Text = Converter.CastToInt(p_objControlValue).ToString();
                    }
                    else if (p_objControlValue is double)
                    {
                        double dControlValue = Converter.CastToDouble(p_objControlValue);
                        result += this.Page.AddCommand(new CmdSetControlAttribute(p_strControlName, "TextValue", dControlValue)); ;
                    }
                    else if (p_objControlValue is DateTime)
                    {
                        if (Convert.ToDateTime(p_objControlValue) != NullDefault.DateTimeDefault)
                        {
                            objEditbox.Text = Convert.ToDateTime(p_objControlValue).ToShortDateString();
                        }
                    }
                }
                else
                {
                    result += SetControlValueContaining(p_strControlName, p_objControlValue);
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the label found by decorated name, or sets the control's value by that name when no
        /// label is found.
        /// </summary>
        private Result SetLabelValue(string p_strLabelName, string p_strLabelValue)
        {
            Result result = Result.Success;
            Label objLabel = this.FindControl(GetDecoratedName(p_strLabelName)) as Label;
            if (objLabel != null)
            {
                objLabel.Text = p_strLabelValue;
            }
            else
            {
                result += this.SetControlValue(GetDecoratedName(p_strLabelName), p_strLabelValue);
            }
            return result;
        }

        /// <summary>
        /// Loads the localized text for p_strMsgID, then picks the display. With a delegate, it is
        /// a Yes/No box defaulting to No whose answer goes to the delegate. With an empty control
        /// ID, it is an OK box. Otherwise it is a validation message on that control. In the
        /// delegate case, result is replaced by the box's result.
        /// </summary>
        private Result DisplayMessage(string p_strMsgID, string p_strControlID, EventDelegate p_Delegate)
        {
            Result result = Result.Success;
            string strResourceValue = p_strMsgID;
            result += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strResourceValue, this, p_strMsgID);
            if (result.IsSuccess)
            {
                if (p_Delegate != null)
                {
                    result = OpenMessageBox(strResourceValue, CmdShowMessageBox.MessageBoxType.YesNo, p_Delegate, CmdShowMessageBox.MessageBoxButton.No);
                }
                else if (p_strControlID.Equals(NullDefault.StringDefault))
                {
                    result += OpenMessageBox(strResourceValue, CmdShowMessageBox.MessageBoxType.OKOnly);
                }
                else
                {
                    result += SetValidationMessage(p_strControlID, strResourceValue);
                }
                if (!result.IsSuccess)
                {
                    // A failure of the display itself is added as FAILOperation.
                    result += new Result(this, ResultCodesApplet.FAILOperation, ResultSeverity.Error, "Display Message failed in DisplayMessage().");
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.UNABLEToReadResource, ResultSeverity.Error, "Unable to read resource file in DisplayMessage().");
            }
            return result;
        }

        /// <summary>
        /// State is written before the view is switched, so InitialLoad on the newly set view reads
        /// the new page name.
        /// </summary>
        private Result DisplayPage(string p_strPageName)
        {
            Result result = Result.Success;

            // save the next page
            this.SaveStateValue(m_SV_CurrentPage, p_strPageName);

            // switch the page
            result += SetViewPage(PagePath + "/" + p_strPageName);

            return result;
        }

        /// <summary>
        /// A stop date at DateTime.MinValue counts as unset and passes. Otherwise the start must be
        /// strictly before the stop, so equal dates fail.
        /// </summary>
        private bool ValidateDate(DateTime p_dtStartDate, DateTime p_dtStopDate)
        {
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

        /// <summary>
        /// Shows or hides a navigation bar button through a client command.
        /// </summary>
        private Result SetNavigationButtonVisible(string p_strNavigationBar, string p_strNavButton, bool p_bVisible)
        {
            Result result = Result.Success;
            result += this.Page.AddCommand(new CmdSetInternalButtonVisible(p_strNavigationBar, p_strNavButton, p_bVisible));
            return result;
        }
        #endregion

        #region "MODIFYSERVICEINFORMATION.ASPX"
        /// <summary>
        /// Draws the editable service page into gaMain: service code and description read-only,
        /// From and To dates, then status, class and area codes, each with a description box. Each
        /// pair shares a line, the first at column 1 and its partner at column 2, and
        /// iControlPosition advances after the second. Custom fields follow when the service
        /// definition key is above 1.
        /// </summary>
        private Result RenderServicePage()
        {
            Result result = Result.Success;

            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                // define dcs controls
                int iLabelOffset = 95;
                int iControlPosition = 0;

                // render main group, create label/edit box/button panel
                GroupArea gaMain = this.FindControl(GetDecoratedName("gaMain")) as GroupArea;
                if (gaMain != null)
                {
                    // Only the two read-only service boxes get Text here; the others are given a
                    // Moniker and a Bind path.
                    EditBox ebServiceName = CreateEditBox("ebServiceName", "Service", "Code for the service.", m_MONIKER_SERVICE, "AccountService.ServiceOptions.ServiceDefinition.Service", EditBox.TextFormats.NONE, false, false, 200, iLabelOffset);
                    ebServiceName.Text = objService.ServiceOptions.ServiceDefinition.Service;
                    ebServiceName.Required = true;
                    ebServiceName.MaxLength = 8;
                    gaMain.PositionedControls.AddAtPosition(ebServiceName, 1, iControlPosition);

                    EditBox ebServiceDescription = CreateEditBox("ebServiceDescription", "", "", m_MONIKER_SERVICE, "AccountService.ServiceOptions.ServiceDefinition.Description", EditBox.TextFormats.NONE, false, false, 274, 0);
                    ebServiceDescription.Text = objService.ServiceOptions.ServiceDefinition.Description;
                    ebServiceDescription.MaxLength = 30;
                    gaMain.PositionedControls.AddAtPosition(ebServiceDescription, 2, iControlPosition++);

                    EditBox ebServiceFromDate = CreateEditBox("ebServiceFromDate", "Service From", "Date indicating the start of the service.", m_MONIKER_SERVICE, "AccountService.StartDateTime", EditBox.TextFormats.Date, true, true, 200, iLabelOffset);
                    ebServiceFromDate.Required = true;
                    gaMain.PositionedControls.AddAtPosition(ebServiceFromDate, 1, iControlPosition);

                    EditBox ebServiceToDate = CreateEditBox("ebServiceToDate", "To", "Date  indicating the stop of the service.", m_MONIKER_SERVICE, "AccountService.StopDateTime", EditBox.TextFormats.Date, true, true, 125, 17);
                    gaMain.PositionedControls.AddAtPosition(ebServiceToDate, 2, iControlPosition++);


                    EditBox ebServiceStatusName = CreateEditBox("ebServiceStatusName", "Service Status", "Code for the Service Status.", m_MONIKER_SERVICE, "AccountService.Status.Code", EditBox.TextFormats.NONE, true, true, 200, iLabelOffset);
                    ebServiceStatusName.MaxLength = 6;
                    // The OnTextChangedRule names route edits of a code box to the matching
                    // OnChange handler above.
                    ebServiceStatusName.OnTextChangedRule = "OnChangeServiceStatus";
                    gaMain.PositionedControls.AddAtPosition(ebServiceStatusName, 1, iControlPosition);

                    EditBox ebServiceStatusDescription = CreateEditBox("ebServiceStatusDescription", "", "", m_MONIKER_SERVICE, "AccountService.Status.Description", EditBox.TextFormats.NONE, false, false, 274, 0);
                    ebServiceStatusDescription.MaxLength = 30;
                    gaMain.PositionedControls.AddAtPosition(ebServiceStatusDescription, 2, iControlPosition++);

                    EditBox ebServiceClassName = CreateEditBox("ebServiceClassName", "Service Class", "Code for the service class.", m_MONIKER_SERVICE, "AccountService.ServiceClass1.Code", EditBox.TextFormats.NONE, true, true, 200, iLabelOffset);
                    ebServiceClassName.MaxLength = 6;
                    ebServiceClassName.OnTextChangedRule = "OnChangeServiceClass";
                    gaMain.PositionedControls.AddAtPosition(ebServiceClassName, 1, iControlPosition);

                    EditBox ebServiceClassDescription = CreateEditBox("ebServiceClassDescription", "", "", m_MONIKER_SERVICE, "AccountService.ServiceClass1.Description", EditBox.TextFormats.NONE, false, false, 274, 0);
                    ebServiceClassDescription.Enabled = false;
                    ebServiceClassDescription.MaxLength = 30;
                    gaMain.PositionedControls.AddAtPosition(ebServiceClassDescription, 2, iControlPosition++);

                    EditBox ebServiceAreaName = CreateEditBox("ebServiceAreaName", "Service Area", "Code for the service area.", m_MONIKER_SERVICE, "AccountService.Area.Code", EditBox.TextFormats.NONE, true, true, 200, iLabelOffset);
                    ebServiceAreaName.OnTextChangedRule = "OnChangeServiceArea";
                    ebServiceAreaName.MaxLength = 10;
                    gaMain.PositionedControls.AddAtPosition(ebServiceAreaName, 1, iControlPosition);

                    EditBox ebServiceAreaDescription = CreateEditBox("ebServiceAreaDescription", "", "", m_MONIKER_SERVICE, "AccountService.Area.Description", EditBox.TextFormats.NONE, false, false, 274, 0);
                    ebServiceAreaDescription.MaxLength = 30;
                    gaMain.PositionedControls.AddAtPosition(ebServiceAreaDescription, 2, iControlPosition++);

                    if (objService.ServiceOptions.ServiceDefinition.ServiceDefinitionKey > 1)
                    {
                        result += this.SetServiceCustomField(objService.ServiceOptions.ServiceField1.Title, objService.ServiceOptions.ServiceField2.Title, objService.ServiceOptions.ServiceField3.Title);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Swaps in the custom field control and adds a numeric box for each field whose title is
        /// not blank after trimming, stacked on consecutive lines. A value at or below
        /// DoubleDefault is left blank. Each box takes up to 12 characters, 2 decimal places and a
        /// minimum of 0.
        /// </summary>
        private Result SetServiceCustomField(string p_sField1, string p_sField2, string p_sField3)
        {
            Result result = Result.Success;
            result += this.SwapView("UCCCustomFields", PagePath + "/" + "ServiceCustomField.ascx");
            if (result.IsSuccess)
            {
                if (p_sField1.Trim() != NullDefault.StringDefault || p_sField2.Trim() != NullDefault.StringDefault || p_sField3.Trim() != NullDefault.StringDefault)
                {
                    IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
                    if (objService != null)
                    {
                        int iLabelOffset = 92;
                        int iControlPosition = 0;
                        GroupArea gaMain = this.FindControl(GetDecoratedName("gaServiceCustomField")) as GroupArea;

                        if (p_sField1.Trim() != NullDefault.StringDefault)
                        {
                            EditBox ebServiceField1 = CreateEditBox("ebCustomField1", p_sField1, "Service Custom Field", m_MONIKER_SERVICE, "AccountService.ServiceField1Value", EditBox.TextFormats.Numeric, true, true, 200, iLabelOffset);
                            if (objService.ServiceField1Value > NullDefault.DoubleDefault)
                            {
                                ebServiceField1.Text = objService.ServiceField1Value.ToString();
                            }
                            ebServiceField1.MaxLength = 12;
                            ebServiceField1.RangeMinValid = "0";
                            ebServiceField1.DecimalPlaces = 2;
                            gaMain.PositionedControls.AddAtPosition(ebServiceField1, 1, iControlPosition);
                            iControlPosition++;
                        }

                        if (p_sField2.Trim() != NullDefault.StringDefault)
                        {
                            EditBox ebServiceField2 = CreateEditBox("ebCustomField2", p_sField2, "Service Custom Field", m_MONIKER_SERVICE, "AccountService.ServiceField2Value", EditBox.TextFormats.Numeric, true, true, 200, iLabelOffset);
                            if (objService.ServiceField2Value > NullDefault.DoubleDefault)
                            {
                                ebServiceField2.Text = objService.ServiceField2Value.ToString();
                            }
                            ebServiceField2.MaxLength = 12;
                            ebServiceField2.RangeMinValid = "0";
                            ebServiceField2.DecimalPlaces = 2;
                            gaMain.PositionedControls.AddAtPosition(ebServiceField2, 1, iControlPosition);
                            iControlPosition++;
                        }

                        if (p_sField3.Trim() != NullDefault.StringDefault)
                        {
                            EditBox ebServiceField3 = CreateEditBox("ebCustomField3", p_sField3, "Service Custom Field", m_MONIKER_SERVICE, "AccountService.ServiceField3Value", EditBox.TextFormats.Numeric, true, true, 200, iLabelOffset);
                            ebServiceField3.RangeMinValid = "0";
                            ebServiceField3.DecimalPlaces = 2;
                            ebServiceField3.MaxLength = 12;
                            if (objService.ServiceField3Value > NullDefault.DoubleDefault)
                            {
                                ebServiceField3.Text = objService.ServiceField3Value.ToString();
                            }
                            gaMain.PositionedControls.AddAtPosition(ebServiceField3, 1, iControlPosition);
                            iControlPosition++;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds an edit box for the service pages; it differs from the summary builder above by
        /// its parameter list. Text is left to the caller.
        /// </summary>
        private EditBox CreateEditBox(string p_sID, string p_sLabelText, string p_sLabelTip, string p_sMoniker, string p_sBind, EditBox.TextFormats p_eTextFormat, bool p_bHasPopup, bool p_bEnabled, int p_iWidth, int p_iLabelOffset)
        {
            EditBox objEditBox = new EditBox();
            objEditBox.LabelOffset = new Unit(160, UnitType.Pixel);
            objEditBox.Width = new Unit(p_iWidth, UnitType.Pixel);
            objEditBox.Enabled = p_bEnabled;
            objEditBox.HasPopupButton = p_bHasPopup;
            objEditBox.LabelOffset = p_iLabelOffset;
            objEditBox.ID = p_sID;
            objEditBox.LabelText = p_sLabelText;
            objEditBox.LabelTip = p_sLabelTip;
            objEditBox.Moniker = p_sMoniker;
            objEditBox.Bind = p_sBind;
            objEditBox.FormatType = p_eTextFormat;
            return objEditBox;
        }
        #endregion

        #region "MODIFYSERVICEINFORMATIONSUMMARY.ASPX"
        /// <summary>
        /// Draws the same service fields read-only, without popup buttons, with text taken from the
        /// service: From as a short date, and To only when it is not DateTime.MinValue. Custom
        /// fields appear for titles that differ from the default string.
        /// </summary>
        private Result RenderServiceSummaryPage()
        {
            Result result = Result.Success;

            IAccountService objService = CompList.GetByID(m_SERVICE) as IAccountService;
            if (objService != null)
            {
                int iLabelOffset = 95;
                int iControlPosition = 0;

                // render main group
                GroupArea gaMain = this.FindControl(GetDecoratedName("gaMain")) as GroupArea;
                if (gaMain != null)
                {
                    EditBox ebServiceName = CreateEditBox("ebServiceName", "Service", "Code for the service.", m_MONIKER_SERVICE, "AccountService.ServiceOptions.ServiceDefinition.Service", EditBox.TextFormats.NONE, false, false, 200, iLabelOffset);
                    ebServiceName.MaxLength = 8;
                    ebServiceName.Text = objService.ServiceOptions.ServiceDefinition.Service;
                    gaMain.PositionedControls.AddAtPosition(ebServiceName, 1, iControlPosition);

                    EditBox ebServiceDescription = CreateEditBox("ebServiceDescription", "", "", m_MONIKER_SERVICE, "AccountService.ServiceOptions.ServiceDefinition.Description", EditBox.TextFormats.NONE, false, false, 274, 0);
                    ebServiceDescription.MaxLength = 30;
                    ebServiceDescription.Text = objService.ServiceOptions.ServiceDefinition.Description;
                    gaMain.PositionedControls.AddAtPosition(ebServiceDescription, 2, iControlPosition++);

                    EditBox ebServiceFromDate = CreateEditBox("ebServiceFromDate", "Service From", "Date indicating the start of the service.", m_MONIKER_SERVICE, "AccountService.StartDateTime", EditBox.TextFormats.Date, false, false, 200, iLabelOffset);
                    ebServiceFromDate.Required = false;
                    ebServiceFromDate.Text = objService.StartDateTime.Date.ToShortDateString();
                    gaMain.PositionedControls.AddAtPosition(ebServiceFromDate, 1, iControlPosition);

                    EditBox ebServiceToDate = CreateEditBox("ebServiceToDate", "To", "Date  indicating the stop of the service.", m_MONIKER_SERVICE, "AccountService.StopDateTime", EditBox.TextFormats.Date, false, false, 125, 17);
                    // DateTime.MinValue marks an unset stop date here, as in ValidateDate.
                    if (objService.StopDateTime != DateTime.MinValue)
                    {
                        ebServiceToDate.Text = objService.StopDateTime.Date.ToShortDateString();
                    }
                    gaMain.PositionedControls.AddAtPosition(ebServiceToDate, 2, iControlPosition++);

                    EditBox ebServiceStatusName = CreateEditBox("ebServiceStatusName", "Service Status", "Code for the Service Status.", m_MONIKER_SERVICE, "AccountService.Status.Code", EditBox.TextFormats.NONE, false, false, 200, iLabelOffset);
                    ebServiceStatusName.MaxLength = 6;
                    ebServiceStatusName.Text = objService.Status.Code;
                    ebServiceStatusName.OnTextChangedRule = "OnChangeServiceStatus";
                    gaMain.PositionedControls.AddAtPosition(ebServiceStatusName, 1, iControlPosition);

                    // The description boxes take their text directly from the service object.
                    EditBox ebServiceStatusDescription = CreateEditBox("ebServiceStatusDescription", "", "", "Welririx.Billing.Service", "Service.Status.Description", EditBox.TextFormats.NONE, false, false, 274, 0);
                    ebServiceStatusDescription.MaxLength = 30;
                    ebServiceStatusDescription.Text = objService.Status.Description;
                    gaMain.PositionedControls.AddAtPosition(ebServiceStatusDescription, 2, iControlPosition++);

                    EditBox ebServiceClassName = CreateEditBox("ebServiceClassName", "Service Class", "Code for the service class.", m_MONIKER_SERVICE, "AccountService.ServiceClass1.Code", EditBox.TextFormats.NONE, false, false, 200, iLabelOffset);
                    ebServiceClassName.MaxLength = 6;
                    ebServiceClassName.Text = objService.ServiceClass1.Code;
                    ebServiceClassName.OnTextChangedRule = "OnChangeServiceClass";
                    gaMain.PositionedControls.AddAtPosition(ebServiceClassName, 1, iControlPosition);

                    EditBox ebServiceClassDescription = CreateEditBox("ebServiceClassDescription", "", "", "Welririx.Billing.Service", "Service.Class.Description", EditBox.TextFormats.NONE, false, false, 274, 0);
                    ebServiceClassDescription.Text = objService.ServiceClass1.Description;
                    ebServiceClassDescription.MaxLength = 30;
                    gaMain.PositionedControls.AddAtPosition(ebServiceClassDescription, 2, iControlPosition++);

                    EditBox ebServiceAreaName = CreateEditBox("ebServiceAreaName", "Service Area", "Code for the service area.", m_MONIKER_SERVICE, "AccountService.Area.Code", EditBox.TextFormats.NONE, false, false, 200, iLabelOffset);
                    ebServiceAreaName.OnTextChangedRule = "OnChangeServiceArea";
                    ebServiceAreaName.Text = objService.Area.Code;
                    ebServiceAreaName.MaxLength = 10;
                    gaMain.PositionedControls.AddAtPosition(ebServiceAreaName, 1, iControlPosition);

                    EditBox ebServiceAreaDescription = CreateEditBox("ebServiceAreaDescription", "", "", "Welririx.Billing.Service", "Service.Area.Description", EditBox.TextFormats.NONE, false, false, 274, 0);
                    ebServiceAreaDescription.MaxLength = 30;
                    ebServiceAreaDescription.Text = objService.Area.Description;
                    gaMain.PositionedControls.AddAtPosition(ebServiceAreaDescription, 2, iControlPosition++);

                    if (objService.ServiceOptions.ServiceField1.Title != NullDefault.StringDefault)
                    {
                        EditBox ebServiceField1 = CreateEditBox("ebCustomField1", objService.ServiceOptions.ServiceField1.Title, "Service Custom Field", m_MONIKER_SERVICE, "AccountService.ServiceField1Value", EditBox.TextFormats.Numeric, false, false, 200, iLabelOffset);
                        if (objService.ServiceField1Value > NullDefault.DoubleDefault)
                        {
                            ebServiceField1.Text = objService.ServiceField1Value.ToString();
                        }
                        ebServiceField1.MaxLength = 12;
                        ebServiceField1.RangeMinValid = "0";
                        ebServiceField1.DecimalPlaces = 2;
                        gaMain.PositionedControls.AddAtPosition(ebServiceField1, 1, iControlPosition);
                        iControlPosition++;
                    }
                    if (objService.ServiceOptions.ServiceField2.Title != NullDefault.StringDefault)
                    {
                        EditBox ebServiceField2 = CreateEditBox("ebCustomField2", objService.ServiceOptions.ServiceField2.Title, "Service Custom Field", m_MONIKER_SERVICE, "AccountService.ServiceField2Value", EditBox.TextFormats.Numeric, false, false, 200, iLabelOffset);
                        if (objService.ServiceField2Value > NullDefault.DoubleDefault)
                        {
                            ebServiceField2.Text = objService.ServiceField2Value.ToString();
                        }
                        ebServiceField2.MaxLength = 12;
                        ebServiceField2.RangeMinValid = "0";
                        ebServiceField2.DecimalPlaces = 2;
                        gaMain.PositionedControls.AddAtPosition(ebServiceField2, 1, iControlPosition++);
                    }

                    if (objService.ServiceOptions.ServiceField3.Title != NullDefault.StringDefault)
                    {
                        EditBox ebServiceField3 = CreateEditBox("ebCustomField3", objService.ServiceOptions.ServiceField3.Title, "Service Custom Field", m_MONIKER_SERVICE, "AccountService.ServiceOptions.ServiceValue3", EditBox.TextFormats.Numeric, false, false, 200, iLabelOffset);
                        ebServiceField3.RangeMinValid = "0";
                        ebServiceField3.DecimalPlaces = 2;
                        ebServiceField3.MaxLength = 12;
                        if (objService.ServiceField3Value > NullDefault.DoubleDefault)
                        {
                            ebServiceField3.Text = objService.ServiceField3Value.ToString();
                        }
                        gaMain.PositionedControls.AddAtPosition(ebServiceField3, 1, iControlPosition++);
                        iControlPosition++;
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
