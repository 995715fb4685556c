/*
 * Runs a billing page for viewing and editing one account service. It keeps its working objects in
 * the shared CompList under string IDs: SetDefaultValues registers the account service, address
 * service and a placeholder position, and every later handler fetches the account service by the
 * "AccountService" ID. The InitView overloads check access right 10047, open the page window and
 * put the requested keys on that component. InitialLoad reads a state value to choose between
 * rendering the position popup and the main page, and CleanUpStateSettings clears those state
 * values. The next, previous, load-definition, save and delete handlers work on the same
 * component, and delete runs checks before it asks for confirmation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Security;
using Welririx.Core;
using Welririx.Core.Business;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

using System.Web.UI;

namespace Welririx.Billing {
    public partial class ManageAccountServicesApplet : InfoViewerApplet {
        #region Private Member Variables
        /// <summary>
        /// CompList ID of the account service component. SetDefaultValues adds it under this ID,
        /// and every handler below looks it up with GetByID.
        /// </summary>
        private const string _ACCOUNTSERVICE = "AccountService";
        /// <summary>
        /// CompList ID of the address service component created in SetDefaultValues.
        /// </summary>
        private const string _ADDRESSSERVICE = "AddressService";
        /// <summary>
        /// Moniker passed to NewComponent with the current user to create the account service. The
        /// other "Moniker" constants name component or applet types in the same dotted form.
        /// </summary>
        private const string _ACCOUNTSERVICEMoniker = "Welririx.Billing.AccountService";
        private const string _ACCOUNTSERVICESMoniker = "Welririx.Billing.AccountServiceCollection";
        private const string _ADDRESSSERVICEMoniker = "Welririx.Billing.AddressService";
        private const string _ROUTEADDRESSESMoniker = "Welririx.MeterManagement.Water.RouteAddresses";
        private const string _LOCATIONHISTORYCOLLECTIONMoniker = "Welririx.AssetManagement.LocationHistoryCollection";
        private const string _WATERMETERMoniker = "Welririx.AssetManagement.Water.WaterMeter";
        private const string _SEWERMETERMoniker = "Welririx.AssetManagement.Sewer.SewerMeter";
        private const string _STORMMETERMoniker = "Welririx.AssetManagement.Storm.StormMeter";
        private const string _STORMMETERREADINGMoniker = "Welririx.AssetManagement.Storm.MeterReading";
        private const string _SEWERMETERREADINGMoniker = "Welririx.AssetManagement.Sewer.MeterReading";
        private const string _WATERMETERREADINGMoniker = "Welririx.AssetManagement.Water.MeterReading";
        private const string _WATERMETERREADINGCOLLECTIONMoniker = "Welririx.AssetManagement.Water.MeterReadingCollection";
        private const string _SEWERMETERREADINGCOLLECTIONMoniker = "Welririx.AssetManagement.Sewer.MeterReadingCollection";
        private const string _STORMMETERREADINGCOLLECTIONMoniker = "Welririx.AssetManagement.Storm.MeterReadingCollection";
        private const string _LINEITEMRATECOLLECTIONMoniker = "Welririx.Billing.LineItemRateCollection";
        private const string _ACCOUNTACTIVITYCOLLECTIONMoniker = "Welririx.Billing.AccountActivityCollection";
        private const string _ACCOUNTSERVICEPOSITIONMoniker = "Welririx.Billing.AccountServicePosition";
        private const string _LINEITEMSMoniker = "Welririx.Billing.LineItemCollection";
        private const string _ADJUSTMENTMoniker = "Welririx.Billing.Adjustment";
        private const string _SUSPENDSERVICESETUPSMoniker = "Welririx.Billing.SuspendServiceSetupCollection";
        private const string _ASSETPOSITIONMoniker = "Welririx.AssetManagement.AssetPosition";
        private const string _LOCATIONHISTORYMoniker = "Welririx.AssetManagement.LocationHistory";
        private const string _QUANTITYFIELDSMoniker = "Welririx.Billing.QuantityFieldCollection";
        private const string _GARBAGEFIELDSMoniker = "Welririx.Billing.GarbageFieldCollection";
        private const string _QUANTITYITEMSMoniker = "Welririx.Billing.QuantityItemCollection";
        private const string _GARBAGEITEMSMoniker = "Welririx.Billing.GarbageItemCollection";
        private const string _ACCOUNTQUANTITYFIELDMoniker = "Welririx.Billing.AccountQuantityField";
        private const string _ACCOUNTQUANTITYITEMMoniker = "Welririx.Billing.AccountQuantityItem";
        private const string _ACCOUNTGARBAGEFIELDMoniker = "Welririx.Billing.AccountGarbageField";
        private const string _ACCOUNTGARBAGEITEMMoniker = "Welririx.Billing.AccountGarbageItem";
        private const string _WATERMETERCOLLECTIONMoniker = "Welririx.AssetManagement.Water.MeterReadingCollection";
        private const string _SEWERMETERCOLLECTIONMoniker = "Welririx.AssetManagement.Sewer.MeterReadingCollection";
        private const string _STORMMETERCOLLECTIONMoniker = "Welririx.AssetManagement.Storm.MeterReadingCollection";
        private const string _SERVICEFIELDMoniker = "Welririx.Billing.ServiceField";
        private const string _SERVICEFIELDVALUESMoniker = "Welririx.Billing.ServiceFieldValueCollection";
        /// <summary>
        /// State keys for suspend dates, prompt option, reversed credit and the expire
        /// confirmation. CleanUpStateSettings clears each of them.
        /// </summary>
        private const string _SVSUSPENDFROMDATE = "SuspendFromDate";
        private const string _SVSUSPENDTODATE = "SuspendToDate";
        private const string _SVPROMPTOPTIONFORACCOUNTSERVICE = "PromptOptionForAccountService";
        private const string _SVREVERSEDCREDIT = "ReverseCredit";
        private const string _SVEXPIRE = "CONFIRMExpireWasteType";

        /// <summary>
        /// Child applet that OnClickLoadOrEditServiceDefinition opens with CallChildApplet, passing
        /// the account key.
        /// </summary>
        private const string _SERVICEDEFINTIONSPOPUPAPPLETMoniker = "Welririx.Billing.ServiceDefintionsPopupApplet";
        private const string _SERVICEMETERREADINGDETAILSPOPUPAPPLETMoniker = "Welririx.Billing.ServiceMeterReadingDetailsPopupApplet";
        private const string _SERVICESUSPENDEDSERVICESAPPLETMoniker = "Welririx.Billing.ServiceSuspendedServicesApplet";

        /// <summary>
        /// Page file name that PageUrl joins to the base page path.
        /// </summary>
        private const string _ACCOUNTSERVICEPAGE = "ManageAccountServices.aspx";
        private const string _ACCOUNTSERVICEBLANKPage = "/AccountServiceBlank.ascx";
        private const string _ACCOUNTQTYGARBAGESERVICEPOSFIELDSPage = "/AccountQtyGarbageServicePosFields.ascx";
        private const string _ACCOUNTSERVICEPOSITIONSPage = "/AccountServicePositions.ascx";
        private const string _SERVICESUSPENDEDPage = "/ServiceSuspended.ascx";


        /// <summary>
        /// Window width and height passed to both OpenWindow and OpenModalWindow in the InitView
        /// overloads.
        /// </summary>
        private const int _WIDTH = 800;
        private const int _HEIGHT = 750;


        /// <summary>
        /// Message keys for DisplayMessage. _NOTLOADEDSERVICE is shown when a new service is saved
        /// while the load/edit label still reads "Load".
        /// </summary>
        private const string _NOTLOADEDSERVICE = "NOTLoadedService";
        private const string _REQUIREDSERVICE = "REQUIREDService";
        private const string _FOUNDACTIVEDUPLICATESERVICE = "FOUNDActiveDuplicateService";
        private const string _SAVEDUPLICATESERVICE = "SaveDuplicateService";
        private const string _DIFFERSERVICEDATA = "DIFFERServiceData";


        /// <summary>
        /// Shown by OnDeleteAccountService when the service has activity, line items or line item
        /// rates.
        /// </summary>
        private const string _CANNOTDELTETEACCOUNTSERVICE = "CANNOTDeleteAccountService";
        private const string _REQUIREDSTARTDATEFORINITIALREADING = "REQUIREDStartDateForInitialReading";
        private const string _NOINITIALREADING = "NoInitialReading";
        private const string _NOFINALALREADING = "NoFinalReading";
        private const string _REQUIREDSTARTDATEFORFINALREADING = "REQUIREDStartDateForFinalReading";

        private const string _SUCCESSFULDELETEDACCOUNTSERVICE = "SUCCESSFULDeletedAccountService";
        private const string _SUCCESSFULSAVEDACCOUNTSERVICE = "SUCCESSFULSavedAccountService";

        /// <summary>
        /// Confirmation message key. OnDeleteAccountService passes it together with the handler
        /// name "OnConfirmDeleteAccountService".
        /// </summary>
        private const string _CONFIRMDELETEACCOUNTSERVICE = "CONFIRMDeleteAccountService";
        /// <summary>
        /// Local string keys for the window title. InitView() loads the edit title, and the key
        /// itself is the starting value that LoadLocalString overwrites.
        /// </summary>
        private const string _TITLEOFPAGEFOREDIT = "TITLEOfPageForEdit";
        private const string _TITLEOFPAGEFORADD = "TITLEOfPageForAdd";
        private const string _INVALIDSTARTTODATE = "INVALIDStartToDate";
        private const string _TOTALADJUSTMENTAMOUNT = "TotalAdjustmentAmount";
        private const string _CONFIRMEXPIREWASTETYPE = "CONFIRMExpireWasteType";

        private const string _INVALIDTYPECODE = "INVALIDTypeCode";
        private const string _INVALIDSERVICEFIELDVALUE = "INVALIDServiceFieldValue";

        /// <summary>
        /// Control IDs for the page's edit boxes, labels, group areas and grids. The "Containing"
        /// helpers below match controls by these strings.
        /// </summary>
        private const string _SERVICETYPEEditBox = "ebServiceType";
        private const string _CONSUMPTIONBILLABLEEditBox = "ebConsumptionBillable";
        /// <summary>
        /// Label whose text marks the definition state. OnClickLoadOrEditServiceDefinition sets it
        /// to "Load", and OnSaveAccountService refuses to save a new service while it still says
        /// so.
        /// </summary>
        private const string _LOADOREDITSERVICELable = "lblLoadOrEditService";

        private const string _SERVICECLASS1EditBox = "ebClass1";
        private const string _SERVICECLASS2EditBox = "ebClass2";
        private const string _IMPERVIOUSAREAEditBox = "ebImperviousArea";
        private const string _SERVICEEditBox = "ebService";
        private const string _SERVICEDEFGroupArea = "gaServiceDef";

        private const string _SERVICEOPTIONSGroupArea = "gaOptions";
        private const string _QUANTITYGARBAGEFIELDUserControlContainer = "UCCQuantityGarbageField";

        private const string _QTYGARBAGESERVICEPOSFIELDGroupArea = "gaQtyGarbageServicePosField";
        
        private const string _SERVICEPOSGroupArea = "gaServicePos";

        private const string _SPSTARTDATEEditBox = "ebSStartDate";
        private const string _SPSTOPDATEEditBox = "ebSStopDate";
        private const string _POSITIONEditBox = "ebPosition";

        private const string _CONSUMEPERCENTAGEEditBox = "ebConsumePer";

        private const string _INITMTRREADINGDATETIMEEditBox = "ebInitMtrReadingDateTime";
        private const string _INITMREADINGEditBox = "ebInitMReading";
        private const string _INITIALREADINGKEYEditBox = "ebInitialReadingKey";

        private const string _FINALMTRREADINGDATETIMEEditBox = "ebFinalMtrReadingDateTime";
        private const string _FINALMREADINGEditBox = "ebFinalMReading";
        private const string _FINALREADINGKEYEditBox = "ebFinalReadingKey";

        private const string _METERIDEditBox = "ebMeterID";
        private const string _METERTYPEEditBox = "ebMeterType";
        private const string _INSTALLEDDATEEditBox = "ebInstalledDate";
        private const string _ROUTEIDEditBox = "ebRouteID";
        private const string _ROUTESEQEditBox = "ebRouteSeq";

        private const string _SUBTRACTIVECheckBox = "chkSubtractive";

        private const string _SETINITMTRREADLabel = "lblSetInitMtrRead";
        private const string _CLEARINITMTRREADLabel = "lblClearInitMtrRead";
        private const string _SETFINALMTRREADINGSLabel = "lblSetFinalMtrReadings";
        private const string _CLEARFINALMTRREADINGSLabel = "lblClearFinalMtrReadings";
        private const string _READINGSGrid = "gdReadings";

        private const string _STARTDATEEditBox = "ebStartDate";
        private const string _STOPDATEEditBox = "ebStopDate";
        private const string _STATUSEditBox = "ebStatus";
        private const string _STATUSDATETIMEEditBox = "ebStatusDateTime";

        private const string _AREAEditBox = "ebArea";

        private const string _ACCOUNTSERVICENavigationBar = "nbAccountService";

        private const string m_LOADMETERDETAILSLabel = "lblLoadMeterDetails";
        private const string _MeterReadingUCC = "uccMeterReadingGrid";

        private const string _COMPOUNDMETERDropDownBox = "ddbCompoundMeter";

        private const string _SUSPENDEDUserControlContainer = "uccSuspended";
        private const string _SUSPENDEDFROMLabel = "lblSuspendedFrom";
        private const string _MODIFYLabel = "lblModify";
        private const string _SUSPENDSERVICELabel = "lblSuspendService";
        private const string _AVGANNUALCONSUMPTIONLabel = "lblAvgAnnualConsumption";
        private const string _CALCULATEDONLabel = "lblCalculatedOn";
        private const string _AACMONTHLYAVERAGE = "AACMonthlyAverage";
        private const string _BASEAACMONTHLYAVERAGE = "BaseAACMonthlyAverage";
        private const string _AACCALCULATEDON = "AACCalculatedOn";

        /// <summary>
        /// Keys for duplicate-position and address messages.
        /// </summary>
        private const string m_ALLOWDUPLICATEPOSITIONATADDRESS = "AllowDuplicatePositionAtAddress";
        private const string m_DUPLICATEPOSITIONATADDRESS = "DuplicatePositionAtAddress";
        private const string m_INVALIDADDRESS = "INVALIDAddress";
        private const string m_REQUIREDADDRESS = "REQUIREDAddress";

        private const string m_ACCOUNTSERVICEWINDOWtitle = "AccountServiceTitle";
        /// <summary>
        /// CompList ID of the placeholder account service position that SetDefaultValues creates.
        /// </summary>
        private const string m_DUMMYACCOUNTSERVICEPOSITION = "DummyAccountServicePosition";
        private const string m_ACCOUNTSERVICEPOSITIONSGRIDPage = "AccountServicePositionsGrid.ascx";
        private const string m_ACCOUNTSERVICEPOSITIONPOPUPPage = "AccountServicePositionPopUp.aspx";
        private const string m_SERVICEPOSGrid = "gdAccountServicePosition";
        private const string m_ShowDuplicate = "SHOWDUPLICATE";
        /// <summary>
        /// State key read by InitialLoad. When its value equals "ACCOUNTSERVICEPOSITIONPOPUP", the
        /// position popup is rendered instead of the main page.
        /// </summary>
        private const string m_SESSION_CALLEDFROMACCOUNTERVICEPOSITIONPOPUP = "NOTACCOUNTSERVICEPOSITIONPOPUP";
        /// <summary>
        /// State keys for the position popup: current address and position, the position key, the
        /// maximum position, the add/update mode, the grid index, the grid state and next/previous.
        /// CleanUpStateSettings clears all of them.
        /// </summary>
        private const string m_CURRENTADDRESSKEY = "CURRENTADDRESSKEY";
        private const string m_CURRENTPOSITION = "CURRENTPOSITION";
        private const string m_ACCOUNTSERVICEPOSITIONKEY = "CURRENTACCOUNTSERVICEPOSITIONKEY";
        private const string m_MaxPosition = "MAXIMUMALLOWEDPOSITION";
        private const string m_AddUpdateMode = "MODE";
        private const string m_CURRENTINDEXONGRID = "CURRENTINDEX";
        private const string m_GRIDSTATE = "GRIDSTATE";
        private const string m_NEXT = "NEXTPREV";
        #endregion


        /// <summary>
        /// Builds the page address from the base path. For example, a PagePath of "/Billing" gives
        /// "/Billing/ManageAccountServices.aspx".
        /// </summary>
        protected override string PageUrl {
            get {
                return base.PagePath + "/" + _ACCOUNTSERVICEPAGE;
            }
        }

        #region Constructors
        public ManageAccountServicesApplet() : base() {
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Runs the base defaults first, and only if they succeed creates and registers the three
        /// components this applet works with. If the account or address service cannot be created,
        /// it is simply not added. A null placeholder position adds a NULLComponent error.
        /// </summary>
        protected override Result SetDefaultValues() {
            Result l_oResult = Result.Success;

            // Each step's Result is added into l_oResult, and later steps test
            // l_oResult.IsSuccess, so one failure stops the steps that follow.
            l_oResult += base.SetDefaultValues();
            if (l_oResult.IsSuccess) {
                IAccountService l_oAccountService = NewComponent(_ACCOUNTSERVICEMoniker, base.CurrentUser) as IAccountService;
                if (l_oAccountService != null) {
                    CompList.Add(l_oAccountService, _ACCOUNTSERVICE);
                }

                IAddressService l_oAddressService = NewComponent(_ADDRESSSERVICEMoniker, CurrentUser) as IAddressService;
                if (l_oAddressService != null) {
                    CompList.Add(l_oAddressService, _ADDRESSSERVICE);
                }

                // The placeholder position comes from the generic NewComponent overload, with no
                // moniker or user argument.
                IAccountServicePosition l_oDummyAccountServicePosition = NewComponent<IAccountServicePosition>();
                if (l_oDummyAccountServicePosition != null) {
                    CompList.Add(l_oDummyAccountServicePosition, m_DUMMYACCOUNTSERVICEPOSITION);
                }
                else {
                    l_oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create AccountService object in SetDefaultValues().");
                }
            }
            else {
                l_oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to execute SetDefaultValues().");
            }

            return l_oResult;
        }

        /// <summary>
        /// Clears every state value this applet sets, after the base cleanup. Otherwise a leftover
        /// popup marker would make InitialLoad render the position popup again the next time the
        /// page opens.
        /// </summary>
        protected override void CleanUpStateSettings() {
            base.CleanUpStateSettings();

            ClearStateValue(_SVSUSPENDFROMDATE);
            ClearStateValue(_SVSUSPENDTODATE);
            ClearStateValue(_SVPROMPTOPTIONFORACCOUNTSERVICE);
            // This key is a literal string rather than one of the constants above.
            ClearStateValue("AccountTWFieldCollection");
            ClearStateValue(_SVEXPIRE);
            ClearStateValue(_SVREVERSEDCREDIT);
            ClearStateValue(m_NEXT);
            ClearStateValue(m_CURRENTPOSITION);
            ClearStateValue(m_SESSION_CALLEDFROMACCOUNTERVICEPOSITIONPOPUP);
            ClearStateValue(m_ACCOUNTSERVICEPOSITIONKEY);
            ClearStateValue(m_MaxPosition);
            ClearStateValue(m_AddUpdateMode);
            ClearStateValue(m_ShowDuplicate);
            ClearStateValue(m_CURRENTADDRESSKEY);
            ClearStateValue(m_CURRENTINDEXONGRID);
            ClearStateValue(m_GRIDSTATE);
        }

        /// <summary>
        /// Opens the page modally with the localized edit title, but only when the user has access
        /// right 10047. Without that right it returns Success and opens nothing.
        /// </summary>
        public override Result InitView() {
            string l_oTitleOfPage;
            Result l_oResult = Result.Success;
            if (CurrentUser.HasAccess(10047)) {
                l_oTitleOfPage = _TITLEOFPAGEFOREDIT;
                // The title variable starts as the key and is passed by ref, so LoadLocalString
                // can replace it with the localized text.
                l_oResult += Strings.LoadLocalString(ref l_oTitleOfPage, this, _TITLEOFPAGEFOREDIT);
                if (l_oResult.IsSuccess) {
                    l_oResult += OpenModalWindow(PageUrl, _WIDTH, _HEIGHT, l_oTitleOfPage);
                }
            }
            return l_oResult;
        }

        /// <summary>
        /// Non-modal entry point for one account service. It initializes the info viewer with the
        /// key and the component ID, opens the window, and only then sets AccountServiceKey on the
        /// component. If the window fails to open, a FAILEDOperation error is added and the key is
        /// not set.
        /// </summary>
        public Result InitView(int p_iAccountServiceKey) {
            Result l_oResult = Result.Success;
            if (CurrentUser.HasAccess(10047)) {
                l_oResult += InitInfoViewer(p_iAccountServiceKey, _ACCOUNTSERVICE);

                if (l_oResult.IsSuccess) {
                    l_oResult += OpenWindow(PageUrl, _WIDTH, _HEIGHT);
                }

                if (l_oResult.IsSuccess) {
                    IAccountService l_oAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
                    if (l_oAccountService != null) {
                        l_oAccountService.AccountServiceKey = p_iAccountServiceKey;
                    }
                    else {
                        l_oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in CompList in InitView().");
                    }
                }
                else {
                    l_oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to open page window in InitView().");
                }
            }
            return l_oResult;
        }

        /// <summary>
        /// Modal entry point that also knows the account. The title comes from GetPageTitle for the
        /// service key, and after the window opens both the nested Account.AccountKey and
        /// AccountServiceKey are set.
        /// </summary>
        public Result InitView(int p_iAccountKey, int p_iAccountServiceKey) {
            Result l_oResult = Result.Success;
            if (CurrentUser.HasAccess(10047)) {
                // Starts at the default string. GetPageTitle fills it through the ref parameter
                // before OpenModalWindow uses it.
                string l_oWindowTitle = NullDefault.StringDefault;
                l_oResult += GetPageTitle(p_iAccountServiceKey, ref l_oWindowTitle);

                if (l_oResult.IsSuccess) {
                    l_oResult += OpenModalWindow(PageUrl, _WIDTH, _HEIGHT, l_oWindowTitle);
                }

                if (l_oResult.IsSuccess) {
                    IAccountService l_oAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
                    if (l_oAccountService != null) {
                        l_oAccountService.Account.AccountKey = p_iAccountKey;
                        l_oAccountService.AccountServiceKey = p_iAccountServiceKey;
                    }
                    else {
                        l_oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in CompList in InitView().");
                    }
                }
                else {
                    l_oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to open page window in InitView().");
                }
            }
            return l_oResult;
        }

        /// <summary>
        /// After the base load, chooses what to render. If the state marker equals
        /// "ACCOUNTSERVICEPOSITIONPOPUP", the popup group area is rendered; any other value, or no
        /// marker at all, renders the main page. When the popup area, either button or the account
        /// service is missing, nothing is rendered and no error is added.
        /// </summary>
        protected override Result InitialLoad() {
            Result l_oResult = Result.Success;
            l_oResult += base.InitialLoad();
            if (l_oResult.IsSuccess) {
                object l_oCalledFromAccountServicePositionPopUp = GetStateValue(m_SESSION_CALLEDFROMACCOUNTERVICEPOSITIONPOPUP);
                if (l_oCalledFromAccountServicePositionPopUp != null) {
                    if (Converter.CastToString(l_oCalledFromAccountServicePositionPopUp).Equals("ACCOUNTSERVICEPOSITIONPOPUP")) {
                        GroupArea l_oGA_AccountServicePositionPopup = FindControl("gaAccountServicePositionPopup") as GroupArea;
                        if (l_oGA_AccountServicePositionPopup != null) {
                            Button l_oBtnNext = FindControl("btnNextSP") as Button;
                            Button l_oBtnPrevious = FindControl("btnPreviousSP") as Button;
                            IAccountService l_oAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
                            if (l_oAccountService != null && l_oBtnNext != null && l_oBtnPrevious != null) {
                                // A key of 1 or less counts as no saved service, so next/previous
                                // are hidden. For example, key 0 or 1 hides both buttons and key 2
                                // shows them. This is the same greater-than-1 test the navigation
                                // and save handlers use.
                                if (l_oAccountService.AccountServiceKey <= 1) {
                                    l_oBtnNext.Visible = false;
                                    l_oBtnPrevious.Visible = false;
                                }
                                else {
                                    l_oBtnNext.Visible = true;
                                    l_oBtnPrevious.Visible = true;
                                }
                                l_oResult += RenderAccountServicePositionPopup(l_oGA_AccountServicePositionPopup);
                            }
                        }
                    }
                    else {
                        l_oResult += RenderAccountServicePage();
                    }
                }
                else {
                    l_oResult += RenderAccountServicePage();
                }
            }
            return l_oResult;
        }

        /// <summary>
        /// Moves to the next account service after the base handling. It removes the address
        /// service positions from CompList, resets the component with Clear and SetClean, assigns
        /// the new key, and re-renders the page from that key.
        /// </summary>
        public override Result InfoNextButtonClicked(object accountServiceKey, bool p_WindowClosed) {
            Result l_oResult = Result.Success;
            l_oResult += base.InfoNextButtonClicked(accountServiceKey, p_WindowClosed);
            // A null key, or one that converts to 1 or less, skips the reload. For example, "1"
            // leaves the page as it was.
            if (l_oResult.IsSuccess && accountServiceKey != null && Converter.CastToInt(accountServiceKey) > 1) {
                IAccountService l_oAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
                if (l_oAccountService != null) {
                    // Runs before Clear, while the component still holds the service being left.
                    l_oResult += RemoveAddressServicePositionsFromCompList();
                    l_oResult += l_oAccountService.Clear();
                    l_oAccountService.SetClean();
                    l_oAccountService.AccountServiceKey = Converter.CastToInt(accountServiceKey);
                    l_oResult += RenderAccountServicePage();
                }
                else {
                    l_oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AddressService in CompList in InitView().");
                }
            }
            return l_oResult;
        }

        /// <summary>
        /// Same steps as InfoNextButtonClicked, for the previous record.
        /// </summary>
        public override Result InfoPreviousButtonClicked(object accountServiceKey, bool p_WindowClosed) {
            Result l_oResult = Result.Success;
            l_oResult += base.InfoPreviousButtonClicked(accountServiceKey, p_WindowClosed);

            // Uses the same guard as the next handler: a key that is null or converts to 1 or less
            // leaves the current service in place.
            if (l_oResult.IsSuccess && accountServiceKey != null && Converter.CastToInt(accountServiceKey) > 1) {
                IAccountService l_oAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
                if (l_oAccountService != null) {
                    l_oResult += RemoveAddressServicePositionsFromCompList();
                    
                    l_oResult += l_oAccountService.Clear();
                    l_oAccountService.SetClean();
                    l_oAccountService.AccountServiceKey = Converter.CastToInt(accountServiceKey);
                    l_oResult += RenderAccountServicePage();
                }
                else {
                    l_oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AddressService in CompList in InitView().");
                }
            }
            return l_oResult;
        }

        /// <summary>
        /// Prepares to choose a service definition. It resets the label to "Load", removes the
        /// position components of the current definition from CompList, and opens the definitions
        /// popup with OnSelectServiceDefinition as the callback.
        /// </summary>
        public Result OnClickLoadOrEditServiceDefinition() {
            Result l_oResult = Result.Success;
            IAccountService l_oAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
            if (l_oAccountService != null) {
                l_oResult += SetControlValueContaining(_LOADOREDITSERVICELable, "Load");

                // Removal runs only after the label update succeeds and when CompList holds more
                // than two entries.
                if (l_oResult.IsSuccess && CompList.Count > 2) {
                    // Fixed-category definitions find their positions by scanning CompList IDs.
                    // Other categories rebuild the IDs from the address service positions.
                    if (l_oAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.Fixed)) {
                        List<string> l_alPositionsToRemove = new List<string>();

                        // IDs are collected first and removed in a second loop, because removing
                        // entries while enumerating CompList would break the enumeration.
                        foreach (DictionaryEntry l_oDE in CompList) {
                            if (Converter.CastToString(l_oDE.Key).Contains("AccountServicePosition")) {
                                l_alPositionsToRemove.Add(GetControlIDSuffix(Converter.CastToString(l_oDE.Key)));
                            }
                        }

                        for (int i = 0; i < l_alPositionsToRemove.Count; i++) {
                            // Rebuilds the full ID from the suffix. For example, suffix "1232"
                            // gives "AccountServicePosition_1232".
                            CompList.RemoveByID("AccountServicePosition" + "_" + l_alPositionsToRemove[i]);
                        }
                    }
                    else {
                        foreach (IAddressServicePosition l_oAddressServicePosition in l_oAccountService.AddressService.AddressServicePositions) {
                            // The ID joins the address key and the position with no separator. For
                            // example, address key 123 and position 2 give
                            // "AccountServicePosition_1232".
                            CompList.RemoveByID("AccountServicePosition" + "_" + Converter.CastToString(l_oAddressServicePosition.Address.AddressKey) + Converter.CastToString(l_oAddressServicePosition.Position));
                        }
                    }
                }

                if (l_oResult.IsSuccess) {
                    // The popup receives the account key, and the selection comes back through
                    // OnSelectServiceDefinition.
                    l_oResult += CallChildApplet(_SERVICEDEFINTIONSPOPUPAPPLETMoniker, new EventDelegate(OnSelectServiceDefinition), l_oAccountService.Account.AccountKey);
                }
                // Any failure from the label update, the removal or the popup call adds a general
                // FAILEDOperation error.
                if (!l_oResult.IsSuccess) {
                    l_oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to perform operation in OnClickLoadOrEditServiceDefinition().");
                }
            }
            else {
                l_oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in Complist in OnClickLoadOrEditServiceDefinition().");
            }
            return l_oResult;
        }
        
        /// <summary>
        /// Saves only when ValidatePageControls passes; otherwise it returns Success with no
        /// message. An existing service (key greater than 1) goes straight to the duplicate check.
        /// A new one first needs a loaded definition.
        /// </summary>
        public Result OnSaveAccountService() {
            Result l_oResult = Result.Success;
            if (ValidatePageControls()) {
                IAccountService l_oAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
                if (l_oAccountService != null) {
                    if (l_oAccountService.AccountServiceKey > 1) {
                        l_oResult += CheckDuplicateBeforeSave();
                    }

                    else {
                        string l_sLoadOrEdit = Converter.CastToString(GetControlValueContaining(_LOADOREDITSERVICELable));
                        // Compares in upper case, so "Load", "load" and "LOAD" all block the save
                        // and show the not-loaded message.
                        if (l_sLoadOrEdit.ToUpper().Equals("LOAD")) {
                            l_oResult += DisplayMessage(_NOTLOADEDSERVICE, NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault, l_oAccountService.AccountServiceKey);
                        }
                        else {
                            l_oResult += CheckDuplicateBeforeSave();
                        }
                    }
                }
                else {
                    l_oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in CompList in OnSaveAccountService().");
                }
            }
            return l_oResult;
        }

        /// <summary>
        /// Refuses deletion when the service has account activity, line items or line item rates.
        /// If none exist, it asks for confirmation, and the confirm message names the handler to
        /// run. If creating or loading a check collection fails, an error is added and no message
        /// is shown.
        /// </summary>
        public Result OnDeleteAccountService() {
            Result l_oResult = Result.Success;

            IAccountService l_oAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
            if (l_oAccountService != null) {
                // Set by any of the three checks. It never resets to false once set.
                bool l_boCannotDelete = false;
                IAccountActivityCollection l_oAccountActivityCollection = 
                    NewComponent(_ACCOUNTACTIVITYCOLLECTIONMoniker,CurrentUser) as IAccountActivityCollection;

                if (l_oAccountActivityCollection != null) {
                    // Filters the activity load to this service's key, so Count reflects only this
                    // service's records.
                    l_oAccountActivityCollection.AccountService = l_oAccountService.AccountServiceKey;
                    l_oResult += l_oAccountActivityCollection.Load();

                    if (l_oResult.IsSuccess && l_oAccountActivityCollection.Count > 0) {
                        l_boCannotDelete = true;
                    }
                    if (!l_oResult.IsSuccess) {
                        l_oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load AccountActivityCollection object in OnDeleteAccountService().");
                    }
                }
                else {
                    l_oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object AccountActivityCollection in OnDeleteAccountService().");
                }

                // The line item and rate checks run only if the activity check succeeded.
                if (l_oResult.IsSuccess) {
                    // Line items are read straight from the service component, without loading a
                    // separate collection.
                    if (l_oAccountService.LineItems.Count > 0) {
                        l_boCannotDelete = true;
                    }

                    ILineItemRateCollection l_oLineItemRateCollection = NewComponent(_LINEITEMRATECOLLECTIONMoniker, CurrentUser) as ILineItemRateCollection;
                    if (l_oLineItemRateCollection != null) {
                        // Rates are filtered by the same service key before Load, in the same way
                        // as the activity collection.
                        l_oLineItemRateCollection.AccountService = l_oAccountService.AccountServiceKey;
                        l_oResult += l_oLineItemRateCollection.Load();

                        if (l_oResult.IsSuccess && l_oLineItemRateCollection.Count > 0) {
                            l_boCannotDelete = true;
                        }
                        if (!l_oResult.IsSuccess) {
                            l_oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load LineItemRateCollection object in OnDeleteAccountService().");
                        }
                    }
                    else {
                        l_oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object LineItemRateCollection in OnDeleteAccountService().");
                    }
                }

                // Either message appears only when every load succeeded. A failed load leaves only
                // the error Results.
                if (l_oResult.IsSuccess) {
                    if (l_boCannotDelete) {
                        l_oResult += DisplayMessage(_CANNOTDELTETEACCOUNTSERVICE, NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault, l_oAccountService.AccountServiceKey);
                    }
                    else {
                        // Only this message passes a handler name,
                        // "OnConfirmDeleteAccountService". The cannot-delete message passes none.
                        l_oResult += DisplayMessage(_CONFIRMDELETEACCOUNTSERVICE, NullDefault.StringDefault, "OnConfirmDeleteAccountService", NullDefault.StringDefault, l_oAccountService.AccountServiceKey);
                    }
                }
                
            }
            else {
                l_oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in CompList in OnDeleteAccountService().");
            }
            return l_oResult;
        }

        #endregion
    }
}
