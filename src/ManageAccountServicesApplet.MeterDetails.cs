/*
 * Fills the meter and reading parts of the account-service-position editing screen in a billing
 * page. GetFinalMeterDateTime picks a cutoff date. GetMeterDetails uses that date to find the
 * meter installed at an address and position, and GetRouteAddressInfo finds the route for them.
 * SetControlsIDAndValues writes those values into a group of controls and rebinds the controls to
 * the component stored in CompList under m_DUMMYACCOUNTSERVICEPOSITION. The initial and final
 * reading setters also update the MoveInReading and MoveOutReading keys on that same component.
 * RenderServicePosUsingAddressService builds one account service position per address service
 * position and passes the rows to the grid renderer.
 */
using System;
using System.Collections;
using System.Data;
using System.Resources;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;
using System.Data.OleDb;
using Welririx.UI.Web;
using Welririx.Billing;
using Welririx.AssetManagement;
using Welririx.MeterManagement;
using Welririx.MeterManagement.Water;
using Welririx.AssetManagement.Water;
using Welririx.AssetManagement.Sewer;
using Welririx.AssetManagement.Storm;

namespace Welririx.Billing
{
	/// <summary>
	/// ManageAccountServicesApplet.
	/// </summary>
	public partial class ManageAccountServicesApplet : Welririx.UI.Web.InfoViewerApplet
	{
		#region Helper Methods
		/// <summary>
		/// Adds the 24 typed reading columns to the caller's table, which is passed by ref so the
		/// columns land on it. If a column name already exists, DataTable throws. The catch turns
		/// that into an error Result, and any columns added before the throw stay on the table.
		/// </summary>
		private Result CreateTrackedMeterReadingsDataTable(ref DataTable p_dtMeterReadings)
		{
			Result oResult = Result.Success;
			try
			{
				p_dtMeterReadings.Columns.Add(new DataColumn("gcTrackedReadingKey", typeof(Int32)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcReadingKey", typeof(Int32)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcReadingDate", typeof(DateTime)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcBillNo", typeof(String)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcMeterID", typeof(String)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcReading", typeof(Double)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcUsage", typeof(Double)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcBillable", typeof(Double)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcCycle", typeof(Boolean)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcNoRead", typeof(Boolean)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcAudit", typeof(Boolean)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcReaderCode", typeof(String)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcProbCode", typeof(String)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcEstimate", typeof(Boolean)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcInitial", typeof(Boolean)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcFinal", typeof(Boolean)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcReadyToBill", typeof(Boolean)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcReadBy", typeof(String)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcSource", typeof(String)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcReason", typeof(String)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcFieldNotes", typeof(String)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcInspection", typeof(Int32)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcHighReading", typeof(Double)));
				p_dtMeterReadings.Columns.Add(new DataColumn("gcLowReading", typeof(Double)));
			}
			catch (Exception exc)
			{
				// Exceptions are not rethrown. The caller learns of a failure only through the
				// returned Result.
				oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, exc.Message + " in CreateTrackedMeterReadingsDataTable().");
			}
			return oResult;
		}

		/// <summary>
		/// Looks up the route ID and sequence number for an address and position through a
		/// RouteAddresses component. On any failure the outputs keep their NullDefault values, so
		/// callers can compare against NullDefault to detect "no route".
		/// </summary>
		private Result GetRouteAddressInfo(Int32 p_iAddressKey, Int32 p_iPositions,
			out String p_sRouteID, out Int32 p_iRouteSeq)
		{
			Result oResult = Result.Success;
			// Out parameters are set to defaults first, so they are assigned on every path,
			// including when the component cannot be created.
			p_sRouteID = NullDefault.StringDefault;
			p_iRouteSeq = NullDefault.IntDefault;

			IRouteAddresses oIRouteAddresses = NewComponent(_ROUTEADDRESSESMoniker, CurrentUser) as IRouteAddresses;
			if(oIRouteAddresses != null)
			{
				// The lookup's Result is added onto oResult, and the IsSuccess checks below read
				// that combined result.
				oResult += oIRouteAddresses.GetRouteAddressInformation(p_iAddressKey, p_iPositions);
				if(oResult.IsSuccess)
				{
					p_sRouteID = oIRouteAddresses.Route.RouteId;
					p_iRouteSeq = oIRouteAddresses.SequenceNumber;
				}
				// A failed lookup gets one extra error with this method's name added to it. The
				// outputs keep their defaults.
				if(!oResult.IsSuccess)
				{
					oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load RouteAddressesInformation in GetRouteAddressInfo().");
				}
			}
			else
			{
				oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object of RouteAddresses in GetRouteAddressInfo().");
			}

			return oResult;
		}

