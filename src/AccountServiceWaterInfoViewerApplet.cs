/*
 * Shows one water account service in a modal info viewer page, together with its service
 * positions, their meters and the meters' current readings. InitView stores the service key in
 * state and opens the page. InitialLoad checks access, loads the account service component that
 * SetDefaultValues registered, and then swaps in the "uccServicePositions" control, whose
 * InitialLoad(string) renders the service summary and one block per position. Three state values
 * carry data across requests: the service key, the position whose prior meters were requested, and
 * the value a child popup returned. CleanUpStateSettings clears all three. Each step adds its
 * Result with +=, and most later steps run only while the running result is still a success.
 */
using System;
using System.Data;
using System.Web.UI;
using Welririx.AssetManagement;
using Welririx.AssetManagement.Water;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.MeterManagement;
using Welririx.MeterManagement.Water;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Unit = System.Web.UI.WebControls.Unit;
using UnitType = System.Web.UI.WebControls.UnitType;

namespace Welririx.Billing
{
	/// <summary>
	/// Info viewer applet for one account service. The service key passed to InitView reaches the
	/// page through state, and the click handlers open child applets or redraw the service-position
	/// area.
	/// </summary>
	public class AccountServiceWaterInfoViewerApplet : InfoViewerApplet
	{

		#region ResultCodesApplet

		/// <summary>
		/// Holds the result code that this class uses when a component lookup or creation returns
		/// null.
		/// </summary>
		public struct ResultCodesApplet
		{
			/// <summary>
			/// Every error Result this class creates for a null component uses this code, and only
			/// the message text tells them apart.
			/// </summary>
			public static long ComponentIsNull;
		}

		#endregion

		#region Consts

		/// <summary>
		/// ID under which SetDefaultValues registers the account service component in CompList;
		/// every handler that needs the service fetches it back with CompList.GetByID and this ID.
		/// </summary>
		private const string m_COMPID_Service = "AccountService";
		/// <summary>
		/// State key for the service position key whose prior-meters link was clicked last;
		/// DisplayServicePositions compares each position's key against it to decide whether to
		/// show that position's meter history.
		/// </summary>
		private const string m_STATE_PriorMetersViewedServicePositionKey = "ServicePositionKeyOfViewPriorMetersLinkClicked";
		/// <summary>
		/// State key for the account service key that InitView saves and InitialLoad reads back to
		/// load the service.
		/// </summary>
		private const string m_STATE_ServiceKey = "AccountServiceKey";
        /// <summary>
        /// State key for the first value a child popup returned through OnCloseServicePopup;
        /// OnClickColse hands it to the opener when this modal closes.
        /// </summary>
        private const string m_STATE_Returnvalue = "ReturnValue";

        #endregion

        /// <summary>
        /// Page opened as the modal window by InitView, built under the base applet's PagePath.
        /// </summary>
        protected override string PageUrl
        {
            get {
                return PagePath + "/AccountServiceInfoViewer.aspx";
			}
        }




        /// <summary>
        /// DisplayMeter and DisplayMeterReadings each increment this before building controls, so
        /// one meter uses two consecutive values. Starting from n, the first meter's controls end
        /// in n+1 and its readings grid and columns end in n+2; the next meter uses n+3 and n+4.
        /// The value can be negative, because GetHashCode can return any int.
        /// </summary>
        private int m_iUniqueNumber = DateTime.Now.GetHashCode();    // because the applet will create several screen meters and the controls
        // must be unique, the controls will be create with a unique number
        // this number is created based on the Date and will ensure the controls are unique

        #region Constructor

        /// <summary>
        /// This class is the event handler for the AccountServiceInfoViewerApplet
        /// This comple will infoview all service positions that are either current or have been stopped
        /// </summary>
        public AccountServiceWaterInfoViewerApplet()
        {
        }

        #endregion

        #region Overidden Methods

        /// <summary>
        /// The component is added only if the base defaults succeeded. Every later
        /// CompList.GetByID(m_COMPID_Service) depends on this registration, and without it they get
        /// null and report ComponentIsNull.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            // The base defaults must succeed before this applet adds its own component.
            Result cmdResult = base.SetDefaultValues();
            if (cmdResult.IsSuccess)
            {
                CompList.Add("Welririx.Billing.AccountService", m_COMPID_Service);
            }
            return cmdResult;
        }

        #endregion

		#region Overidden Methods

		/// <summary>
		/// Clears this applet's three state values as well as the base ones. Without this, a later
		/// opening could reuse an old service key, prior-meters selection or popup return value.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
            ClearStateValue(m_STATE_ServiceKey);
            ClearStateValue(m_STATE_PriorMetersViewedServicePositionKey);
            ClearStateValue(m_STATE_Returnvalue);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The key is saved before the window opens because the new page's InitialLoad reads it
		/// from state and receives no parameter. The result is success combined with whatever
		/// OpenModalWindow reports.
		/// </summary>
		public Result InitView(int iServiceKey)
		{
			Result cmdResult = Result.Success;

			// Must come before OpenModalWindow so the key is in state when the page loads.
			SaveStateValue(m_STATE_ServiceKey, iServiceKey);
			cmdResult += OpenModalWindow(PageUrl, 775, 696, "Account Services: InfoViewer");
			
			return cmdResult;
		}

		/// <summary>
		/// Get the account details.
		/// </summary>
		protected override Result InitialLoad()
		{
			// Without access to SERV_Services, nothing is loaded or swapped and the method still
			// returns success, which leaves an empty page.
			Result cmdResult = Result.Success;

            if (CurrentUser.HasAccess((int)WaterBillingProc.SERV_Services))
            {

                cmdResult += base.InitialLoad();
                if (cmdResult.IsSuccess)
                {
                    // This is a direct cast, so a registered component of another type would throw
                    // here rather than give null.
                    IAccountService objAccountService = (IAccountService)CompList.GetByID(m_COMPID_Service);

                    if (objAccountService != null)
                    {
                        // Reads back the key that InitView stored.
                        int iAccountServiceKey = Converter.CastToInt(GetStateValue(m_STATE_ServiceKey));
                        objAccountService.AccountServiceKey = iAccountServiceKey;

                        // Fills the component for that key; the swapped control renders from this
                        // loaded component.
                        cmdResult += objAccountService.LoadByKey();               // load account
                    }
                    else
                    {
                        // A missing component adds an error, and that error also prevents the swap
                        // below.
                        cmdResult += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service component is null in InitialLoad");
                    }

					// Load the service position part of the page
                	if (cmdResult.IsSuccess)
                	{
                		// The swap runs only after a successful load. It uses the same control
                		// name, "uccServicePositions", that InitialLoad(string) checks for before
                		// rendering positions.
                		cmdResult += SwapView("uccServicePositions", PagePath + "/AccountServiceInfoViewerSwap.ascx");
                	}
                }
            }

			return cmdResult;
		}

		/// <summary>
		/// Get the Account Service position details.
		/// </summary>
		protected override Result InitialLoad(string strSource)
		{
			// Handles only the "uccServicePositions" source; a null or different source returns
			// success with nothing rendered. It renders the summary first and then each position
			// in collection order. The loop stops at the first position that fails, so later
			// positions are left out.
			Result cmdResult = Result.Success;
			// The null check comes first, so a null source cannot throw on Equals.
			if (strSource != null && strSource.Equals("uccServicePositions"))
			{
				IAccountService objAccountService = (IAccountService) CompList.GetByID(m_COMPID_Service);
				if (objAccountService != null)
				{
					cmdResult += RenderServiceSummaryPage();

					// Every position, meter and readings block is appended as a new row of this
					// area, so the on-screen order follows the call order below.
					GroupArea gaMainServicePositions = (GroupArea) FindControl("gaServicePositions");

					foreach (IAccountServicePosition objServicePosition in objAccountService.AccountServicePositions)
					{
						// Each position appends its own block, and possibly meter and reading
						// blocks, to the shared main area.
						cmdResult += DisplayServicePositions(objServicePosition, gaMainServicePositions);
						if (!cmdResult.IsSuccess)
						{
							break;
						}
					}
				}
				else
				{
					cmdResult += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service component is null in InitialLoad");
				}
			}

			return cmdResult;
		}

