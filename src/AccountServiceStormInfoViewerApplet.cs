/*
 * Shows one account service and its storm meters in a modal window whose fields and grids are not
 * editable. InitView saves the service key in applet state and opens the page. InitialLoad reads
 * the key back, loads the service component registered in SetDefaultValues and swaps in a view
 * named "uccServicePositions". Loading that view renders the service summary and then a block for
 * each service position, holding its current meter, optionally its prior meters, and each meter's
 * reading grid. Three state values carry data between requests: the service key, the position
 * whose prior meters are expanded, and the value a child popup returned when it closed.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.AssetManagement;
using Welririx.AssetManagement.Storm;
using Welririx.MeterManagement.Water;
using Unit = System.Web.UI.WebControls.Unit;
using UnitType = System.Web.UI.WebControls.UnitType;

namespace Welririx.Billing
{
    /// <summary>
    /// Hooks into InfoViewerApplet through the overridden PageUrl, SetDefaultValues,
    /// CleanUpStateSettings and both InitialLoad overloads. OnViewPriorMetersClick and
    /// OnClickMeterID are named as strings on controls built below. OnCloseServicePopup is handed
    /// to child applets as an EventDelegate.
    /// </summary>
    public class AccountServiceStormInfoViewerApplet : InfoViewerApplet
    {
        #region Private Members

        /// <summary>
        /// ID under which the account service component is registered in CompList by
        /// SetDefaultValues; every later lookup uses GetByID with this same ID, so changing one
        /// without the other makes those lookups return null.
        /// </summary>
        private const string m_COMPID_Service = "AccountService";

        /// <summary>
        /// Holds the key of the single service position whose prior meters are expanded. Because it
        /// is one value, clicking "View Prior Meters" on another position collapses the first one
        /// on the next render.
        /// </summary>
        private const string m_STATE_PriorMetersViewedServicePositionKey = "ServicePositionKeyOfViewPriorMetersLinkClicked";
        /// <summary>
        /// Service key saved by InitView and read by InitialLoad; the two must agree for the right
        /// service to load.
        /// </summary>
        private const string m_STATE_ServiceKey = "AccountServiceKey";
        /// <summary>
        /// First argument received from a child popup's close callback; OnClickColse forwards it to
        /// this window's caller.
        /// </summary>
        private const string m_STATE_Returnvalue = "ReturnValue";
        #endregion

        #region Protected Members
        protected override string PageUrl
        {
            // InitView opens this page as the modal window.
            get { return base.PagePath + "/AccountServiceInfoViewer.aspx"; }
        }
        #endregion

        /// <summary>
        /// Counter appended to meter and reading control and column IDs so that blocks built during
        /// one render get distinct IDs, even when the same asset key appears more than once.
        /// DisplayMeter and DisplayMeterReadings each increment it before building anything. Its
        /// seed comes from the current time's hash rather than a fixed number.
        /// </summary>
        private int m_iUniqueNumber = DateTime.Now.GetHashCode();

        #region Public Functions

        public AccountServiceStormInfoViewerApplet()
        {
        }

        /// <summary>
        /// Adds the account service component to the list only when the base defaults succeeded; on
        /// failure the base result is returned unchanged and no component is registered.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();

            if (result.IsSuccess)
            {
                // Registers the component by type name under m_COMPID_Service, which is the ID
                // every GetByID call in this class uses.
                base.CompList.Add("Welririx.Billing.AccountService", m_COMPID_Service);
            }
            return result;
        }

        /// <summary>
        /// Runs the base cleanup first, then drops all three values this applet keeps in state. A
        /// stale prior-meters key or return value would otherwise carry over into the next time the
        /// viewer opens.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            this.ClearStateValue(m_STATE_ServiceKey);
            this.ClearStateValue(m_STATE_PriorMetersViewedServicePositionKey);
            this.ClearStateValue(m_STATE_Returnvalue);
        }

        /// <summary>
        /// Entry point used to show the viewer for one service key. If the current user lacks the
        /// access right checked here, nothing is saved or opened and the result is still Success,
        /// so callers cannot tell from the result that the window was not shown.
        /// </summary>
        public Result InitView(int iServiceKey)
        {
            Result res = Result.Success;
            if (CurrentUser.HasAccess(10047))
            {
                // Must be saved before the window opens, because InitialLoad reads this key to
                // decide which service to load.
                this.SaveStateValue(m_STATE_ServiceKey, iServiceKey);
                // Opens PageUrl as a modal window of the given width and height with the given
                // caption; its result is folded into res.
                res += OpenModalWindow(PageUrl, 775, 696, "Account Services: InfoViewer");
            }
            return res;
        }

        /// <summary>
        /// First load of the page: base load, then the service is loaded by the key saved in
        /// InitView, then the positions view is swapped in. Each stage runs only if everything
        /// before it succeeded.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            res += base.InitialLoad();

            if (res.IsSuccess)
            {
                IAccountService objService = (IAccountService)CompList.GetByID(m_COMPID_Service);

                if (objService != null)
                {
                    // Reads back the key stored by InitView. The state value is an object, so it
                    // goes through Converter.CastToInt.
                    int iServiceKey = Converter.CastToInt(this.GetStateValue(m_STATE_ServiceKey));
                    objService.AccountServiceKey = iServiceKey;

                    // Loads the service, including the positions that the view's load later walks
                    // through.
                    res += objService.LoadByKey();
                }
                else
                {
                    // A missing component becomes an error result, which also stops the SwapView
                    // below.
                    res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service component is null in InitialLoad");
                }

                if (res.IsSuccess)
                {
                    // The container name "uccServicePositions" is the same in every SwapView call
                    // in this class and is the source that the InitialLoad(string) overload reacts
                    // to.
                    res += SwapView("uccServicePositions", base.PagePath + "/AccountServiceInfoViewerSwap.ascx");
                }
            }
            return res;
        }

        /// <summary>
        /// Handles loads whose source is "uccServicePositions"; any other source, including null,
        /// returns Success without doing anything.
        /// </summary>
        protected override Result InitialLoad(string strSource)
        {
            Result res = Result.Success;

            // The null check comes first so that Equals is never called on a null source.
            if (strSource != null && strSource.Equals("uccServicePositions"))
            {
                IAccountService objService = (IAccountService)CompList.GetByID(m_COMPID_Service);
                if (objService != null)
                {
                    // Fills the service summary area before any position blocks are built; its
                    // result is added to res but does not stop the loop below.
                    res += RenderServiceSummaryPage();

                    // Container that receives each position block, and later that position's meter
                    // and reading blocks, as separate rows in the order they are added.
                    GroupArea gaServicePositions = (GroupArea)FindControl("gaServicePositions"); 

                    // Positions are rendered in the order the service's collection yields them.
                    // The loop stops at the first failing position, so blocks for positions after
                    // it are not added.
                    foreach (IAccountServicePosition objServicePosition in objService.AccountServicePositions)
                    {
                        res += DisplayServicePositions(objServicePosition, gaServicePositions);
                        if (!res.IsSuccess)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service component is null in InitialLoad");
                }
            }
            return res;
        }

        /// <summary>
        /// Closes this modal window. If a child popup left a value in state, that value is passed
        /// back to the window's caller; otherwise the window closes with no arguments.
        /// </summary>
        public Result OnClickColse()
        {
            Result res = Result.Success;
            // This value is only present if OnCloseServicePopup ran earlier in this window's
            // lifetime.
            object objReturnValue = this.GetStateValue(m_STATE_Returnvalue);
            if (objReturnValue != null)
            {
                res += CloseModalView(true, new object[] { objReturnValue });
            }
            else
            {
                res += CloseModalView(true);
            }
            // Cleared after closing so that the next opening of the viewer does not forward an old
            // popup result.
            this.ClearStateValue(m_STATE_Returnvalue);
            
            return res;
        }

        /// <summary>
        /// Handler for the "View Prior Meters" label. The label's control ID ends with the service
        /// position key, which is parsed out here, saved as the expanded position and then used by
        /// a re-render of the positions view.
        /// </summary>
        public Result OnViewPriorMetersClick()
        {
            Result res = Result.Success;
            // Must match the ID prefix given to the label in DisplayServicePositions.
            string sMonikerOfRequestingControl = "lblViewPriorMeters";
            int iFoundAt = NullDefault.IntDefault;

            iFoundAt = this.VContext.SourceID.IndexOf(sMonikerOfRequestingControl);

            // Requires the label name to be found after the start of SourceID. A source ID that
            // begins with the label name (index 0), or that does not contain it (-1), does nothing
            // and returns Success.
            if (iFoundAt > 0)
            {
                int iServicePositionKey = NullDefault.IntDefault;
                // Keeps only the text after the label name. For example, a SourceID of
                // "x_lblViewPriorMeters42" with the name found at 2 removes 2 + 18 = 20
                // characters, leaving "42".
                string sServicePositionKey = this.VContext.SourceID.Remove(0, iFoundAt + sMonikerOfRequestingControl.Length);
                
                iServicePositionKey = Converter.CastToInt(sServicePositionKey);

                // Only a positive key triggers the re-render; a suffix that does not convert to a
                // positive number leaves the view as it is.
                if (iServicePositionKey > 0)
                {
                    this.ClearStateValue(m_STATE_PriorMetersViewedServicePositionKey);
                    // Replaces any previously expanded position, so only this position is shown in
                    // full on the next render.
                    this.SaveStateValue(m_STATE_PriorMetersViewedServicePositionKey, iServicePositionKey);

                    // Rebuilds the whole positions view so that DisplayServicePositions re-reads
                    // the saved key for every position.
                    res += SwapView("uccServicePositions", base.PagePath + "/AccountServiceInfoViewerSwap.ascx");
                }
            }
            return res;
        }

        /// <summary>
        /// Opens the storm meter viewer for the meter whose ID box was clicked. The asset key is
        /// taken from the end of the clicked control's ID; arrInfo is not used.
        /// </summary>
        public Result OnClickMeterID(object[] arrInfo)
        {
            Result res = Result.Success;
            string sMonikerOfRequestingControl = this.VContext.SourceID;
            // Takes everything after the last "-". DisplayMeter names the box "ebMeterID" +
            // counter + "-" + asset key, so "ebMeterID1201-57" yields "57". With no "-" in the ID,
            // LastIndexOf gives -1 and the whole ID is taken.
            string sMonikerMeterKey = sMonikerOfRequestingControl.Substring(sMonikerOfRequestingControl.LastIndexOf("-") + 1, (sMonikerOfRequestingControl.Length - sMonikerOfRequestingControl.LastIndexOf("-") - 1));
            int iMeterKey = Converter.CastToInt(sMonikerMeterKey);
            // The asset key is the child applet's only argument, and no close callback is given,
            // so this window is not refreshed when the meter viewer closes.
            res += base.CallChildApplet("Welririx.AssetManagement.Storm.StormMeterInfoViewerApplet", null, new object[] { iMeterKey });
            return res;
        }

        /// <summary>
        /// Opens the modify-service child applet for the loaded service. When it closes,
        /// OnCloseServicePopup decides whether to close or refresh this window.
        /// </summary>
        public Result OnClickModifyService()
        {
            Result res = Result.Success;
            IAccountService objService = CompList.GetByID(m_COMPID_Service) as IAccountService;
            if (objService != null)
            {
                // Passes the service key from the loaded component rather than the state value, so
                // it reflects the last successful LoadByKey.
                res += base.CallChildApplet("Welririx.Billing.ModifyServiceApplet", new EventDelegate(OnCloseServicePopup), new object[] { objService.AccountServiceKey });
            }
            else
            {
                res = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service is null in OnClickModifyService().");
            }
            return res;
        }

        /// <summary>
        /// Same flow as OnClickModifyService but opens the remove-service applet, with the same
        /// close callback.
        /// </summary>
        public Result OnClickStopService()
        {
            Result res = Result.Success;
            IAccountService objService = CompList.GetByID(m_COMPID_Service) as IAccountService;
            if (objService != null)
            {
                res += base.CallChildApplet("Welririx.Billing.RemoveServiceApplet", new EventDelegate(OnCloseServicePopup), new object[] { objService.AccountServiceKey });
            }
            else
            {
                res = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service is null in OnClickStopService().");
            }
            return res;
        }

        /// <summary>
        /// Close callback for the modify and remove child applets. Only the first argument is used:
        /// it is always saved as the return value, "Close" also closes this window and passes that
        /// value on, and "Refresh" reloads the service and rebuilds the positions view. Any other
        /// value is only saved, and null or empty arguments do nothing.
        /// </summary>
        public Result OnCloseServicePopup(params object[] arrInfo)
        {
            Result res = Result.Success;
            if (arrInfo != null && arrInfo.Length > 0)
            {
                // Saved even for "Refresh", so a later OnClickColse still hands the child's result
                // back to this viewer's caller.
                this.SaveStateValue(m_STATE_Returnvalue, arrInfo[0]);
                // The argument is converted to a string before comparing, so a non-string argument
                // is matched by its string form; the comparison is case-sensitive.
                if (Converter.CastToString(arrInfo[0]).Equals("Close"))
                {
                    res += CloseModalView(true, new object[] { arrInfo[0] });
                }
                else if (Converter.CastToString(arrInfo[0]).Equals("Refresh"))
                {
                    // Reload from the database so that changes made by the child applet show up;
                    // the view is swapped only if the reload succeeded.
                    IAccountService objService = (IAccountService)CompList.GetByID(m_COMPID_Service);
                    if (objService != null)
                    {
                        res += objService.LoadByKey();
                        if (res.IsSuccess)
                        {
                            // Any expanded prior-meters position stays in state, so the refreshed
                            // view keeps that position expanded.
                            res += SwapView("uccServicePositions", base.PagePath + "/AccountServiceInfoViewerSwap.ascx");
                        }
                    }
                    else
                    {
                        res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service component is null in OnCloseStopService()");
                    }
                }
            }
            return res;
        }
        #endregion

        #region Service Room
        /// <summary>
        /// Builds one position block and then its meters. Meter history for the position's address
        /// and position number decides whether a "View Prior Meters" link is shown, or, when this
        /// position is the expanded one, whether prior meters are listed. Detail rows go in column
        /// 1 with an increasing row index, and attribute bullets are added only for flags that are
        /// set. The block is added to the main area, followed by meter blocks from DisplayMeter. A
        /// null position is skipped with Success.
        /// </summary>
        private Result DisplayServicePositions(IAccountServicePosition objServicePosition, GroupArea gaMainServicePositions)
        {
            Result res = Result.Success;

            if (objServicePosition != null)
            {
                int iServicePositionKey = objServicePosition.AccountServicePositionKey;
                int iPosition = objServicePosition.Position;

                bool bCurrentMeterExists = NullDefault.BoolDefault;
                bool bMetersAll = NullDefault.BoolDefault;
                bool bShowAllViewCurrentMetersText = NullDefault.BoolDefault;

                // The position key is in the ID so that blocks for different positions get
                // distinct control IDs.
                GroupArea gaServicePosition = CreateGroupArea("gaServicePosition" + iServicePositionKey, "SERVICE POSITION", @"\Billing\32x32_ServicePosition.gif");

                // Next free row in the position block; each detail row below increments it once it
                // has been placed.
                Int32 intPositionRow = 0;

                // Historical storm meters for this address and position. A non-empty result is
                // what enables the "View Prior Meters" link, or the prior list when expanded.
                ILocationHistoryCollection objMeters = (ILocationHistoryCollection)this.NewComponent("Welririx.AssetManagement.LocationHistoryCollection", CurrentUser);

                if (objMeters != null)
                {
                    res += objMeters.GetHistoricalMeters(objServicePosition.Address.AddressKey, iPosition, (int)MtrPrimaryParameterID.StormMeter);

                    // If the history load fails, res fails and the whole block below is skipped,
                    // so nothing is shown for this position and the caller's loop stops.
                    if (res.IsSuccess && objMeters.Count > 0)
                    {
                        bMetersAll = true;
                    }
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "LocationHistoryCollection component is null in DisplayServicePositions");
                }
                if (res.IsSuccess)
                {
                    #region Check if Show all is clicked
                    object objViewedPositionKey = (this.GetStateValue(m_STATE_PriorMetersViewedServicePositionKey));

                    // The position counts as expanded only when the saved key equals this
                    // position's key, which makes at most one position expanded per render.
                    if (objViewedPositionKey != null && Converter.CastToInt(objViewedPositionKey) == iServicePositionKey)
                    {
                        bShowAllViewCurrentMetersText = true;
                    }
                    #endregion
                    
                    // The link is offered only when there is history to show and the position is
                    // not already expanded.
                    if (bMetersAll && !bShowAllViewCurrentMetersText)
                    {
                        #region View All Meters
                        // The ID suffix is the position key, which OnViewPriorMetersClick parses
                        // back out; the same key is also bound to the label.
                        Label lblViewPriorMeters = CreateLabel("lblViewPriorMeters" + iServicePositionKey, "View Prior Meters", "OnViewPriorMetersClick", Converter.CastToString(iServicePositionKey));
                        // Placed in column 4 of row 0, so it shares the first row with the address
                        // box in column 1.
                        gaServicePosition.PositionedControls.AddAtPosition(lblViewPriorMeters, 4, intPositionRow);
                        #endregion
                    }
                    string sAddress = NullDefault.StringDefault;
                    // Fills sAddress by reference; its result is added to res but is not checked
                    // before the address box is built.
                    res += objServicePosition.Address.AsString(ref sAddress);

                    #region Document Service Position Address
                    EditBox txtSelectPosition = CreateEditBox("ebServicePositionAddress" + iServicePositionKey, false, 120, "Address", 510, sAddress, "Service address", EditBox.TextFormats.String);
                    gaServicePosition.PositionedControls.AddAtPosition(txtSelectPosition, 1, intPositionRow);
                    intPositionRow++;
                    #endregion

                    #region Document Service Position
                    // The position number is passed as an int and formatted as an Integer, so it
                    // goes through Converter.CastToString in CreateEditBox.
                    EditBox txtServicePostion = CreateEditBox("ebServicePositionSerial" + iServicePositionKey, false, 120, "Position", 160, iPosition, "Position of service", EditBox.TextFormats.Integer);

                    gaServicePosition.PositionedControls.AddAtPosition(txtServicePostion, 1, intPositionRow);
                    intPositionRow++;
                    #endregion

                    #region Document Service Position Service Period
                    // Date boxes need a DateTime value, since CreateEditBox unboxes it for the
                    // Date format. A date equal to NullDefault.DateTimeDefault gives no text.
                    EditBox txtServiceFromDate = CreateEditBox("ebServicePeriodFrom" + iServicePositionKey, false, 120, "Service Period From", 220, objServicePosition.StartDateTime, "Service position start date", EditBox.TextFormats.Date);

                    gaServicePosition.PositionedControls.AddAtPosition(txtServiceFromDate, 1, intPositionRow);
                    intPositionRow++;

                    EditBox txtServiceToDate = CreateEditBox("ebServicePeriodTo" + iServicePositionKey, false, 120, "Service Period To", 220, objServicePosition.StopDateTime, "Service position stop date", EditBox.TextFormats.Date);

                    gaServicePosition.PositionedControls.AddAtPosition(txtServiceToDate, 1, intPositionRow);
                    intPositionRow++;
                    #endregion

                    #region Document Service Position Route Address
                    // Stays at the string default when no route address with a positive sequence
                    // is found.
                    string sSequence = NullDefault.StringDefault;

                    IRouteAddresses objRouteAddresses;
                    // Looks up route information by the same address key and position used for the
                    // meter lookups.
                    res += this.GetRouteAddressInfo(objServicePosition.Address.AddressKey, objServicePosition.Position, out objRouteAddresses);

                    // If the route lookup fails, this row, the attribute rows and the adding of
                    // the position block are all skipped, because they share the res.IsSuccess
                    // checks below.
                    if (res.IsSuccess)
                    {
                        if (objRouteAddresses != null && objRouteAddresses.SequenceNumber > 0)
                        {
                            // Combined as route ID, " - ", sequence number; for example route "R7"
                            // with sequence 15 gives "R7 - 15". A sequence of zero or less leaves
                            // the box at the string default.
                            sSequence = objRouteAddresses.Route.RouteId + " - " + Converter.CastToString(objRouteAddresses.SequenceNumber);
                        }
                        EditBox txtSequenceNumber = CreateEditBox("ebSequence" + iServicePositionKey, false, 120, "Route - Sequence", 310, sSequence, "Route code - Route sequence number", EditBox.TextFormats.String);

                        gaServicePosition.PositionedControls.AddAtPosition(txtSequenceNumber, 1, intPositionRow);
                        intPositionRow++;
                    }
                    #endregion

                    #region Service Position Attributes
                    // Each attribute below adds a bulleted text line only when its flag is true,
                    // so the row index grows only for flags that are set.
                    if (res.IsSuccess)
                    {
                        string sIsSubstractive;
                        TextTemplate txtTemplate;
                        if (objServicePosition.IsSubtractive)
                        {
                            sIsSubstractive = "Service Position is Subtractive";
                            // The ID passed here is prefixed again inside CreateTextTemplate, so
                            // the template itself gets the ID "tt" + this value.
                            txtTemplate = CreateTextTemplate("ttIsSubtractive" + iServicePositionKey, sIsSubstractive);
                            gaServicePosition.PositionedControls.AddAtPosition(txtTemplate, 1, intPositionRow);
                            intPositionRow++;
                        }

                        string sUseForDays;
                        TextTemplate txtUseForDays;
                        if (objServicePosition.UseForDaysBetweenReadings)
                        {
                            sUseForDays = "Service Position used for Days Between Readings Evaluation";
                            txtUseForDays = CreateTextTemplate("ttIsUseForDays" + iServicePositionKey, sUseForDays);
                            gaServicePosition.PositionedControls.AddAtPosition(txtUseForDays, 1, intPositionRow);
                            intPositionRow++;
                        }

                        string sAreReadingsIncluded;
                        TextTemplate txtIsIncluded;
                        if (objServicePosition.IncludeUsageHistoryInBillOutput)
                        {
                            sAreReadingsIncluded = "Readings are Included in Usage History";
                            txtIsIncluded = CreateTextTemplate("ttAreReadingsIncluded" + iServicePositionKey, sAreReadingsIncluded);
                            gaServicePosition.PositionedControls.AddAtPosition(txtIsIncluded, 1, intPositionRow);
                            intPositionRow++;
                        }

                        string sAreReadingsGraphable;
                        TextTemplate txtIsGraphable;
                        if (objServicePosition.IsGraphable)
                        {
                            sAreReadingsGraphable = "Readings are Included in Consumption Graph";
                            txtIsGraphable = CreateTextTemplate("ttAreReadingsGraphable" + iServicePositionKey, sAreReadingsGraphable);
                            gaServicePosition.PositionedControls.AddAtPosition(txtIsGraphable, 1, intPositionRow);
                            intPositionRow++;
                        }

                        string sAreReadingsHiddenOnBill;
                        TextTemplate txtHideReadingsOnBill;
                        if (objServicePosition.HideReadingsOnBill)
                        {
                            sAreReadingsHiddenOnBill = "Readings are not shown on Bill";
                            txtHideReadingsOnBill = CreateTextTemplate("ttHideReadings" + iServicePositionKey, sAreReadingsHiddenOnBill);
                            gaServicePosition.PositionedControls.AddAtPosition(txtHideReadingsOnBill, 1, intPositionRow);
                            intPositionRow++;
                        }
                    #endregion
                        // The block is added to the main area only now, after all its rows exist;
                        // the meter and reading blocks added later follow it as separate rows of
                        // the same main area.
                        gaMainServicePositions.PositionedControls.AddControlRow(gaServicePosition); 

                        #region Document Current Meter
                        // Separate lookup for the meter currently installed at this address and
                        // position.
                        ILocationHistory objCurrentMeter = (ILocationHistory)this.NewComponent("Welririx.AssetManagement.LocationHistory", CurrentUser);

                        if (objCurrentMeter != null)
                        {
                            res += objCurrentMeter.GetCurrentAsset(objServicePosition.Address.AddressKey, iPosition, (int)MtrPrimaryParameterID.StormMeter);

                            // A positive location key is what marks a current meter as present; a
                            // successful load with no positive key means there is none.
                            if (res.IsSuccess && objCurrentMeter.LocationKey > 0)
                            {
                                bCurrentMeterExists = true;
                            }
                        }
                        else
                        {
                            res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "LocationHistory component is null in DisplayServicePositions");
                        }

                        if (res.IsSuccess)
                        {
                            // Expanded mode lists the current meter, if any, as "CURRENT",
                            // followed by every meter from the history.
                            if (bShowAllViewCurrentMetersText)
                            {
                                ////current meter
                                if (bCurrentMeterExists)
                                {
                                    res += DisplayMeter(iServicePositionKey, objCurrentMeter.Asset.AssetKey, gaMainServicePositions, "CURRENT", objCurrentMeter.InstalledDate, objCurrentMeter.RemovedDate);
                                }

                                ////replaced meters
                                if (bMetersAll)
                                {
                                    // Tracks whether the "STOPPED" label has been used, so that at
                                    // most one history meter gets it.
                                    bool bIsDisplayedFirstStopped = false;

                                    foreach (ILocationHistory objReplacedMeter in objMeters)
                                    {
                                        // With no current meter, the first history meter in
                                        // collection order is labelled "STOPPED" and the rest
                                        // "EXCHANGED". With a current meter, all history meters
                                        // are "EXCHANGED". For example, no current meter and three
                                        // history entries give STOPPED, EXCHANGED, EXCHANGED.
                                        if (!bCurrentMeterExists && !bIsDisplayedFirstStopped)
                                        {
                                            res += DisplayMeter(iServicePositionKey, objReplacedMeter.Asset.AssetKey, gaMainServicePositions, "STOPPED", objReplacedMeter.InstalledDate, objReplacedMeter.RemovedDate);
                                            bIsDisplayedFirstStopped = true;
                                        }
                                        else
                                        {
                                            res += DisplayMeter(iServicePositionKey, objReplacedMeter.Asset.AssetKey, gaMainServicePositions, "EXCHANGED", objReplacedMeter.InstalledDate, objReplacedMeter.RemovedDate);
                                        }
                                        // Stops at the first meter that fails, so the meters after
                                        // it are not shown.
                                        if (!res.IsSuccess)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                /// most recent
                                if (bCurrentMeterExists)
                                {
                                    // Collapsed mode shows only the current meter, with no suffix
                                    // in its title. When there is no current meter, the position
                                    // shows no meter at all.
                                    res += DisplayMeter(iServicePositionKey, objCurrentMeter.Asset.AssetKey, gaMainServicePositions, NullDefault.StringDefault, objCurrentMeter.InstalledDate, objCurrentMeter.RemovedDate);
                                }
                            }
                        }
                        #endregion
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Loads one storm meter by asset key and, if data was found, adds a meter block to the
        /// main area followed by that meter's readings block. The installed and removed dates come
        /// from the location history entry, while the meter's own installation date comes from the
        /// meter record. A meter that loads with no data adds nothing.
        /// </summary>
        private Result DisplayMeter(int iServicePositionKey, int iAssetKey, GroupArea gaMainServicePositions, string sMeterType, DateTime dtInstalledDate, DateTime dtRemovedDate)
        {
            Result res = Result.Success;
            // Incremented before any ID is built, so this meter's controls do not reuse the IDs of
            // a previous meter.
            m_iUniqueNumber++;

            IStormMeter objMeter = (IStormMeter)this.NewComponent("Welririx.AssetManagement.Storm.StormMeter", CurrentUser);

            if (objMeter != null)
            {

                objMeter.AssetKey = iAssetKey;

                res += objMeter.LoadByKey();

                // No-data results are skipped here, so the readings lookup below runs only for
                // meters that actually loaded.
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    // An untitled outer area that holds the titled meter area at column 1, row 0.
                    GroupArea gaMeterMain = CreateGroupArea("gaMainMeter" + m_iUniqueNumber, NullDefault.StringDefault, NullDefault.StringDefault);

                    GroupArea gaMeter = new GroupArea();
                    string strTitle = "STORM METER";
                    // A null or empty type leaves the title as "STORM METER"; otherwise it
                    // becomes, for example, "STORM METER - CURRENT".
                    if (sMeterType != null && sMeterType.Length > 0)
                    {
                        strTitle = strTitle + " - " + sMeterType;
                    }
                    gaMeter = CreateGroupArea("gaMeter" + m_iUniqueNumber, strTitle, @"\Billing\32x32_Meters.gif");

                    #region Document Meter's information
                    // The "-" + asset key suffix is what OnClickMeterID parses; the suffix must
                    // stay last in this ID.
                    EditBox txtID = CreateEditBox("ebMeterID" + m_iUniqueNumber + "-" + iAssetKey, false, 110, "Meter ID", 200, objMeter.ID, "Unique identifier for meter", EditBox.TextFormats.String);
                    gaMeter.PositionedControls.AddAtPosition(txtID, 1, 0);
                    // Clicking this box calls OnClickMeterID.
                    txtID.InfoViewer = "OnClickMeterID";

                    EditBox txtType = CreateEditBox("ebMeterType" + m_iUniqueNumber, false, 110, "Meter Type", 200, objMeter.UnitType.Code, "Specific type of meter", EditBox.TextFormats.String);
                    gaMeter.PositionedControls.AddAtPosition(txtType, 1, 1);

                    // The description boxes use a zero label offset and no label, so they sit
                    // directly beside the code boxes in column 2 of the same row.
                    EditBox txtTypeDescription = CreateEditBox("ebMeterTypeDescription" + m_iUniqueNumber, false, 0, NullDefault.StringDefault, 272, objMeter.UnitType.Description, "Description of meter", EditBox.TextFormats.String);
                    gaMeter.PositionedControls.AddAtPosition(txtTypeDescription, 2, 1);

                    EditBox txtServiceFrom = CreateEditBox("ebServiceFrom" + m_iUniqueNumber, false, 110, "Service From", 200, dtInstalledDate, "Added date", EditBox.TextFormats.Date);
                    gaMeter.PositionedControls.AddAtPosition(txtServiceFrom, 1, 2);

                    EditBox txtServiceTo = CreateEditBox("ebServiceTo" + m_iUniqueNumber, false, 20, "To", 120, dtRemovedDate, "Date the entry is no longer valid", EditBox.TextFormats.Date);
                    gaMeter.PositionedControls.AddAtPosition(txtServiceTo, 2, 2);

                    EditBox txtInstalled = CreateEditBox("ebMeterInstalled" + m_iUniqueNumber, false, 110, "Installed", 200, objMeter.InstalledDate, "Installation date of asset", EditBox.TextFormats.Date);
                    gaMeter.PositionedControls.AddAtPosition(txtInstalled, 1, 3);

                    EditBox txtServiceStausName = CreateEditBox("ebMeterServiceStatus" + m_iUniqueNumber, false, 110, "Service Status", 200, objMeter.ServiceStatus.Code, "Operational state of asset", EditBox.TextFormats.String);
                    gaMeter.PositionedControls.AddAtPosition(txtServiceStausName, 1, 4);

                    EditBox txtServiceStatusDescription = CreateEditBox("ebMeterServiceStatusDescription" + m_iUniqueNumber, false, 0, NullDefault.StringDefault, 272, objMeter.ServiceStatus.Description, "Service status description", EditBox.TextFormats.String);
                    gaMeter.PositionedControls.AddAtPosition(txtServiceStatusDescription, 2, 4);

                    // Built with the Number format, so its text comes from Converter.CastToString,
                    // and then the format is switched to Integer for display.
                    EditBox txtAvgMonthlyUsage = CreateEditBox("ebMeterAvgMonthlyUsage" + m_iUniqueNumber, false, 110, "Avg Monthly Usage", 200, objMeter.AverageMonthlyUsage, "Average monthly usage", EditBox.TextFormats.Number);
                    txtAvgMonthlyUsage.FormatType = EditBox.TextFormats.Integer;
                    gaMeter.PositionedControls.AddAtPosition(txtAvgMonthlyUsage, 1, 5);
                    #endregion

                    // The wrapped meter area becomes a new row of the main area, which places it
                    // after the position block and after any earlier meters.
                    gaMeterMain.PositionedControls.AddAtPosition(gaMeter, 1, 0);
                    gaMainServicePositions.PositionedControls.AddControlRow(gaMeterMain);

                    // The readings are filtered by both asset and service position, so the same
                    // meter under another position shows its own bill links.
                    res += this.DisplayMeterReadings(iServicePositionKey, iAssetKey, gaMainServicePositions);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "StormMeter component is null in DisplayMeter");
            }
            return res;
        }

        /// <summary>
        /// Builds a reading grid for one meter. It loads the meter's current readings, looks up for
        /// each reading the tracked-reading record for this service position to find its bill, and
        /// fills a DataTable. It then builds a read-only grid whose column IDs match the table's
        /// and adds it as a row of the main area.
        /// </summary>
        private Result DisplayMeterReadings(int iServicePositionKey, int iAssetKey, GroupArea gaMainServicePositions)
        {
            Result res = Result.Success;
            // Incremented once and then used unchanged for every table column, grid column and
            // area ID below; the table and grid column names must share this exact suffix for
            // AddData to line up.
            m_iUniqueNumber++;
            DataTable dataTable = new DataTable();

            IMeterReadingCollection objMeterReadingCollection = (IMeterReadingCollection)this.NewComponent("Welririx.AssetManagement.Storm.MeterReadingCollection", CurrentUser);

            if (objMeterReadingCollection != null)
            {
                // Readings that the collection returns for this asset; their order does not matter
                // because the grid sorts by date.
                res += objMeterReadingCollection.GetCurrentMeterReadings(iAssetKey);

                if (res.IsSuccess)
                {
                    // One collection object reused for every reading; it is cleared and reloaded
                    // on each pass.
                    IStormTrackedReadingCollection objStormTrackedCollection = (IStormTrackedReadingCollection)this.NewComponent("Welririx.Billing.StormTrackedReadingCollection", CurrentUser);

                    if (objStormTrackedCollection != null)
                    {
                        #region Document MeterReadings
                        #region Create Data Columns
                        // The order of these columns must match the order of values in the row
                        // array added at the end of the loop.
                        dataTable.Columns.Add(new DataColumn("gcBillKey" + m_iUniqueNumber, typeof(int)));
                        dataTable.Columns.Add(new DataColumn("gcBill" + m_iUniqueNumber, typeof(string)));
                        dataTable.Columns.Add(new DataColumn("gcReadingDate" + m_iUniqueNumber, typeof(DateTime)));
                        dataTable.Columns.Add(new DataColumn("gcReading" + m_iUniqueNumber, typeof(double)));
                        dataTable.Columns.Add(new DataColumn("gcUsage" + m_iUniqueNumber, typeof(double)));
                        dataTable.Columns.Add(new DataColumn("gcBillableUsage" + m_iUniqueNumber, typeof(double)));

                        dataTable.Columns.Add(new DataColumn("gcReason" + m_iUniqueNumber, typeof(string)));
                        dataTable.Columns.Add(new DataColumn("gcReadingKey" + m_iUniqueNumber, typeof(int)));
                        #endregion

                        #region Fill Data Columns with Information
                        foreach (IMeterReading objReading in objMeterReadingCollection)
                        {
                            Int32 intBillKey = NullDefault.IntDefault;
                            string strBill = NullDefault.StringDefault;

                            // Without this Clear, records loaded for the previous reading could
                            // stay in the collection and be taken as this reading's bill.
                            res += objStormTrackedCollection.Clear();

                            DBOperativeCollection dopCollection = new DBOperativeCollection();

                            // The two filters together select tracked records for this reading and
                            // this service position.
                            dopCollection.Add(new IDOperativeByCommonID("Billing", "StormTrackedReading.MeterReading", ComparisonOperator.Equals,
                                objReading.ReadingKey));

                            dopCollection.Add(new IDOperativeByCommonID("Billing", "StormTrackedReading.AccountServicePosition.AccountServicePositionKey", ComparisonOperator.Equals,
                                iServicePositionKey));

                            res += objStormTrackedCollection.Load(dopCollection);

                            // A failed load stops the loop; the rows already added stay in the
                            // table, but the failed result prevents the grid from being built.
                            if (!res.IsSuccess)
                            {
                                break;
                            }
                            else
                            {
                                if (objStormTrackedCollection.Count > 0)
                                {
                                    // Only the first matching tracked record is used to pick the
                                    // bill.
                                    intBillKey = ((IStormTrackedReading)objStormTrackedCollection[0]).Bill.BillKey;

                                    // Only bill keys greater than 1 are shown as a bill number;
                                    // otherwise the bill text stays at the string default while
                                    // the key is still stored in the hidden column.
                                    if (intBillKey > 1)
                                    {
                                        strBill = Converter.CastToString(intBillKey);
                                    }
                                }
                            }
                            // A row is added for every reading reached by the loop, whether or not
                            // a bill was found.
                            dataTable.Rows.Add(new object[] { intBillKey, strBill, objReading.ReadingDateTime, objReading.Reading, objReading.Usage, objReading.BillableUsage, objReading.Reason.Code, objReading.ReadingKey });
                        }
                        #endregion
                        #endregion
                    }
                    else
                    {
                        res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "StormTrackedReading component is null in DisplayMeterReading");
                    }
                    #region Document Meter Information
                    // Not reached as success when the tracked-reading component was missing or a
                    // load failed, so no grid is added in those cases.
                    if (res.IsSuccess)
                    {
                        #region Display Information
                        GroupArea gaMeterReadingMain = CreateGroupArea("gaMainMeterReading" + m_iUniqueNumber, NullDefault.StringDefault, NullDefault.StringDefault);

                        GroupArea gaMeterReading = CreateGroupArea("gaMeterReading" + m_iUniqueNumber, "READINGS", @"\Billing\32x32_Account.gif");

                        // Read-only grid keyed by reading key, sorted by reading date with newest
                        // first because SortAscending is false.
                        Grid grdMeterReading = new Grid();
                        grdMeterReading.FollowsRightEdge = true;
                        grdMeterReading.ID = "gdMeterReading" + m_iUniqueNumber;
                        grdMeterReading.CanAdd = false;
                        grdMeterReading.CanEdit = false;
                        grdMeterReading.CanDelete = false;
                        grdMeterReading.KeyColumn = "gcReadingKey" + m_iUniqueNumber;
                        grdMeterReading.SortAscending = false;
                        grdMeterReading.SortColumn = "gcReadingDate" + m_iUniqueNumber;

                        GridColumn gcBillKey = new GridColumn("gcBillKey" + m_iUniqueNumber, "BillKey");
                        gcBillKey.Format = EditBox.TextFormats.Integer;
                        gcBillKey.HideAlways = true;
                        grdMeterReading.Columns.Add(gcBillKey);

                        // The bill number zooms to the bill viewer, using the hidden bill key
                        // column as the value it opens.
                        GridColumn gcBill = new GridColumn("gcBill" + m_iUniqueNumber, "Bill #");
                        gcBill.Format = EditBox.TextFormats.Integer;
                        gcBill.Zoom = "Welririx.Billing.BillInfoViewerApplet";
                        gcBill.ZoomColumn = "gcBillKey" + m_iUniqueNumber;
                        grdMeterReading.Columns.Add(gcBill);

                        GridColumn gcReadingDate = new GridColumn("gcReadingDate" + m_iUniqueNumber, "Reading Date");
                        gcReadingDate.Format = EditBox.TextFormats.Date;
                        grdMeterReading.Columns.Add(gcReadingDate);

                        GridColumn gcReading = new GridColumn("gcReading" + m_iUniqueNumber, "Reading");
                        gcReading.Format = EditBox.TextFormats.Integer;
                        grdMeterReading.Columns.Add(gcReading);

                        GridColumn gcUsage = new GridColumn("gcUsage" + m_iUniqueNumber, "Usage");
                        gcUsage.Format = EditBox.TextFormats.Integer;
                        grdMeterReading.Columns.Add(gcUsage);

                        GridColumn gcBillableUsage = new GridColumn("gcBillableUsage" + m_iUniqueNumber, "Billable Usage");
                        gcBillableUsage.Format = EditBox.TextFormats.Integer;
                        grdMeterReading.Columns.Add(gcBillableUsage);

                        GridColumn gcReason = new GridColumn("gcReason" + m_iUniqueNumber, "Reason");
                        grdMeterReading.Columns.Add(gcReason);

                        GridColumn gcReadingKey = new GridColumn("gcReadingKey" + m_iUniqueNumber, "Reading Key");
                        gcReadingKey.Format = EditBox.TextFormats.Integer;
                        gcReadingKey.HideAlways = true;
                        grdMeterReading.Columns.Add(gcReadingKey);
                        #endregion

                        // Nested like the meter block: grid inside a titled area, that area at
                        // column 2 of an untitled area, which becomes a new row of the main area
                        // after the meter block.
                        gaMeterReading.PositionedControls.AddAtPosition(grdMeterReading, 1, 0);
                        gaMeterReadingMain.PositionedControls.AddAtPosition(gaMeterReading, 2, 0);
                        gaMainServicePositions.PositionedControls.AddControlRow(gaMeterReadingMain);

                        if (res.IsSuccess)
                        {
                            // Data is added after the grid has been placed in the area tree; the
                            // column names in dataTable must match the grid column IDs.
                            res += grdMeterReading.AddData(dataTable);
                        }
                    }
                    #endregion
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "MeterReadingCollection component is null in DisplayMeterReading");
            }
            return res;
        }
        #endregion

        #region Create Compnents

        /// <summary>
        /// Builds a disabled-or-enabled labelled box and formats its value as text. For the Date
        /// format the value must be a boxed DateTime, or the unboxing cast throws
        /// InvalidCastException. For every other format the value is converted with
        /// Converter.CastToString.
        /// </summary>
        private EditBox CreateEditBox(string sID, bool bIsEnabled, int iLabelOffSet, string sLabelText, int iWidth, object oTextValue, string sLabelTip, EditBox.TextFormats ebFormat)
        {
            EditBox ebItem = new EditBox();
            ebItem.ID = sID;
            ebItem.Enabled = bIsEnabled;
            ebItem.LabelOffset = Unit.Pixel(iLabelOffSet);
            ebItem.LabelText = sLabelText;
            ebItem.Width = iWidth;
            ebItem.LabelTip = sLabelTip;
            ebItem.FormatType = ebFormat;
            string strTextValue = NullDefault.StringDefault;
            if (ebFormat == EditBox.TextFormats.Date)
            {
                DateTime dtTextValue = (DateTime)oTextValue;
                // A date equal to the DateTime null default leaves the text at the string default
                // instead of printing that sentinel date.
                if (dtTextValue != NullDefault.DateTimeDefault)
                {
                    // Uses the current culture's short date pattern.
                    strTextValue = dtTextValue.ToShortDateString();
                }
            }
            else
            {
                strTextValue = Converter.CastToString(oTextValue);
            }
            ebItem.Text = strTextValue;

            return ebItem;
        }

        /// <summary>
        /// Creates an area with the given ID, title and icon; callers pass the string default for
        /// untitled wrapper areas.
        /// </summary>
        private GroupArea CreateGroupArea(string sID, string Title, string IconUrl)
        {
            GroupArea gaGroupArea = new GroupArea();
            gaGroupArea.ID = sID;
            gaGroupArea.Title = Title;
            gaGroupArea.IconUrl = IconUrl;

            return gaGroupArea;
        }

        /// <summary>
        /// The label's InfoViewer names the handler method called when the label is clicked, and
        /// Bind carries the value bound to it. SetInnerHtml is turned on for the text.
        /// </summary>
        private Label CreateLabel(string sID, string sText, string sInfoViewer, string sBind)
        {
            Label objlbl = new Welririx.UI.Web.Controls.Label();
            objlbl.ID = sID;
            objlbl.Text = sText;
            objlbl.SetInnerHtml = true;
            objlbl.InfoViewer = sInfoViewer;
            objlbl.Bind = sBind;

            return objlbl;
        }

        /// <summary>
        /// Wraps a label in a 450-pixel text template that shows a bullet image before the label
        /// text.
        /// </summary>
        private TextTemplate CreateTextTemplate(string sID, string sText)
        {
            Label lblAttribute = CreateLabel(sID, sText, NullDefault.StringDefault, NullDefault.StringDefault);

            TextTemplate txtAttributeTemplate = new TextTemplate();
            // The template's ID is the label ID with "tt" in front, so the label and template IDs
            // differ.
            txtAttributeTemplate.ID = "tt" + sID;
            txtAttributeTemplate.Labels.Add(lblAttribute);
            // {0} is filled by the first label in Labels, which is the only one added here.
            txtAttributeTemplate.Template = "{img:BulletImage.gif}{0}";
            txtAttributeTemplate.Width = Unit.Pixel(450);

            return txtAttributeTemplate;
        }        
        #endregion

        #region Misc Functions
        private string ConvertDateToShortDateString(DateTime objDateTime)
        {
            string strDateTime = NullDefault.StringDefault;

            strDateTime = objDateTime.ToShortDateString();

            return strDateTime;
        }

        private Result DisplayMessage(string sMsgID)
        {
            Result res = Result.Success;
            string sMsgText = null;
            if (ServerApplication.Strings != null)
            {
                res += ServerApplication.Strings.LoadLocalString(ref sMsgText, this, sMsgID);
            }

            if (res.IsSuccess && sMsgText != null && sMsgText.Length > 0)
            {
                res += OpenMessageBox(sMsgText);
            }
            return res;
        }

        public struct ResultCodesApplet
        {
            public static long ComponentIsNull;

        }
        #endregion

        #region Get Components
        /// <summary>
        /// Loads the route address for one address key and position. The out value is the component
        /// itself, assigned before the load, so callers get an object even when no row matches and
        /// must check its fields, as DisplayServicePositions does with SequenceNumber.
        /// </summary>
        private Result GetRouteAddressInfo(int iAddressKey, int iPosition, out IRouteAddresses objRouteAddresses)
        {
            Result res = Result.Success;
            objRouteAddresses = (IRouteAddresses)this.NewComponent("Welririx.MeterManagement.Water.RouteAddresses", CurrentUser);

            if (objRouteAddresses != null)
            {
                DBOperativeCollection dops = new DBOperativeCollection();

                // Both conditions are added to one collection, so the load is filtered on address
                // key and position together.
                dops.Add(new IDOperativeByCommonID("MeterManagement.Water", "RouteAddresses.Address.AddressKey", ComparisonOperator.Equals, 
                    iAddressKey));

                dops.Add(new IDOperativeByCommonID("MeterManagement.Water", "RouteAddresses.Position", ComparisonOperator.Equals, 
                    iPosition));

                res += objRouteAddresses.Load(dops);
            }
            else
            {
                res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "RouteAddresses component is null in GetRouteAddressInfo");
            }
            return res;
        } 
        #endregion

        #region Create Component
        /// <summary>
        /// Second overload, used by the summary page: it sets moniker, bind path, popup button and
        /// label offset, but no text, so callers assign Text themselves after creating the box.
        /// </summary>
        private EditBox CreateEditBox(string p_sID, string p_sLabelText, string p_sLabelTip, string p_sMoniker, string p_sBind, EditBox.TextFormats p_eTextFormat, bool p_bHasPopup, bool p_bEnabled, int p_iWidth, int p_iLabelOffset)
        {
            EditBox eb = new EditBox();

            eb.LabelOffset = new Unit(160, UnitType.Pixel);
            eb.Width = new Unit(p_iWidth, UnitType.Pixel);
            eb.Enabled = p_bEnabled;
            eb.HasPopupButton = p_bHasPopup;
            eb.LabelOffset = p_iLabelOffset;
            eb.ID = p_sID;
            eb.LabelText = p_sLabelText;
            eb.LabelTip = p_sLabelTip;
            // The moniker names the component type and Bind gives the property path on it that the
            // box shows.
            eb.Moniker = p_sMoniker;
            eb.Bind = p_sBind;
            eb.FormatType = p_eTextFormat;

            return eb;
        } 
        #endregion

        #region RenderSummaryPage

        /// <summary>
        /// Fills the "gaMain" area with the service's code and description pairs, dates, status,
        /// class, area, any titled custom fields and, for fixed charges billed in advance, the
        /// frequency and last-billed dates. Pairs share a row (code in column 1, description in
        /// column 2) and iPosition advances once per row. A missing service or area returns Success
        /// with nothing rendered.
        /// </summary>
        private Result RenderServiceSummaryPage()
        {
            Result res = Result.Success;

            IAccountService objAccountService = CompList.GetByID(m_COMPID_Service) as IAccountService;

            if (objAccountService != null)
            {
                // Label offset for the left-hand boxes; the right-hand description boxes pass 0,
                // and the "To" date boxes pass 17.
                int LABEL_OFFSET = 95;
                int iPosition = 0;
                // The area ID goes through GetDecoratedName, so the decorated form of "gaMain" has
                // to match the page's control.
                GroupArea gaMainServices = FindControl(GetDecoratedName("gaMain")) as GroupArea;
                if (gaMainServices != null)
                {
                    #region Document Service
                    EditBox txtServiceName;
                    EditBox txtServiceDescription;
                    EditBox txtFromDate;
                    EditBox txtToDate;
                    EditBox txtServiceStatusName;
                    EditBox txtServiceStatusDescription;
                    EditBox txtServiceClassName;
                    EditBox txtServiceClassDescription;
                    EditBox txtServiceAreaName;
                    EditBox txtServiceAreaDescription;
                    EditBox txtServiceField1;
                    EditBox txtServiceField2;
                    EditBox txtServiceField3;
                    EditBox txtServiceFrequency;
                    EditBox txtServiceFrequencyDescription;
                    EditBox txtReadFromDate;
                    EditBox txtReadToDate;

                    // MaxLength is set on these boxes even though they are disabled, and Text is
                    // set from the loaded service because this overload sets none.
                    txtServiceName = this.CreateEditBox("ebServiceName", "Service", "Code for the service.", "Welririx.Billing.AccountService", "AccountService.ServiceOptions.ServiceDefinition.Service", EditBox.TextFormats.String, false, false, 200, LABEL_OFFSET);
                    txtServiceName.MaxLength = 8;
                    txtServiceName.Text = objAccountService.ServiceOptions.ServiceDefinition.Service;
                    gaMainServices.PositionedControls.AddAtPosition(txtServiceName, 1, iPosition);

                    txtServiceDescription = this.CreateEditBox("ebServiceDescription", "", "", "Welririx.Billing.AccountService", "AccountService.ServiceOptions.ServiceDefinition.Description", EditBox.TextFormats.String, false, false, 274, 0);
                    txtServiceDescription.MaxLength = 30;
                    txtServiceDescription.Text = objAccountService.ServiceOptions.ServiceDefinition.Description;
                    gaMainServices.PositionedControls.AddAtPosition(txtServiceDescription, 2, iPosition);
                    iPosition++;

                    txtFromDate = CreateEditBox("ebServiceFromDate", "Service From", "Date indicating the start of the service.", "Welririx.Billing.AccountService", "AccountService.StartDateTime", EditBox.TextFormats.Date, false, false, 200, LABEL_OFFSET);
                    txtFromDate.Required = false;
                    // Only the date part is shown, in the current culture's short date pattern.
                    txtFromDate.Text = objAccountService.StartDateTime.Date.ToShortDateString();
                    gaMainServices.PositionedControls.AddAtPosition(txtFromDate, 1, iPosition);

                    txtToDate = CreateEditBox("ebServiceToDate", "To", "Date  indicating the stop of the service.", "Welririx.Billing.AccountService", "AccountService.StopDateTime", EditBox.TextFormats.Date, false, false, 125, 17);

                    // DateTime.MinValue means no stop date, which leaves the "To" box without
                    // text.
                    if (objAccountService.StopDateTime != DateTime.MinValue)
                    {
                        txtToDate.Text = objAccountService.StopDateTime.Date.ToShortDateString();
                    }
                    gaMainServices.PositionedControls.AddAtPosition(txtToDate, 2, iPosition);
                    iPosition++;

                    txtServiceStatusName = CreateEditBox("ebServiceStatusName", "Service Status", "Code for the Service Status.", "Welririx.Billing.AccountService", "AccountService.Status.Code", EditBox.TextFormats.String, false, false, 200, LABEL_OFFSET);
                    txtServiceStatusName.MaxLength = 6;
                    txtServiceStatusName.Text = objAccountService.Status.Code;
                    // The rule names set here are strings only; no method with these names exists
                    // in this class.
                    txtServiceStatusName.OnTextChangedRule = "OnChangeServiceStatus";
                    gaMainServices.PositionedControls.AddAtPosition(txtServiceStatusName, 1, iPosition);

                    txtServiceStatusDescription = CreateEditBox("ebServiceStatusDescription", "", "", "Welririx.Billing.AccountService", "AccountService.Status.Description", EditBox.TextFormats.String, false, false, 274, 0);
                    txtServiceStatusDescription.MaxLength = 30;
                    txtServiceStatusDescription.Text = objAccountService.Status.Description;
                    gaMainServices.PositionedControls.AddAtPosition(txtServiceStatusDescription, 2, iPosition);
                    iPosition++;

                    txtServiceClassName = CreateEditBox("ebServiceClassName", "Service Class", "Code for the service class.", "Welririx.Billing.AccountService", "AccountService.ServiceClass1.Code", EditBox.TextFormats.String, false, false, 200, LABEL_OFFSET);
                    txtServiceClassName.MaxLength = 6;
                    txtServiceClassName.Text = objAccountService.ServiceClass1.Code;
                    txtServiceClassName.OnTextChangedRule = "OnChangeServiceClass";
                    gaMainServices.PositionedControls.AddAtPosition(txtServiceClassName, 1, iPosition);

                    txtServiceClassDescription = CreateEditBox("ebServiceClassDescription", "", "", "Welririx.Billing.AccountService", "AccountService.ServiceClass1.Description", EditBox.TextFormats.String, false, false, 274, 0);
                    txtServiceClassDescription.Text = objAccountService.ServiceClass1.Description;
                    txtServiceClassDescription.MaxLength = 30;
                    gaMainServices.PositionedControls.AddAtPosition(txtServiceClassDescription, 2, iPosition);
                    iPosition++;

                    txtServiceAreaName = CreateEditBox("ebServiceAreaName", "Service Area", "Code for the service area.", "Welririx.Billing.AccountService", "AccountService.Area.Code", EditBox.TextFormats.String, false, false, 200, LABEL_OFFSET);
                    txtServiceAreaName.OnTextChangedRule = "OnChangeServiceArea";
                    txtServiceAreaName.Text = objAccountService.Area.Code;
                    txtServiceAreaName.MaxLength = 10;
                    gaMainServices.PositionedControls.AddAtPosition(txtServiceAreaName, 1, iPosition);

                    txtServiceAreaDescription = CreateEditBox("ebServiceAreaDescription", "", "", "Welririx.Billing.AccountService", "AccountService.Area.Description", EditBox.TextFormats.String, false, false, 274, 0);
                    txtServiceAreaDescription.MaxLength = 30;
                    txtServiceAreaDescription.Text = objAccountService.Area.Description;
                    gaMainServices.PositionedControls.AddAtPosition(txtServiceAreaDescription, 2, iPosition);
                    iPosition++;

                    // A custom field is shown only when its title differs from the string default,
                    // and each one shown takes its own row. For example, with only fields 1 and 3
                    // titled, they take two consecutive rows.
                    if (objAccountService.ServiceOptions.ServiceField1.Title != NullDefault.StringDefault)
                    {
                        txtServiceField1 = CreateEditBox("ebCustomField1", objAccountService.ServiceOptions.ServiceField1.Title, "Service Custom Field", "Welririx.Billing.AccountService", "AccountService.ServiceField1Value", EditBox.TextFormats.Number, false, false, 200, LABEL_OFFSET);
                        // The value is written only when it is greater than the double null
                        // default; otherwise the box is left without text.
                        if (objAccountService.ServiceField1Value > NullDefault.DoubleDefault)
                        {
                            txtServiceField1.Text = objAccountService.ServiceField1Value.ToString();
                        }
                        txtServiceField1.MaxLength = 12;
                        txtServiceField1.RangeMinValid = "0";
                        txtServiceField1.DecimalPlaces = 2;
                        gaMainServices.PositionedControls.AddAtPosition(txtServiceField1, 1, iPosition);
                        iPosition++;
                    }
                    if (objAccountService.ServiceOptions.ServiceField2.Title != NullDefault.StringDefault)
                    {
                        txtServiceField2 = CreateEditBox("ebCustomField2", objAccountService.ServiceOptions.ServiceField2.Title, "Service Custom Field", "Welririx.Billing.AccountService", "AccountService.ServiceField2Value", EditBox.TextFormats.Number, false, false, 200, LABEL_OFFSET);
                        if (objAccountService.ServiceField2Value > NullDefault.DoubleDefault)
                        {
                            txtServiceField2.Text = objAccountService.ServiceField2Value.ToString();
                        }
                        txtServiceField2.MaxLength = 12;
                        txtServiceField2.RangeMinValid = "0";
                        txtServiceField2.DecimalPlaces = 2;
                        gaMainServices.PositionedControls.AddAtPosition(txtServiceField2, 1, iPosition);
                        iPosition++;
                    }
                    if (objAccountService.ServiceOptions.ServiceField3.Title != NullDefault.StringDefault)
                    {
                        txtServiceField3 = CreateEditBox("ebCustomField3", objAccountService.ServiceOptions.ServiceField3.Title, "Service Custom Field", "Welririx.Billing.AccountService", "AccountService.ServiceField3Value", EditBox.TextFormats.Number, false, false, 200, LABEL_OFFSET);
                        txtServiceField3.RangeMinValid = "0";
                        txtServiceField3.DecimalPlaces = 2;
                        txtServiceField3.MaxLength = 12;
                        if (objAccountService.ServiceField3Value > NullDefault.DoubleDefault)
                        {
                            txtServiceField3.Text = objAccountService.ServiceField3Value.ToString();
                        }
                        gaMainServices.PositionedControls.AddAtPosition(txtServiceField3, 1, iPosition);
                        iPosition++;
                    }

                    // The frequency and last-billed rows, and the prorated lines, appear only for
                    // services whose fixed charge is billed in advance.
                    if (objAccountService.ServiceOptions.IsFixedChargeInAdvance)
                    {
                        txtServiceFrequency = CreateEditBox("ebBillingFrequency", "Frequency", "Billing Frequency.",
                            NullDefault.StringDefault,
                            NullDefault.StringDefault,
                            EditBox.TextFormats.String, false, false, 200, LABEL_OFFSET);
                        // The frequency value is cast to char before being converted to text, so
                        // an enum value of 65 is shown as "A".
                        txtServiceFrequency.Text = Converter.CastToString((char)objAccountService.ServiceOptions.Frequency);
                        gaMainServices.PositionedControls.AddAtPosition(txtServiceFrequency, 1, iPosition);

                        txtServiceFrequencyDescription = CreateEditBox("ebBillingFrequencyDescription", "", "",
                            "Welririx.Billing.AccountService",
                            "AccountService.ServiceOptions.Frequency",
                            EditBox.TextFormats.String, false, false, 125, 0);
                        gaMainServices.PositionedControls.AddAtPosition(txtServiceFrequencyDescription, 2, iPosition);
                        iPosition++;

                        // The last-billed dates are shown only when the address service key is
                        // greater than 1.
                        if (objAccountService.AddressService.AddressServiceKey > 1)
                        {
                            txtReadFromDate = CreateEditBox("ebLastBilledFromDate", "Last Billed",
                                "Last Billed From Date.",
                                "Welririx.Billing.AccountService", "AccountService.AddressService.FixedChargeFromDate",
                                EditBox.TextFormats.Date, false, false, 200, LABEL_OFFSET);
                            gaMainServices.PositionedControls.AddAtPosition(txtReadFromDate, 1, iPosition);

                            txtReadToDate = CreateEditBox("ebLastBilledToDate", "To", "Last Billed To Date.", "Welririx.Billing.AccountService", "AccountService.AddressService.FixedChargeToDate", EditBox.TextFormats.Date, false, false, 125, 17);
                            gaMainServices.PositionedControls.AddAtPosition(txtReadToDate, 2, iPosition);
                            iPosition++;
                        }
                        if (objAccountService.ServiceOptions.IsProratedWhenServiceStarts || objAccountService.ServiceOptions.IsProratedWhenServiceStops)
                        {
                            // Prorated lines go in a separate area handled by the overload below,
                            // and only when at least one prorate flag is set.
                            res += this.RenderServiceSummaryPage(objAccountService);
                        }
                    }
                }
                #endregion
            }
            return res;
        }

        /// <summary>
        /// Adds one bullet line for each prorate flag that is set to the "gaProratedService" area:
        /// the start line at row 0 and the stop line at row 1. With only the stop flag set, row 0
        /// stays empty. A missing area returns Success with nothing added.
        /// </summary>
        private Result RenderServiceSummaryPage(IAccountService p_objAccountService)
        {
            Result res = Result.Success;
            // Looked up through GetDecoratedName, like "gaMain", rather than the plain control
            // name used for "gaServicePositions".
            GroupArea gaProratedService = FindControl(GetDecoratedName("gaProratedService")) as GroupArea;
            if (gaProratedService != null)
            {
                if (p_objAccountService.ServiceOptions.IsProratedWhenServiceStarts)
                {
                    TextTemplate txtProratedTemplateInitial = CreateTextTemplate("ttProratedServiceStart", "Annual Amount is Prorated When Service Starts");
                    gaProratedService.PositionedControls.AddAtPosition(txtProratedTemplateInitial, 1, 0);
                }
                if (p_objAccountService.ServiceOptions.IsProratedWhenServiceStops)
                {
                    TextTemplate txtProratedTemplateSubsequent = CreateTextTemplate("ttProratedServiceStop", "Annual Amount is Prorated When Service Stops");
                    gaProratedService.PositionedControls.AddAtPosition(txtProratedTemplateSubsequent, 1, 1);
                }
            }
            return res;
        } 

        #endregion
    }
}