		/// <summary>
		/// Finds the asset recorded at the address and position on p_dtToDateTime and returns its
		/// ID. It then loads the matching water, sewer or storm meter to get the unit type code and
		/// installed date. Only a water meter whose unit type is configured as Compound sets
		/// p_bIsCompoundDualMeter. Any other asset type returns just the meter ID.
		/// </summary>
		private Result GetMeterDetails(ServiceDefinitionAssetType p_eAssetType, Int32 p_iPosition, Int32 p_iAddressKey,
			DateTime p_dtToDateTime,
			out String p_sMeterID, out String p_sMeterType, out DateTime p_dtInstalledDateTime,
			out Boolean p_bIsCompoundDualMeter)
		{
			Result oResult = Result.Success;
			// Defaults let callers test for "no meter". For example, SetControlsIDAndValues
			// disables the set and clear reading labels when the meter ID is still StringDefault.
			p_sMeterID = NullDefault.StringDefault;
			p_sMeterType = NullDefault.StringDefault;
			p_dtInstalledDateTime = NullDefault.DateTimeDefault;
			p_bIsCompoundDualMeter = false;

			ILocationHistoryCollection oILHCollection = NewComponent(_LOCATIONHISTORYCOLLECTIONMoniker, CurrentUser) as ILocationHistoryCollection;
			if(oILHCollection != null)
			{
				oResult += oILHCollection.GetAssetOnThisDate(p_dtToDateTime, p_iAddressKey, p_iPosition, Converter.CastToInt(p_eAssetType));
				// If no history entry exists on that date, nothing below runs: the outputs stay at
				// their defaults and the Result stays a success.
				if(oResult.IsSuccess && oILHCollection.Count > 0)
				{
					// Only the first history entry is used. If the collection holds more than one,
					// the rest are ignored.
					ILocationHistory oILocationHistory = oILHCollection[0] as ILocationHistory;
					if(oILocationHistory != null)
					{
						p_sMeterID = oILocationHistory.Asset.ID;
						// The meter ID is already set at this point, so if LoadByID fails the
						// caller gets a meter ID with a default type and installed date.
						if(p_eAssetType.Equals(ServiceDefinitionAssetType.WaterMeter))
						{
							IWaterMeter oIWaterMeter = NewComponent(_WATERMETERMoniker, CurrentUser) as IWaterMeter;
							if(oIWaterMeter != null)
							{
								oIWaterMeter.ID = oILocationHistory.Asset.ID;
								oResult += oIWaterMeter.LoadByID();
								if(oResult.IsSuccess)
								{
									p_sMeterType = oIWaterMeter.UnitType.Code;
									p_dtInstalledDateTime = oIWaterMeter.InstalledDate;
									// Compound is checked only on water meters. Sewer and storm
									// meters always leave the flag false.
									if(oIWaterMeter.UnitType.Configuration == MeterRegisterConfig.Compound)
									{
										p_bIsCompoundDualMeter = true;
									}
								}
							}
							else
							{
								oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object of WaterMeter in GetMeterDetails().");
							}
						}
						else if(p_eAssetType.Equals(ServiceDefinitionAssetType.SewerMeter))
						{
							ISewerMeter oISewerMeter = NewComponent(_SEWERMETERMoniker, CurrentUser) as ISewerMeter;
							if(oISewerMeter != null)
							{
								oISewerMeter.ID = oILocationHistory.Asset.ID;
								oResult += oISewerMeter.LoadByID();
								if(oResult.IsSuccess)
								{
									p_sMeterType = oISewerMeter.UnitType.Code;
									p_dtInstalledDateTime = oISewerMeter.InstalledDate;
								}
							}
							else
							{
								oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object of SewerMeter in GetMeterDetails().");
							}
						}
						else if(p_eAssetType.Equals(ServiceDefinitionAssetType.StormMeter))
						{
							IStormMeter oIStormMeter = NewComponent(_STORMMETERMoniker, CurrentUser) as IStormMeter;
							if(oIStormMeter != null)
							{
								oIStormMeter.ID = oILocationHistory.Asset.ID;
								oResult += oIStormMeter.LoadByID();
								if(oResult.IsSuccess)
								{
									p_sMeterType = oIStormMeter.UnitType.Code;
									p_dtInstalledDateTime = oIStormMeter.InstalledDate;
								}
							}
							else
							{
								oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object of StormMeter in GetMeterDetails().");
							}
						}
					}
				}
				// Any earlier failure, from the history query or a meter load, gets a generic
				// "Unable to load assets" error added to it.
				if(!oResult.IsSuccess)
				{
					oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load assets in GetMeterDetails().");
				}
			}
			else
			{
				oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object of HistoryLocationCollection in GetMeterDetails().");
			}

			return oResult;
		}