		#endregion

		#region Public Callback Event Methods

		/// <summary>
		/// Method is performed when the close button on the page is clicked. The current page will be closed..
		/// </summary>
		public Result OnClickColse()
		{
			// If a child popup left a return value, it is passed to the opener as the single
			// element of the array; otherwise the modal closes with no value.
			Result res = Result.Success;
		    object objValue = GetStateValue(m_STATE_Returnvalue);
		    if (objValue != null)
		    {
                res += CloseModalView(true, new Object[] { objValue });
		    }
		    else
		    {
                res += CloseModalView(true);
		    }        

            // Cleared after closing so the same value is not handed back on a later close.
            ClearStateValue(m_STATE_Returnvalue);

			return res;
		}

		/// <summary>
		/// Method is called when the view prior meter link is clicked. It will toggle displays off of the linked service position key
		/// </summary>
		public Result OnViewPriorMetersClick()
		{
			// Finds the service position key encoded after "lblViewPriorMeters" in the clicked
			// control's ID and redraws the positions with that one expanded. Only one key is
			// stored, so each click replaces the earlier selection.
			Result res = Result.Success;

			string sMatch = "lblViewPriorMeters";
			int intIndex = NullDefault.IntDefault;
			// A match at index 0 fails the test below, so it is handled the same as no match.
			intIndex = VContext.SourceID.IndexOf(sMatch);

			// this is really ugly because I have to get the array index of the line where the text was clicked, it would
			// be nice if the infoview allowed for the actual item to be passed in the the delegate somehow
			if (intIndex > 0)
			{
				int intServicePositionKey = NullDefault.IntDefault;
				// Removes everything up to the end of the match. For "xlblViewPriorMeters42",
				// IndexOf gives 1, the match is 18 characters long, so 19 characters go and "42"
				// is left.
				string sNumSuffix = VContext.SourceID.Remove(0, intIndex + sMatch.Length);

				intServicePositionKey = Converter.CastToInt(sNumSuffix);

				// reload the meter data if the position is valid
				if (intServicePositionKey > 0)
				{
					ClearStateValue(m_STATE_PriorMetersViewedServicePositionKey);
					SaveStateValue(m_STATE_PriorMetersViewedServicePositionKey, intServicePositionKey);
					// Re-swapping reruns InitialLoad(string), which reads the saved key in
					// DisplayServicePositions for every position.
					res += SwapView("uccServicePositions", PagePath + "/AccountServiceInfoViewerSwap.ascx");
				}
			}
			return res;
		}

		#endregion

		#region Private Methods

		public Result OnClickMeterID(object[] arrInfo)
		{
			Result cmdResult = Result.Success;

			// Takes the source ID of the clicked meter ID box, which DisplayMeter names
			// "ebMeterID" + unique number + "-" + asset key.
			string sSource = VContext.SourceID;
			// Everything after the last hyphen is the asset key. For "ebMeterID-1234-77", which
			// has a negative unique number and so two hyphens, LastIndexOf still finds the hyphen
			// before "77".
			string sMatchkey = sSource.Substring(sSource.LastIndexOf("-") + 1, sSource.Length - sSource.LastIndexOf("-") - 1);
			int iKey = Converter.CastToInt(sMatchkey);

			// Opens the meter info viewer with no close callback, so nothing on this page changes
			// when it closes.
			cmdResult += CallChildApplet("Welririx.AssetManagement.Water.WaterMeterInfoViewerApplet", null, iKey);

			return cmdResult;
		}

        /// <summary>
        /// Opens the modify-service child for the loaded service key. OnCloseServicePopup handles
        /// its close, so a "Refresh" or "Close" reply reaches this page.
        /// </summary>
        public Result OnClickModifyService()
        {

            Result res = Result.Success;

            IAccountService objAccountService = CompList.GetByID(m_COMPID_Service) as IAccountService;

            if (objAccountService != null)
            {
                res += CallChildApplet("Welririx.Billing.ModifyServiceApplet", new EventDelegate(OnCloseServicePopup), objAccountService.AccountServiceKey);
            }
            else
            {
				// Assigns rather than adds, so the error replaces the initial success.
				res = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service is null in OnClickModifyService().");  
            }
            return res;
        }

        /// <summary>
        /// Same pattern as OnClickModifyService, but opens the remove-service child.
        /// </summary>
        public Result OnClickStopService()
        {

            Result res = Result.Success;

            IAccountService objAccountService = CompList.GetByID(m_COMPID_Service) as IAccountService;

            if (objAccountService != null)
            {
                res += CallChildApplet("Welririx.Billing.RemoveServiceApplet", new EventDelegate(OnCloseServicePopup), objAccountService.AccountServiceKey);
            }
            else
            {
                res = new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service is null in OnClickStopService().");
            }
            return res;
        }

