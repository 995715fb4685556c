/*
 * Shows one sewer account service in a modal view: a summary of the service, then each of its
 * service positions with their meters and meter readings. InitView saves the service key to page
 * state and opens the page. InitialLoad reads that key, loads the account service component and
 * swaps in the positions control, whose own load builds the summary and then, for each position,
 * its fields, its meter group areas and a readings grid. Page state also carries the position
 * whose prior meters were asked for and the value a child popup returned, and later requests read
 * both back. Each step adds its outcome into a running Result, and later steps run only while that
 * Result is still successful.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

using Welririx.Billing;
using Welririx.MeterManagement;
using Welririx.AssetManagement.Sewer;

using Welririx.AssetManagement;
using Welririx.MeterManagement.Water;
using System.Data.SqlClient;

using Label = Welririx.UI.Web.Controls.Label;

namespace Welririx.Billing
{
	/// <summary>
	/// InfoViewer for a sewer account service, showing its service positions, meters and readings.
	/// </summary>
	public class AccountServiceSewerInfoViewerApplet : InfoViewerApplet
	{
		#region Constants
		/// <summary>
		/// The component identifier for Account Service.
		/// </summary>
		private const string m_COMPID_Service = "AccountService";
		/// <summary>
		/// key to the last service position in the page that software user clicked View Prior Meters
		/// </summary>
		private const string m_STATE_PriorMetersViewedServicePositionKey = "ServicePositionKeyOfViewPriorMetersLinkClicked";
		/// <summary>
		/// The State key for AccountService key
		/// </summary>
		private const string m_STATE_ServiceKey = "AccountServiceKey";
		/// <summary>
		/// The value returned by the event link control.
		/// </summary>
		private const string m_STATE_Returnvalue = "ReturnValue";

		#endregion

		#region Protected Members
		/// <summary>
		/// The url of InfoViewer.
		/// </summary>
		protected override string PageUrl
		{
			// InitView opens this page, and the positions control that is swapped in later lives
			// beside it under the same PagePath.
			get { return this.PagePath + "/AccountServiceInfoViewer.aspx"; }
		}
		/// <summary>
		/// Counter seeded from the hash of the current time. DisplayMeter and DisplayMeterReadings
		/// each increment it before use, so every meter and every readings grid built by this
		/// instance gets its own ID suffix. Example: seed 1000 gives gaMeter1001 and
		/// gaMeterReading1002 for the first meter, then 1003 and 1004 for the next.
		/// </summary>
		private int m_iUniqueNumber = DateTime.Now.GetHashCode();
		#endregion

		public AccountServiceSewerInfoViewerApplet()
			: base()
		{
		}

		/// <summary>
		/// Base defaults run first, and the account service component is registered only when they
		/// succeed. Every later GetByID(m_COMPID_Service) depends on this registration, and a null
		/// from that lookup is reported as ComponentIsNull.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = base.SetDefaultValues();

			if (result.IsSuccess)
			{
				//Add account service to list
				this.CompList.Add("Welririx.Billing.AccountService", AccountServiceSewerInfoViewerApplet.m_COMPID_Service);


			}
			return result;
		}

		protected override void CleanUpStateSettings()
		{
			// Base cleanup runs first, then the three keys this class writes are cleared. This way
			// a later opening of the viewer does not see a stale service key, an earlier
			// prior-meters selection or an old popup return value.
			base.CleanUpStateSettings();
			//clear service key which states the key of account service member that is viewed here
			ClearStateValue(m_STATE_ServiceKey);
			ClearStateValue(m_STATE_PriorMetersViewedServicePositionKey);
			ClearStateValue(m_STATE_Returnvalue);
		}

		#region Public Methods
		/// <Description>
		/// This method will create AccountServiceInfoViewerApplet page and open
		/// </Description>
		/// <param name="iServiceKey">iServiceKey: TO get Customer Account Details</param>
		/// <returns>
		///     Success
		/// 	Fail
		/// </returns>
		public Result InitView(int iServiceKey)
		{
			Result result = Result.Success;
			// When HasAccess is false the method returns the untouched Success result, and it
			// neither saves state nor opens a window.
			if (CurrentUser.HasAccess(10047))
			{

				// Add the service key if it exists
				this.SaveStateValue(m_STATE_ServiceKey, iServiceKey);

				// The key has to be in state before the window opens, because InitialLoad on the
				// new page reads it back from there.
				result += this.OpenModalWindow(this.PageUrl, 775, 696, "Account Services: InfoViewer");

			}
			return result;
		}
		#endregion

		#region Protected Methods (Override)
		/// <Description>
		/// This method will load the account service and swap in the service positions view
		/// </Description>
		/// <returns>
		///     Success
		/// 	Fail
		/// </returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			//call base object's initialload
			result += base.InitialLoad();

			// Latest details of Account Service will be loaded		

			if (result.IsSuccess)
			{
				// Uses the component registered in SetDefaultValues and loads it by the key that
				// InitView saved to state.
				IAccountService objAccountService = this.CompList.GetByID(m_COMPID_Service) as IAccountService;

				if (objAccountService != null)
				{
					// Getting the Account Service key 
					int iServiceKey = Converter.CastToInt(this.GetStateValue(m_STATE_ServiceKey));
					// setting account service key from the state value
					objAccountService.AccountServiceKey = iServiceKey;

					//Load account service details
					result += objAccountService.LoadByKey();
				}
				else
				{
					result += new Result(this, AccountServiceSewerInfoViewerApplet.ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service component is null in InitialLoad");
				}
				// The positions control is swapped in only after the service has loaded. The
				// InitialLoad overload below builds its contents when it is called with the same
				// source name, uccServicePositions.
				if (result.IsSuccess)
				{
					// load service positions using swap control
					result += this.SwapView("uccServicePositions", PagePath + "/AccountServiceInfoViewerSwap.ascx");
				}
			}

			return result;
		}

		protected override Result InitialLoad(string strSource)
		{
			Result result = Result.Success;

			// Only the uccServicePositions source is handled, and any other or null source returns
			// Success without building anything. The null test comes first, so Equals is never
			// called on null.
			if ((strSource != null) && (strSource.Equals("uccServicePositions")))
			{
				IAccountService objAccountService = this.CompList.GetByID(m_COMPID_Service) as IAccountService;

				if (objAccountService != null)
				{
					// The service summary is rendered into gaMain before any position is added to
					// gaServicePositions.
					result += RenderServiceSummaryPage();
					GroupArea gaServicePositions = (GroupArea)this.FindControl("gaServicePositions");
					// load the service positions
					foreach (IAccountServicePosition objServicePosition in objAccountService.AccountServicePositions)
					{
						// The combined result is checked after each position, so display stops at
						// the first failure and the remaining positions are not rendered.
						result += DisplayServicePositions(objServicePosition, gaServicePositions);
						if (!result.IsSuccess)
						{
							break;
						}
					}
				}
				else
				{
					result += new Result(this, AccountServiceSewerInfoViewerApplet.ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service component is null in InitialLoad");
				}

			}
			return result;
		}

		#endregion

		#region Public Events
		/// <Description>
		/// This method will close modal window.
		/// </Description>
		/// <returns>
		///     Success
		/// 	Fail
		/// </returns>
		public Result OnClickColse()
		{
			Result result = Result.Success;
			// A value is present only after a popup opened by OnClickModifyService or
			// OnClickStopService reported back through OnCloseServicePopup. It is handed to the
			// caller on close and then cleared, so a later close does not pass it on again.
			object objReturnValue = this.GetStateValue(m_STATE_Returnvalue);
			if (objReturnValue != null)
			{
				result += this.CloseModalView(true, objReturnValue);
			}
			else
			{
				result += this.CloseModalView(true);
			}
			this.ClearStateValue(m_STATE_Returnvalue);
			return result;
		}

		public Result OnViewPriorMetersClick()
		{
			Result result = Result.Success;

			// The clicked control's SourceID is expected to carry the service position key right
			// after this marker, which is 18 characters long. Example: SourceID
			// uc_lblViewPriorMeters42 gives index 3, Remove(0, 3 + 18) leaves 42, and 42 is stored
			// as the selected position.
			String sPriorMeterKeyDevider = "lblViewPriorMeters";
			int iDividerIndex = NullDefault.IntDefault;
			iDividerIndex = this.VContext.SourceID.IndexOf(sPriorMeterKeyDevider);
			// An index of -1 (marker missing) is skipped, and so is an index of 0, so a SourceID
			// that begins with the marker is ignored.
			if (iDividerIndex > 0)
			{
				int iServicePositionKey = NullDefault.IntDefault;
				String sPriorMeterPositionKey = this.VContext.SourceID.Remove(0, iDividerIndex + sPriorMeterKeyDevider.Length);
				iServicePositionKey = Converter.CastToInt(sPriorMeterPositionKey);
				// Only positive keys are accepted. The stored key is replaced and the positions
				// control is swapped in again, so DisplayServicePositions rebuilds every position
				// and shows prior meters only for the position whose key matches.
				if (iServicePositionKey > 0)
				{
					this.ClearStateValue(m_STATE_PriorMetersViewedServicePositionKey);
					this.SaveStateValue(m_STATE_PriorMetersViewedServicePositionKey, iServicePositionKey);
					result += this.SwapView("uccServicePositions", PagePath + "/AccountServiceInfoViewerSwap.ascx");
				}
			}
			return result;
		}

		/// <Description>
		/// If software user clicked Meter ID link, this event will be executed. This will
		/// call SewerMeterInfoViewerApplet with the meter key taken from the clicked control's id.
		/// </Description>
		/// <param name="arrInfo">Information passed by the clicked link</param>
		/// <returns>
		///     Success
		/// 	Fail
		/// </returns>
		public Result OnClickMeterID(object[] arrInfo)
		{
			Result result = Result.Success;
			String sSource = this.VContext.SourceID;
			// Takes everything after the last hyphen. DisplayMeter builds the Meter ID box as
			// ebMeterID + counter + "-" + asset key, so ebMeterID1001-77 gives 77. With no hyphen,
			// LastIndexOf returns -1 and the whole SourceID is taken.
			string sKey = sSource.Substring(sSource.LastIndexOf(("-")) + 1, sSource.Length - sSource.LastIndexOf(("-")) - 1);
			int iAssetKey = Converter.CastToInt(sKey);
			// Opens the sewer meter viewer as a child applet with the parsed asset key and no
			// close callback.
			result += this.CallChildApplet("Welririx.AssetManagement.Sewer.SewerMeterInfoViewerApplet", null, iAssetKey);
			return result;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Click event for Modify Service button
		/// </summary>
		/// <returns></returns>
		public Result OnClickModifyService()
		{
			Result result = Result.Success;
			IAccountService objAccountService;

			// Get account service component
			objAccountService = this.CompList.GetByID(m_COMPID_Service) as IAccountService;

			// Passes the loaded service's key to the modify applet. It registers
			// OnCloseServicePopup so that the value the popup returns decides whether this view
			// closes or reloads. When the component is missing, the result is replaced by the
			// error rather than added to.
			if (objAccountService != null)
			{
				result += this.CallChildApplet("Welririx.Billing.ModifyServiceApplet",
					new Welririx.UI.Web.Events.EventDelegate(OnCloseServicePopup),
					objAccountService.AccountServiceKey);
			}
			else
			{
				result = new Result(this, AccountServiceSewerInfoViewerApplet.ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service is null in OnClickModifyService().");
			}
			return result;
		}

		/// <summary>
		/// Click event for Stop Service button
		/// </summary>
		/// <returns></returns>
		public Result OnClickStopService()
		{
			Result result = Result.Success;
			IAccountService objAccountService;

			// Get account service component
			objAccountService = this.CompList.GetByID(m_COMPID_Service) as IAccountService;

			if (objAccountService != null)
			{
				// Follows the same pattern as OnClickModifyService but opens the remove applet,
				// and both popups report back through OnCloseServicePopup.
				result += this.CallChildApplet("Welririx.Billing.RemoveServiceApplet",
					new Welririx.UI.Web.Events.EventDelegate(OnCloseServicePopup),
					objAccountService.AccountServiceKey);
			}
			else
			{
				result = new Result(this, AccountServiceSewerInfoViewerApplet.ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service is null in OnClickStopService().");
			}
			return result;
		}

		/// <summary>
		/// Event returned from modify service and stop service applets
		/// </summary>
		/// <param name="arrInfo">Returned value from the applet that is called from this applet.</param>
		/// <returns></returns>
		public Result OnCloseServicePopup(params object[] arrInfo)
		{
			Result result = Result.Success;
			// Null or empty input changes nothing. Any first value is saved as the return value,
			// even when it is neither Close nor Refresh, so OnClickColse hands it on later.
			if (arrInfo != null && arrInfo.Length > 0)
			{
				this.SaveStateValue(m_STATE_Returnvalue, arrInfo[0]);
				// Close closes this view at once and passes the same value to its own caller.
				// Refresh reloads the service by its key and swaps the positions control back in,
				// so positions, meters and readings are rebuilt from fresh data. Both comparisons
				// are ordinal and case-sensitive.
				if (Converter.CastToString(arrInfo[0]).Equals("Close"))
				{
					result += this.CloseModalView(true, arrInfo[0]);
				}
				else if (Converter.CastToString(arrInfo[0]).Equals("Refresh"))
				{
					IAccountService objAccountService;

					objAccountService = this.CompList.GetByID(m_COMPID_Service) as IAccountService;

					if (objAccountService != null)
					{
						result += objAccountService.LoadByKey();
						if (result.IsSuccess)
						{
							// load service positions again by using swap control
							result += this.SwapView("uccServicePositions", PagePath + "/AccountServiceInfoViewerSwap.ascx");
						}
					}
					else
					{
						result += new Result(this, AccountServiceSewerInfoViewerApplet.ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Account Service component is null in OnCloseStopService()");
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Displays a service position with its settings and the meters installed at it
		/// </summary>
		/// <param name="objServicePosition">The service position to display</param>
		/// <param name="gaMainServicePositions">Group area that holds all service positions</param>
		/// <returns></returns>
		private Result DisplayServicePositions(IAccountServicePosition objServicePosition, GroupArea gaMainServicePositions)
		{
			Result result = Result.Success;
			// A null position adds nothing and returns Success.
			if (objServicePosition != null)
			{
				int iServicePositionKey = objServicePosition.AccountServicePositionKey;
				int iPosition = objServicePosition.Position;
				bool bHasCurrentMeter = NullDefault.BoolDefault;
				bool bHasPriorMeters = NullDefault.BoolDefault;
				bool bShowPriorMeters = NullDefault.BoolDefault;
				// iRow counts the rows of this position's own group area. Each field or true flag
				// takes the next row, so flags that are false leave no gaps.
				int iRow = 0;

				// The position key in every control ID keeps the IDs of different positions apart.
				GroupArea gaServicePosition = CreateGroupArea("gaServicePosition" + iServicePositionKey, "SERVICE POSITION", "\\Billing\\32x32_ServicePosition.gif");

				// meters that were removed from this position earlier
				ILocationHistoryCollection objPriorMeters = (ILocationHistoryCollection)NewComponent("Welririx.AssetManagement.LocationHistoryCollection", CurrentUser);
				// Prior meters are looked up by address key, position number and the sewer meter
				// parameter, not by the position key. If the component or the lookup fails, the
				// failed result skips the rest of this position, including adding its group area.
				if (objPriorMeters != null)
				{
					// The sewer meter asset type is passed to both GetHistoricalMeters and
					// GetCurrentAsset below, so both lookups use the same value for this position.
					result += objPriorMeters.GetHistoricalMeters(objServicePosition.Address.AddressKey, iPosition, (int)MtrPrimaryParameterID.SewerMeter);
					if (result.IsSuccess && objPriorMeters.Count > 0)
					{
						bHasPriorMeters = true;
					}
				}
				else
				{
					result += new Result(this, AccountServiceSewerInfoViewerApplet.ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "LocationHistoryCollection component is null in DisplayServicePositions");
				}

				if (result.IsSuccess)
				{
					object objViewedPositionKey = this.GetStateValue(m_STATE_PriorMetersViewedServicePositionKey);
					// Prior meters are shown only for the position last chosen through
					// OnViewPriorMetersClick, and all other positions show only their current
					// meter.
					if (objViewedPositionKey != null && Converter.CastToInt(objViewedPositionKey) == iServicePositionKey)
					{
						bShowPriorMeters = true;
					}

					string sAddress = NullDefault.StringDefault;
					// AsString fills sAddress by reference, and its result joins the running
					// result.
					result += objServicePosition.Address.AsString(ref sAddress);
					EditBox ebAddress = CreateEditBox("ebServicePositionAddress" + iServicePositionKey, false, 120, "Address", 510, sAddress, "Service address", EditBox.TextFormats.AlphaNumeric);
					gaServicePosition.PositionedControls.AddAtPosition(ebAddress, 1, iRow++);

					EditBox ebPosition = CreateEditBox("ebServicePositionSerial" + iServicePositionKey, false, 120, "Position", 160, objServicePosition.Position, "Position of service", EditBox.TextFormats.IntegerValue);
					gaServicePosition.PositionedControls.AddAtPosition(ebPosition, 1, iRow++);

					EditBox ebPeriodFrom = CreateEditBox("ebServicePeriodFrom" + iServicePositionKey, false, 120, "Service Period From", 220, objServicePosition.StartDateTime, "Service position start date", EditBox.TextFormats.ShortDateTime);
					gaServicePosition.PositionedControls.AddAtPosition(ebPeriodFrom, 1, iRow++);

					EditBox ebPeriodTo = CreateEditBox("ebServicePeriodTo" + iServicePositionKey, false, 120, "Service Period To", 220, objServicePosition.StopDateTime, "Service position stop date", EditBox.TextFormats.ShortDateTime);
					gaServicePosition.PositionedControls.AddAtPosition(ebPeriodTo, 1, iRow++);

					string sRouteSequence = NullDefault.StringDefault;
					IRouteAddresses objRouteAddresses;
					// The route box is added only when the lookup succeeds. When no loaded route
					// address has a positive sequence number, the box is still shown but holds the
					// default string. Example: route R7 with sequence 12 shows R7 - 12.
					result += GetRouteAddressInfo(objServicePosition.Address.AddressKey, objServicePosition.Position, out objRouteAddresses);
					if (result.IsSuccess)
					{
						if (objRouteAddresses != null && objRouteAddresses.SequenceNumber > 0)
						{
							sRouteSequence = objRouteAddresses.Route.RouteId + " - " + Converter.CastToString(objRouteAddresses.SequenceNumber);
						}
						EditBox ebSequence = CreateEditBox("ebSequence" + iServicePositionKey, false, 120, "Route - Sequence", 310, sRouteSequence, "Route code - Route sequence number", EditBox.TextFormats.AlphaNumeric);
						gaServicePosition.PositionedControls.AddAtPosition(ebSequence, 1, iRow++);
					}
				}

				if (result.IsSuccess)
				{
					// Each flag that is true adds one bullet line below the fields, and each flag
					// that is false adds nothing.
					if (objServicePosition.IsSubtractive)
					{
						TextTemplate ttIsSubtractive = CreateTextTemplate("ttIsSubtractive" + iServicePositionKey, "Service Position is Subtractive");
						gaServicePosition.PositionedControls.AddAtPosition(ttIsSubtractive, 1, iRow++);
					}
					if (objServicePosition.UseForDaysBetweenReadings)
					{
						TextTemplate ttIsUseForDays = CreateTextTemplate("ttIsUseForDays" + iServicePositionKey, "Service Position used for Days Between Readings Evaluation");
						gaServicePosition.PositionedControls.AddAtPosition(ttIsUseForDays, 1, iRow++);
					}
					if (objServicePosition.IncludeUsageHistoryInBillOutput)
					{
						TextTemplate ttAreReadingsIncluded = CreateTextTemplate("ttAreReadingsIncluded" + iServicePositionKey, "Readings are Included in Usage History");
						gaServicePosition.PositionedControls.AddAtPosition(ttAreReadingsIncluded, 1, iRow++);
					}
					if (objServicePosition.IsGraphable)
					{
						TextTemplate ttAreReadingsGraphable = CreateTextTemplate("ttAreReadingsGraphable" + iServicePositionKey, "Readings are Included in Consumption Graph");
						gaServicePosition.PositionedControls.AddAtPosition(ttAreReadingsGraphable, 1, iRow++);
					}
					if (objServicePosition.HideReadingsOnBill)
					{
						TextTemplate ttHideReadings = CreateTextTemplate("ttHideReadings" + iServicePositionKey, "Readings are not shown on Bill");
						gaServicePosition.PositionedControls.AddAtPosition(ttHideReadings, 1, iRow++);
					}

					// The position's group area goes into the main area before any of its meters.
					// In the main area each position is therefore followed by its meter group
					// areas and readings grids, in the order DisplayMeter adds them.
					gaMainServicePositions.PositionedControls.AddControlRow(new Control[] { gaServicePosition });

					// meter currently installed at this position
					ILocationHistory objCurrentMeter = (ILocationHistory)NewComponent("Welririx.AssetManagement.LocationHistory", CurrentUser);
					if (objCurrentMeter != null)
					{
						// A LocationKey above zero is what marks a meter as currently installed at
						// this address and position.
						result += objCurrentMeter.GetCurrentAsset(objServicePosition.Address.AddressKey, iPosition, (int)MtrPrimaryParameterID.SewerMeter);
						if (result.IsSuccess && objCurrentMeter.LocationKey > 0)
						{
							bHasCurrentMeter = true;
						}
					}
					else
					{
						result += new Result(this, AccountServiceSewerInfoViewerApplet.ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "LocationHistory component is null in DisplayServicePositions");
					}

					if (result.IsSuccess)
					{
						// Labels used when prior meters are shown: the current meter is CURRENT.
						// Among prior meters, the first is STOPPED when there is no current meter,
						// and every other one is EXCHANGED. Example: no current meter and three
						// prior meters give STOPPED, EXCHANGED, EXCHANGED in collection order;
						// with a current meter, all three are EXCHANGED.
						if (bShowPriorMeters)
						{
							if (bHasCurrentMeter)
							{
								result += DisplayMeter(iServicePositionKey, objCurrentMeter.Asset.AssetKey, gaMainServicePositions, "CURRENT", objCurrentMeter.InstalledDate, objCurrentMeter.RemovedDate);
							}
							if (bHasPriorMeters)
							{
								bool bStoppedMeterShown = false;
								foreach (ILocationHistory objPriorMeter in objPriorMeters)
								{
									if (!bHasCurrentMeter && !bStoppedMeterShown)
									{
										result += DisplayMeter(iServicePositionKey, objPriorMeter.Asset.AssetKey, gaMainServicePositions, "STOPPED", objPriorMeter.InstalledDate, objPriorMeter.RemovedDate);
										bStoppedMeterShown = true;
									}
									else
									{
										result += DisplayMeter(iServicePositionKey, objPriorMeter.Asset.AssetKey, gaMainServicePositions, "EXCHANGED", objPriorMeter.InstalledDate, objPriorMeter.RemovedDate);
									}
									// Stops at the first prior meter whose display fails.
									if (!result.IsSuccess)
									{
										break;
									}
								}
							}
						}
						else if (bHasCurrentMeter)
						{
							// Without the prior-meters selection, only the current meter is shown
							// and its title has no suffix. A position with no current meter then
							// shows no meter at all.
							result += DisplayMeter(iServicePositionKey, objCurrentMeter.Asset.AssetKey, gaMainServicePositions, NullDefault.StringDefault, objCurrentMeter.InstalledDate, objCurrentMeter.RemovedDate);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Displays a sewer meter and its readings
		/// </summary>
		/// <param name="iServicePositionKey">Key of the service position the meter belongs to</param>
		/// <param name="iAssetKey">Asset key of the meter</param>
		/// <param name="gaMainServicePositions">Group area that holds all service positions</param>
		/// <param name="sMeterType">Kind of meter shown in the title (current, stopped, exchanged)</param>
		/// <param name="dtInstalledDate">Date the meter was installed at the position</param>
		/// <param name="dtRemovedDate">Date the meter was removed from the position</param>
		/// <returns></returns>
		private Result DisplayMeter(int iServicePositionKey, int iAssetKey, GroupArea gaMainServicePositions, string sMeterType, DateTime dtInstalledDate, DateTime dtRemovedDate)
		{
			Result result = Result.Success;
			// Incremented once per call, so every ID built below shares a suffix not used by any
			// earlier meter or readings grid.
			m_iUniqueNumber++;
			ISewerMeter objSewerMeter = (ISewerMeter)NewComponent("Welririx.AssetManagement.Sewer.SewerMeter", CurrentUser);
			if (objSewerMeter != null)
			{
				objSewerMeter.AssetKey = iAssetKey;
				result += objSewerMeter.LoadByKey();
				// A load that succeeds but finds no data builds nothing and returns only the
				// load's result, so that meter and its readings are simply absent.
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					GroupArea gaMainMeter = CreateGroupArea("gaMainMeter" + m_iUniqueNumber, NullDefault.StringDefault, NullDefault.StringDefault);

					string sTitle = "SEWER METER";
					// A null or empty type leaves the title as SEWER METER; otherwise, for
					// example, CURRENT gives SEWER METER - CURRENT.
					if (sMeterType != null && sMeterType.Length > 0)
					{
						sTitle = sTitle + " - " + sMeterType;
					}
					GroupArea gaMeter = CreateGroupArea("gaMeter" + m_iUniqueNumber, sTitle, "\\Billing\\32x32_Meters.gif");

					// OnClickMeterID parses the hyphen and asset key at the end of this ID, so the
					// ID format and that parser must change together. Setting InfoViewer sends a
					// click on this box to that handler.
					EditBox ebMeterID = CreateEditBox("ebMeterID" + m_iUniqueNumber + "-" + iAssetKey, false, 110, "Meter ID", 200, objSewerMeter.ID, "Unique identifier for meter", EditBox.TextFormats.AlphaNumeric);
					gaMeter.PositionedControls.AddAtPosition(ebMeterID, 1, 0);
					ebMeterID.InfoViewer = "OnClickMeterID";

					// Codes sit at the first position argument 1 and their descriptions at 2, with
					// the same row index, as with the status code and description below.
					EditBox ebMeterType = CreateEditBox("ebMeterType" + m_iUniqueNumber, false, 110, "Meter Type", 200, objSewerMeter.UnitType.Code, "Specific type of meter", EditBox.TextFormats.AlphaNumeric);
					gaMeter.PositionedControls.AddAtPosition(ebMeterType, 1, 1);

					EditBox ebMeterTypeDescription = CreateEditBox("ebMeterTypeDescription" + m_iUniqueNumber, false, 0, NullDefault.StringDefault, 272, objSewerMeter.UnitType.Description, "Description of meter", EditBox.TextFormats.AlphaNumeric);
					gaMeter.PositionedControls.AddAtPosition(ebMeterTypeDescription, 2, 1);

					// Service From and To are the dates this meter was installed at and removed
					// from the position, passed in by the caller. Installed below is the meter's
					// own installation date taken from the asset.
					EditBox ebServiceFrom = CreateEditBox("ebServiceFrom" + m_iUniqueNumber, false, 110, "Service From", 200, dtInstalledDate, "Added date", EditBox.TextFormats.ShortDateTime);
					gaMeter.PositionedControls.AddAtPosition(ebServiceFrom, 1, 2);

					EditBox ebServiceTo = CreateEditBox("ebServiceTo" + m_iUniqueNumber, false, 20, "To", 120, dtRemovedDate, "Date the entry is no longer valid", EditBox.TextFormats.ShortDateTime);
					gaMeter.PositionedControls.AddAtPosition(ebServiceTo, 2, 2);

					EditBox ebMeterInstalled = CreateEditBox("ebMeterInstalled" + m_iUniqueNumber, false, 110, "Installed", 200, objSewerMeter.InstalledDate, "Installation date of asset", EditBox.TextFormats.ShortDateTime);
					gaMeter.PositionedControls.AddAtPosition(ebMeterInstalled, 1, 3);

					EditBox ebMeterServiceStatus = CreateEditBox("ebMeterServiceStatus" + m_iUniqueNumber, false, 110, "Service Status", 200, objSewerMeter.ServiceStatus.Code, "Operational state of asset", EditBox.TextFormats.AlphaNumeric);
					gaMeter.PositionedControls.AddAtPosition(ebMeterServiceStatus, 1, 4);

					EditBox ebMeterServiceStatusDescription = CreateEditBox("ebMeterServiceStatusDescription" + m_iUniqueNumber, false, 0, NullDefault.StringDefault, 272, objSewerMeter.ServiceStatus.Description, "Service status description", EditBox.TextFormats.AlphaNumeric);
					gaMeter.PositionedControls.AddAtPosition(ebMeterServiceStatusDescription, 2, 4);

					EditBox ebMeterAvgMonthlyUsage = CreateEditBox("ebMeterAvgMonthlyUsage" + m_iUniqueNumber, false, 110, "Avg Monthly Usage", 200, objSewerMeter.AverageMonthlyUsage, "Average monthly usage", EditBox.TextFormats.DecimalValue);
					ebMeterAvgMonthlyUsage.FormatType = EditBox.TextFormats.IntegerValue;
					gaMeter.PositionedControls.AddAtPosition(ebMeterAvgMonthlyUsage, 1, 5);

					// The titled meter group is wrapped in an untitled outer group, which is added
					// to the main area as its own row. DisplayMeterReadings then adds the readings
					// grid as the next row.
					gaMainMeter.PositionedControls.AddAtPosition(gaMeter, 1, 0);
					gaMainServicePositions.PositionedControls.AddControlRow(new Control[] { gaMainMeter });

					result += DisplayMeterReadings(iServicePositionKey, iAssetKey, gaMainServicePositions);
				}
			}
			else
			{
				result += new Result(this, AccountServiceSewerInfoViewerApplet.ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "SewerMeter component is null in DisplayMeter");
			}
			return result;
		}

		/// <summary>
		/// Displays the current readings of a sewer meter with the bills they were tracked on
		/// </summary>
		/// <param name="iServicePositionKey">Key of the service position the meter belongs to</param>
		/// <param name="iAssetKey">Asset key of the meter</param>
		/// <param name="gaMainServicePositions">Group area that holds all service positions</param>
		/// <returns></returns>
		private Result DisplayMeterReadings(int iServicePositionKey, int iAssetKey, GroupArea gaMainServicePositions)
		{
			Result result = Result.Success;
			// A second increment gives the grid, its group areas and its column names a suffix
			// distinct from the meter's, for example 1001 for the meter and 1002 for its readings.
			m_iUniqueNumber++;
			DataTable dtReadings = new DataTable();

			Welririx.AssetManagement.Sewer.IMeterReadingCollection objMeterReadings = (Welririx.AssetManagement.Sewer.IMeterReadingCollection)NewComponent("Welririx.AssetManagement.Sewer.MeterReadingCollection", CurrentUser);
			if (objMeterReadings != null)
			{
				// Readings are fetched by asset key alone, and the bill lookup below is what
				// narrows them to this service position.
				result += objMeterReadings.GetCurrentMeterReadings(iAssetKey);
				if (result.IsSuccess)
				{
					ISewerTrackedReadingCollection objTrackedReadings = (ISewerTrackedReadingCollection)NewComponent("Welririx.Billing.SewerTrackedReadingCollection", CurrentUser);
					if (objTrackedReadings != null)
					{
						// Column names carry the counter suffix so that several grids on one page
						// keep distinct names. They must match the GridColumn names below, and the
						// row arrays added in the loop follow this exact column order.
						dtReadings.Columns.Add(new DataColumn("gcBillKey" + m_iUniqueNumber, typeof(int)));
						dtReadings.Columns.Add(new DataColumn("gcBill" + m_iUniqueNumber, typeof(string)));
						dtReadings.Columns.Add(new DataColumn("gcReadingDate" + m_iUniqueNumber, typeof(DateTime)));
						dtReadings.Columns.Add(new DataColumn("gcReading" + m_iUniqueNumber, typeof(double)));
						dtReadings.Columns.Add(new DataColumn("gcUsage" + m_iUniqueNumber, typeof(double)));
						dtReadings.Columns.Add(new DataColumn("gcBillableUsage" + m_iUniqueNumber, typeof(double)));
						dtReadings.Columns.Add(new DataColumn("gcReason" + m_iUniqueNumber, typeof(string)));
						dtReadings.Columns.Add(new DataColumn("gcReadingKey" + m_iUniqueNumber, typeof(int)));

						foreach (Welririx.AssetManagement.Sewer.IMeterReading objReading in objMeterReadings)
						{
							int iBillKey = NullDefault.IntDefault;
							string sBill = NullDefault.StringDefault;

							// find the bill the reading was tracked on for this service position
							result += objTrackedReadings.Clear();
							DBOperativeCollection ops = new DBOperativeCollection();
							// Filters on both the reading key and this service position key. A
							// reading tracked only on another position's bill therefore shows no
							// bill here.
							ops.Add(new IDOperativeByCommonID("Billing", "SewerTrackedReading.MeterReading", ComparisonOperator.Equal, objReading.ReadingKey));
							ops.Add(new IDOperativeByCommonID("Billing", "SewerTrackedReading.AccountServicePosition.AccountServicePositionKey", ComparisonOperator.Equal, iServicePositionKey));
							result += objTrackedReadings.Load(ops);
							// A failed load stops the loop, and the failed result then skips
							// building the grid entirely.
							if (!result.IsSuccess)
							{
								break;
							}
							if (objTrackedReadings.Count > 0)
							{
								iBillKey = ((ISewerTrackedReading)objTrackedReadings[0]).Bill.BillKey;
								// Only bill keys above 1 are shown as text in the Bill # column,
								// while the key itself still goes into the hidden key column. With
								// no tracked reading, both values stay at their defaults.
								if (iBillKey > 1)
								{
									sBill = Converter.CastToString(iBillKey);
								}
							}

							dtReadings.Rows.Add(new object[] { iBillKey, sBill, objReading.ReadingDateTime, objReading.Reading, objReading.Usage, objReading.BillableUsage, objReading.Reason.Code, objReading.ReadingKey });
						}
					}
					else
					{
						result += new Result(this, AccountServiceSewerInfoViewerApplet.ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "SewerTrackedReading component is null in DisplayMeterReading");
					}
				}
			}
			else
			{
				result += new Result(this, AccountServiceSewerInfoViewerApplet.ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "MeterReadingCollection component is null in DisplayMeterReading");
			}

			// The grid is built only when every lookup succeeded. An asset with no current
			// readings still gets a grid, with no rows.
			if (result.IsSuccess)
			{
				GroupArea gaMainMeterReading = CreateGroupArea("gaMainMeterReading" + m_iUniqueNumber, NullDefault.StringDefault, NullDefault.StringDefault);
				GroupArea gaMeterReading = CreateGroupArea("gaMeterReading" + m_iUniqueNumber, "READINGS", "\\Billing\\32x32_Account.gif");

				Grid gdMeterReading = new Grid();
				gdMeterReading.FollowsRightEdge = true;
				gdMeterReading.ID = "gdMeterReading" + m_iUniqueNumber;
				gdMeterReading.CanAdd = false;
				gdMeterReading.CanEdit = false;
				gdMeterReading.CanDelete = false;
				gdMeterReading.KeyColumn = "gcReadingKey" + m_iUniqueNumber;
				gdMeterReading.SortAscending = false;
				// Newest readings come first: the grid sorts descending by reading date and uses
				// the hidden reading key as its row key.
				gdMeterReading.SortColumn = "gcReadingDate" + m_iUniqueNumber;

				GridColumn gcBillKey = new GridColumn("gcBillKey" + m_iUniqueNumber, "BillKey");
				gcBillKey.Format = EditBox.TextFormats.IntegerValue;
				gcBillKey.HideAlways = true;
				gdMeterReading.Columns.Add(gcBillKey);

				GridColumn gcBill = new GridColumn("gcBill" + m_iUniqueNumber, "Bill #");
				gcBill.Format = EditBox.TextFormats.AlphaNumeric;
				// Bill # zooms to the bill viewer using the hidden integer bill key column, not
				// the visible text.
				gcBill.Zoom = "Welririx.Billing.BillInfoViewerApplet";
				gcBill.ZoomColumn = "gcBillKey" + m_iUniqueNumber;
				gdMeterReading.Columns.Add(gcBill);

				GridColumn gcReadingDate = new GridColumn("gcReadingDate" + m_iUniqueNumber, "Reading Date");
				gcReadingDate.Format = EditBox.TextFormats.ShortDateTime;
				gdMeterReading.Columns.Add(gcReadingDate);

				GridColumn gcReading = new GridColumn("gcReading" + m_iUniqueNumber, "Reading");
				gcReading.Format = EditBox.TextFormats.IntegerValue;
				gdMeterReading.Columns.Add(gcReading);

				GridColumn gcUsage = new GridColumn("gcUsage" + m_iUniqueNumber, "Usage");
				gcUsage.Format = EditBox.TextFormats.IntegerValue;
				gdMeterReading.Columns.Add(gcUsage);

				GridColumn gcBillableUsage = new GridColumn("gcBillableUsage" + m_iUniqueNumber, "Billable Usage");
				gcBillableUsage.Format = EditBox.TextFormats.IntegerValue;
				gdMeterReading.Columns.Add(gcBillableUsage);

				gdMeterReading.Columns.Add(new GridColumn("gcReason" + m_iUniqueNumber, "Reason"));

				GridColumn gcReadingKey = new GridColumn("gcReadingKey" + m_iUniqueNumber, "Reading Key");
				gcReadingKey.Format = EditBox.TextFormats.IntegerValue;
				gcReadingKey.HideAlways = true;
				gdMeterReading.Columns.Add(gcReadingKey);

				gaMeterReading.PositionedControls.AddAtPosition(gdMeterReading, 1, 0);
				gaMainMeterReading.PositionedControls.AddAtPosition(gaMeterReading, 2, 0);
				gaMainServicePositions.PositionedControls.AddControlRow(new Control[] { gaMainMeterReading });

				if (result.IsSuccess)
				{
					// Rows are added from dtReadings once the grid and its group areas are placed
					// in the main area.
					result += gdMeterReading.AddData(dtReadings);
				}
			}
			return result;
		}

		#region Create Generic Controls
		/// <summary>
		/// Method to create Editbox controls dynamically
		/// </summary>
		/// <param name="sID"></param>
		/// <param name="bIsEnabled"></param>
		/// <param name="iLabelOffSet"></param>
		/// <param name="sLabelText"></param>
		/// <param name="iWidth"></param>
		/// <param name="oTextValue"></param>
		/// <param name="sLabelTip"></param>
		/// <param name="ebFormat"></param>
		/// <returns></returns>
		private EditBox CreateEditBox(string sID,
			bool bIsEnabled,
			int iLabelOffSet,
			String sLabelText,
			int iWidth,
			object oTextValue,
			string sLabelTip,
			EditBox.TextFormats ebFormat)
		{
			EditBox objEditBox = new EditBox();
			objEditBox.ID = sID;
			objEditBox.Enabled = bIsEnabled;
			objEditBox.LabelOffset = Unit.Pixel(iLabelOffSet);
			objEditBox.LabelText = sLabelText;
			objEditBox.Width = iWidth;
			objEditBox.LabelTip = sLabelTip;
			objEditBox.FormatType = ebFormat;
			string sTextValue = NullDefault.StringDefault;
			// For the ShortDateTime format the value must be a boxed DateTime, because the cast
			// throws InvalidCastException for any other type. A value equal to
			// NullDefault.DateTimeDefault leaves the text at the default string. Any other date is
			// written with the current culture's short date pattern.
			if (ebFormat == EditBox.TextFormats.ShortDateTime)
			{
				DateTime dtValue = (DateTime)oTextValue;
				if (dtValue != NullDefault.DateTimeDefault)
				{
					sTextValue = dtValue.ToShortDateString();
				}
			}
			else
			{
				// All other formats go through Converter.CastToString, so a position number 3
				// becomes the text 3.
				sTextValue = Converter.CastToString(oTextValue);
			}

			objEditBox.Text = sTextValue;
			return objEditBox;
		}
		/// <summary>
		/// Method to create Group Area  dynamically
		/// </summary>
		/// <param name="sID"></param>
		/// <param name="Title"></param>
		/// <param name="IconUrl"></param>
		/// <returns></returns>
		private GroupArea CreateGroupArea(string sID, String Title, String IconUrl)
		{
			// Title and icon may be the default string, as for the untitled outer group areas
			// built in DisplayMeter and DisplayMeterReadings.
			GroupArea objGroupArea = new GroupArea();
			objGroupArea.ID = sID;
			objGroupArea.Title = Title;
			objGroupArea.IconUrl = IconUrl;
			return objGroupArea;
		}
		/// <summary>
		/// Method to create Labels dynamically
		/// </summary>
		/// <param name="sID"></param>
		/// <param name="sText"></param>
		/// <param name="sInfoViewer"></param>
		/// <param name="sBind"></param>
		/// <returns></returns>
		private Label CreateLabel(string sID, string sText, string sInfoViewer, string sBind)
		{
			// Every label made here gets SetInnerHtml set to true, along with the given InfoViewer
			// and Bind values. CreateTextTemplate passes default strings for both.
			return new Label()
			{
				ID = sID,
				Text = sText,
				SetInnerHtml = true,
				InfoViewer = sInfoViewer,
				Bind = sBind
			};
		}

		/// <summary>
		/// Method to create Textr Templates dynamically
		/// </summary>
		/// <param name="sID"></param>
		/// <param name="sText"></param>
		/// <returns></returns>
		private TextTemplate CreateTextTemplate(String sID, String sText)
		{
			// The label keeps sID while the template gets a tt prefix. For example,
			// ttIsSubtractive5 gives a template ID of ttttIsSubtractive5, so the two IDs never
			// clash.
			Label objLabel = CreateLabel(sID, sText, NullDefault.StringDefault, NullDefault.StringDefault);
			TextTemplate oTextTemplate = new TextTemplate();
			oTextTemplate.ID = "tt" + sID;
			oTextTemplate.Labels.Add(objLabel);
			// The template puts a bullet image before the {0} placeholder, with the one label in
			// Labels, and the width is fixed at 450 pixels.
			oTextTemplate.Template = "{img:BulletImage.gif}" + "{0}";	
			oTextTemplate.Width = Unit.Pixel(450);
			return oTextTemplate;
		}

		#endregion

		/// <summary>
		/// The default string assigned first is always replaced by the current culture's short date
		/// text.
		/// </summary>
		private string ConvertDateToShortDateString(DateTime objDateTime)
		{
			string sDate = NullDefault.StringDefault;
			sDate = objDateTime.ToShortDateString();
			return sDate;
		}

		private Result DisplayMessage(string sMsgID)
		{
			Result result = Result.Success;
			string sMessage = null;

			// The message text is looked up by ID only when the string table exists. A message box
			// opens only after a successful, non-empty lookup, so a missing string shows nothing.
			if (ServerApplication.Strings != null)
				result += ServerApplication.Strings.LoadLocalString(ref sMessage, this, sMsgID);

			if (result.IsSuccess && sMessage != null && sMessage.Length > 0)
				result += base.OpenMessageBox(sMessage);

			return result;
		}

		/// <summary>
		/// calls route addresses to get data
		/// </summary>
		/// <returns></returns>
		private Result GetRouteAddressInfo(int iAddressKey, int iPosition, out IRouteAddresses objRouteAddresses)
		{
			Result result = Result.Success;
			// The out parameter is assigned on every path. It is null exactly when the error
			// result is added, and the caller still checks it for null before reading the route.
			objRouteAddresses = NewComponent("Welririx.MeterManagement.Water.RouteAddresses", CurrentUser) as IRouteAddresses;
			if (objRouteAddresses != null)
			{
				DBOperativeCollection ops = new DBOperativeCollection();
				// Loads by address key and position number, matching the values
				// DisplayServicePositions passes for the position.
				ops.Add(new IDOperativeByCommonID("MeterManagement.Water", "RouteAddresses.Address.AddressKey", ComparisonOperator.Equal, iAddressKey));
				ops.Add(new IDOperativeByCommonID("MeterManagement.Water", "RouteAddresses.Position", ComparisonOperator.Equal, iPosition));

				result += objRouteAddresses.Load(ops);

			}
			else
			{
				result += new Result(this, AccountServiceSewerInfoViewerApplet.ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "RouteAddresses component is null in GetRouteAddressInfo");
			}

			return result;
		}


		/// <summary>
		/// Method to create Editboxes dynamically
		/// </summary>
		/// <param name="p_sID">ID</param>
		/// <param name="p_sLabelText">Label Text</param>
		/// <param name="p_sLabelTip">Label Tip</param>
		/// <param name="p_sMoniker">Moniker</param>
		/// <param name="p_sBind">Bind</param>
		/// <param name="p_eTextFormat">Text Format</param>
		/// <param name="p_bHasPopup">Has popup for help</param>
		/// <param name="p_bEnabled">enable or not</param>
		/// <param name="p_iWidth">width</param>
		/// <param name="p_iLabelOffset">offset of label</param>
		/// <returns></returns>
		private EditBox CreateEditBox(string p_sID, string p_sLabelText, string p_sLabelTip, string p_sMoniker, string p_sBind, EditBox.TextFormats p_eTextFormat, bool p_bHasPopup, bool p_bEnabled, int p_iWidth, int p_iLabelOffset)
		{
			EditBox objEditBox = new EditBox();
			objEditBox.LabelOffset = new Unit(160, UnitType.Pixel);
			objEditBox.Width = new Unit(p_iWidth, UnitType.Pixel); ;
			objEditBox.Enabled = p_bEnabled;
			objEditBox.HasPopupButton = p_bHasPopup;

			// The offset that remains is p_iLabelOffset, converted implicitly from int to a pixel
			// Unit.
			objEditBox.LabelOffset = p_iLabelOffset;
			objEditBox.ID = p_sID;
			objEditBox.LabelText = p_sLabelText;
			objEditBox.LabelTip = p_sLabelTip;

			// This overload sets Moniker and Bind but no text, so RenderServiceSummaryPage assigns
			// Text itself after each box is created.
			objEditBox.Moniker = p_sMoniker;
			objEditBox.Bind = p_sBind;
			objEditBox.FormatType = p_eTextFormat;

			return objEditBox;
		}
		private Result RenderServiceSummaryPage()
		{
			Result result = Result.Success;
			IAccountService objAccountService = this.CompList.GetByID(m_COMPID_Service) as IAccountService;
			if (objAccountService != null)
			{
				const int iLabelOffset = 95;

				// iRow advances only after the second box of a row, or after a single first-column
				// box. Each code and its description therefore share a row: service on 0, dates on
				// 1, status on 2, class on 3, area on 4, then the optional rows.
				int iRow = 0;

				// retrieving the elements I need
				GroupArea gaMain = FindControl(GetDecoratedName("gaMain")) as GroupArea;
				// gaMain is found by its decorated name, and when it is missing nothing is
				// rendered and Success is returned.
				if (gaMain != null)
				{
					EditBox ebName = CreateEditBox("ebServiceName",
						"Service",
						"Code for the service.",
						"Welririx.Billing.AccountService",
						"AccountService.ServiceOptions.ServiceDefinition.Service",
						EditBox.TextFormats.AlphaNumeric,
						false,
						false,
						200,
						iLabelOffset);
					ebName.MaxLength = 8;

					ebName.Text = objAccountService.ServiceOptions.ServiceDefinition.Service;
					gaMain.PositionedControls.AddAtPosition(ebName, 1, iRow);
					EditBox ebDescription = CreateEditBox("ebServiceDescription",
						"",
						"",
						"Welririx.Billing.AccountService",
						"AccountService.ServiceOptions.ServiceDefinition.Description",
						EditBox.TextFormats.AlphaNumeric,
						false,
						false,
						274,
						0);
					ebDescription.MaxLength = 30;
					ebDescription.Text = objAccountService.ServiceOptions.ServiceDefinition.Description;
					gaMain.PositionedControls.AddAtPosition(ebDescription, 2, iRow++);

					EditBox ebServiceFromDate = CreateEditBox("ebServiceFromDate",
						"Service From",
						"Date indicating the start of the service.",
						"Welririx.Billing.AccountService",
						"AccountService.StartDateTime",
						EditBox.TextFormats.ShortDateTime,
						false,
						false,
						200,
						iLabelOffset);
					ebServiceFromDate.Required = false;
					// The start date is always shown, while the stop date box stays empty when
					// StopDateTime is DateTime.MinValue.
					ebServiceFromDate.Text = objAccountService.StartDateTime.Date.ToShortDateString();
					gaMain.PositionedControls.AddAtPosition(ebServiceFromDate, 1, iRow);

					EditBox ebServiceToDate = CreateEditBox("ebServiceToDate",
						"To",
						"Date  indicating the stop of the service.",
						"Welririx.Billing.AccountService",
						"AccountService.StopDateTime",
						EditBox.TextFormats.ShortDateTime,
						false,
						false,
						125,
						17);
					if (objAccountService.StopDateTime != DateTime.MinValue)
					{
						ebServiceToDate.Text = objAccountService.StopDateTime.Date.ToShortDateString();
					}
					gaMain.PositionedControls.AddAtPosition(ebServiceToDate, 2, iRow++);


					EditBox ebServiceStatus = CreateEditBox("ebServiceStatusName",
						"Service Status",
						"Code for the Service Status.",
						"Welririx.Billing.AccountService",
						"AccountService.Status.Code",
						EditBox.TextFormats.AlphaNumeric,
						false,
						false,
						200,
						iLabelOffset);
					ebServiceStatus.MaxLength = 6;
					ebServiceStatus.Text = objAccountService.Status.Code;
					ebServiceStatus.OnTextChangedRule = "OnChangeServiceStatus";
					gaMain.PositionedControls.AddAtPosition(ebServiceStatus, 1, iRow);


					EditBox ebServiceStatusDescription = CreateEditBox("ebServiceStatusDescription",
						"",
						"",
						"Welririx.Billing.AccountService",
						"AccountService.Status.Description",
						EditBox.TextFormats.AlphaNumeric,
						false,
						false,
						274,
						0);
					ebServiceStatusDescription.MaxLength = 30;
					ebServiceStatusDescription.Text = objAccountService.Status.Description;
					gaMain.PositionedControls.AddAtPosition(ebServiceStatusDescription, 2, iRow++);


					EditBox ebServiceClassName = CreateEditBox("ebServiceClassName",
						"Service Class",
						"Code for the service class.",
						"Welririx.Billing.AccountService",
						"AccountService.ServiceClass1.Code",
						EditBox.TextFormats.AlphaNumeric,
						false,
						false,
						200,
						iLabelOffset);
					ebServiceClassName.MaxLength = 6;
					ebServiceClassName.Text = objAccountService.ServiceClass1.Code;
					ebServiceClassName.OnTextChangedRule = "OnChangeServiceClass";

					gaMain.PositionedControls.AddAtPosition(ebServiceClassName, 1, iRow);

					EditBox ebServiceClassDescription = CreateEditBox("ebServiceClassDescription",
						"",
						"",
						"Welririx.Billing.AccountService",
						"AccountService.ServiceClass1.Description",
						EditBox.TextFormats.AlphaNumeric,
						false,
						false,
						274,
						0);
					ebServiceClassDescription.Text = objAccountService.ServiceClass1.Description;
					ebServiceClassDescription.MaxLength = 30;
					gaMain.PositionedControls.AddAtPosition(ebServiceClassDescription, 2, iRow++);

					EditBox ebServiceAreaName = CreateEditBox("ebServiceAreaName",
						"Service Area",
						"Code for the service area.",
						"Welririx.Billing.AccountService",
						"AccountService.Area.Code",
						EditBox.TextFormats.AlphaNumeric,
						false,
						false,
						200,
						iLabelOffset);
					ebServiceAreaName.OnTextChangedRule = "OnChangeServiceArea";
					ebServiceAreaName.Text = objAccountService.Area.Code;
					ebServiceAreaName.MaxLength = 10;
					gaMain.PositionedControls.AddAtPosition(ebServiceAreaName, 1, iRow);

					EditBox ebServiceAreaDescription = CreateEditBox("ebServiceAreaDescription",
						"",
						"",
						"Welririx.Billing.AccountService",
						"AccountService.Area.Description",
						EditBox.TextFormats.AlphaNumeric,
						false,
						false,
						274,
						0);
					ebServiceAreaDescription.MaxLength = 30;
					ebServiceAreaDescription.Text = objAccountService.Area.Description;
					gaMain.PositionedControls.AddAtPosition(ebServiceAreaDescription, 2, iRow++);

					// Each custom field gets a row only when its configured title differs from the
					// default string. Its value is shown only when it is greater than
					// NullDefault.DoubleDefault. Example: with fields 1 and 3 titled, they take
					// rows 5 and 6.
					if (objAccountService.ServiceOptions.ServiceField1.Title != NullDefault.StringDefault)
					{
						EditBox ebCustomField1 = CreateEditBox("ebCustomField1",
							objAccountService.ServiceOptions.ServiceField1.Title,
							"Service Custom Field",
							"Welririx.Billing.AccountService",
							"AccountService.ServiceField1Value",
							EditBox.TextFormats.DecimalValue,
							false,
							false,
							200,
							iLabelOffset);
						if (objAccountService.ServiceField1Value > NullDefault.DoubleDefault)
						{
							ebCustomField1.Text = objAccountService.ServiceField1Value.ToString();
						};
						ebCustomField1.MaxLength = 12;
						ebCustomField1.RangeMinValid = "0";
						ebCustomField1.DecimalPlaces = 2;
						gaMain.PositionedControls.AddAtPosition(ebCustomField1, 1, iRow);
						iRow++;
					}

					if (objAccountService.ServiceOptions.ServiceField2.Title != NullDefault.StringDefault)
					{
						EditBox ebCustomField2 = CreateEditBox("ebCustomField2",
							objAccountService.ServiceOptions.ServiceField2.Title,
							"Service Custom Field",
							"Welririx.Billing.AccountService",
							"AccountService.ServiceField2Value",
							EditBox.TextFormats.DecimalValue,
							false,
							false,
							200,
							iLabelOffset);
						if (objAccountService.ServiceField2Value > NullDefault.DoubleDefault)
						{
							ebCustomField2.Text = objAccountService.ServiceField2Value.ToString();
						};
						ebCustomField2.MaxLength = 12;
						ebCustomField2.RangeMinValid = "0";
						ebCustomField2.DecimalPlaces = 2;
						gaMain.PositionedControls.AddAtPosition(ebCustomField2, 1, iRow++);
					}

					if (objAccountService.ServiceOptions.ServiceField3.Title != NullDefault.StringDefault)
					{
						EditBox ebCustomField3 = CreateEditBox("ebCustomField3",
							objAccountService.ServiceOptions.ServiceField3.Title,
							"Service Custom Field",
							"Welririx.Billing.AccountService",
							"AccountService.ServiceField3Value",
							EditBox.TextFormats.DecimalValue,
							false,
							false,
							200,
							iLabelOffset);
						ebCustomField3.RangeMinValid = "0";
						ebCustomField3.DecimalPlaces = 2;
						ebCustomField3.MaxLength = 12;
						if (objAccountService.ServiceField3Value > NullDefault.DoubleDefault)
						{
							ebCustomField3.Text = objAccountService.ServiceField3Value.ToString();
						}
						gaMain.PositionedControls.AddAtPosition(ebCustomField3, 1, iRow++);
					}

					// The frequency and last billed rows exist only for services whose fixed
					// charge is billed in advance.
					if (objAccountService.ServiceOptions.IsFixedChargeInAdvance)
					{
						EditBox ebBillingFrequency = CreateEditBox("ebBillingFrequency",
							"Frequency",
							"Billing Frequency.",
							NullDefault.StringDefault,
							NullDefault.StringDefault,
							EditBox.TextFormats.AlphaNumeric,
							false,
							false,
							200,
							iLabelOffset);
						// The frequency is shown as the character whose code is the enum's
						// underlying value; for example, a value of 65 would display A.
						ebBillingFrequency.Text = Converter.CastToString((char)objAccountService.ServiceOptions.Frequency);
						gaMain.PositionedControls.AddAtPosition(ebBillingFrequency, 1, iRow);

						EditBox ebBillingFrequencyDescription = CreateEditBox("ebBillingFrequencyDescription",
							"",
							"",
							"Welririx.Billing.AccountService",
							"AccountService.ServiceOptions.Frequency",
							EditBox.TextFormats.AlphaNumeric,
							false,
							false,
							125,
							0);
						gaMain.PositionedControls.AddAtPosition(ebBillingFrequencyDescription, 2, iRow++);

						// Last billed boxes are added only for an address service key above 1, and
						// they get Bind and Moniker but no text here.
						if (objAccountService.AddressService.AddressServiceKey > 1)
						{
							EditBox ebLastBilledFromDate = CreateEditBox("ebLastBilledFromDate",
								"Last Billed",
								"Last Billed From Date.",
								"Welririx.Billing.AccountService",
								"AccountService.AddressService.FixedChargeFromDate",
								EditBox.TextFormats.ShortDateTime,
								false,
								false,
								200,
								iLabelOffset);
							gaMain.PositionedControls.AddAtPosition(ebLastBilledFromDate, 1, iRow);

							EditBox ebLastBilledToDate = CreateEditBox("ebLastBilledToDate",
								"To",
								"Last Billed To Date.",
								"Welririx.Billing.AccountService",
								"AccountService.AddressService.FixedChargeToDate",
								EditBox.TextFormats.ShortDateTime,
								false,
								false,
								125,
								17);
							gaMain.PositionedControls.AddAtPosition(ebLastBilledToDate, 2, iRow++);
						}
						if (objAccountService.ServiceOptions.IsProratedWhenServiceStarts ||
							objAccountService.ServiceOptions.IsProratedWhenServiceStops)
						{
							// The one-argument overload puts the prorated notices into a separate
							// group area, and it is reached only for fixed charges billed in
							// advance with at least one prorate option set.
							result += RenderServiceSummaryPage(objAccountService);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Create prorated start and stop labels on the "Service and Meters" tab
		/// </summary>
		/// <param name="p_objAccountService">The passed in service</param>
		/// <returns>Result object indicating the result of the processing of the method</returns>
		private Result RenderServiceSummaryPage(IAccountService p_objAccountService)
		{
			Result result = Result.Success;
			GroupArea gaProratedService = FindControl(GetDecoratedName("gaProratedService")) as GroupArea;
			// When the group area is not found, nothing is added and Success is returned. The
			// start notice goes at row 0 and the stop notice at row 1.
			if (gaProratedService != null)
			{
				if (p_objAccountService.ServiceOptions.IsProratedWhenServiceStarts)
				{
					TextTemplate ttProratedServiceStart = CreateTextTemplate("ttProratedServiceStart", "Annual Amount is Prorated When Service Starts");
					gaProratedService.PositionedControls.AddAtPosition(ttProratedServiceStart, 1, 0);
				}
				if (p_objAccountService.ServiceOptions.IsProratedWhenServiceStops)
				{
					TextTemplate ttProratedServiceStop = CreateTextTemplate("ttProratedServiceStop", "Annual Amount is Prorated When Service Stops");
					gaProratedService.PositionedControls.AddAtPosition(ttProratedServiceStop, 1, 1);
				}
			}
			return result;
		}


		#endregion

		/// <summary>
		/// Result codes raised by this applet.
		/// </summary>
		public struct ResultCodesApplet
		{
			/// <summary>
			/// The single code used for every component-is-null error raised in this class.
			/// </summary>
			public static long ComponentIsNull;
		}
	}
}
