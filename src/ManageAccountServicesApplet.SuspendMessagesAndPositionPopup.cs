/*
 * Supports the account-service page's suspend-date checks, message boxes and validation messages,
 * winter-average and average-annual-consumption labels, and the add/edit popup for service
 * positions. The popup works on a scratch position kept in the component list under
 * m_DUMMYACCOUNTSERVICEPOSITION. RenderAccountServicePositionPopup fills it from page state,
 * either from scratch in ADD mode or from the list entry being edited.
 * ValidateAndSaveAccountServicePosition checks it and then calls SaveAccountServicePosition, which
 * copies it back into the list and can close the modal view. Shared page state (current address
 * key, position, position key and add/update mode) links these steps, so the popup must be
 * rendered before it is saved.
 */
namespace Welririx.Billing
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Text;
    using System.Web.UI;

    using Welririx.AssetManagement;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using static Welririx.UI.Web.Controls.CmdShowMessageBox;
    using Welririx.UI.Web.Events;
    using Welririx.AssetManagement;
    using Welririx.AssetManagement.Water;

    public partial class ManageAccountServicesApplet : Welririx.UI.Web.InfoViewerApplet
    {
        /// <summary>
        /// Compares the suspend dates saved in page state with the ones now on the service. The out
        /// flags report which date changed, and p_sScenario classifies the change. Both saved dates
        /// must exist; a missing one adds a Severe result, and the from-date is only read when the
        /// to-date was found.
        /// </summary>
        private Result GetSuspendService(IAccountService p_objAccountService, out bool p_bChangeSuspendedFrom, out bool p_bChangeSuspendedTo, out string p_sScenario, out DateTime p_dtOldSuspendedFrom, out DateTime p_dtOldSuspendedTo)
        {
            Result Result = Result.Success;
            // All outs are set first so every return path leaves them defined, including the
            // failure paths.
            p_bChangeSuspendedFrom = NullDefault.BoolDefault;
            p_bChangeSuspendedTo = NullDefault.BoolDefault;
            p_sScenario = NullDefault.StringDefault;
            p_dtOldSuspendedTo = NullDefault.DateTimeDefault;
            p_dtOldSuspendedFrom = NullDefault.DateTimeDefault;

            object objSuspendedTo = GetStateValue(_SVSUSPENDTODATE);

            if (objSuspendedTo != null)
            {
                // The old to-date is returned even when it matches the current one, so callers
                // always get the saved value.
                p_dtOldSuspendedTo = Convert.ToDateTime(objSuspendedTo);
                if (Convert.ToDateTime(objSuspendedTo) != p_objAccountService.SuspendToDate)
                {
                    p_bChangeSuspendedTo = true;
                }
            }
            else
            {
                Result += new Result(this, 0L, ResultSeverity.Severe, "Suspend To not found in GetSuspendService().");
            }
            if (Result.IsSuccess == true)
            {
                object objSuspendedFrom = GetStateValue(_SVSUSPENDFROMDATE);

                if (objSuspendedFrom != null)
                {
                    p_dtOldSuspendedFrom = Convert.ToDateTime(objSuspendedFrom);
                    if (Convert.ToDateTime(objSuspendedFrom) != p_objAccountService.SuspendFromDate)
                    {
                        p_bChangeSuspendedFrom = true;
                    }

                    // Scenario A: no saved suspend-from (DateTime.MinValue) and one is now set.
                    // Example: saved MinValue, current 1 March gives "A".
                    if (Convert.ToDateTime(objSuspendedFrom) == DateTime.MinValue && p_objAccountService.SuspendFromDate != DateTime.MinValue)
                    {
                        p_sScenario = "A";
                    }
                    else if (Convert.ToDateTime(objSuspendedFrom) != DateTime.MinValue && p_objAccountService.SuspendFromDate == DateTime.MinValue)
                    {
                        p_sScenario = "B";
                    }
                    else if (Convert.ToDateTime(objSuspendedFrom) != DateTime.MinValue && (p_bChangeSuspendedFrom || p_bChangeSuspendedTo))
                    {
                        p_sScenario = "C";
                    }
                }
                else
                {
                    Result += new Result(this, 0L, ResultSeverity.Severe, "Suspend from not found in GetSuspendService().");
                }
            }
            return Result;
        }


        /// <summary>
        /// Loads the localized text for p_sMsgID and formats it with the given values as positional
        /// arguments. Only the "OnConfirmSuspendedService" name opens a box: a Yes/No box routed to
        /// OnConfirmSuspendedAccountService with No as the default. Any other name just returns the
        /// load result without showing anything.
        /// </summary>
        private Result DisplaySuspendServiceMessage(string p_sMsgID, string p_sDelegateName, params object[] p_objSuspendServices)
        {
            Result result = Result.Success;
           
            // The message ID is the starting text, so the ID itself stays as the text if
            // LoadLocalString does not replace it.
            string sResponseMessage = p_sMsgID;
            result += ServerApplication.Strings.LoadLocalString(ref sResponseMessage, this, p_sMsgID);
            sResponseMessage = string.Format(sResponseMessage, p_objSuspendServices);
            if (p_sDelegateName.Equals("OnConfirmSuspendedService"))
            {
                result += this.OpenMessageBox(sResponseMessage, MessageBoxType.YesNo, new EventDelegate(OnConfirmSuspendedAccountService), MessageBoxButton.No);
            }
            return result;
        }

        /// <summary>
        /// Chooses the edit title when the service key is greater than 1, which is treated as an
        /// existing record, and the add title otherwise. For example, key 0 or 1 gives the add
        /// title. The title constant is also the fallback text if localization does not replace it.
        /// </summary>
        private Result GetPageTitle(int p_iAccountServiceKey, ref string p_sMsg)
        {
            Result result = Result.Success;            
            if (p_iAccountServiceKey > 1)
            {
                p_sMsg = _TITLEOFPAGEFOREDIT;
                result += ServerApplication.Strings.LoadLocalString(ref p_sMsg, this, _TITLEOFPAGEFOREDIT);
            }
            else
            {
                p_sMsg = _TITLEOFPAGEFORADD;
                result += ServerApplication.Strings.LoadLocalString(ref p_sMsg, this, _TITLEOFPAGEFORADD);
            }
            return result;
        }

        /// <summary>
        /// Returns the text after the last underscore of a control ID, for example "grid_row_3"
        /// gives "3". With no underscore, LastIndexOf returns -1, so Substring(0) returns the whole
        /// ID. A null or empty ID returns the string default.
        /// </summary>
        private string GetControlIDSuffix(string p_sControlID)
        {
            string sControlIDSuffix = NullDefault.StringDefault;
            if (p_sControlID != null && p_sControlID.Length > 0)
            {
                sControlIDSuffix = p_sControlID.Substring(p_sControlID.LastIndexOf("_") + 1);
            }
            return sControlIDSuffix;
        }

        /// <summary>
        /// Routes one localized message to a control validation message, an OK box, or a Yes/No
        /// box, depending on the delegate name and control ID. p_iAccountServiceOrPosKey is only
        /// used to choose the OK box title through GetPageTitle.
        /// </summary>
        private Result DisplayMessage(string p_sMsgID, string p_strControlID, string p_sDelegateName, string p_sMessageValues, int p_iAccountServiceOrPosKey)
        {
            Result result = Result.Success;
            string sResponseMessage = p_sMsgID;
            result += ServerApplication.Strings.LoadLocalString(ref sResponseMessage, this, p_sMsgID);

            // An empty delegate name means a plain message with no follow-up callback.
            if (p_sDelegateName.Equals(NullDefault.StringDefault))
            {
                if (!p_strControlID.Equals(NullDefault.StringDefault))
                {
                    // Message values are only substituted into control validation messages; the
                    // OK-box path shows the loaded text without formatting.
                    if (!p_sMessageValues.Equals(NullDefault.StringDefault))
                    {
                        sResponseMessage = string.Format(sResponseMessage, p_sMessageValues);

                    }

                    result += Page.AddCommand(new CmdSetValidationMsg(p_strControlID, sResponseMessage));
                }
                else
                {
                    string strTitle = NullDefault.StringDefault;
                    result += GetPageTitle(p_iAccountServiceOrPosKey, ref strTitle);
                    // The OK box is shown only if every earlier step, including title loading,
                    // succeeded.
                    if (result.IsSuccess)
                    {
                        result += base.OpenMessageBox(sResponseMessage, MessageBoxType.OK, strTitle);
                    }
                }
            }

            else if (p_sDelegateName.Equals("OnConfirmSaveAccountService"))
            {
                result += this.OpenMessageBox(sResponseMessage, MessageBoxType.YesNo, new EventDelegate(OnConfirmSaveAccountService), MessageBoxButton.Cancel);
            }
            else if (p_sDelegateName.Equals("OnConfirmDeleteAccountService"))
            {
                result += this.OpenMessageBox(sResponseMessage, MessageBoxType.YesNo, new EventDelegate(OnConfirmDeleteAccountService), MessageBoxButton.No);
            }
            else if (p_sDelegateName.Equals("OnConfirmExpireTradeWasteType"))
            {
                result += this.OpenMessageBox(sResponseMessage, MessageBoxType.YesNo, new EventDelegate(OnConfirmExpireTradeWasteType), MessageBoxButton.No);
            }
            else if (p_sDelegateName.Equals("OnContinueSaveAccountSerPosition"))
            {
                result += this.OpenMessageBox(sResponseMessage, MessageBoxType.YesNo, new EventDelegate(OnContinueSaveAccountSerPosition), MessageBoxButton.Yes);
            }
            else if (p_sDelegateName.Equals("OnContinueSaveService"))
            {
                result += this.OpenMessageBox(sResponseMessage, MessageBoxType.YesNo, new EventDelegate(OnContinueSaveService), MessageBoxButton.No);
            }

            return result;
        }

        /// <summary>
        /// Adds read-only labels for the winter average and the average annual consumption, each
        /// with its calculation date. It does nothing unless winter averaging is on or the monthly
        /// average is positive. Values are converted from cubic feet to the unit of the meter found
        /// at the service's positions. Exceptions are caught and turned into a Severe result, and
        /// missing group areas give NOTFOUNDControl.
        /// </summary>
        private Result RenderWinterAverageAndAverageAnnualConsumption(IAccountService p_objAccountService)
        {
            Result Result = Result.Success;
            if (p_objAccountService.ServiceOptions.IsWinterAveraging == true || p_objAccountService.AACMonthlyAverage > 0)
            {
                GroupArea gaCalculatedConsumption = FindControl("gaCalculatedConsumption") as GroupArea;
                GroupArea gaCalculatedDate = FindControl("gaCalculatedDate") as GroupArea;
                if (gaCalculatedConsumption != null && gaCalculatedDate != null)
                {
                    try
                    {
                        // Consumption labels and their date labels share the same row index, so
                        // each value lines up with its date in the two group areas.
                        int iRow = NullDefault.IntDefault;

                        DynamicGUI dynamicGUIConsumption = new DynamicGUI(gaCalculatedConsumption);
                        dynamicGUIConsumption.SetToDefaultParent();

                        DynamicGUI dynamicGUIDate = new DynamicGUI(gaCalculatedDate);
                        dynamicGUIDate.SetToDefaultParent();

                        string sUnitOfMeasurement = NullDefault.StringDefault;
                        // An empty unit means no meter was found. The values are then shown in
                        // cubic feet without conversion.
                        Result += this.GetAccountServiceUOM(p_objAccountService, out sUnitOfMeasurement);
                        if (Result.IsSuccess == true)
                        {
                            if (p_objAccountService.ServiceOptions.IsWinterAveraging == true)
                            {
                                double dbWinterAverage = p_objAccountService.WinterAverage;               
                                string sUnit = "cubic feet";
                                // Stored values are treated as cubic feet and converted only when
                                // the meter unit differs, compared case-insensitively. A zero
                                // winter average is left unconverted.
                                if (dbWinterAverage > 0 && sUnitOfMeasurement.Trim().Length > 0 && !sUnit.ToLower().Equals(sUnitOfMeasurement.ToLower()))
                                {                                  
                                    dbWinterAverage = Configuration.UnitOfMeasure.Convert(dbWinterAverage, ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(sUnit), ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(sUnitOfMeasurement));
                                    sUnit = sUnitOfMeasurement;
                                }
                                Result += dynamicGUIConsumption.AddLabel("lblWinterAverage", ServerApplication.Strings.LoadLocalString("WinterAverage", this, Converter.CastToString(Math.Round(dbWinterAverage, 2)), sUnit), true, NullDefault.StringDefault, NullDefault.StringDefault, true, 288, NullDefault.IntDefault, iRow);
                                dynamicGUIConsumption.SetToDefaultParent();
                                if (Result.IsSuccess == true)
                                {
                                    Result += dynamicGUIDate.AddLabel("lblWinterAverageCalculatedOn", ServerApplication.Strings.LoadLocalString(_AACCALCULATEDON, this, p_objAccountService.WinterAvgCalculationDate.ToShortDateString()), true, NullDefault.StringDefault, NullDefault.StringDefault, true, 180, NullDefault.IntDefault, iRow);
                                    dynamicGUIDate.SetToDefaultParent();
                                }
                                // The winter-average row uses one row, so the average annual
                                // consumption labels start on the next one.
                                iRow += 1;
                            }
                            if (Result.IsSuccess == true && p_objAccountService.AACMonthlyAverage > 0)
                            {
                                double dbMonthlyAverage = p_objAccountService.AACMonthlyAverage;
                                double dbAdjustedBase = NullDefault.DoubleDefault;
                                // The adjusted base is computed in cubic feet and converted below
                                // along with the monthly average, so both labels show the same
                                // unit.
                                Result += GetAdjustedAAC(p_objAccountService, out dbAdjustedBase);
                       
                                string sUnit = "cubic feet";
                                if (sUnitOfMeasurement.Trim().Length > 0 && !sUnit.ToLower().Equals(sUnitOfMeasurement.ToLower()))
                                {
                                    
                                    dbMonthlyAverage = Configuration.UnitOfMeasure.Convert(dbMonthlyAverage, ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(sUnit), ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(sUnitOfMeasurement));
                                    dbAdjustedBase = Configuration.UnitOfMeasure.Convert(dbAdjustedBase, ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(sUnit), ServerApplication.UnitsOfMeasureConfig.GetVolumeUnit(sUnitOfMeasurement));
                                    sUnit = sUnitOfMeasurement;
                                }

                                // The unrounded value goes in as the label's value and the rounded
                                // value in its text. The adjusted base uses the row below (iRow +
                                // 1), while the date area only gets one label, on iRow.
                                Result += dynamicGUIConsumption.AddLabel("lblAverageAnnualConsumption", ServerApplication.Strings.LoadLocalString(_AACMONTHLYAVERAGE, this, Converter.CastToString(Math.Round(dbMonthlyAverage, 2)), sUnit), true, Converter.CastToString(dbMonthlyAverage), NullDefault.StringDefault, true, 288, NullDefault.IntDefault, iRow);
                                Result += dynamicGUIConsumption.AddLabel("lblBaseAverageAnnualConsumption", ServerApplication.Strings.LoadLocalString(_BASEAACMONTHLYAVERAGE, this, Converter.CastToString(Math.Round(dbAdjustedBase, 2)), sUnit), true, Converter.CastToString(dbAdjustedBase), NullDefault.StringDefault, true, 288, NullDefault.IntDefault, iRow + 1);       

                                dynamicGUIConsumption.SetToDefaultParent();
                                if (Result.IsSuccess == true)
                                {
                                    Result += dynamicGUIDate.AddLabel("lblAverageAnnualConsumptionCalculatedOn", ServerApplication.Strings.LoadLocalString(_AACCALCULATEDON, this, p_objAccountService.AACCalculationDate.ToShortDateString()), true, NullDefault.StringDefault, NullDefault.StringDefault, true, 180, NullDefault.IntDefault, iRow);
                                    dynamicGUIDate.SetToDefaultParent();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Result += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Severe, "Error rendering Winter Averaging and Average Annual Consumption information in RenderWinterAverageAndAverageAnnualConsumption().", ex);
                    }
                }
                else
                {
                    Result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Severe, "GroupArea control not found in RenderWinterAverageAndAverageAnnualConsumption().");
                }
            }
            return Result;
        }

        /// <summary>
        /// Creates an empty setup component and fills it from the first entry of the loaded setup
        /// collection. An empty collection, a failed load or a null component each add a Severe
        /// result with its own code, and the out parameter may then be null or unfilled.
        /// </summary>
        private Result GetAverageAnnualConsumptionSetup(out IAvgAnnualConsumptionSetup p_objAvgAnnualConsumptionSetup)
        {
            Result Result = Result.Success;
            p_objAvgAnnualConsumptionSetup = ServerApplication.NewComponent("Welririx.Billing.AvgAnnualConsumptionSetup", CurrentUser) as IAvgAnnualConsumptionSetup;
            if (p_objAvgAnnualConsumptionSetup != null)
            {
                IAvgAnnualConsumptionSetupCollection objAvgAnnualConsumptionSetupCollection = ServerApplication.NewComponent("Welririx.Billing.AvgAnnualConsumptionSetupCollection", CurrentUser) as IAvgAnnualConsumptionSetupCollection;
                if (objAvgAnnualConsumptionSetupCollection != null)
                {
                    Result += objAvgAnnualConsumptionSetupCollection.Load();
                    if (Result.IsSuccess == true)
                    {
                        if (objAvgAnnualConsumptionSetupCollection.Count > 0)
                        {
                            Result += p_objAvgAnnualConsumptionSetup.CopyFrom(objAvgAnnualConsumptionSetupCollection[0]);
                        }
                        else
                        {
                            Result += new Result(this, 9365997L, ResultSeverity.Severe, "Could not retrive the setup for Average Annual Consumption in GetAverageAnnualConsumptionSetup().");
                        }
                    }
                    else
                    {
                        Result += new Result(this, 9365998L, ResultSeverity.Severe, "FALIED to load AvgAnnualConsumptionSetup Collection component in GetAverageAnnualConsumptionSetup().");
                    }
                }
                else
                {
                    Result += new Result(this, 9365999L, ResultSeverity.Severe, "NULL AvgAnnualConsumptionSetup Collection component in GetAverageAnnualConsumptionSetup().");
                }
            }
            else
            {
                Result += new Result(this, 9365999L, ResultSeverity.Severe, "NULL AvgAnnualConsumptionSetup component in GetAverageAnnualConsumptionSetup().");
            }
            return Result;
        }

        /// <summary>
        /// Computes the adjusted base monthly usage. It multiplies the consumption fractions of all
        /// positions and the service, applies the setup's discount percentage, rounds the factor to
        /// 2 places, and multiplies by the service's monthly average. Example: positions 50% and
        /// 80% and service 100% give 0.5 x 0.8 x 1.0 = 0.4; a 90% discount gives 0.36; a monthly
        /// average of 1000 gives 360.
        /// </summary>
        private Result GetAdjustedAAC(IAccountService p_objAccService, out double p_dAdjustedBase)
        {
            Result result = Result.Success;
            double dAdjustedBase = NullDefault.DoubleDefault;
            double dHundred = 100.0;
            p_dAdjustedBase = NullDefault.DoubleDefault;
            double dbAdjustedAverageUsage = NullDefault.DoubleDefault;
            foreach (IAccountServicePosition objAccServicePosition in p_objAccService.AccountServicePositions)
            {
                // A zero percentage is written back onto the position as 100. This changes the
                // loaded component, not just the calculation, and makes an unset percentage count
                // as the whole share.
                if (objAccServicePosition.ConsumptionPercentage == 0)
                {
                    objAccServicePosition.ConsumptionPercentage = dHundred;
                }
                // The default value marks that no position has been seen yet. The first position
                // sets the factor and later ones multiply into it.
                if (dAdjustedBase == NullDefault.DoubleDefault)
                {
                    dAdjustedBase = objAccServicePosition.ConsumptionPercentage / dHundred;
                }
                else
                {
                    dAdjustedBase *= objAccServicePosition.ConsumptionPercentage / dHundred;

                }

            }
            // The service percentage gets the same zero-to-100 write-back before it scales the
            // position factor.
            if (p_objAccService.ConsumptionPercentage == 0)
            {
                p_objAccService.ConsumptionPercentage = dHundred;
            }
            dAdjustedBase *= p_objAccService.ConsumptionPercentage / dHundred;

            IAvgAnnualConsumptionSetup objAvgAnnualConsumptionSetup = null;
            result += GetAverageAnnualConsumptionSetup(out objAvgAnnualConsumptionSetup);
            // If the setup cannot be loaded, the out value stays at the double default and the
            // failure is returned.
            if (result.IsSuccess)
            {
                dAdjustedBase = objAvgAnnualConsumptionSetup.DiscountPercentage / dHundred * dAdjustedBase;
                dAdjustedBase = Math.Round(dAdjustedBase, 2);
                dbAdjustedAverageUsage = dAdjustedBase * p_objAccService.AACMonthlyAverage;
                p_dAdjustedBase = dbAdjustedAverageUsage;
            }
                  
            return result;
        }

        /// <summary>
        /// Finds the unit of measure from the first position whose location has a water meter today
        /// (asset key greater than 1) and whose meter loads. Positions without a meter are skipped.
        /// Any failed lookup or load stops the loop, and the unit then stays at the string default.
        /// </summary>
        private Result GetAccountServiceUOM(IAccountService p_objAccountService, out string p_sUnitOfMeasurement)
        {
            Result Result = Result.Success;
            string sUnitOfMeasurement = NullDefault.StringDefault;

            foreach (IAccountServicePosition objAccountServicePosition in p_objAccountService.AccountServicePositions)
            {
                // A new location-history component is created for each position.
                ILocationHistory objLocationHistory = ServerApplication.NewComponent(_LOCATIONHISTORYMoniker, CurrentUser) as ILocationHistory;
                if (objLocationHistory != null)
                {
                    int iAsset = NullDefault.IntDefault;
                    Result += objLocationHistory.GetWaterMeterAtLocation(ServerApplication.GetDateToday(), objAccountServicePosition.Address.AddressKey, objAccountServicePosition.Position, ref iAsset);
                    if (Result.IsSuccess == true)
                    {
                        if (iAsset > 1)
                        {
                            IWaterMeter objWaterMeter = this.NewComponent(_WATERMETERMoniker, CurrentUser) as IWaterMeter;
                            if (objWaterMeter != null)
                            {
                                objWaterMeter.AssetKey = iAsset;
                                Result += objWaterMeter.LoadByKey();
                                if (Result.IsSuccess == true)
                                {
                                    sUnitOfMeasurement = objWaterMeter.UnitType.UnitOfMeasure;
                                    // Stops at the first meter found, so later positions never
                                    // change the unit.
                                    break;
                                }
                            }
                            else
                            {
                                Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Severe, "NULL WaterMeter component in GetAccountServiceUOM().");
                            }
                        }
                    }
                }
                else
                {
                    Result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Severe, "NULL LocationHistory component in GetAccountServiceUOM().");
                }
                // A failed result ends the search at once instead of checking more positions.
                if (Result.IsSuccess != true)
                {
                    break;
                }
            }
            p_sUnitOfMeasurement = sUnitOfMeasurement;
            return Result;
        }

        /// <summary>
        /// Render the PopUp window.
        /// </summary>
        private Result RenderAccountServicePositionPopup(Welririx.UI.Web.Controls.GroupArea accountServicePositionPopUp)
        {
            // Rebuilds the popup from page state. The scratch position is either seeded for a new
            // entry or copied from the list entry being edited, and then its sections are
            // rendered.
            Result result = Result.Success;

            DynamicGUI dynamicGUI = null;
            if (accountServicePositionPopUp != null)
            {
                // Existing child controls are removed first so repeated renders do not stack
                // sections. dynamicGUI stays null when no group area is passed.
                accountServicePositionPopUp.Controls.Clear();
                dynamicGUI = new DynamicGUI(accountServicePositionPopUp);
                dynamicGUI.SetToDefaultParent();
            }

            IAccountService objAccountService = this.CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;

            IAccountServicePosition objDummyAccountServicePosition = this.CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;

            int iCurrentAddressKey = Converter.CastToInt(GetStateValue(m_CURRENTADDRESSKEY));
            int iCurrentPosition = Converter.CastToInt(GetStateValue(m_CURRENTPOSITION));
            int iCurrentAccountServicePositionKey = Converter.CastToInt(GetStateValue(m_ACCOUNTSERVICEPOSITIONKEY));


            // In ADD mode the scratch position only gets the selected address, position and the
            // service's asset type; nothing is copied from the list.
            if (Converter.CastToString(GetStateValue(m_AddUpdateMode)).Equals("ADD"))
            {
                objDummyAccountServicePosition.Address.AddressKey = iCurrentAddressKey;
                objDummyAccountServicePosition.AssetType = objAccountService.ServiceOptions.AssetType;
                objDummyAccountServicePosition.Position = iCurrentPosition;
            }
            else
            {
                // The list ID is built from the position key, address key and position, the same
                // way SaveAccountServicePosition finds the entry it replaces.
                string sComponentid = GetComponentidFromComplist(iCurrentAccountServicePositionKey, iCurrentAddressKey, iCurrentPosition);
                IAccountServicePosition objAccountServicePosition = this.CompList.GetByID(sComponentid) as IAccountServicePosition;
                if (objAccountServicePosition != null)
                {
                    objDummyAccountServicePosition.Clear();
                    result += objDummyAccountServicePosition.CopyFrom(objAccountServicePosition);

                    // Only saved positions (key greater than 1) are reloaded from storage over the
                    // copied values.
                    if (objDummyAccountServicePosition.AccountServicePositionKey > 1)
                    {
                        result += objDummyAccountServicePosition.LoadByKey();
                    }

                    // Marking the scratch position clean lets SaveAccountServicePosition use
                    // IsDirty to tell whether the user changed anything in the popup.
                    objDummyAccountServicePosition.SetClean();
                }
                else
                {
                    result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Severe, "Unable to find the component for service position in complist.");
                }
            }
            
            ArrayList arrayListMID = new ArrayList();
            ArrayList arrayListMOD = new ArrayList();
            
            // Each reading list starts with a default date and -1. These placeholders are used
            // when the position has no move-in or move-out reading key above 1.
            arrayListMID.Add(NullDefault.DateTimeDefault);
            arrayListMID.Add(-1);
            arrayListMOD.Add(NullDefault.DateTimeDefault);
            arrayListMOD.Add(-1);

            // Get meter reading for MID and MOD
            if (objDummyAccountServicePosition.MoveInReading > 1)
            {
                result += GetMeterReadingDetails(objDummyAccountServicePosition.MoveInReading, objDummyAccountServicePosition.AssetType, out arrayListMID);
            }

            if (objDummyAccountServicePosition.MoveOutReading > 1)
            {
                result += GetMeterReadingDetails(objDummyAccountServicePosition.MoveOutReading, objDummyAccountServicePosition.AssetType, out arrayListMOD);
            }

            // The section counter is passed by reference so RenderServicePositionSections can
            // number sections across calls.
            short iSectionCounter = 1;
            if (iCurrentAccountServicePositionKey > 1)
            {
                result += RenderServicePositionSections(dynamicGUI, objDummyAccountServicePosition, objDummyAccountServicePosition.Address, objDummyAccountServicePosition.Position, objDummyAccountServicePosition.AssetType, objDummyAccountServicePosition.StartDateTime, objDummyAccountServicePosition.StopDateTime, arrayListMID, arrayListMOD, ref iSectionCounter);
            }
            else if (objDummyAccountServicePosition.Address.AddressKey > 1)
            {
                 result += RenderServicePositionSections(dynamicGUI, objDummyAccountServicePosition, objDummyAccountServicePosition.Address, objDummyAccountServicePosition.Position, objDummyAccountServicePosition.AssetType, objDummyAccountServicePosition.StartDateTime, objDummyAccountServicePosition.StopDateTime, arrayListMID, arrayListMOD, ref iSectionCounter);
            }
            else
            {
                  result += RenderServicePositionSections(dynamicGUI, objDummyAccountServicePosition, objDummyAccountServicePosition.Address, objDummyAccountServicePosition.Position, objDummyAccountServicePosition.AssetType, objDummyAccountServicePosition.StartDateTime, objDummyAccountServicePosition.StopDateTime, arrayListMID, arrayListMOD, ref iSectionCounter);
            }
            return result;
        }

        /// <summary>
        /// Method on Save will first validate and then save the component in the comp list.
        /// </summary>
        private Result ValidateAndSaveAccountServicePosition(bool closeWindow, ref bool validData)
        {
            Result result = Result.Success;
            IAccountServicePosition objDummyAccountServicePosition = this.CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;
            IAccountService objAccountService = this.CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
            int iCurrentAccountServicePositionKey = Converter.CastToInt(GetStateValue(m_ACCOUNTSERVICEPOSITIONKEY));
            bool bAddressDataPass = true;
            
            // Address checks run only for positions not yet saved (key 1 or less); saved positions
            // keep their address.
            if (iCurrentAccountServicePositionKey <= 1)
            {
                result += ValidateAddressOnServicePosition(objDummyAccountServicePosition, ref bAddressDataPass);
            }
            
            
            bool bOverlapFound = false;
            bool dataValid = true;
            if (bAddressDataPass)
            {
                // Account-based services use their own validator. Other services also check for
                // overlaps, although the overlap flag is not used after that.
                if (objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.AccountBased))
                {
                    result += ValidateAccountBasedServicePositionInPopup(objAccountService, ref dataValid);
                }
                else
                {
                    result += ValidateAccountServicePositionInPopup(objAccountService, ref bOverlapFound, ref dataValid);
                }

                
                if (result.IsSuccess == true)
                {
                    if (dataValid)
                    {
                        result += SaveAccountServicePosition(closeWindow);
                    }
                }
            }
            if (bAddressDataPass == false || dataValid == false)
            {
                validData = false;
            }
            return result;
        }

        /// <summary>
        /// Method on Save will first validate and then save the component in the comp list.
        /// </summary>
        private Result SaveAccountServicePosition(bool closeWindow)
        {
            Result result = Result.Success;
            IAccountServicePosition objDummyAccountServicePosition = this.CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;
            IAccountService objAccountService = this.CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;

            IAccountServicePosition objAccountServicePositionToAdd = null;
            int iCurrentAccountServicePositionKey = Converter.CastToInt(GetStateValue(m_ACCOUNTSERVICEPOSITIONKEY));
            int iCurrentAddressKey = Converter.CastToInt(GetStateValue(m_CURRENTADDRESSKEY));
            int iCurrentPosition = Converter.CastToInt(GetStateValue(m_CURRENTPOSITION));

            string strComponentid = NullDefault.StringDefault;
            string strNewComponentid = NullDefault.StringDefault;
            // Two IDs are built: one from the position in page state, which finds the entry being
            // edited, and one from the scratch values, which is where the entry is stored after
            // the save.
            strComponentid = GetComponentidFromComplist(iCurrentAccountServicePositionKey, iCurrentAddressKey, iCurrentPosition);
            strNewComponentid = GetComponentidFromComplist(iCurrentAccountServicePositionKey, objDummyAccountServicePosition.Address.AddressKey, objDummyAccountServicePosition.Position);

            if (Converter.CastToString(GetStateValue(m_AddUpdateMode)).Equals("ADD"))
            {
                objAccountServicePositionToAdd = ServerApplication.NewComponent<IAccountServicePosition>();
            }
            else
            {
                objAccountServicePositionToAdd = this.CompList.GetByID(strComponentid) as IAccountServicePosition;
            }

             // Only a saved record (key greater than 1) with popup changes is updated in storage.
             // New or unchanged positions are only copied into the list.
             if ((objDummyAccountServicePosition.AccountServicePositionKey > 1) && (objDummyAccountServicePosition.IsDirty()))
             {
                 result += objDummyAccountServicePosition.Update();
             }


            result += objAccountServicePositionToAdd.CopyFrom(objDummyAccountServicePosition);
            // Keys and reading references are set explicitly after CopyFrom, so the list entry
            // carries the scratch values for these fields.
            objAccountServicePositionToAdd.Address.AddressKey = objDummyAccountServicePosition.Address.AddressKey;
            objAccountServicePositionToAdd.AccountServicePositionKey = objDummyAccountServicePosition.AccountServicePositionKey;
            objAccountServicePositionToAdd.MoveInReading = objDummyAccountServicePosition.MoveInReading;
            objAccountServicePositionToAdd.MoveOutReading = objDummyAccountServicePosition.MoveOutReading;

            
            if (Converter.CastToString(GetStateValue(m_AddUpdateMode)).Equals("ADD"))
            {
                this.CompList.Add(objAccountServicePositionToAdd, strNewComponentid);
            }
            else if (Converter.CastToString(GetStateValue(m_AddUpdateMode)).Equals("EDIT") && iCurrentPosition != objDummyAccountServicePosition.Position)
            {
                result += UpdateGridStateBasedData(iCurrentPosition, objDummyAccountServicePosition.Position);

                this.CompList.RemoveByID(strComponentid);
                this.CompList.Add(objAccountServicePositionToAdd, strNewComponentid);
                this.SaveStateValue(m_CURRENTPOSITION, objDummyAccountServicePosition.Position);
            }

            // Closing resets the scratch position, the position key and the next step, clears
            // child delegates, and closes the modal view with "ReloadAccountServicePosition" so
            // the caller reloads its positions.
            if (closeWindow)
            {
                ChildDelegates.Clear();
                result += objDummyAccountServicePosition.Clear();
                objDummyAccountServicePosition.SetClean(); 
                this.SaveStateValue(m_ACCOUNTSERVICEPOSITIONKEY, 0);
                this.SaveStateValue(m_NEXT, NullDefault.StringDefault);

                result += this.CloseModalView("ReloadAccountServicePosition",new object[0]);
            }
            return result;
        }

        /// <summary>
        /// Checks the scratch position's address and then looks for a duplicate position at the
        /// same address, showing one message for the first problem found. bValidData is only set to
        /// false, never back to true.
        /// </summary>
        private Result ValidateAddressOnServicePosition(IAccountServicePosition dummyAccountServicePosition, ref bool bValidData)
        {
            Result result = Result.Success;           
            bool bDuplicateFound = false;
            bool dataValid = true;
            int iAddressLength = NullDefault.IntDefault;
            // Starting values for the address key, position and address length.
            // UpdateAddressInAddressServicePositions overwrites them before they are read.
            int iAddressKey = 1;
            int iPosition = 0;
            if (result.IsSuccess == true)
            {
                result += UpdateAddressInAddressServicePositions(dummyAccountServicePosition, out dataValid, out iAddressKey, out iPosition, out iAddressLength);
            }
            if (result.IsSuccess == true)
            {
                if (dataValid)
                {
                    // The duplicate check only runs once the address itself has passed.
                    result += ValidateDuplicatePositionOnSameAddress(dummyAccountServicePosition, ref bDuplicateFound);
                    if (bDuplicateFound == true)
                    {
                        bValidData = false;
                        result += DisplayMessage(m_DUPLICATEPOSITIONATADDRESS, NullDefault.StringDefault, NullDefault.StringDefault);
                    }
                }
                else
                {
                    bValidData = false;
                    // An address that was entered but failed validation shows the invalid-address
                    // message only when no address key came back; an empty address shows the
                    // required-address message.
                    if (iAddressLength > NullDefault.IntDefault)
                    {
                        if (iAddressKey.Equals(1))
                        {
                            result += DisplayMessage(m_INVALIDADDRESS, NullDefault.StringDefault, Converter.CastToString(iPosition));
                        }
                    }
                    else
                    {
                        result += DisplayMessage(m_REQUIREDADDRESS, NullDefault.StringDefault, Converter.CastToString(iPosition));
                    }
                }
            }
            return result;
        }
    }
}