        /// <summary>
        /// Callback for both service popups. A null or empty array does nothing and returns
        /// success. Otherwise the first value is kept in state for OnClickColse. "Close" also
        /// closes this modal and passes the value on. "Refresh" reloads the service and redraws the
        /// positions. Any other value is only stored.
        /// </summary>
        public Result OnCloseServicePopup(params object[] arrInfo)
        {
            Result res = Result.Success;

            if (arrInfo != null && arrInfo.Length > 0)
            {
                // Stored before the branches, so even a "Close" or "Refresh" value is kept in
                // state until it is cleared.
                SaveStateValue(m_STATE_Returnvalue, arrInfo[0]);
                
                // CastToString is used because the value arrives as an object from the child
                // applet.
                if (Converter.CastToString(arrInfo[0]).Equals("Close"))
                {
                    res += CloseModalView(true, arrInfo[0]);
                }
                else if (Converter.CastToString(arrInfo[0]).Equals("Refresh"))
                {
                    IAccountService objAccountService = (IAccountService) CompList.GetByID(m_COMPID_Service);

                    if (objAccountService != null)
                    {
                        // Reloads with the key already on the component, so changes made in the
                        // popup are picked up.
                        res += objAccountService.LoadByKey();               // load account
                        if (res.IsSuccess)
                        {
                            // The redraw runs only after a successful reload; otherwise the old
                            // rendering stays.
                            res += SwapView("uccServicePositions", PagePath + "/AccountServiceInfoViewerSwap.ascx");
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

		/// <summary>
		/// Display of a single Service Position. 
        ///  Displays both the current and stopped meters.
		/// </summary>
		private Result DisplayServicePositions(IAccountServicePosition objServicePosition, GroupArea gaMainServicePositions)
		{
			// Builds one position block in four steps: historical meters are fetched, the
			// position's fields and flag lines are added, the block is appended to the main area,
			// and then the meter blocks follow. When this position's prior-meters link is
			// selected, it shows the current meter as CURRENT and every historical meter as
			// EXCHANGED. If there is no current meter, the first historical meter is shown as
			// STOPPED instead. When the link is not selected, only the current meter is shown,
			// titled plainly. A null position returns success with nothing added.
			Result cmdResult = Result.Success;
			if (objServicePosition != null)
			{
				int iServicePositionKey = objServicePosition.AccountServicePositionKey;
				int iPosition = objServicePosition.Position;
				bool bIsCurrentMeterAttached = NullDefault.BoolDefault;
				bool bAreHistoricalMetersAttached = NullDefault.BoolDefault;
                bool bIsSelectedInPriorMetersLink = NullDefault.BoolDefault;


				GroupArea gaServicePositions = new GroupArea();
				// The ID includes the position key so that several positions on one page get
				// distinct IDs.
				gaServicePositions = CreateGroupArea("gaServicePosition" + iServicePositionKey, "SERVICE POSITION", "\\Billing\\32x32_ServicePosition.gif");

				// Each added control goes in column 1 at this row and then increments it, so
				// optional rows such as route or flags leave no gaps.
				int iServicePositionControlRowCnt = 0;

				// Retrieve the historical meters for a service position and set flag if a current meter is attached to the service position
				ILocationHistoryCollection objLocationHistoryCollection =
					(ILocationHistoryCollection) NewComponent("Welririx.AssetManagement.LocationHistoryCollection", CurrentUser);
				if (objLocationHistoryCollection != null)
				{
					// Historical water meters are looked up by the position's address key and
					// position number.
					cmdResult += objLocationHistoryCollection.GetHistoricalMeters(objServicePosition.Address.AddressKey, iPosition, (int) MtrPrimaryParameterID.WaterMeter);

					// Any entry counts; this flag only decides whether the history loop below
					// runs.
					if (cmdResult.IsSuccess && objLocationHistoryCollection.Count > 0)
					{
						bAreHistoricalMetersAttached = true;
					}
				}
				else
				{
					// A failure here stops every later step of this position, because each one
					// checks cmdResult first.
					cmdResult += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "LocationHistoryCollection component is null in DisplayServicePositions");
				}

				if (cmdResult.IsSuccess)
				{
                    // check if this position was clicked, to see if we will display past meter links
                    object oKey = GetStateValue(m_STATE_PriorMetersViewedServicePositionKey);
                    // The state value may be missing before any link has been clicked, so null is
                    // tested before conversion.
                    if (oKey != null && Converter.CastToInt(oKey) == iServicePositionKey)
                    {
                        bIsSelectedInPriorMetersLink = true;
                    }



                    string strAddress = NullDefault.StringDefault;
					// AsString fills strAddress through the ref parameter.
					cmdResult += objServicePosition.Address.AsString(ref strAddress);
					Welririx.UI.Web.Controls.EditBox ebSvcPosAddress = CreateEditBox("ebServicePositionAddress" + iServicePositionKey,
						false, 120, "Address", 510, strAddress, "Service address", EditBox.TextFormats.Default);
					gaServicePositions.PositionedControls.AddAtPosition(ebSvcPosAddress, 1, iServicePositionControlRowCnt);
					iServicePositionControlRowCnt++;

					UI.Web.Controls.EditBox ebSvcPosSerial = CreateEditBox("ebServicePositionSerial" + iServicePositionKey,
						false, 120, "Position", 160, objServicePosition.Position, "Position of service", EditBox.TextFormats.Integer);
					gaServicePositions.PositionedControls.AddAtPosition(ebSvcPosSerial, 1, iServicePositionControlRowCnt);
					iServicePositionControlRowCnt++;

					UI.Web.Controls.EditBox ebSvcPeriodFrom = CreateEditBox("ebServicePeriodFrom" + iServicePositionKey,
						false, 120, "Service Period From", 220, objServicePosition.StartDateTime, "Service position start date", EditBox.TextFormats.Date);
					gaServicePositions.PositionedControls.AddAtPosition(ebSvcPeriodFrom, 1, iServicePositionControlRowCnt);
					iServicePositionControlRowCnt++;

					UI.Web.Controls.EditBox ebSvcPeriodTo = CreateEditBox("ebServicePeriodTo" + iServicePositionKey,
						false, 120, "Service Period To", 220, objServicePosition.StopDateTime, "Service position stop date", EditBox.TextFormats.Date);
					gaServicePositions.PositionedControls.AddAtPosition(ebSvcPeriodTo, 1, iServicePositionControlRowCnt);
					iServicePositionControlRowCnt++;

					string strRouteSequence = NullDefault.StringDefault;
					IRouteAddresses objRouteAddresses;
					// objRouteAddresses may come back null if the component could not be created;
					// the check below handles that.
					cmdResult += GetRouteAddressInfo(objServicePosition.Address.AddressKey, objServicePosition.Position, out objRouteAddresses);
					if (cmdResult.IsSuccess)
					{
						// The box is filled only when a route address was loaded with a sequence
						// above zero. For example, route "R1" with sequence 15 gives "R1 - 15";
						// otherwise the box shows NullDefault.StringDefault.
						if (objRouteAddresses != null && objRouteAddresses.SequenceNumber > 0)
						{
							strRouteSequence = objRouteAddresses.Route.RouteId + " - " + Converter.CastToString(objRouteAddresses.SequenceNumber);
						}
						// The route box is added only when the lookup succeeded. A failed lookup
						// also skips all the flag lines and meters below.
						UI.Web.Controls.EditBox ebSequence = CreateEditBox("ebSequence" + iServicePositionKey,
							false, 120, "Route - Sequence", 310, strRouteSequence, "Route code - Route sequence number", EditBox.TextFormats.Default);
						gaServicePositions.PositionedControls.AddAtPosition(ebSequence, 1, iServicePositionControlRowCnt);
						iServicePositionControlRowCnt++;
					}
				}

				if (cmdResult.IsSuccess)
				{
				    string sTemp;
                    TextTemplate ttServicePositionLabel;
                    // Each true flag adds one bulleted line on its own row, so the block grows by
                    // one row per set flag.
                    if (objServicePosition.IsSubtractive)
					{
					    sTemp = "Service Position is Subtractive";
					    ttServicePositionLabel = CreateTextTemplate("ttIsSubtractive" + iServicePositionKey, sTemp);
					    gaServicePositions.PositionedControls.AddAtPosition(ttServicePositionLabel, 1, iServicePositionControlRowCnt);
                        iServicePositionControlRowCnt++;
					}
                    if (objServicePosition.UseForDaysBetweenReadings)
					{
					    sTemp = "Service Position used for Days Between Readings Evaluation";
					    ttServicePositionLabel = CreateTextTemplate("ttIsUseForDays" + iServicePositionKey, sTemp);
					    gaServicePositions.PositionedControls.AddAtPosition(ttServicePositionLabel, 1, iServicePositionControlRowCnt);
                        iServicePositionControlRowCnt++;
					}
                    if (objServicePosition.IncludeUsageHistoryInBillOutput)
					{
					    sTemp = "Readings are Included in Usage History";
					    ttServicePositionLabel = CreateTextTemplate("ttAreReadingsIncluded" + iServicePositionKey, sTemp);
					    gaServicePositions.PositionedControls.AddAtPosition(ttServicePositionLabel, 1, iServicePositionControlRowCnt);
                        iServicePositionControlRowCnt++;
					}
                    if (objServicePosition.IsGraphable)
					{
					    sTemp = "Readings are Included in Consumption Graph";
					    ttServicePositionLabel = CreateTextTemplate("ttAreReadingsGraphable" + iServicePositionKey, sTemp);
					    gaServicePositions.PositionedControls.AddAtPosition(ttServicePositionLabel, 1, iServicePositionControlRowCnt);
                        iServicePositionControlRowCnt++;
					}
                    if (objServicePosition.HideReadingsOnBill)
					{
					    sTemp = "Readings are not shown on Bill";
					    ttServicePositionLabel = CreateTextTemplate("ttHideReadings" + iServicePositionKey, sTemp);
					    gaServicePositions.PositionedControls.AddAtPosition(ttServicePositionLabel, 1, iServicePositionControlRowCnt);
						iServicePositionControlRowCnt++;
					}
					

					// The position block is added before its meters so the meters appear below it
					// in the main area.
					gaMainServicePositions.PositionedControls.AddControlRow(gaServicePositions);

					// Retrieve the current meter for a service position and set flag if a current meter is attached to the service position
					ILocationHistory objLocationHistory = (ILocationHistory) NewComponent("Welririx.AssetManagement.LocationHistory", CurrentUser);
					if (objLocationHistory != null)
					{
						// The current water meter is looked up by the same address key and
						// position used for the history.
						cmdResult += objLocationHistory.GetCurrentAsset(objServicePosition.Address.AddressKey, iPosition, (int) MtrPrimaryParameterID.WaterMeter);

						// A LocationKey above zero is what marks a current meter as attached.
						if (cmdResult.IsSuccess && objLocationHistory.LocationKey > 0)
						{
							bIsCurrentMeterAttached = true;
						}
					}
					else
					{
						cmdResult += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "LocationHistory component is null in DisplayServicePositions");
					}

					if (cmdResult.IsSuccess)
					{
						if (bIsSelectedInPriorMetersLink)
						{
							if (bIsCurrentMeterAttached)
							{
								// When the link is selected, the current meter is shown first and
								// marked CURRENT, ahead of the history.
								cmdResult += DisplayMeter(iServicePositionKey, objLocationHistory.Asset.AssetKey, gaMainServicePositions, "CURRENT", objLocationHistory.InstalledDate, objLocationHistory.RemovedDate);
							}

							if (bAreHistoricalMetersAttached)
							{
								bool bIsFirstMeterDisplayed = false;
								// The collection's order decides which meter becomes STOPPED: the
								// first one iterated, when no current meter exists. The rest
								// become EXCHANGED.
								foreach (ILocationHistory objMeter in objLocationHistoryCollection)
								{
									if (!bIsCurrentMeterAttached && !bIsFirstMeterDisplayed)
									{
										// Display most recent historical meter as 'stopped' if there were no current meters
										cmdResult += DisplayMeter(iServicePositionKey, objMeter.Asset.AssetKey, gaMainServicePositions, "STOPPED", objMeter.InstalledDate, objMeter.RemovedDate);
										bIsFirstMeterDisplayed = true;
									}
									else
									{
										cmdResult += DisplayMeter(iServicePositionKey, objMeter.Asset.AssetKey, gaMainServicePositions, "EXCHANGED", objMeter.InstalledDate, objMeter.RemovedDate);
									}

									// The first failing meter ends the loop, so later meters are
									// not shown.
									if (!cmdResult.IsSuccess)
									{
										break;
									}
								}
							}
						}
						else if (bIsCurrentMeterAttached)
						{
							// An unselected position shows only its current meter, titled "WATER
							// METER" with no suffix. A position without a current meter shows no
							// meter at all.
							cmdResult += DisplayMeter(iServicePositionKey, objLocationHistory.Asset.AssetKey, gaMainServicePositions, NullDefault.StringDefault, objLocationHistory.InstalledDate, objLocationHistory.RemovedDate);
						}
					}
				}
			}

			return cmdResult;
		}

        // display a single meter. To display more than one meter call repeatedly.
        private Result DisplayMeter(int iServicePositionKey, int iAssetKey, GroupArea gaMainServicePositions, string sMeterType, DateTime dtInstalledDate, DateTime dtRemovedDate)
        {
            // Loads the meter by asset key and builds its block: labels and codes go in column 1
            // and descriptions in column 2, over rows 0 to 5. The readings block follows right
            // after. If the load succeeds but finds no data, nothing is added and no readings are
            // fetched.
            Result res = Result.Success;

            // Gives this meter's controls a fresh suffix so that repeated calls on one page do not
            // clash.
            m_iUniqueNumber++;

            IWaterMeter objWaterMeter = (IWaterMeter) NewComponent("Welririx.AssetManagement.Water.WaterMeter", CurrentUser);
            if (objWaterMeter != null)
            {
                objWaterMeter.AssetKey = iAssetKey;
                res += objWaterMeter.LoadByKey();

                // confirm that the meter was found, these values may already be loaded
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    GroupArea gaMainMeter = CreateGroupArea("gaMainMeter" + m_iUniqueNumber, NullDefault.StringDefault, NullDefault.StringDefault);


                    GroupArea gaMeter = new GroupArea();
                    string strTitle = "WATER METER";
                    // For example, "CURRENT" gives the title "WATER METER - CURRENT", while an
                    // empty or null type leaves "WATER METER".
                    if (sMeterType != null && sMeterType.Length > 0)
                    {
                        strTitle += " - " + sMeterType;
                    }
                    gaMeter = CreateGroupArea("gaMeter" + m_iUniqueNumber, strTitle, "\\Billing\\32x32_Meters.gif");

                    // meter id is linked with the primary key in the infoviewer
                    EditBox ebMeterID = CreateEditBox("ebMeterID" + m_iUniqueNumber + "-" + iAssetKey, false, 110, "Meter ID", 200, objWaterMeter.ID, "Unique identifier for meter", EditBox.TextFormats.Default);
                    gaMeter.PositionedControls.AddAtPosition(ebMeterID, 1, 0);
                    ebMeterID.InfoViewer = "OnClickMeterID";

                    EditBox ebMeterType = CreateEditBox("ebMeterType" + m_iUniqueNumber, false, 110, "Meter Type", 200, objWaterMeter.UnitType.Code, "Specific type of meter", EditBox.TextFormats.Default);
                    gaMeter.PositionedControls.AddAtPosition(ebMeterType, 1, 1);
                    
                    EditBox ebMeterTypeDescription = CreateEditBox("ebMeterTypeDescription" + m_iUniqueNumber, false, 0, NullDefault.StringDefault, 272, objWaterMeter.UnitType.Description, "Description of meter", EditBox.TextFormats.Default);
                    gaMeter.PositionedControls.AddAtPosition(ebMeterTypeDescription, 2, 1);
                    
                    EditBox ebServiceFrom = CreateEditBox("ebServiceFrom" + m_iUniqueNumber, false, 110, "Service From", 200, dtInstalledDate, "Added date", EditBox.TextFormats.Date);
                    gaMeter.PositionedControls.AddAtPosition(ebServiceFrom, 1, 2);

                    EditBox ebMeterRemoved = CreateEditBox("ebServiceTo" + m_iUniqueNumber, false, 20, "To", 120, dtRemovedDate, "Date the entry is no longer valid", EditBox.TextFormats.Date);
                    gaMeter.PositionedControls.AddAtPosition(ebMeterRemoved, 2, 2);

                    EditBox ebMeterInstalled = CreateEditBox("ebMeterInstalled" + m_iUniqueNumber, false, 110, "Installed", 200, objWaterMeter.InstalledDate, "Installation date of asset", EditBox.TextFormats.Date);
                    gaMeter.PositionedControls.AddAtPosition(ebMeterInstalled, 1, 3);

                    EditBox ebMeterServiceStatus = CreateEditBox("ebMeterServiceStatus" + m_iUniqueNumber, false, 110, "Service Status", 200, objWaterMeter.ServiceStatus.Code, "Operational state of asset", EditBox.TextFormats.Default);
                    gaMeter.PositionedControls.AddAtPosition(ebMeterServiceStatus, 1, 4);
                    EditBox ebMeterServiceStatusDescription = CreateEditBox("ebMeterServiceStatusDescription" + m_iUniqueNumber, false, 0, NullDefault.StringDefault, 272, objWaterMeter.ServiceStatus.Description, "Service status description", EditBox.TextFormats.Default);
                    gaMeter.PositionedControls.AddAtPosition(ebMeterServiceStatusDescription, 2, 4);

					EditBox ebMeterAverageMonthlyUsage = CreateEditBox("ebMeterAvgMonthlyUsage" + m_iUniqueNumber, false, 110, "Avg Monthly Usage", 200, objWaterMeter.AverageMonthlyUsage, "Average monthly usage", EditBox.TextFormats.Double);
					// The box is created with the Double format, which converts the value through
					// CastToString, and then the format type is changed to Integer.
					ebMeterAverageMonthlyUsage.FormatType = EditBox.TextFormats.Integer;
					gaMeter.PositionedControls.AddAtPosition(ebMeterAverageMonthlyUsage, 1, 5);

					// The meter block goes into its wrapper before the wrapper is added as a row,
					// so it lands above the readings row added next.
					gaMainMeter.PositionedControls.AddAtPosition(gaMeter, 1, 0);
                    gaMainServicePositions.PositionedControls.AddControlRow(gaMainMeter);
                   	// The readings use the same position key, so only tracked readings for this
                   	// position get bill numbers.
                   	res += DisplayMeterReadings(iServicePositionKey, iAssetKey, gaMainServicePositions);
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "WaterMeter component is null in DisplayMeter");
            }
            return res;
        }


		#endregion

		#region Utilities/private functions

		// display the current readings associated to the meter
		private Result DisplayMeterReadings(int iServicePositionKey, int iAssetKey, GroupArea gaMainServicePositions)
		{
			// Builds a grid of the asset's current readings, with the bill each reading was
			// tracked to for this service position. The meter is loaded again to find out whether
			// it is complex. A complex meter shows compound usage values and a visible High
			// Reading column. The grid and its column names share one fresh suffix so that several
			// grids on the page do not clash.
			Result res = Result.Success;

			bool bIsItComplexMeter = false;
			// This second increment gives the readings controls a different suffix from the meter
			// block built just before.
			m_iUniqueNumber++;
            DataTable dt = new DataTable();

            IMeterReadingCollection objMeterReadingCollection = (IMeterReadingCollection)NewComponent("Welririx.AssetManagement.Water.MeterReadingCollection", CurrentUser);
            if (objMeterReadingCollection != null)
            {

				IWaterMeter objWaterMeter = (IWaterMeter) NewComponent("Welririx.AssetManagement.Water.WaterMeter", CurrentUser);
                if (objWaterMeter != null)
				{
					objWaterMeter.AssetKey = iAssetKey;
					res += objWaterMeter.LoadByKey();
					// Only a successful load with a Complex register configuration switches to
					// compound usage.
					if (res.IsSuccess && objWaterMeter.UnitType.Configuration.Equals(MeterRegisterConfig.Complex))
					{
						bIsItComplexMeter = true;
					}
                }
                else
                {
                    res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "WaterMeter component is null in DisplayMeterReading");
                }


                // get the current meter readings
                res += objMeterReadingCollection.GetCurrentMeterReadings(iAssetKey, true);
            	if (res.IsSuccess)
            	{
            		IWaterTrackedReadingCollection objWaterTrackedReadingCollection = 
            			(IWaterTrackedReadingCollection) NewComponent("Welririx.Billing.WaterTrackedReadingCollection", CurrentUser);
            		if (objWaterTrackedReadingCollection != null)
            		{
						// build DataTable
						dt.Columns.Add(new DataColumn("gcBillKey" + m_iUniqueNumber, typeof(int)));
						dt.Columns.Add(new DataColumn("gcBill" + m_iUniqueNumber, typeof (string)));
						dt.Columns.Add(new DataColumn("gcReadingDate" + m_iUniqueNumber, typeof (DateTime)));
						dt.Columns.Add(new DataColumn("gcHighReading" + m_iUniqueNumber, typeof (double)));
						dt.Columns.Add(new DataColumn("gcReading" + m_iUniqueNumber, typeof (double)));
						dt.Columns.Add(new DataColumn("gcUsage" + m_iUniqueNumber, typeof (double)));
						dt.Columns.Add(new DataColumn("gcBillableUsage" + m_iUniqueNumber, typeof (double)));
						dt.Columns.Add(new DataColumn("gcReason" + m_iUniqueNumber, typeof (string)));
						dt.Columns.Add(new DataColumn("gcReadingKey" + m_iUniqueNumber, typeof (int)));

						foreach (IMeterReading objMeterReading in objMeterReadingCollection)
						{
							int iBillKey = NullDefault.IntDefault;
							string strBill = NullDefault.StringDefault;

							// Cleared for each reading so the previous reading's tracked rows do
							// not carry into this lookup.
							res += objWaterTrackedReadingCollection.Clear();

							DBOperativeCollection dbQueryCollection = new DBOperativeCollection();
							// Both conditions must match: the reading key and this service
							// position's key.
							dbQueryCollection.Add(new IDOperativeByCommonID("Billing", "WaterTrackedReading.MeterReading", ComparisonOperator.Equal, objMeterReading.ReadingKey));
							dbQueryCollection.Add(new IDOperativeByCommonID("Billing", "WaterTrackedReading.AccountServicePosition.AccountServicePositionKey", ComparisonOperator.Equal, iServicePositionKey));

							res += objWaterTrackedReadingCollection.Load(dbQueryCollection);

							// On failure the loop stops. The rows added so far stay in the table,
							// but the grid is skipped because res is no longer a success.
							if (!res.IsSuccess)
							{
								break;
							}

							if (objWaterTrackedReadingCollection.Count > 0)
							{
								// Only the first tracked row is used. The bill number text appears
								// only for a key above 1, so a key of 1 gives an empty "Bill #"
								// while the hidden key column still holds 1.
								iBillKey = ((IWaterTrackedReading) objWaterTrackedReadingCollection[0]).Bill.BillKey;
								if (iBillKey > 1)
								{
									strBill = Converter.CastToString(iBillKey);
								}
							}


							dt.Rows.Add(new object[]{iBillKey,
														strBill,
														objMeterReading.ReadingDateTime,
														objMeterReading.HighReading,
														objMeterReading.Reading,
														bIsItComplexMeter ? objMeterReading.CompoundUsage : objMeterReading.Usage,
														bIsItComplexMeter ? objMeterReading.CompoundBillableUsage : objMeterReading.BillableUsage,
														objMeterReading.Reason.Code,
														objMeterReading.ReadingKey});
						}
            		}
            		else
            		{
            			res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "WaterTrackedReading component is null in DisplayMeterReading");
            		}
            	}
            }
            else
            {
                res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "MeterReadingCollection component is null in DisplayMeterReading");
            }