		/// <summary>
		/// Chooses the cutoff date for the meter lookup. The final reading date comes first, then
		/// the stop date, then the server's current date. For example, final = DateTimeDefault and
		/// stop = 31 March gives 31 March; if both are DateTimeDefault, the result is GetDateNow().
		/// The Result is always a success.
		/// </summary>
		private Result GetFinalMeterDateTime(DateTime p_dtFinalReadingDateTime, DateTime p_dtStopDateTime,
			out DateTime p_dtToDateTime)
		{
			Result oResult = Result.Success;
			p_dtToDateTime = NullDefault.DateTimeDefault;

			if(!p_dtFinalReadingDateTime.Equals(NullDefault.DateTimeDefault))
			{
				p_dtToDateTime = p_dtFinalReadingDateTime;
			}
			else if(!p_dtStopDateTime.Equals(NullDefault.DateTimeDefault))
			{
				p_dtToDateTime = p_dtStopDateTime;
			}
			else
			{
				p_dtToDateTime = ServerApplication.GetDateNow();
			}

			return oResult;
		}

		/// <summary>
		/// Shows an initial reading in its edit boxes and stores its key as MoveInReading on the
		/// position component in CompList. A DateTimeDefault date or a negative reading blanks the
		/// matching box, so -1 can be passed to mean "no reading".
		/// </summary>
		private Result SetInitialMeterReadingFields(Int32 p_iReadingKey, DateTime p_dtReadingDateTime,
			Double p_dReading)
		{
			Result oResult = Result.Success;

			if(!p_dtReadingDateTime.Equals(NullDefault.DateTimeDefault))
			{
				oResult += SetControlValueContaining(_INITMTRREADINGDATETIMEEditBox, p_dtReadingDateTime);
			}
			else
			{
				oResult += SetControlValueContaining(_INITMTRREADINGDATETIMEEditBox, NullDefault.StringDefault);
			}

			// Zero counts as a real reading and is displayed. Only negative values clear the box.
			if(p_dReading >= 0)
			{
				oResult += SetControlValueContaining(_INITMREADINGEditBox, p_dReading);
			}
			else
			{
				oResult += SetControlValueContaining(_INITMREADINGEditBox, NullDefault.StringDefault);
			}

			// The component must already be registered in CompList under
			// m_DUMMYACCOUNTSERVICEPOSITION. Otherwise only the boxes change and an error Result
			// comes back.
			IAccountServicePosition oIAccountServicePosition = CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;
			if(oIAccountServicePosition != null)
			{
				oIAccountServicePosition.MoveInReading = p_iReadingKey;
			}
			else
			{
				oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountServicePosition in CompList in SetInitialMeterReadingFields().");
			}

			return oResult;
		}

