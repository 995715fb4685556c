/*
 * Shows one account service in a modal info viewer as a grid of disabled edit boxes, and lets the
 * user modify or stop it through child applets. InitView saves the service key in page state and
 * opens the modal page. SetDefaultValues registers the account service component in CompList.
 * InitialLoad then loads that component by the saved key, swaps in the summary control and calls
 * RenderServiceSummaryPage. The modify and stop handlers launch child applets with
 * OnCloseServicePopup as their callback. That callback stores what the child returned, then either
 * closes the viewer or reloads and redraws it, and OnClickColse hands the stored value back to the
 * caller.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
    public class AccountServiceGenericInfoViewerApplet 
        : Welririx.UI.Web.InfoViewerApplet
    {
        #region Component Id Constants

        /// <summary>
        /// Id under which SetDefaultValues registers the account service component in CompList.
        /// InitialLoad, the click handlers and the renderer all fetch the component back with this
        /// same id, so it must stay in step across them.
        /// </summary>
        private const string m_COMPID_Service = "AccountService";
        /// <summary>
        /// State key that carries the service key from InitView, which runs before the modal page
        /// exists, to InitialLoad on that page. CleanUpStateSettings clears it.
        /// </summary>
        private const string m_STATE_ServiceKey = "AccountServiceKey";
        /// <summary>
        /// State key for the first value a child popup returned. OnCloseServicePopup writes it, and
        /// OnClickColse reads it, passes it to the caller and clears it.
        /// </summary>
        private const string m_STATE_Returnvalue = "ReturnValue";

        public struct ResultCodesApplet
        {
            /// <summary>
            /// A static field rather than a constant, so as declared here it holds the default 0.
            /// It is the code attached to every null-component error this class builds.
            /// </summary>
            public static long ComponentIsNull;
        }

        protected override string PageUrl
        {
            get
            {
                // The page under PagePath that InitView opens in the modal window.
                return String.Concat(PagePath, "/AccountServiceInfoViewer.aspx");
            }
        }
        #endregion

        #region Construction

        public AccountServiceGenericInfoViewerApplet()
            : base()
        {
        }
        #endregion

        #region Load Default Values
        /// <summary>
        /// Initial load method.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            // The component is registered only when the base defaults succeed. A failed base
            // result is returned untouched and nothing is added to CompList.
            Result rslt = base.SetDefaultValues();

            if (rslt.IsSuccess)
            {
                CompList.Add("Welririx.Billing.AccountService", m_COMPID_Service);
            }
            return rslt;
        }

        /// <summary>
        /// Clean up state setting values.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Runs the base cleanup first, then drops both keys so a later opening of the viewer
            // cannot pick up a stale service key or return value.
            base.CleanUpStateSettings();
            ClearStateValue(m_STATE_ServiceKey);
            ClearStateValue(m_STATE_Returnvalue);
        }

        #endregion

        #region Initialise View
        /// <summary>
        /// Initialise the provider view for the applet.
        /// </summary>
        public Result InitView(int iServiceKey)
        {
            Result rslt = Result.Success;

            // Access-code check. If the user fails it, nothing is stored, no window opens, and
            // Success is still returned.
            if (CurrentUser.HasAccess(10047))
            {
                // Must happen before the window opens, because the modal page's InitialLoad reads
                // the key back from state rather than receiving it as an argument.
                SaveStateValue(m_STATE_ServiceKey, iServiceKey);
                // Passes the fixed size values and the caption. Any failure to open is added into
                // rslt.
                rslt += OpenModalWindow(PageUrl
                    , 775, 391
                    , "Account Services: InfoViewer");
            }

            return rslt;
        }

        /// <summary>
        /// Load Default Values from the database.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result rslt = Result.Success;

            // Base load runs first, and everything below runs only if it succeeded.
            rslt += base.InitialLoad();

            if (rslt.IsSuccess)
            {
                // Hard cast, so a registered object of another type throws here instead of
                // reaching the null branch.
                IAccountService objService = (IAccountService)CompList.GetByID(m_COMPID_Service);

                if (objService != null)
                {
                    // The key saved by InitView is set on the component before LoadByKey, which
                    // loads by that key.
                    int iServiceKey = Converter.CastToInt(GetStateValue(m_STATE_ServiceKey));

                    objService.AccountServiceKey = iServiceKey;
                    rslt += objService.LoadByKey();
                }
                else
                {
                    // A missing component becomes an error result, which also stops the swap and
                    // the rendering below.
                    rslt += new Result(this, ResultCodesApplet.ComponentIsNull
                        , ResultSeverity.SEV_ERROR
                        , "Account Service component is null in InitialLoad");
                }

                if (rslt.IsSuccess)
                {
                    // The summary control is swapped into the uccServicePositions slot before
                    // rendering. RenderServiceSummaryPage looks up the gaMain group area and adds
                    // nothing when that lookup fails.
                    rslt += this.SwapView("uccServicePositions", base.PagePath + "/AccountServiceInfoViewerSwap.ascx");

                    if (rslt.IsSuccess)
                    {
                        rslt += RenderServiceSummaryPage();
                    }
                }

            }

            return rslt;
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Handles closing the view
        /// </summary>
        public Result OnClickColse()
        {
            Result rslt = Result.Success;

            //If a popup returned a value, pass it back to the calling applet;
            //otherwise simply close the view.
            object oReturnValue = GetStateValue(m_STATE_Returnvalue);

            // A value exists only after OnCloseServicePopup has run. Passing it up tells the
            // calling applet what the child popup reported.
            if (oReturnValue != null)
            {
                rslt += CloseModalView(true, new object[] { oReturnValue });
            }
            else
            {
                rslt += CloseModalView(true);
            }

            // Cleared after closing so that a later close, with no popup in between, does not
            // resend an old value.
            ClearStateValue(m_STATE_Returnvalue);

            return rslt;
        }

        /// <summary>
        /// Handles modify service.
        /// </summary>
        public Result OnClickModifyService()
        {
            Result rslt = Result.Success;
            // Soft cast: a missing entry and an entry of the wrong type both give null, and both
            // are reported as ComponentIsNull.
            IAccountService objService = CompList.GetByID(m_COMPID_Service) as IAccountService;

            if (objService != null)
            {
                // The child gets the service key as its only argument, and OnCloseServicePopup is
                // called when it closes.
                rslt += CallChildApplet("Welririx.Billing.ModifyServiceApplet",
                    new EventDelegate(OnCloseServicePopup), new object[] { objService.AccountServiceKey });
            }
            else
            {
                rslt = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.SEV_ERROR
                    , "Service is null in OnClickModifyService().");
            }
            return rslt;
        }


        /// <summary>
        /// Handles stop service.
        /// </summary>
        public Result OnClickStopService()
        {
            Result rslt = Result.Success;
            IAccountService objService = CompList.GetByID(m_COMPID_Service) as IAccountService;

            if (objService != null)
            {
                // Same pattern as modify, with the same callback. The callback tells the two
                // outcomes apart only by the string the child returns.
                rslt += CallChildApplet("Welririx.Billing.RemoveServiceApplet",
                    new EventDelegate(OnCloseServicePopup), new object[] { objService.AccountServiceKey });
            }
            else
            {
                rslt = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.SEV_ERROR
                    , "Service is null in OnClickStopService().");
            }
            return rslt;

        }

        /// <summary>
        /// Handles the response from the modify service stop service pop up.
        /// </summary>
        public Result OnCloseServicePopup(params object[] arrInfo)
        {
            Result rslt = Result.Success;

            // Null or empty arrInfo saves nothing, leaves the viewer as it is and returns Success.
            if (arrInfo != null && arrInfo.Length > 0)
            {
                // Saved before the branching, so whatever the child returned is later handed to
                // the calling applet by OnClickColse.
                SaveStateValue(m_STATE_Returnvalue, arrInfo[0]);

                // On "Close" the viewer closes at once and passes the same value up, without
                // clearing the stored value here. On "Refresh" it reloads. Any other value is only
                // stored.
                if (Converter.CastToString(arrInfo[0]).Equals("Close"))
                {
                    //Stop service successfull, close the info viewer.
                    rslt += CloseModalView(true, new object[] { arrInfo[0] });
                }
                else if (Converter.CastToString(arrInfo[0]).Equals("Refresh"))
                {
                    //Modify service success full, reload the info viewer.
                    IAccountService objService = (IAccountService)CompList.GetByID(m_COMPID_Service);

                    if (objService != null)
                    {
                        // Reloads using the key already set on the component, so the summary shows
                        // the data as it now stands.
                        rslt += objService.LoadByKey();
                        if (rslt.IsSuccess)
                        {
                            //swap to the summary
                            rslt += this.SwapView("uccServicePositions"
                                , base.PagePath + "/AccountServiceInfoViewerSwap.ascx");
                            if (rslt.IsSuccess)
                            {
                                rslt += RenderServiceSummaryPage();
                            }
                        }
                    }
                    else
                    {
                        rslt += new Result(this, ResultCodesApplet.ComponentIsNull
                            , ResultSeverity.SEV_ERROR
                            , "Service component is null in OnCloseStopService()");
                    }
                }
            }

            return rslt;
        }
        #endregion

        #region Render Summary Page

        /// <summary>
        /// Builds an unplaced edit box, and the caller then sets its Text and MaxLength and
        /// positions it. Every call in this class passes false for the popup button and for
        /// Enabled, so the summary is display-only.
        /// </summary>
        private EditBox CreateEditBox(string p_sID
            , string p_sLabelText
            , string p_sLabelTip
            , string p_sMoniker
            , string p_sBind
            , EditBox.TextFormats p_eTextFormat
            , bool p_bHasPopup
            , bool p_bEnabled
            , int p_iWidth
            , int p_iLabelOffset)
        {
            EditBox oEditBox = new EditBox();

            oEditBox.LabelOffset = new System.Web.UI.WebControls.Unit(160, System.Web.UI.WebControls.UnitType.Pixel);
            oEditBox.Width = new System.Web.UI.WebControls.Unit(p_iWidth, System.Web.UI.WebControls.UnitType.Pixel);
            oEditBox.Enabled = p_bEnabled;
            oEditBox.HasPopupButton = p_bHasPopup;
            oEditBox.LabelOffset = p_iLabelOffset;
            oEditBox.ID = p_sID;
            oEditBox.LabelText = p_sLabelText;
            oEditBox.LabelTip = p_sLabelTip;
            oEditBox.Moniker = p_sMoniker;
            // The bind path follows the component's property path, e.g.
            // "AccountService.Status.Code" for objService.Status.Code.
            oEditBox.Bind = p_sBind;
            oEditBox.FormatType = p_eTextFormat;

            return oEditBox;
        }

        private Result RenderServiceSummaryPage()
        {
            Result rslt = Result.Success;
            IAccountService objService = CompList.GetByID(m_COMPID_Service) as IAccountService;
            // Label offset for the column-1 boxes. The column-2 description boxes pass 0, and the
            // To date box passes 17.
            const int LABELOFFSET = 95;
            // Row index. A column-1 box is placed at the current row, then its column-2 partner at
            // the same row with a post-increment that moves to the next row.
            int position = 0;

            if (objService != null)
            {
                // If the group area is not found, or the component is null, no controls are added
                // and Success is returned.
                GroupArea objSummaryGridSection = (this.FindControl(GetDecoratedName("gaMain")) as GroupArea);
                if (objSummaryGridSection != null)
                {
                    //Service Number
                    EditBox oServiceNumber = CreateEditBox("ebServiceName"
                        , "Service", "Code for the service."
                        , "Welririx.Billing.AccountService"
                        , "AccountService.ServiceOptions.ServiceDefinition.Service", EditBox.TextFormats.Text, false, false, 200, LABELOFFSET);
                    oServiceNumber.MaxLength = 8;
                    oServiceNumber.Text = objService.ServiceOptions.ServiceDefinition.Service;

                    // No increment here, so the description below shares row 0 with this box.
                    objSummaryGridSection.PositionedControls.AddAtPosition(oServiceNumber, 1, position);

                    //Service Description
                    EditBox oServiceDescription = CreateEditBox("ebServiceDescription"
                        , "", ""
                        , "Welririx.Billing.AccountService"
                        , "AccountService.ServiceOptions.ServiceDefinition.Description", EditBox.TextFormats.Text, false, false, 274, 0);
                    oServiceDescription.MaxLength = 30;
                    oServiceDescription.Text = objService.ServiceOptions.ServiceDefinition.Description;
                    // Traced rows: Service on 0, From/To on 1, Status on 2, Class on 3 and Area on
                    // 4, with custom fields starting on row 5.
                    objSummaryGridSection.PositionedControls.AddAtPosition(oServiceDescription, 2, position++);

                    //From Date
                    EditBox oFromDate = CreateEditBox("ebServiceFromDate"
                        , "Service From", "Date indicating the start of the service."
                        , "Welririx.Billing.AccountService"
                        , "AccountService.StartDateTime", EditBox.TextFormats.Date, false, false, 200, LABELOFFSET);
                    oFromDate.Required = false;
                    // Takes the date part and formats it with the current culture's short date
                    // pattern.
                    oFromDate.Text = objService.StartDateTime.Date.ToShortDateString(); ;
                    objSummaryGridSection.PositionedControls.AddAtPosition(oFromDate, 1, position);

                    //To Date
                    EditBox oToDate = CreateEditBox("ebServiceToDate"
                        , "To", "Date  indicating the stop of the service."
                        , "Welririx.Billing.AccountService"
                        , "AccountService.StopDateTime", EditBox.TextFormats.Date, false, false, 125, 17);
                    // DateTime.MinValue is read as "no stop date", and the box is then left blank.
                    if (objService.StopDateTime != DateTime.MinValue)
                    {
                        oToDate.Text = objService.StopDateTime.Date.ToShortDateString(); ;
                    }
                    objSummaryGridSection.PositionedControls.AddAtPosition(oToDate, 2, position++);

                    //Service Status Name
                    EditBox oServiceStatusName = CreateEditBox("ebServiceStatusName"
                        , "Service Status", "Code for the Service Status."
                        , "Welririx.Billing.AccountService"
                        , "AccountService.Status.Code", EditBox.TextFormats.Text, false, false, 200, LABELOFFSET);

                    oServiceStatusName.MaxLength = 6;
                    oServiceStatusName.Text = objService.Status.Code;
                    oServiceStatusName.OnTextChangedRule = "OnChangeServiceStatus";
                    objSummaryGridSection.PositionedControls.AddAtPosition(oServiceStatusName, 1, position);

                    //Service Status Description
                    EditBox oServiceStatusDescription = CreateEditBox("ebServiceStatusDescription"
                        , "", ""
                        , "Welririx.Billing.AccountService"
                        , "AccountService.Status.Description", EditBox.TextFormats.Text, false, false, 274, 0);
                    oServiceStatusDescription.MaxLength = 30;
                    oServiceStatusDescription.Text = objService.Status.Description;
                    objSummaryGridSection.PositionedControls.AddAtPosition(oServiceStatusDescription, 2, position++);

                    //Service Class Name
                    EditBox oServiceClassName = CreateEditBox("ebServiceClassName"
                        , "Service Class", "Code for the service class."
                        , "Welririx.Billing.AccountService"
                        , "AccountService.ServiceClass1.Code", EditBox.TextFormats.Text, false, false, 200, LABELOFFSET);
                    oServiceClassName.MaxLength = 6;
                    oServiceClassName.Text = objService.ServiceClass1.Code;
                    oServiceClassName.OnTextChangedRule = "OnChangeServiceClass";
                    objSummaryGridSection.PositionedControls.AddAtPosition(oServiceClassName, 1, position);

                    //Service Class Description
                    EditBox oServiceClassDescription = CreateEditBox("ebServiceClassDescription"
                        , "", ""
                        , "Welririx.Billing.AccountService"
                        , "AccountService.ServiceClass1.Description", EditBox.TextFormats.Text, false, false, 274, 0);
                    oServiceClassDescription.Text = objService.ServiceClass1.Description;
                    oServiceClassDescription.MaxLength = 30;
                    objSummaryGridSection.PositionedControls.AddAtPosition(oServiceClassDescription, 2, position++);

                    //Service Area Name
                    EditBox oServiceAreaName = CreateEditBox("ebServiceAreaName", "Service Area", "Code for the service area."
                        , "Welririx.Billing.AccountService"
                        , "AccountService.Area.Code", EditBox.TextFormats.Text, false, false, 200, LABELOFFSET);
                    oServiceAreaName.OnTextChangedRule = "OnChangeServiceArea";
                    oServiceAreaName.Text = objService.Area.Code;
                    oServiceAreaName.MaxLength = 10;
                    objSummaryGridSection.PositionedControls.AddAtPosition(oServiceAreaName, 1, position);

                    //Service Area Description
                    EditBox oServiceAreaDescription = CreateEditBox("ebServiceAreaDescription"
                        , "", ""
                        , "Welririx.Billing.AccountService"
                        , "AccountService.Area.Description", EditBox.TextFormats.Text, false, false, 274, 0);
                    oServiceAreaDescription.MaxLength = 30;
                    oServiceAreaDescription.Text = objService.Area.Description;
                    objSummaryGridSection.PositionedControls.AddAtPosition(oServiceAreaDescription, 2, position++);

                    // A custom field is shown only when its title differs from
                    // NullDefault.StringDefault, and that title becomes the label.
                    if (objService.ServiceOptions.ServiceField1.Title != NullDefault.StringDefault)
                    {
                        //Service Custom Field 1
                        EditBox oCustomField1 = CreateEditBox("ebCustomField1"
                            , objService.ServiceOptions.ServiceField1.Title
                            , "Service Custom Field"
                            , "Welririx.Billing.AccountService"
                            , "AccountService.ServiceField1Value"
                            , EditBox.TextFormats.Number, false, false, 200, LABELOFFSET);
                        oCustomField1.RangeMinValid = "0";
                        // Only values above NullDefault.DoubleDefault are displayed; otherwise the
                        // box stays empty.
                        if (objService.ServiceField1Value > NullDefault.DoubleDefault)
                        {
                            oCustomField1.Text = objService.ServiceField1Value.ToString();
                        }
                        oCustomField1.MaxLength = 12;
                        oCustomField1.DecimalPlaces = 2;
                        // Custom fields use column 1 only, one row each. With both titled, field 1
                        // is on row 5 and field 2 on row 6; if field 1 is untitled, field 2 takes
                        // row 5.
                        objSummaryGridSection.PositionedControls.AddAtPosition(oCustomField1, 1, position);
                        position++;
                    }
                    if (objService.ServiceOptions.ServiceField2.Title != NullDefault.StringDefault)
                    {
                        //Service Custom Field 2
                        EditBox oCustomField2 = CreateEditBox("ebCustomField2"
                            , objService.ServiceOptions.ServiceField2.Title
                            , "Service Custom Field"
                            , "Welririx.Billing.AccountService"
                            , "AccountService.ServiceField2Value"
                            , EditBox.TextFormats.Number, false, false, 200, LABELOFFSET);
                        oCustomField2.RangeMinValid = "0";
                        if (objService.ServiceField2Value > NullDefault.DoubleDefault)
                        {
                            oCustomField2.Text = objService.ServiceField2Value.ToString();
                        }
                        oCustomField2.MaxLength = 12;
                        oCustomField2.DecimalPlaces = 2;
                        objSummaryGridSection.PositionedControls.AddAtPosition(oCustomField2, 1, position++);
                    }
                    if (objService.ServiceOptions.ServiceField3.Title != NullDefault.StringDefault)
                    {
                        //Service Custom Field 3
                        EditBox oCustomField3 = CreateEditBox("ebCustomField3"
                            , objService.ServiceOptions.ServiceField3.Title
                            , "Service Custom Field"
                            , "Welririx.Billing.AccountService"
                            , "AccountService.ServiceField3Value"
                            , EditBox.TextFormats.Number, false, false, 200, LABELOFFSET);
                        oCustomField3.RangeMinValid = "0";
                        oCustomField3.DecimalPlaces = 2;
                        oCustomField3.MaxLength = 12;
                        if (objService.ServiceField3Value > NullDefault.DoubleDefault)
                        {
                            oCustomField3.Text = objService.ServiceField3Value.ToString();
                        }
                        // Placed at the next free row, e.g. row 7 when both earlier custom fields
                        // are shown.
                        objSummaryGridSection.PositionedControls.AddAtPosition(oCustomField3, 1, position++);
                        position++;
                    }
                }
            }

            return rslt;
        }
        #endregion
    }
}