            // The grid is built only if every load above succeeded; otherwise no readings block is
            // added for this meter.
            if (res.IsSuccess)
            {
                  GroupArea gaMainMeterReading = CreateGroupArea("gaMainMeterReading" + m_iUniqueNumber, NullDefault.StringDefault, NullDefault.StringDefault);


                  GroupArea gaMeterReading = CreateGroupArea("gaMeterReading" + m_iUniqueNumber, "READINGS", "\\Billing\\32x32_Account.gif");

                  Grid grdMeterReadings = new Grid();
                  grdMeterReadings.FollowsRightEdge = true;
                  grdMeterReadings.ID = "gdMeterReading" + m_iUniqueNumber;
                  grdMeterReadings.CanAdd = false;
                  grdMeterReadings.CanEdit = false;
                  grdMeterReadings.CanDelete = false;
                  // Rows are keyed by reading key and sorted newest first by reading date.
                  grdMeterReadings.KeyColumn = "gcReadingKey" + m_iUniqueNumber;
                  grdMeterReadings.SortAscending = false;
                  grdMeterReadings.SortColumn = "gcReadingDate" + m_iUniqueNumber;

                  GridColumn gridColBillKey;
                  gridColBillKey = new GridColumn("gcBillKey" + m_iUniqueNumber, "BillKey");
                  gridColBillKey.Format = EditBox.TextFormats.Integer;
                  gridColBillKey.HideAlways = true;
                  grdMeterReadings.Columns.Add(gridColBillKey);

                  GridColumn gridColBill;
                  gridColBill = new GridColumn("gcBill" + m_iUniqueNumber, "Bill #");
                  gridColBill.Format = EditBox.TextFormats.Default;
                  // The "Bill #" column opens the bill info viewer, using the hidden bill key
                  // column as the key.
                  gridColBill.Zoom = "Welririx.Billing.BillInfoViewerApplet";
                  gridColBill.ZoomColumn = "gcBillKey" + m_iUniqueNumber;
                  grdMeterReadings.Columns.Add(gridColBill);

                  GridColumn gridColReadingDate;
                  gridColReadingDate = new GridColumn("gcReadingDate" + m_iUniqueNumber, "Reading Date");
                  gridColReadingDate.Format = EditBox.TextFormats.Date;;
                  grdMeterReadings.Columns.Add(gridColReadingDate);

                  GridColumn gridColHighReading;
                  gridColHighReading = new GridColumn("gcHighReading" + m_iUniqueNumber, "High Reading");
                  gridColHighReading.Format = EditBox.TextFormats.Integer;
					// The High Reading column is visible only for complex meters; the value is
					// still stored for every row.
					if (bIsItComplexMeter)
					{
						gridColHighReading.HideAlways = false;
					}
					else
					{
						gridColHighReading.HideAlways = true;
					}
                  grdMeterReadings.Columns.Add(gridColHighReading);

                  GridColumn gridColReading;
                  gridColReading = new GridColumn("gcReading" + m_iUniqueNumber, "Reading");
                  gridColReading.Format = EditBox.TextFormats.Integer;
                  grdMeterReadings.Columns.Add(gridColReading);

                  GridColumn gridColUsage;
                  gridColUsage = new GridColumn("gcUsage" + m_iUniqueNumber, "Usage");
                  gridColUsage.Format = EditBox.TextFormats.Integer;
                  grdMeterReadings.Columns.Add(gridColUsage);

                  GridColumn gridColBillableUsage;
                  gridColBillableUsage = new GridColumn("gcBillableUsage" + m_iUniqueNumber, "Billable Usage");
                  gridColBillableUsage.Format = EditBox.TextFormats.Integer;
                  grdMeterReadings.Columns.Add(gridColBillableUsage);

                  GridColumn gridColReason;
                  gridColReason = new GridColumn("gcReason" + m_iUniqueNumber, "Reason");
                  grdMeterReadings.Columns.Add(gridColReason);



                  GridColumn gridColReadingKey;
                  gridColReadingKey = new GridColumn("gcReadingKey" + m_iUniqueNumber, "Reading Key");
                  gridColReadingKey.Format = EditBox.TextFormats.Integer;
                  gridColReadingKey.HideAlways = true;
                  grdMeterReadings.Columns.Add(gridColReadingKey);

                  gaMeterReading.PositionedControls.AddAtPosition(grdMeterReadings, 1, 0);
                  gaMainMeterReading.PositionedControls.AddAtPosition(gaMeterReading, 2, 0);


                  
                  // Added as a new row of the main area, directly below the meter block that
                  // DisplayMeter just added.
                  gaMainServicePositions.PositionedControls.AddControlRow(gaMainMeterReading);

                  if (res.IsSuccess)
                  {
                      // Data is bound after all columns are defined; table and grid column names
                      // match through the shared suffix.
                      res += grdMeterReadings.AddData(dt);
                  }
            }