		/// <summary>
		/// Mirror of SetInitialMeterReadingFields for the final reading: it fills the final date
		/// and reading boxes and stores the key as MoveOutReading. The same blanking rules apply: a
		/// DateTimeDefault date or a negative reading leaves that box empty.
		/// </summary>
		private Result SetFinalMeterReadingFields(Int32 p_iReadingKey, DateTime p_dtReadingDateTime,
			Double p_dReading)
		{
			Result oResult = Result.Success;

			if(!p_dtReadingDateTime.Equals(NullDefault.DateTimeDefault))
			{
				oResult += SetControlValueContaining(_FINALMTRREADINGDATETIMEEditBox, p_dtReadingDateTime);
			}
			else
			{
				oResult += SetControlValueContaining(_FINALMTRREADINGDATETIMEEditBox, NullDefault.StringDefault);
			}

			if(p_dReading >= 0)
			{
				oResult += SetControlValueContaining(_FINALMREADINGEditBox, p_dReading);
			}
			else
			{
				oResult += SetControlValueContaining(_FINALMREADINGEditBox, NullDefault.StringDefault);
			}

			IAccountServicePosition oIAccountServicePosition = CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;
			if(oIAccountServicePosition != null)
			{
				oIAccountServicePosition.MoveOutReading = p_iReadingKey;
			}
			else
			{
				oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountServicePosition in CompList in SetFinalMeterReadingFields().");
			}

			return oResult;
		}