            return res;
        }
		#endregion


        // create an editbox and fill in some of the commonly changed values.
        private EditBox CreateEditBox(string sID, bool bIsEnabled, int iLabelOffSet, string sLabelText, int iWidth, object oTextValue, string sLabelTip, EditBox.TextFormats ebFormat)
        {
            // Builds a read-only style box whose text comes from oTextValue. For the Date format,
            // oTextValue must be a boxed DateTime; a null or any other type throws on the unboxing
            // cast. A date equal to NullDefault.DateTimeDefault leaves the box at
            // NullDefault.StringDefault; any other date is shown with ToShortDateString in the
            // current culture. Other formats go through Converter.CastToString. Width uses the
            // implicit int-to-pixel Unit conversion.
            EditBox objEditBox;
            objEditBox = new EditBox();
            objEditBox.ID = sID;
            objEditBox.Enabled = bIsEnabled;
            objEditBox.LabelOffset = Unit.Pixel(iLabelOffSet);
            objEditBox.LabelText = sLabelText;
            objEditBox.Width = iWidth;
            objEditBox.LabelTip = sLabelTip;
            objEditBox.FormatType = ebFormat;

            string strTextValue = NullDefault.StringDefault;
            if (ebFormat == EditBox.TextFormats.Date)
            {
                DateTime dt = (DateTime)oTextValue;
                if (dt != NullDefault.DateTimeDefault)
                {
                    strTextValue = dt.ToShortDateString();
                }
            }
            else
            {
                strTextValue = Converter.CastToString(oTextValue);
            }
            objEditBox.Text = strTextValue;
            return objEditBox;
        }

        // create a group area and fill in some of the commonly changed values.
        private GroupArea CreateGroupArea(string sID, string Title, string IconUrl)
        {
            // Builds a group area with the given ID, title and icon path; callers position it
            // themselves.
            GroupArea objGroupArea;
            objGroupArea = new GroupArea();
            objGroupArea.ID = sID;
            objGroupArea.Title = Title;
            objGroupArea.IconUrl = IconUrl;

            return objGroupArea;
        }

        // create a label and fill in some of the commonly changed values.
        private Label CreateLabel(string sID, string sText, string sInfoViewer, string sBind)
		{
			// Builds a label with the given ID, text, InfoViewer handler name and Bind path, with
			// SetInnerHtml set to true.
			Label objLabel;
			objLabel = new Label();
			objLabel.ID = sID;
            objLabel.Text = sText;
			objLabel.SetInnerHtml = true;
			objLabel.InfoViewer = sInfoViewer;
			objLabel.Bind = sBind;

			return objLabel;
		}

        // create a texttemplate and add a list
        private TextTemplate CreateTextTemplate(string sID, string sText)
        {
            // The template's ID is "tt" plus sID, so CreateTextTemplate("ttIsSubtractive5", ...)
            // makes the label "ttIsSubtractive5" and the template "ttttIsSubtractive5". The
            // template puts a bullet image before the label at {0}, at a fixed width of 450.
            Label objListItem = CreateLabel(sID, sText, NullDefault.StringDefault, NullDefault.StringDefault);

            TextTemplate objTextTemplate;
            objTextTemplate = new TextTemplate();
            objTextTemplate.ID = "tt" + sID;
			objTextTemplate.Labels.Add(objListItem);
            objTextTemplate.Template = "{img:BulletImage.gif}{0}";
	        objTextTemplate.Width = 450;

            return objTextTemplate;
        }

        /// <summary>
        /// Returns the date as ToShortDateString in the current culture. Unlike CreateEditBox, it
        /// does not blank a default date.
        /// </summary>
        private string ConvertDateToShortDateString(DateTime objDateTime)
        {
            string strDateTime = NullDefault.StringDefault;
            strDateTime = objDateTime.ToShortDateString();
  
            return strDateTime;
        }

        #region Display helper functions

        /// <summary>
        /// Shows a localized message by ID. If ServerApplication.Strings is null, or the loaded
        /// text is null or empty, no box opens and the result is just that of the load, if any.
        /// </summary>
        private Result DisplayMessage(string sMsgID)
        {
            Result res = Result.Success;
            string sMessage = null;
            if (ServerApplication.Strings != null)
            {
                res += ServerApplication.Strings.LoadLocalString(ref sMessage, this, sMsgID);
            }

            if (res.IsSuccess && sMessage != null && sMessage.Length > 0)
            {
                res += OpenMessageBox(sMessage);
            }
            return res;
        }
        #endregion






		#region Get Route info

		/// <summary>
		/// The out parameter is always assigned, to the created component or null. The component is
		/// loaded with two filters, address key and position, and the caller checks for null and
		/// for the sequence number.
		/// </summary>
		private Result GetRouteAddressInfo(int iAddressKey, int iPosition, out IRouteAddresses objRouteAddresses)
		{
			Result res = Result.Success;

			objRouteAddresses = (IRouteAddresses) NewComponent("Welririx.MeterManagement.Water.RouteAddresses", CurrentUser);
			if (objRouteAddresses != null)
			{
				DBOperativeCollection dbQueryCollection = new DBOperativeCollection();
				dbQueryCollection.Add(new IDOperativeByCommonID("MeterManagement.Water", "RouteAddresses.Address.AddressKey", ComparisonOperator.Equal, iAddressKey));
				dbQueryCollection.Add(new IDOperativeByCommonID("MeterManagement.Water", "RouteAddresses.Position", ComparisonOperator.Equal, iPosition));

				res += objRouteAddresses.Load(dbQueryCollection);
			}
			else
			{
				res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "RouteAddresses component is null in GetRouteAddressInfo");
			}

			return res;
		}
		#endregion

		#region Edit Box Creation

		/// <summary>
		/// Builds an edit box bound through a moniker and a bind path; callers set Text themselves.
		/// Two label offsets are assigned, 160 pixels first and then p_iLabelOffset through the
		/// implicit int-to-Unit conversion, and the later one is the value the box keeps.
		/// </summary>
		EditBox CreateEditBox(string p_sID, string p_sLabelText, string p_sLabelTip, string p_sMoniker, string p_sBind, EditBox.TextFormats p_eTextFormat, bool p_bHasPopup, bool p_bEnabled, int p_iWidth, int p_iLabelOffset)
		{
			EditBox edtcntEditBox = new EditBox();

			edtcntEditBox.LabelOffset = new Unit(160, UnitType.Pixel);
			edtcntEditBox.Width = new Unit(p_iWidth, UnitType.Pixel);
			edtcntEditBox.Enabled = p_bEnabled;
			edtcntEditBox.HasPopupButton = p_bHasPopup;
			edtcntEditBox.LabelOffset = p_iLabelOffset;
			edtcntEditBox.ID = p_sID;
			edtcntEditBox.LabelText = p_sLabelText;
			edtcntEditBox.LabelTip = p_sLabelTip;
			edtcntEditBox.Moniker = p_sMoniker;
			edtcntEditBox.Bind = p_sBind;
			edtcntEditBox.FormatType = p_eTextFormat;
			
			return edtcntEditBox;
		}

		#endregion



		#region Render

		/// <summary>
		/// Fills the main group area from the loaded service. Each row puts a code box in column 1
		/// and its description in column 2, covering service, dates, status, class and area. Custom
		/// fields follow only when their titles are set, and frequency and billing rows follow only
		/// when the fixed charge is billed in advance. If the component or gaMain is missing, the
		/// method returns success with nothing rendered.
		/// </summary>
		private Result RenderServiceSummaryPage()
		{
			Result     res = Result.Success;

			IAccountService objAccountService = CompList.GetByID(m_COMPID_Service) as IAccountService;

			if (objAccountService != null)
			{
				int LabelOffset = 95;
				int iPositionRow = 0;
				// The area is found by its decorated name; if it is not found, the whole summary
				// is skipped without an error.
				GroupArea gaMain = FindControl(GetDecoratedName("gaMain")) as GroupArea;
				if (gaMain != null)
				{
					#region Fields

					EditBox ebCtrlServiceName = CreateEditBox("ebServiceName",
						"Service",
						"Code for the service.",
						"Welririx.Billing.AccountService",
						"AccountService.ServiceOptions.ServiceDefinition.Service",
						EditBox.TextFormats.Default,
						false,
						false,
						200, LabelOffset);
					ebCtrlServiceName.MaxLength = 8;
					ebCtrlServiceName.Text = objAccountService.ServiceOptions.ServiceDefinition.Service;
					gaMain.PositionedControls.AddAtPosition(ebCtrlServiceName, 1, iPositionRow);

					EditBox ebCtrlServiceDescription = CreateEditBox("ebServiceDescription",
						"",
						"",
						"Welririx.Billing.AccountService",
						"AccountService.ServiceOptions.ServiceDefinition.Description",
						EditBox.TextFormats.Default,
						false,
                        false,
						274, 0);
					ebCtrlServiceDescription.MaxLength = 30;
					ebCtrlServiceDescription.Text = objAccountService.ServiceOptions.ServiceDefinition.Description;
					gaMain.PositionedControls.AddAtPosition(ebCtrlServiceDescription, 2, iPositionRow);
					iPositionRow++;


					EditBox ebCtrlFromDate = CreateEditBox("ebServiceFromDate",
						"Service From",
						"Date indicating the start of the service.",
						"Welririx.Billing.AccountService",
						"AccountService.StartDateTime",
						EditBox.TextFormats.Date,
						false,
						false,
						200, LabelOffset);
					ebCtrlFromDate.Required = false;
					// The start date is always shown, because only the date part is formatted.
					ebCtrlFromDate.Text = objAccountService.StartDateTime.Date.ToShortDateString();
					gaMain.PositionedControls.AddAtPosition(ebCtrlFromDate, 1, iPositionRow);


					EditBox ebCtrlToDate = CreateEditBox("ebServiceToDate",
						"To",
						"Date  indicating the stop of the service.",
						"Welririx.Billing.AccountService",
						"AccountService.StopDateTime",
						EditBox.TextFormats.Date,
						false,
						false,
						125, 17);
					// The stop date is shown only when it is set; DateTime.MinValue leaves the box
					// empty.
					if (objAccountService.StopDateTime != DateTime.MinValue)
					{
						ebCtrlToDate.Text = objAccountService.StopDateTime.Date.ToShortDateString();
					}
					gaMain.PositionedControls.AddAtPosition(ebCtrlToDate, 2, iPositionRow);
					iPositionRow++;


					EditBox ebCtrlStatus = CreateEditBox("ebServiceStatusName",
						"Service Status",
						"Code for the Service Status.",
						"Welririx.Billing.AccountService",
						"AccountService.Status.Code",
						EditBox.TextFormats.Default,
						false,
						false,
						200, LabelOffset);
					ebCtrlStatus.MaxLength = 6;
					ebCtrlStatus.Text = objAccountService.Status.Code;
					ebCtrlStatus.OnTextChangedRule = "OnChangeServiceStatus";
					gaMain.PositionedControls.AddAtPosition(ebCtrlStatus, 1, iPositionRow);

					EditBox ebCtrlStatusDesc = CreateEditBox("ebServiceStatusDescription",
						"",
						"",
						"Welririx.Billing.AccountService",
						"AccountService.Status.Description",
						EditBox.TextFormats.Default,
						false,
                        false,
						274, 0);
					ebCtrlStatusDesc.MaxLength = 30;
					ebCtrlStatusDesc.Text = objAccountService.Status.Description;
					gaMain.PositionedControls.AddAtPosition(ebCtrlStatusDesc, 2, iPositionRow);
					iPositionRow++;


					EditBox ebCtrlClass = CreateEditBox("ebServiceClassName",
						"Service Class",
						"Code for the service class.",
						"Welririx.Billing.AccountService",
						"AccountService.ServiceClass1.Code",
						EditBox.TextFormats.Default,
						false,
						false,
						200, LabelOffset);
					ebCtrlClass.MaxLength = 6;
					ebCtrlClass.Text = objAccountService.ServiceClass1.Code;
					ebCtrlClass.OnTextChangedRule = "OnChangeServiceClass";
					gaMain.PositionedControls.AddAtPosition(ebCtrlClass, 1, iPositionRow);

					EditBox ebCtrlClassDescription = CreateEditBox("ebServiceClassDescription",
						"",
						"",
						"Welririx.Billing.AccountService",
						"AccountService.ServiceClass1.Description",
						EditBox.TextFormats.Default,
						false,
                        false,
						274, 0);
					ebCtrlClassDescription.Text = objAccountService.ServiceClass1.Description;
					ebCtrlClassDescription.MaxLength = 30;
					gaMain.PositionedControls.AddAtPosition(ebCtrlClassDescription, 2, iPositionRow);
					iPositionRow++;


					EditBox ebCtrlArea = CreateEditBox("ebServiceAreaName",
						"Service Area",
						"Code for the service area.",
						"Welririx.Billing.AccountService",
						"AccountService.Area.Code",
						EditBox.TextFormats.Default,
						false,
						false,
						200, LabelOffset);			
					ebCtrlArea.OnTextChangedRule = "OnChangeServiceArea";
					ebCtrlArea.Text = objAccountService.Area.Code;
					ebCtrlArea.MaxLength = 10;
					gaMain.PositionedControls.AddAtPosition(ebCtrlArea, 1, iPositionRow);

					EditBox ebCtrlAreaDesc = CreateEditBox("ebServiceAreaDescription",
						"",
						"",
						"Welririx.Billing.AccountService",
						"AccountService.Area.Description",
						EditBox.TextFormats.Default,
						false,
                        false,
						274, 0);
					ebCtrlAreaDesc.MaxLength = 30;
					ebCtrlAreaDesc.Text = objAccountService.Area.Description;
					gaMain.PositionedControls.AddAtPosition(ebCtrlAreaDesc, 2, iPositionRow);
					iPositionRow++;

					
					// A custom field row appears only when its title differs from
					// NullDefault.StringDefault, so an untitled field takes no row.
					if (objAccountService.ServiceOptions.ServiceField1.Title != NullDefault.StringDefault)
					{
						EditBox ebCtrlCustomField1 = CreateEditBox("ebCustomField1",
							objAccountService.ServiceOptions.ServiceField1.Title,
							"Service Custom Field",
							"Welririx.Billing.AccountService",
							"AccountService.ServiceField1Value",
							EditBox.TextFormats.Double,
						    false,
							false,
							200, LabelOffset);
						// The value text is set only above NullDefault.DoubleDefault. The box
						// accepts at most 12 characters, a minimum of 0 and two decimal places.
						if (objAccountService.ServiceField1Value > NullDefault.DoubleDefault)
						{
							ebCtrlCustomField1.Text = objAccountService.ServiceField1Value.ToString();
						}
						ebCtrlCustomField1.MaxLength = 12;
						ebCtrlCustomField1.RangeMinValid = "0";
						ebCtrlCustomField1.DecimalPlaces= 2;
						gaMain.PositionedControls.AddAtPosition(ebCtrlCustomField1, 1, iPositionRow);
						iPositionRow++;
					}

					if (objAccountService.ServiceOptions.ServiceField2.Title != NullDefault.StringDefault)
					{
						EditBox ebCtrlCustomField2 = CreateEditBox("ebCustomField2",
							objAccountService.ServiceOptions.ServiceField2.Title,
							"Service Custom Field",
							"Welririx.Billing.AccountService",
							"AccountService.ServiceField2Value",
							EditBox.TextFormats.Double,
						    false,
							false,
							200, LabelOffset);
						if (objAccountService.ServiceField2Value > NullDefault.DoubleDefault)
						{
							ebCtrlCustomField2.Text = objAccountService.ServiceField2Value.ToString();
						}
						ebCtrlCustomField2.MaxLength = 12;
						ebCtrlCustomField2.RangeMinValid = "0";
						ebCtrlCustomField2.DecimalPlaces= 2;
						gaMain.PositionedControls.AddAtPosition(ebCtrlCustomField2, 1, iPositionRow);
						iPositionRow++;
					}

					if (objAccountService.ServiceOptions.ServiceField3.Title != NullDefault.StringDefault)
					{
						EditBox ebCtrlCustomField3 = CreateEditBox("ebCustomField3",
							objAccountService.ServiceOptions.ServiceField3.Title,
							"Service Custom Field",
							"Welririx.Billing.AccountService",
							"AccountService.ServiceField3Value",
							EditBox.TextFormats.Double,
						    false,
							false,
							200, LabelOffset);
						ebCtrlCustomField3.RangeMinValid = "0";
						ebCtrlCustomField3.DecimalPlaces= 2;
						ebCtrlCustomField3.MaxLength = 12;
						if (objAccountService.ServiceField3Value > NullDefault.DoubleDefault)
						{
							ebCtrlCustomField3.Text = objAccountService.ServiceField3Value.ToString();
						}
						gaMain.PositionedControls.AddAtPosition(ebCtrlCustomField3, 1, iPositionRow);
						iPositionRow++;
					}

					if (objAccountService.ServiceOptions.IsFixedChargeInAdvance)
					{
						EditBox ebCtrlBillingFrequency = CreateEditBox("ebBillingFrequency",
							"Frequency",
							"Billing Frequency.",
							NullDefault.StringDefault,
							NullDefault.StringDefault,
							EditBox.TextFormats.Default,
						    false,
							false,
							200, LabelOffset);
						// Frequency is cast to char before it becomes a string, so the box shows
						// the single character the value holds; for example, a value of 77
						// displays as "M".
						ebCtrlBillingFrequency.Text = Converter.CastToString((char) objAccountService.ServiceOptions.Frequency);
						gaMain.PositionedControls.AddAtPosition(ebCtrlBillingFrequency, 1, iPositionRow);

						EditBox ebCtrlBillingFrequencyDesc = CreateEditBox("ebBillingFrequencyDescription",
							"",
							"",
							"Welririx.Billing.AccountService",
							"AccountService.ServiceOptions.Frequency",
							EditBox.TextFormats.Default,
                            false,
                            false,
							125, 0);
						// The description box has no Text assigned here and carries only its
						// Moniker and Bind.
						gaMain.PositionedControls.AddAtPosition(ebCtrlBillingFrequencyDesc, 2, iPositionRow);
						iPositionRow++;

						// The last-billed dates appear only for an address service key above 1.
						// Neither box gets Text here, so they carry only their Bind paths.
						if (objAccountService.AddressService.AddressServiceKey > 1)
						{
							EditBox ebCtrlFixedChargeFromDate = CreateEditBox("ebLastBilledFromDate",
								"Last Billed",
								"Last Billed From Date.",
								"Welririx.Billing.AccountService",
								"AccountService.AddressService.FixedChargeFromDate",
								EditBox.TextFormats.Date,
							    false,
								false,
								200, LabelOffset);
							gaMain.PositionedControls.AddAtPosition(ebCtrlFixedChargeFromDate, 1, iPositionRow);

							EditBox ebCtrlFixedChargeToDate = CreateEditBox("ebLastBilledToDate",
								"To",
								"Last Billed To Date.",
								"Welririx.Billing.AccountService",
								"AccountService.AddressService.FixedChargeToDate",
								EditBox.TextFormats.Date,
							    false,
								false,
								125, 17);
							gaMain.PositionedControls.AddAtPosition(ebCtrlFixedChargeToDate, 2, iPositionRow);
							iPositionRow++;
						}

						if (objAccountService.ServiceOptions.IsProratedWhenServiceStarts || objAccountService.ServiceOptions.IsProratedWhenServiceStops)
						{
							// The prorating lines go into a separate area, and this is reached
							// only when the fixed charge is billed in advance.
							res += RenderServiceSummaryPage(objAccountService);
						}
					}
					#endregion
				}
			}
			return res;
		}

		/// <summary>
		/// Adds up to two bulleted lines to the "gaProratedService" area, the start line at row 0
		/// and the stop line at row 1. The stop line stays on row 1 even when there is no start
		/// line. If the area is not found, nothing is added and success is returned.
		/// </summary>
		private Result RenderServiceSummaryPage(IAccountService p_objAccountService)
		{
			Result     res = Result.Success;

			GroupArea gaService = FindControl(GetDecoratedName("gaProratedService")) as GroupArea;

			if (gaService != null)
			{
				if (p_objAccountService.ServiceOptions.IsProratedWhenServiceStarts)
				{
					TextTemplate ctTemplate = CreateTextTemplate("ttProratedServiceStart", "Annual Amount is Prorated When Service Starts");
					gaService.PositionedControls.AddAtPosition(ctTemplate, 1, 0);
				}

				if (p_objAccountService.ServiceOptions.IsProratedWhenServiceStops)
				{
					TextTemplate ctTemplate = CreateTextTemplate("ttProratedServiceStop", "Annual Amount is Prorated When Service Stops");
					gaService.PositionedControls.AddAtPosition(ctTemplate, 1, 1);
				}
			}
			return res;
		}
		#endregion
	}
}