		/// <summary>
		/// Walks every direct child of the group area and adjusts it by control type and ID.
		/// Data-bound controls get their Bind prefixed with m_DUMMYACCOUNTSERVICEPOSITION so they
		/// bind through that CompList component. Display-only boxes get the meter, route and
		/// reading values. Action labels are relabelled or disabled based on whether readings and a
		/// meter exist. Each reading-details list holds the date at index 0 and the reading at
		/// index 1.
		/// </summary>
		private Result SetControlsIDAndValues(GroupArea gaServiceDefOptions, String p_sPosition,
			ArrayList p_alInitialReadingDetails, ArrayList p_alFinalReadingDetails,
			String p_sMeterID, String p_sMeterType, DateTime p_dtInstalledDateTime, String p_sRouteID,
			Int32 p_iRouteSeq, String p_sSuffixToControlID, ref Int16 p_iControlTabIndex,
			Boolean p_bIsCompoundDualMeter, Int32 p_iAccountServicePositionKey)
		{
			Result oResult = Result.Success;

			try
			{
				IEnumerator enumerator = gaServiceDefOptions.Controls.GetEnumerator();
				while(enumerator.MoveNext())
				{
					if(enumerator.Current is EditBox)
					{
						EditBox oEditBox = enumerator.Current as EditBox;
						if(oEditBox != null)
						{
							if(oEditBox.ID.Equals(_SPSTARTDATEEditBox))
							{
								oEditBox.Bind = m_DUMMYACCOUNTSERVICEPOSITION + oEditBox.Bind;
							}
							else if(oEditBox.ID.Equals(_SPSTOPDATEEditBox))
							{
								oEditBox.Bind = m_DUMMYACCOUNTSERVICEPOSITION + oEditBox.Bind;
							}
							else if(oEditBox.ID.Equals(_POSITIONEditBox))
							{
								oEditBox.Bind = m_DUMMYACCOUNTSERVICEPOSITION + oEditBox.Bind;
								// The position number is editable only when the position key is
								// below 1. Any position with a key of 1 or more keeps the box's
								// existing Enabled state.
								if(p_iAccountServicePositionKey < 1)
								{
									oEditBox.Enabled = true;
								}
							}
							else if(oEditBox.ID.Equals(_CONSUMEPERCENTAGEEditBox))
							{
								oEditBox.Bind = m_DUMMYACCOUNTSERVICEPOSITION + oEditBox.Bind;
							}
							else if(oEditBox.ID.Equals(_INITMTRREADINGDATETIMEEditBox))
							{
								// A DateTimeDefault date leaves the box untouched rather than
								// blanking it, unlike the reading boxes below, which are set to
								// empty.
								if(!Convert.ToDateTime(p_alInitialReadingDetails[0]).Equals(NullDefault.DateTimeDefault))
								{
									oResult += SetControlValueContaining(oEditBox.ClientID, Convert.ToDateTime(p_alInitialReadingDetails[0]));
								}
							}
							else if(oEditBox.ID.Equals(_INITMREADINGEditBox))
							{
								// The reading goes through CastToInt only for the sign test. The
								// text shows the stored value, so with [DateTimeDefault, -1] the
								// box becomes empty, and with [date, 125.5] it shows "125.5".
								if(Converter.CastToInt(p_alInitialReadingDetails[1]) >= 0)
								{
									oEditBox.Text = Converter.CastToString(p_alInitialReadingDetails[1]);
								}
								else
								{
									oEditBox.Text = NullDefault.StringDefault;
								}
							}
							else if(oEditBox.ID.Equals(_FINALMTRREADINGDATETIMEEditBox))
							{
								if(!Convert.ToDateTime(p_alFinalReadingDetails[0]).Equals(NullDefault.DateTimeDefault))
								{
									oResult += SetControlValueContaining(oEditBox.ClientID, Convert.ToDateTime(p_alFinalReadingDetails[0]));
								}
							}
							else if(oEditBox.ID.Equals(_FINALMREADINGEditBox))
							{
								if(Converter.CastToInt(p_alFinalReadingDetails[1]) >= 0)
								{
									oEditBox.Text = Converter.CastToString(p_alFinalReadingDetails[1]);
								}
								else
								{
									oEditBox.Text = NullDefault.StringDefault;
								}
							}
							else if(oEditBox.ID.Equals(_METERIDEditBox))
							{
								oEditBox.Text = p_sMeterID;
							}
							else if(oEditBox.ID.Equals(_METERTYPEEditBox))
							{
								oEditBox.Text = p_sMeterType;
							}
							else if(oEditBox.ID.Equals(_INSTALLEDDATEEditBox))
							{
								// Only the short date form of the installed date is shown. A
								// DateTimeDefault value leaves whatever text the box already had.
								if(!p_dtInstalledDateTime.Equals(NullDefault.DateTimeDefault))
								{
									oEditBox.Text = Converter.CastToString(p_dtInstalledDateTime.ToShortDateString());
								}
							}
							else if(oEditBox.ID.Equals(_ROUTEIDEditBox))
							{
								// Route ID and sequence are written only when GetRouteAddressInfo
								// found them, so default values leave the boxes as they are.
								if(!p_sRouteID.Equals(NullDefault.StringDefault))
								{
									oEditBox.Text = p_sRouteID;
								}
							}
							else if(oEditBox.ID.Equals(_ROUTESEQEditBox))
							{
								if(!p_iRouteSeq.Equals(NullDefault.IntDefault))
								{
									oEditBox.Text = Converter.CastToString(p_iRouteSeq);
								}
							}
							oEditBox.ID = oEditBox.ID;
						}
					}
					else if(enumerator.Current is Welririx.UI.Web.Controls.CheckBox)
					{
						Welririx.UI.Web.Controls.CheckBox oCheckBox = enumerator.Current as Welririx.UI.Web.Controls.CheckBox;
						if(oCheckBox != null)
						{
							oCheckBox.Bind = m_DUMMYACCOUNTSERVICEPOSITION + oCheckBox.Bind;
							oCheckBox.ID = oCheckBox.ID;
						}
					}
					else if(enumerator.Current is Welririx.UI.Web.Controls.Label)
					{
						Welririx.UI.Web.Controls.Label oLabel = enumerator.Current as Welririx.UI.Web.Controls.Label;
						if(oLabel != null)
						{
							// This check uses a key strictly greater than 1, so the
							// load-meter-details label stays visible for keys of 0 and 1.
							if(p_iAccountServicePositionKey > 1 && oLabel.ID.Equals(m_LOADMETERDETAILSLabel))
							{
								oLabel.Visible = false;
							}

							if(p_alInitialReadingDetails != null)
							{
								// These label checks use Contains rather than Equals, so any label
								// whose ID includes the constant matches. When a reading date is
								// present, the label reads "Reset".
								if(!Convert.ToDateTime(p_alInitialReadingDetails[0]).Equals(NullDefault.DateTimeDefault)
									&& oLabel.ID.Contains(_SETINITMTRREADLabel))
								{
									oLabel.Text = "Reset";
								}
							}
							if(p_alFinalReadingDetails != null)
							{
								if(!Convert.ToDateTime(p_alFinalReadingDetails[0]).Equals(NullDefault.DateTimeDefault)
									&& oLabel.ID.Contains(_SETFINALMTRREADINGSLabel))
								{
									oLabel.Text = "Reset";
								}
							}
							// Without a meter ID (StringDefault from GetMeterDetails), all four
							// set and clear reading actions are disabled.
							if(oLabel.ID.Contains(_SETFINALMTRREADINGSLabel) && p_sMeterID == NullDefault.StringDefault)
							{
								oLabel.InfoViewerEnabled = false;
							}
							if(oLabel.ID.Contains(_SETINITMTRREADLabel) && p_sMeterID == NullDefault.StringDefault)
							{
								oLabel.InfoViewerEnabled = false;
							}
							if(oLabel.ID.Contains(_CLEARFINALMTRREADINGSLabel) && p_sMeterID == NullDefault.StringDefault)
							{
								oLabel.InfoViewerEnabled = false;
							}
							if(oLabel.ID.Contains(_CLEARINITMTRREADLabel) && p_sMeterID == NullDefault.StringDefault)
							{
								oLabel.InfoViewerEnabled = false;
							}
						}
					}
					else if(enumerator.Current is Welririx.UI.Web.Controls.Grid)
					{
					}
					else if(enumerator.Current is Welririx.Property.AddressControl || enumerator.Current is Welririx.UI.Web.Controls.AddressControlBase)
					{
						// The type test also accepts AddressControlBase, but the cast is to
						// Property.AddressControl. A control that is only an AddressControlBase
						// gives null here and is left unchanged.
						Welririx.Property.AddressControl oAddressControl = enumerator.Current as Welririx.Property.AddressControl;
						if(oAddressControl != null)
						{
							oAddressControl.Bind = m_DUMMYACCOUNTSERVICEPOSITION + oAddressControl.Bind;
							oAddressControl.ID = oAddressControl.ID;

							IAccountService oIAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
							// The address is read-only when the position key is above 1 or when
							// the account service's definition has the Accounts category.
							if(p_iAccountServicePositionKey > 1 || oIAccountService.ServiceOptions.ServiceDefinition.ServiceCategory == ServiceDefinitionCategory.Accounts)
							{
								oAddressControl.Type = AddressControlBase.ControlType.ReadOnly;
							}
						}
					}
					else if(enumerator.Current is DropDownBox)
					{
						DropDownBox oDropDownBox = enumerator.Current as DropDownBox;
						if(oDropDownBox != null)
						{
							// Only the compound meter dropdown gets its Bind and ListBindEnum
							// prefixed. Other dropdowns keep their bindings.
							if(oDropDownBox.ID.Equals(_COMPOUNDMETERDropDownBox))
							{
								oDropDownBox.Bind = m_DUMMYACCOUNTSERVICEPOSITION + oDropDownBox.Bind;
								oDropDownBox.ListBindEnum = m_DUMMYACCOUNTSERVICEPOSITION + oDropDownBox.ListBindEnum;
							}
							oDropDownBox.ID = oDropDownBox.ID;
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Any exception during the walk stops processing of the remaining controls and is
				// returned as an error Result.
				oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, exc.Message + " in SetControlsIDAndValues().");
			}

			return oResult;
		}

		/// <summary>
		/// Swaps in the quantity/garbage service-position user control, clears its group area and
		/// rebuilds it through DynamicGUI. With reloadServicePositionOnly it hands an empty table
		/// to ReloadServicePositions and returns. Otherwise it builds one new account service
		/// position per address service position, registers each in CompList, adds a row for each
		/// to a table, and renders that table as a grid.
		/// </summary>
		private Result RenderServicePosUsingAddressService(IAddressService p_objAddressService, bool reloadServicePositionOnly)
		{
			Result oResult = Result.Success;

			oResult += SwapView(_QUANTITYGARBAGEFIELDUserControlContainer, this.PagePath + _ACCOUNTQTYGARBAGESERVICEPOSFIELDSPage);
			if(!oResult.IsSuccess)
			{
				oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to perform swap operation in RenderServicePosUsingAddressService().");
			}

			// The group area belongs to the swapped-in user control, so it is looked up only after
			// the swap succeeds.
			if(oResult.IsSuccess)
			{
				GroupArea gaServicePos = FindControl(_QTYGARBAGESERVICEPOSFIELDGroupArea) as GroupArea;
				if(gaServicePos != null)
				{
					// Clearing first means controls from an earlier render are not kept alongside
					// the new ones.
					gaServicePos.Controls.Clear();
					DynamicGUI oDynamicGUI = new DynamicGUI(gaServicePos);
					oDynamicGUI.SetToDefaultParent();
					ArrayList alInitialReadingDetails = new ArrayList();
					// The placeholder reading lists use DateTimeDefault and -1 to mean "no
					// reading". SetControlsIDAndValues reads those values as empty and keeps the
					// Set labels unchanged.
					alInitialReadingDetails.Add(NullDefault.DateTimeDefault);
					alInitialReadingDetails.Add(-1);
					ArrayList alFinalReadingDetails = new ArrayList();
					alFinalReadingDetails.Add(NullDefault.DateTimeDefault);
					alFinalReadingDetails.Add(-1);
					int iAccountServiceOptionCount = 1;

					DataTable dt = new DataTable();

					if (reloadServicePositionOnly)
					{
						// This path returns before the loop, so no positions are created or added
						// to CompList.
						oResult += ReloadServicePositions(oDynamicGUI, dt, p_objAddressService.AddressServiceKey, false);
						return oResult;
					}

					foreach (IAddressServicePosition objAddressServicePosition in p_objAddressService.AddressServicePositions)
					{
						IAccountServicePosition objAccountServicePosition = NewComponent(_ACCOUNTSERVICEPOSITIONMoniker, CurrentUser) as IAccountServicePosition;
						if (objAccountServicePosition != null)
						{
							objAccountServicePosition.IsSubtractive = objAddressServicePosition.IsSubtractive;
							objAccountServicePosition.Position = objAddressServicePosition.Position;
							objAccountServicePosition.ConsumptionPercentage = objAddressServicePosition.ConsumptionPercentage;
							objAccountServicePosition.AssetType = objAddressServicePosition.AssetType;
							// New positions start today with no stop date. A DateTimeDefault stop
							// date is passed to the table builder below.
							objAccountServicePosition.StartDateTime = ServerApplication.GetDateToday();
							objAccountServicePosition.Address.AddressKey = objAddressServicePosition.Address.AddressKey;
							oResult += objAccountServicePosition.Address.LoadByKey();
							if (oResult.IsSuccess)
							{
								// The CompList ID joins the address key and position with no
								// separator. For example, address key 12 and position 3 give
								// "AccountServicePosition_123".
								CompList.Add(objAccountServicePosition, "AccountServicePosition_" + Converter.CastToString(objAccountServicePosition.Address.AddressKey) + Converter.CastToString(objAccountServicePosition.Position));
							}
							// An address that fails to load ends the loop. Positions processed
							// before it stay in CompList and in the table.
							if (!oResult.IsSuccess)
							{
								oResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load Address in RenderServicePosUsingAddressService().");
								break;
							}
							if (oResult.IsSuccess)
							{
								oResult += BuildAccountServicePositionDataTable(ref dt
									, objAccountServicePosition.AccountServicePositionKey
									, objAccountServicePosition.Address
									, objAccountServicePosition.Position
									, objAccountServicePosition.AssetType
									, objAccountServicePosition.IsSubtractive
									, objAccountServicePosition.ConsumptionPercentage
									, ServerApplication.GetDateToday()
									, NullDefault.DateTimeDefault
									, alInitialReadingDetails
									, alFinalReadingDetails
									, iAccountServiceOptionCount
								);

								// The option counter starts at 1 and goes up only for positions
								// whose row was built, so it numbers the rows 1, 2, 3 in loop
								// order.
								iAccountServiceOptionCount += 1;
							}
						}
						else
						{
							oResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object of AccountServicePosition in RenderServicePosUsingAddressService().");
							break;
						}
					}

					// This runs even after a break in the loop, so the grid shows the rows built
					// up to the failure while the Result carries the error.
					oResult += RenderServicePositionSectionsInGrid(oDynamicGUI, dt, false);
				}
				else
				{
					oResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Null Control gaGarbageQuantityField in RenderServicePosUsingAddressService().");
				}
			}

			return oResult;
		}
		#endregion
	}
}
