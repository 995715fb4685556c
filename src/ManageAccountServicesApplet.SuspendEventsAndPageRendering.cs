/*
 * Handles the account-service page's meter-reading selection callbacks, the suspend and modify
 * flows, and the initial rendering of the page. Most handlers fetch the account service, and
 * sometimes the address service, from CompList under _ACCOUNTSERVICE and _ADDRESSSERVICE. They
 * gather Result values as they go and run later steps only while the Result is still successful.
 * The suspend flow opens a child applet with OnCloseSuspendService as its callback. That callback
 * writes the chosen dates back and stores the reversed-credit flag in page state.
 * SaveSuspendService reads that flag to decide between a confirmation prompt and an immediate
 * OnConfirmSuspendedAccountService("Yes") call. Rendering resets the position state and branches
 * on whether AccountServiceKey is above 1. It then rewrites edit-box bindings so they point at the
 * matching component.
 */
using System;
using System.Web.UI;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Security;
using Welririx.Core.Business;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Billing;


namespace Welririx.Billing
{
    public partial class ManageAccountServicesApplet : InfoViewerApplet
    {
        #region Next/Previous/MoveToPosition methods
        /// <summary>
        /// Runs when the reading picker closes with the initial reading chosen. It takes the first
        /// selected row of the returned grid and copies that row's key, date and reading into the
        /// initial-reading fields. It switches the Set label to Reset and enables the Clear label.
        /// It then reloads the readings grid for the range from the chosen date to the final date
        /// currently in the edit box.
        /// </summary>
        public Result OnCloseSetInitialMeterReadingDetails(params object[] p_objMeterReadingsGrid)
        {
            Result res = Result.Success;
            // With no arguments, or a null array, nothing changes and Success is returned.
            if (p_objMeterReadingsGrid != null && p_objMeterReadingsGrid.Length > 0)
            {
                // The "as" cast yields null for an argument that is not a GridState, so such an
                // argument is ignored the same way as an empty selection.
                GridState gsGrid = p_objMeterReadingsGrid[0] as GridState;
                if (gsGrid != null && gsGrid.SelectedRows.Count > 0)
                {
                    // Only the first selected row is used, even when several rows are selected.
                    GridState.GridRow row = gsGrid.SelectedRows[0];

                    //default the initial meter reading value to the selected reading
                    int iMeterReadingKey = Converter.CastToInt(row.Cells["gcReadingKey"].Value);
                    // Convert.ToDateTime throws on a cell value that cannot be parsed as a date,
                    // and that exception is not caught here.
                    DateTime dtMeterReadingDate = Convert.ToDateTime(row.Cells["gcReadingDate"].Value);
                    double dblInitialMtrRead = Converter.CastToDouble(row.Cells["gcReading"].Value);

                    // The suffix comes from the ID of the control that raised the event. An empty
                    // suffix skips every update, but the method still returns Success.
                    string sMetermandKeySuffix = GetControlIDSuffix(VContext.SourceID);
                    if (sMetermandKeySuffix.Length > 0)
                    {
                        //Set the Set/Reset Label to 'Reset'
                        object objResetLabel = GetControlValueContaining(_SETINITMTRREADLabel);
                        // ToUpper makes the test case-insensitive, so "Set" and "set" both match.
                        // A label that already reads Reset is left as it is.
                        if (objResetLabel != null && Converter.CastToString(objResetLabel).ToUpper().Equals("SET"))
                        {
                            res += SetControlValueContaining(_SETINITMTRREADLabel, "Reset");
                        }

                        // enable the Clear Label
                        if (res.IsSuccess)
                        {
                            // The enable is queued as a page command against the decorated control
                            // name. It is not set on a control object directly.
                            res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(_CLEARINITMTRREADLabel), "InfoViewerEnable", true));

                            // Set the Initial Meter Reading based on the row below
                            res += SetInitialMeterReadingFields(iMeterReadingKey, dtMeterReadingDate, dblInitialMtrRead);
                        }

                        // Reload the grid based on the setting of initial Meter Reading
                        if (res.IsSuccess)
                        {
                            // If the final-date edit box yields null, the grid is not reloaded,
                            // but the initial fields set just above keep their new values.
                            object objFinalMtrReadingDate = GetControlValueContaining(_FINALMTRREADINGDATETIMEEditBox);

                            if (objFinalMtrReadingDate != null)
                            {
                                res += ReloadReadingsGrid(sMetermandKeySuffix,
                                                          dtMeterReadingDate,
                                                          Convert.ToDateTime(objFinalMtrReadingDate));
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Mirrors the initial-reading handler for the final reading. The selected row fills the
        /// final-reading fields. The grid is then reloaded from the initial date in the edit box up
        /// to the selected date, so the selected date becomes the end of the range.
        /// </summary>
        public Result OnCloseSetFinalMeterReadingDetails(params object[] p_objMeterReadingsGrid)
        {
            Result res = Result.Success;
            if (p_objMeterReadingsGrid != null && p_objMeterReadingsGrid.Length > 0)
            {
                GridState gsGrid = p_objMeterReadingsGrid[0] as GridState;
                if (gsGrid != null && gsGrid.SelectedRows.Count > 0)
                {
                    GridState.GridRow row = gsGrid.SelectedRows[0];

                    //default the final meter reading value to the selected reading
                    int iMeterReadingKey = Converter.CastToInt(row.Cells["gcReadingKey"].Value);
                    DateTime dtMeterReadingDate = Convert.ToDateTime(row.Cells["gcReadingDate"].Value);
                    double dblFinalMtrRead = Converter.CastToDouble(row.Cells["gcReading"].Value);

                    string sMetermandKeySuffix = GetControlIDSuffix(VContext.SourceID);
                    if (sMetermandKeySuffix.Length > 0)
                    {
                        //Set the Set/Reset Label to 'Reset'
                        object objResetLabel = GetControlValueContaining(_SETFINALMTRREADINGSLabel);
                        if (objResetLabel != null && Converter.CastToString(objResetLabel).ToUpper().Equals("SET"))
                        {
                            res += SetControlValueContaining(_SETFINALMTRREADINGSLabel, "Reset");
                        }

                        // enable the Clear Label
                        if (res.IsSuccess)
                        {
                            res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(_CLEARFINALMTRREADINGSLabel), "InfoViewerEnable", true));

                            // Set the Final Meter Reading based on the row below
                            res += SetFinalMeterReadingFields(iMeterReadingKey, dtMeterReadingDate, dblFinalMtrRead);
                        }

                        // Reload the grid based on the setting of final Meter Reading
                        if (res.IsSuccess)
                        {
                            // Without an initial date in the edit box there is no start for the
                            // range, so the grid reload is skipped.
                            object objInitMtrReadingDate = GetControlValueContaining(_INITMTRREADINGDATETIMEEditBox);

                            if (objInitMtrReadingDate != null)
                            {
                                res += ReloadReadingsGrid(sMetermandKeySuffix,
                                                          Convert.ToDateTime(objInitMtrReadingDate),
                                                          dtMeterReadingDate);
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Puts the initial-reading fields back to their defaults: key 1, DateTimeDefault as the
        /// date and -1 as the reading. It then reloads the grid with DateTimeDefault as the start
        /// of the range and the current final date as the end.
        /// </summary>
        public Result OnClickClearInitialMeterReadings()
        {
            Result res = Result.Success;

            // Reset the Initial Meter Reading fields
            string sMetermandKeySuffix = GetControlIDSuffix(VContext.SourceID);
            if (sMetermandKeySuffix.Length > 0)
            {
                //Reset the initial values to defaults
                res += SetInitialMeterReadingFields(1, NullDefault.DateTimeDefault, -1);

                // Reload the grid based on the setting of initial Meter Reading
                if (res.IsSuccess)
                {
                    // The reload only happens when a final date is present. Otherwise the fields
                    // are cleared but the grid keeps its previous rows.
                    object objFinalMtrReadingDate = GetControlValueContaining(_FINALMTRREADINGDATETIMEEditBox);

                    if (objFinalMtrReadingDate != null)
                    {
                        res += ReloadReadingsGrid(sMetermandKeySuffix,
                                                  NullDefault.DateTimeDefault,
                                                  Convert.ToDateTime(objFinalMtrReadingDate));
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Counterpart of the initial clear: it resets the final fields to key 1, DateTimeDefault
        /// and -1. It reloads the grid from the current initial date, with DateTimeDefault as the
        /// end of the range.
        /// </summary>
        public Result OnClickClearFinalMeterReadings()
        {
            Result res = Result.Success;
            // Reset the Final Meter Reading fields
            string sMetermandKeySuffix = GetControlIDSuffix(VContext.SourceID);
            if (sMetermandKeySuffix.Length > 0)
            {
                //Reset the final values to defaults
                res += SetFinalMeterReadingFields(1, NullDefault.DateTimeDefault, -1);

                // Reload the grid based on the setting of final Meter Reading
                if (res.IsSuccess)
                {
                    object objInitMtrReadingDate = GetControlValueContaining(_INITMTRREADINGDATETIMEEditBox);

                    if (objInitMtrReadingDate != null)
                    {
                        res += ReloadReadingsGrid(sMetermandKeySuffix,
                                                  Convert.ToDateTime(objInitMtrReadingDate),
                                                  NullDefault.DateTimeDefault);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Saves the current position only when ValidatePageControls passes. When validation fails,
        /// Success is returned without saving. The by-ref flag starts as true, and its value after
        /// the call is not used.
        /// </summary>
        public Result OnSaveAccountServicePosition()
        {
            Result res = Result.Success;

            if (ValidatePageControls())
            {
                bool bClickNextPrevious = true;
                res += ValidateAndSaveAccountServicePosition(true, ref bClickNextPrevious);
            }

            return res;
        }

        /// <summary>
        /// Opens the suspend child applet with six arguments. These are the account service's
        /// current suspend from and to dates, the from and to dates and reversed-credit flag saved
        /// in page state, and true as the last argument. OnClickModifyService sends the same
        /// arguments with false, so this flag is the only difference between the two entry points.
        /// OnCloseSuspendService receives the result.
        /// </summary>
        public Result OnClickSuspendService()
        {
            Result _Result = Result.Success;

            IAccountService objAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;

            if (objAccountService != null)
            {
                // A state value that was never saved comes back null here, and the old date then
                // stays at DateTimeDefault.
                object objTemp = GetStateValue(_SVSUSPENDFROMDATE);

                DateTime dtOldSuspendedFrom = NullDefault.DateTimeDefault;
                if (objTemp != null)
                {
                    dtOldSuspendedFrom = Convert.ToDateTime(objTemp);
                }

                objTemp = GetStateValue(_SVSUSPENDTODATE);

                DateTime dtOldSuspendedTo = NullDefault.DateTimeDefault;
                if (objTemp != null)
                {
                    dtOldSuspendedTo = Convert.ToDateTime(objTemp);
                }

                objTemp = GetStateValue(_SVREVERSEDCREDIT);

                bool bOldReversedCredit = NullDefault.BoolDefault;
                if (objTemp != null)
                {
                    // The stored flag is turned into a string and then parsed, so a stored bool or
                    // a stored string both work, subject to Converter.StringToBoolean's parsing.
                    bOldReversedCredit = Converter.StringToBoolean(Converter.CastToString(objTemp));
                }

                //Call the Service Suspended Service to suspend service for an AccountService
                _Result += CallChildApplet(_SERVICESUSPENDEDSERVICESAPPLETMoniker, new EventDelegate(OnCloseSuspendService),
                    new object[] { objAccountService.SuspendFromDate, objAccountService.SuspendToDate, dtOldSuspendedFrom, dtOldSuspendedTo, bOldReversedCredit, true });
            }
            else
            {
                // Without an account service in CompList the child applet is not opened, and a
                // critical Result with code 0 is returned instead.
                _Result += new Result(this,
                               0,
                               ResultSeverity.Critical,
                               "Null object Account Service in CompList in OnClickSuspendService().");
            }

            return _Result;
        }

        /// <summary>
        /// Same as OnClickSuspendService, except that the last argument passed to the child applet
        /// is false.
        /// </summary>
        public Result OnClickModifyService()
        {
            Result _Result = Result.Success;

            IAccountService objAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;

            if (objAccountService != null)
            {
                object objTemp = GetStateValue(_SVSUSPENDFROMDATE);

                DateTime dtOldSuspendedFrom = NullDefault.DateTimeDefault;
                if (objTemp != null)
                {
                    dtOldSuspendedFrom = Convert.ToDateTime(objTemp);
                }

                objTemp = GetStateValue(_SVSUSPENDTODATE);

                DateTime dtOldSuspendedTo = NullDefault.DateTimeDefault;
                if (objTemp != null)
                {
                    dtOldSuspendedTo = Convert.ToDateTime(objTemp);
                }

                objTemp = GetStateValue(_SVREVERSEDCREDIT);

                bool bOldReversedCredit = NullDefault.BoolDefault;
                if (objTemp != null)
                {
                    bOldReversedCredit = Converter.StringToBoolean(Converter.CastToString(objTemp));
                }

                //Call the Service Suspended Service to suspend service for an AccountService
                _Result += CallChildApplet(_SERVICESUSPENDEDSERVICESAPPLETMoniker, new EventDelegate(OnCloseSuspendService),
                    new object[] { objAccountService.SuspendFromDate, objAccountService.SuspendToDate, dtOldSuspendedFrom, dtOldSuspendedTo, bOldReversedCredit, false });
            }
            else
            {
                _Result += new Result(this,
                               0,
                               ResultSeverity.Critical,
                               "Null object Account Service in CompList in OnClickModifyService().");
            }

            return _Result;
        }

        /// <summary>
        /// Callback from the suspend child applet. It expects index 0 to hold the new from date,
        /// index 1 the new to date and index 2 the reversed-credit flag. It copies the dates onto
        /// the account service and redraws the suspend section. Null or empty arguments return
        /// Success and change nothing.
        /// </summary>
        public Result OnCloseSuspendService(params object[] p_objSuspendServiceDates)
        {
            Result _Result = Result.Success;

            if (p_objSuspendServiceDates != null && p_objSuspendServiceDates.Length > 0)
            {
                IAccountService objAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;

                if (objAccountService != null)
                {
                    DateTime dtSuspendFromDate = Convert.ToDateTime(p_objSuspendServiceDates[0]);

                    // A from date equal to DateTimeDefault is stored as DateTimeDefault; any other
                    // date is stored as given.
                    if (!dtSuspendFromDate.Equals(NullDefault.DateTimeDefault))
                    {
                        objAccountService.SuspendFromDate = Convert.ToDateTime(p_objSuspendServiceDates[0]);

                    }
                    else
                    {
                        objAccountService.SuspendFromDate = NullDefault.DateTimeDefault;
                    }

                    if (!Convert.ToDateTime(p_objSuspendServiceDates[1]).Equals(NullDefault.DateTimeDefault))
                    {
                        objAccountService.SuspendToDate = Convert.ToDateTime(p_objSuspendServiceDates[1]);
                    }
                    else
                    {
                        objAccountService.SuspendToDate = NullDefault.DateTimeDefault;
                    }

                    // This state value is what SaveSuspendService later reads to decide, for
                    // scenarios B and C, whether to prompt or to confirm at once.
                    SaveStateValue(_SVREVERSEDCREDIT, p_objSuspendServiceDates[2]);

                    if (_Result.IsSuccess)
                    {
                        // Passes false for the second argument, whereas the full page render
                        // passes true.
                        _Result += RenderSuspendAccount(objAccountService, false);
                    }
                }
                else
                {
                    _Result += new Result(this,
                                   0,
                                   ResultSeverity.Critical,
                                   "Null object Account Service in CompList in OnCloseSuspendService().");
                }
            }

            return _Result;
        }

        /// <summary>
        /// Works out through GetSuspendService whether either suspend date changed, which scenario
        /// letter applies and what the old dates were. If neither date changed, nothing further
        /// happens. Scenario A always shows a confirmation prompt with the new dates. In scenarios
        /// B and C, a true reversed-credit flag shows a prompt, and a false flag goes straight to
        /// the save. A missing flag, or any other scenario letter, does nothing.
        /// </summary>
        private Result SaveSuspendService(IAccountService p_objAccountService, out bool p_bChangeSuspendedFrom, out bool p_bChangeSuspendedTo,
                                         out string p_sScenario, out DateTime p_dtOldSuspendedFrom, out DateTime p_dtOldSuspendedTo)
        {
            Result _Result = Result.Success;
            // The outs are assigned defaults first, so a caller reads defined values even when
            // GetSuspendService returns a failure.
            p_bChangeSuspendedFrom = false;
            p_bChangeSuspendedTo = false;
            p_sScenario = NullDefault.StringDefault;
            p_dtOldSuspendedFrom = NullDefault.DateTimeDefault;
            p_dtOldSuspendedTo = NullDefault.DateTimeDefault;

            _Result += GetSuspendService(p_objAccountService, out p_bChangeSuspendedFrom, out p_bChangeSuspendedTo, out p_sScenario, out p_dtOldSuspendedFrom, out p_dtOldSuspendedTo);

            if (_Result.IsSuccess)
            {
                if (p_bChangeSuspendedTo || p_bChangeSuspendedFrom)
                {
                    // Scenario letters are compared as exact, case-sensitive strings.
                    if (p_sScenario == "A")
                    {
                        // ToShortDateString formats the dates with the current culture, so the
                        // text shown in the prompt depends on culture settings.
                        _Result += DisplaySuspendServiceMessage("ConfirmSuspendedServiceA", "OnConfirmSuspendedService", new object[] { p_objAccountService.SuspendFromDate.ToShortDateString(), p_objAccountService.SuspendToDate.ToShortDateString() });
                    }
                    else if (p_sScenario == "B")
                    {
                        // If the reversed-credit flag was never saved, scenario B neither prompts
                        // nor saves.
                        if (GetStateValue(_SVREVERSEDCREDIT) != null)
                        {
                            bool bNewReversedCredit = Converter.StringToBoolean(Converter.CastToString(GetStateValue(_SVREVERSEDCREDIT)));

                            if (bNewReversedCredit)//Reverse credit-yes
                            {
                                // The scenario B prompt shows only the old suspend period.
                                _Result += DisplaySuspendServiceMessage("ConfirmSuspendedServiceB", "OnConfirmSuspendedService",
                                    new object[] { p_dtOldSuspendedFrom.ToShortDateString(), p_dtOldSuspendedTo.ToShortDateString() });
                            }
                            else//Reverse credit-no
                            {
                                // Skips the prompt and confirms directly, as if the user had
                                // answered Yes.
                                _Result += OnConfirmSuspendedAccountService(new object[] { "Yes" });
                            }
                        }
                    }
                    else if (p_sScenario == "C")
                    {
                        if (GetStateValue(_SVREVERSEDCREDIT) != null)
                        {
                            bool bNewReversedCredit = Converter.StringToBoolean(Converter.CastToString(GetStateValue(_SVREVERSEDCREDIT)));

                            if (bNewReversedCredit)//Reverse credit-yes
                            {
                                // The scenario C prompt shows four dates: the old from and to
                                // dates, then the new from and to dates.
                                _Result += DisplaySuspendServiceMessage("ConfirmSuspendedServiceC", "OnConfirmSuspendedService",
                                    new object[] { p_dtOldSuspendedFrom.ToShortDateString(), p_dtOldSuspendedTo.ToShortDateString(), p_objAccountService.SuspendFromDate.ToShortDateString(), p_objAccountService.SuspendToDate.ToShortDateString() });
                            }
                            else//Reverse credit-no
                            {
                                _Result += OnConfirmSuspendedAccountService(new object[] { "Yes" });
                            }
                        }
                    }
                }
            }
            return _Result;
        }

        /// <summary>
        /// Handles the answer to the confirmation prompt, and is also called directly with "Yes" by
        /// SaveSuspendService. It recomputes the change flags, scenario and old dates through
        /// GetSuspendService rather than receiving them. They therefore reflect the account service
        /// as it is when the answer arrives.
        /// </summary>
        public Result OnConfirmSuspendedAccountService(params object[] p_objPromptOptions)
        {
            Result _Result = Result.Success;

            if (p_objPromptOptions != null && p_objPromptOptions.Length > 0)
            {
                IAccountService objAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;

                if (objAccountService != null)
                {
                    bool bChangeSuspendedFrom = NullDefault.BoolDefault;
                    bool bChangeSuspendedTo = NullDefault.BoolDefault;
                    string sScenario = NullDefault.StringDefault;
                    DateTime dtOldSuspendedFrom = NullDefault.DateTimeDefault;
                    DateTime dtOldSuspendedTo = NullDefault.DateTimeDefault;

                    _Result += GetSuspendService(objAccountService, out bChangeSuspendedFrom, out bChangeSuspendedTo, out sScenario, out dtOldSuspendedFrom, out dtOldSuspendedTo);

                    if (_Result.IsSuccess)
                    {
                        // The comparison is case-sensitive, so only "Yes" exactly triggers the
                        // save. "No" and any other value fall through without changes.
                        if (Converter.CastToString(p_objPromptOptions[0]).Equals("Yes"))
                        {
                            // The Yes answer is saved to state before
                            // SaveAccountServiceWithSuspend runs, so it is already in place during
                            // that save.
                            SaveStateValue(_SVPROMPTOPTIONFORACCOUNTSERVICE, "Yes");
                            _Result += SaveAccountServiceWithSuspend(objAccountService,
                                                                    true,
                                                                    bChangeSuspendedFrom,
                                                                    bChangeSuspendedTo,
                                                                    sScenario,
                                                                    dtOldSuspendedFrom,
                                                                    dtOldSuspendedTo);
                        }
                        else if (Converter.CastToString(p_objPromptOptions[0]).Equals("No"))
                        {
                        }
                    }
                }
                else
                {
                    _Result += new Result(this,
                                   0,
                                   ResultSeverity.Critical,
                                   "Null object Account Service in CompList in OnConfirmSuspendedAccountService().");
                }
            }
            return _Result;
        }

        #endregion Next/Previous/MoveToPosition methods

        #region ReadOnly Methods

        /// <summary>
        /// Copies address-level data from the components in CompList into a new account service. If
        /// either component is missing, nothing is copied and Success is returned.
        /// newAccountService must not be null, because its members are used without a check.
        /// </summary>
        private Result CloneData(ref IAccountService newAccountService)
        {
            Result _Result = Result.Success;

            IAccountService objAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
            IAddressService objAddressService = CompList.GetByID(_ADDRESSSERVICE) as IAddressService;

            if (objAccountService != null && objAddressService != null)
            {
                _Result += newAccountService.AddressService.CopyFrom(objAddressService);

                // For the Service category, the new object takes the current account service's
                // options key and loads those options from the store. Other categories copy the
                // address service's options straight into the new object's ServiceOptions.
                if (objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.Service))
                {
                    newAccountService.ServiceOptions.ServiceOptionsKey = objAccountService.ServiceOptions.ServiceOptionsKey;
                    _Result += newAccountService.ServiceOptions.LoadByKey();

                    if (_Result.IsSuccess)
                    {
                        // Copied only when LoadByKey succeeded. The class and consumption copies
                        // below run whatever that result was.
                        _Result += newAccountService.AddressService.ServiceOptions.CopyFrom(objAddressService.ServiceOptions);
                    }

                    _Result += newAccountService.ServiceClass1.CopyFrom(objAddressService.ServiceClass1);
                    _Result += newAccountService.ServiceClass2.CopyFrom(objAddressService.ServiceClass2);
                    newAccountService.ConsumptionPercentage = objAddressService.ServiceOptions.ConsumptionPercentage;

                    // When the loaded options bill impervious area only, the impervious percentage
                    // is forced to 100.
                    if (newAccountService.ServiceOptions.IsBillImperviousAreaOnly)
                    {
                        newAccountService.ImperviousPercentage = 100;
                        newAccountService.ImperviousPercentage = 100;
                    }
                }
                else if (_Result.IsSuccess)
                {
                    _Result += newAccountService.ServiceOptions.CopyFrom(objAddressService.ServiceOptions);
                }
            }
            return _Result;
        }

        /// <summary>
        /// Prepares the page for display. It resets the position and navigation state, then treats
        /// keys above 1 as an existing account service and keys of 1 or below as a new one. The
        /// existing path adds a Delete button, reloads the record and its options, and sets field
        /// visibility. The new path hides Next and Previous, loads the account and swaps in blank
        /// views. Both paths then render the trade-waste type section, bindings, suspend section
        /// and consumption averages, stopping at the first failure.
        /// </summary>
        private Result RenderAccountServicePage()
        {
            Result _Result = Result.Success;

            IAccountService objAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
            IAddressService objAddressService = CompList.GetByID(_ADDRESSSERVICE) as IAddressService;

            // These state resets run on every render, even when the account service turns out to
            // be missing further down.
            SaveStateValue(m_CURRENTPOSITION, 1);
            SaveStateValue(m_SESSION_CALLEDFROMACCOUNTERVICEPOSITIONPOPUP, "");
            SaveStateValue(m_ACCOUNTSERVICEPOSITIONKEY, 1);
            SaveStateValue(m_MaxPosition, 0);
            SaveStateValue(m_AddUpdateMode, "");
            SaveStateValue(m_ShowDuplicate, false);
            SaveStateValue(m_CURRENTADDRESSKEY, 1);
            SaveStateValue(m_CURRENTINDEXONGRID, 1);
            SaveStateValue(m_NEXT, NullDefault.StringDefault);

            if (objAccountService != null)
            {
                // Example: a key of 2 takes the existing-record path, while a key of 1 takes the
                // new-record path.
                if (objAccountService.AccountServiceKey > 1)
                {
                    //Add a delete button on navigation bar
                    _Result += AddDeleteButtonOnNavigationBar();

                    if (_Result.IsSuccess)
                    {
                        //Reload the AccountService object to a newly created AccountServices objects for the AccountKey
                        _Result += objAccountService.LoadByKey();

                        if (_Result.IsSuccess)
                        {
                            // The address service is used here without a null check, so it must be
                            // in CompList for an existing record.
                            objAddressService.ServiceOptions.ServiceOptionsKey = objAccountService.ServiceOptions.ServiceOptionsKey;
                            _Result += objAddressService.ServiceOptions.LoadByKey();
                        }

                        if (_Result.IsSuccess)
                        {
                            // Only when the label cannot be found as a control is it hidden
                            // through an attribute and the edit boxes refilled by
                            // ReLoadAccountService. When the label is found, it is simply hidden.
                            Label lblLoadOrEditService = FindControl(_LOADOREDITSERVICELable) as Label;

                            if (lblLoadOrEditService != null)
                            {
                                //The Load or Edit Service Label when first time loading AccountService
                                lblLoadOrEditService.Visible = false;
                            }
                            else
                            {
                                _Result += SetControlAttribute(_LOADOREDITSERVICELable, "Visible", false);
                                _Result += ReLoadAccountService(objAccountService);
                            }
                        }
                    }

                    // Any failure in the load sequence above adds a critical Result with code 1,
                    // and the visibility and garbage-section steps are then skipped.
                    if (!_Result.IsSuccess)
                    {
                        _Result += new Result(this,
                                       1,
                                       ResultSeverity.Critical,
                                       "Unable to load AccountService object in RenderAccountServicePage().");
                    }

                    if (_Result.IsSuccess)
                    {
                        _Result += SetControlsVisibility(objAccountService);
                    }

                    if (_Result.IsSuccess)
                    {
                        _Result += RenderQtyGarbageServiceFieldsAndPossSections(objAccountService, false, false);
                    }
                }
                else
                {
                    // Neither button is hidden unless both are found.
                    Button btnNext = FindControl("btnNext") as Button;
                    Button btnPrevious = FindControl("btnPrevious") as Button;

                    if (btnNext != null && btnPrevious != null)
                    {
                        btnNext.Visible = false;
                        btnPrevious.Visible = false;
                    }

                    // The Account must be loaded before the views are swapped. A load failure
                    // skips the swap and adds a critical Result.
                    _Result += objAccountService.Account.LoadByKey();

                    if (_Result.IsSuccess)
                    {
                        // Both the service-field container and the quantity-garbage container are
                        // replaced with the same blank page.
                        _Result += SwapView("UCCServiceField",
                                          PagePath + _ACCOUNTSERVICEBLANKPage);

                        _Result += SwapView(_QUANTITYGARBAGEFIELDUserControlContainer,
                                          PagePath + _ACCOUNTSERVICEBLANKPage);
                    }
                    if (!_Result.IsSuccess)
                    {
                        _Result += new Result(this,
                                       1,
                                       ResultSeverity.Critical,
                                       "Unable to load Account object in RenderAccountServicePage().");
                    }
                    if (_Result.IsSuccess)
                    {
                        _Result += SetControlAttribute(_CONSUMPTIONBILLABLEEditBox, "Visible", false);

                        _Result += SetControlAttribute(_IMPERVIOUSAREAEditBox, "Visible", false);
                    }

                    // This call is not gated on _Result, so the trade-waste edit boxes are
                    // rendered even after a failed account load.
                    _Result += RenderTradeWasteEditBoxes(objAccountService);
                }

                // The common steps below run only while every earlier step has succeeded, and they
                // run in this order.
                if (_Result.IsSuccess)
                {
                    _Result += RenderTradeWasteTypeSection(objAccountService);
                }

                if (_Result.IsSuccess)
                {
                    _Result += SetControlsBindings(objAccountService);
                }

                if (_Result.IsSuccess)
                {
                    _Result += RenderSuspendAccount(objAccountService, true);
                }

                if (_Result.IsSuccess)
                {
                    _Result += RenderWinterAverageAndAverageAnnualConsumption(objAccountService);
                }
            }
            else
            {
                // A missing account service skips all rendering after the state resets and returns
                // a critical Result with code 0.
                _Result += new Result(this,
                                   0,
                                   ResultSeverity.Critical,
                                   "Null object AccountService in CompList in RenderAccountServicePage().");
            }
            return _Result;
        }

        /// <summary>
        /// Inserts a Delete button at position 1 of the navigation bar, with its click routed to
        /// the rule OnDeleteAccountService. If the navigation bar is not found, nothing is added
        /// and Success is returned.
        /// </summary>
        private Result AddDeleteButtonOnNavigationBar()
        {
            Result _Result = Result.Success;
            NavigationBar navBar = FindControl(_ACCOUNTSERVICENavigationBar) as NavigationBar;

            if (navBar != null)
            {
                Button btnDelete = new Button();
                btnDelete.ID = "btnDelete";
                btnDelete.PredefinedType = Button.PredefinedButtons.Delete;
                btnDelete.ClickRuleId = "OnDeleteAccountService";

                string sDeleteButtonTooltip = NullDefault.StringDefault;
                // The tooltip is assigned even if loading the localized string fails. In that case
                // it keeps its initial StringDefault value.
                _Result += Strings.LoadLocalString(ref sDeleteButtonTooltip, null, "Button_Delete");
                btnDelete.TooltipText = sDeleteButtonTooltip;

                btnDelete.ViewAccessId = 10050;
                navBar.Items.AddButtonAt(1, btnDelete);
            }
            return _Result;
        }

        /// <summary>
        /// Shows the service type and chooses which billing edit box is visible. An existing record
        /// (key above 1) reads its own ServiceOptions; a new record reads its AddressService
        /// options. Metered water shows the billable consumption box. Impervious-area-only billing
        /// shows the impervious area box. Any other service hides both. The trade-waste edit boxes
        /// are rendered last.
        /// </summary>
        private Result SetControlsVisibility(IAccountService p_objAccountService)
        {
            Result _Result = Result.Success;

            bool bIsFreeBillingService = false;
            bool bIsImperviousAreaBilling = false;

            // The service type comes from the account service's own options only for the Service
            // category, and from the address service's options otherwise. This test is separate
            // from the existing-or-new test below.
            if (p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.Service))
            {
                _Result += SetControlValue(_SERVICETYPEEditBox, Converter.CastToString(p_objAccountService.ServiceOptions.ServiceType));
            }
            else
            {
                _Result += SetControlValue(_SERVICETYPEEditBox, Converter.CastToString(p_objAccountService.AddressService.ServiceOptions.ServiceType));
            }

            if (p_objAccountService.AccountServiceKey > 1) //ie. the account service is not new
            {
                // Metered water is tested first. A metered-water service that is also
                // impervious-area-only therefore shows only the consumption box.
                if (p_objAccountService.ServiceOptions.ServiceType == ServiceDefinitionType.MeteredWater)
                {
                    bIsFreeBillingService = true;
                }
                else if (p_objAccountService.ServiceOptions.IsBillImperviousAreaOnly)
                {
                    bIsImperviousAreaBilling = true;
                }
            }
            else
            {
                if (p_objAccountService.AddressService.ServiceOptions.ServiceType == ServiceDefinitionType.MeteredWater)
                {
                    bIsFreeBillingService = true;
                }
                else if (p_objAccountService.AddressService.ServiceOptions.IsBillImperviousAreaOnly)
                {
                    bIsImperviousAreaBilling = true;
                }
            }

            if (bIsFreeBillingService)
            {
                //Metered water service bill billable consumption amount from property metering
                //Clear impervious area for this scenario
                _Result += SetControlAttribute(_CONSUMPTIONBILLABLEEditBox, "Visible", true);
                _Result += SetControlAttribute(_IMPERVIOUSAREAEditBox, "Visible", false);
            }
            else if (bIsImperviousAreaBilling)
            {
                _Result += SetControlAttribute(_CONSUMPTIONBILLABLEEditBox, "Visible", false);
                _Result += SetControlAttribute(_IMPERVIOUSAREAEditBox, "Visible", true);
            }
            else //Any other service default to hiding both edit boxes
            {
                _Result += SetControlAttribute(_CONSUMPTIONBILLABLEEditBox, "Visible", false);
                _Result += SetControlAttribute(_IMPERVIOUSAREAEditBox, "Visible", false);
            }
            _Result += RenderTradeWasteEditBoxes(p_objAccountService);
            return _Result;
        }

        /// <summary>
        /// Fills the page's edit boxes from the loaded account service and sets PerformToWindow. It
        /// does this only when the service definition's Service is not the default string;
        /// otherwise nothing is written.
        /// </summary>
        private Result ReLoadAccountService(IAccountService objAccountService)
        {
            Result _Result = Result.Success;

            if (!objAccountService.ServiceOptions.ServiceDefinition.Service.Equals(NullDefault.StringDefault))
            {
                _Result += SetControlValueContaining(_SERVICEEditBox, Converter.CastToString(objAccountService.ServiceOptions.ServiceDefinition.Service));
                // District and account class are located by the literal IDs "ebDistrict" and
                // "ebAccountClass", matched through SetControlValueContaining, rather than by
                // named constants.
                _Result += SetControlValueContaining("ebDistrict", Converter.CastToString(objAccountService.ServiceOptions.ServiceDistrict.Code));
                _Result += SetControlValueContaining("ebAccountClass", Converter.CastToString(objAccountService.ServiceOptions.Class.Code));
                _Result += SetControlValueContaining(_SERVICECLASS1EditBox, objAccountService.ServiceClass1.Code);
                _Result += SetControlValueContaining(_SERVICECLASS2EditBox, objAccountService.ServiceClass2.Code);
                _Result += SetControlValueContaining(_STARTDATEEditBox, objAccountService.StartDateTime);
                _Result += SetControlValueContaining(_STOPDATEEditBox, objAccountService.StopDateTime);
                _Result += SetControlValueContaining(_STATUSEditBox, objAccountService.Status.Code);
                _Result += SetControlValueContaining(_STATUSDATETIMEEditBox, objAccountService.StatusDateTime);
                _Result += SetControlValueContaining(_AREAEditBox, objAccountService.Area.Code);

                this.PerformToWindow = true;
            }
            return _Result;
        }

        /// <summary>
        /// Rewrites the bindings of edit boxes in the service-definition group area, then in the
        /// service-options group area. The second pass runs only if the first succeeded. A group
        /// area that cannot be found is skipped without an error.
        /// </summary>
        private Result SetControlsBindings(IAccountService p_objAccountService)
        {
            Result _Result = Result.Success;
            GroupArea gaServiceDefinition = FindControl(_SERVICEDEFGroupArea) as GroupArea;

            if (gaServiceDefinition != null)
            {
                _Result += FindControlsToSetBindAndMonikers(gaServiceDefinition, p_objAccountService);
            }

            if (_Result.IsSuccess)
            {
                GroupArea gaServiceOptions = FindControl(_SERVICEOPTIONSGroupArea) as GroupArea;

                if (gaServiceOptions != null)
                {
                    _Result += FindControlsToSetBindAndMonikers(gaServiceOptions, p_objAccountService);
                }
            }
            return _Result;
        }

        /// <summary>
        /// Goes through the group area's Controls and rebinds each EditBox. For an existing record
        /// (key above 1) it binds to _ACCOUNTSERVICE, and for a new record to _ADDRESSSERVICE.
        /// Non-EditBox items are ignored. Any exception is turned into a critical Result with code
        /// 1 naming this method.
        /// </summary>
        private Result FindControlsToSetBindAndMonikers(GroupArea p_gaServiceDefOptions, IAccountService p_objAccountService)
        {
            Result _Result = Result.Success;

            try
            {
                IEnumerator ienumEditBoxFields = p_gaServiceDefOptions.Controls.GetEnumerator();

                while (ienumEditBoxFields.MoveNext())
                {
                    if (ienumEditBoxFields.Current is EditBox)
                    {
                        EditBox ebCurrentEditBox = ienumEditBoxFields.Current as EditBox;

                        if (ebCurrentEditBox != null)
                        {
                            if (p_objAccountService.AccountServiceKey > 1)
                            {
                                SetBindAndMonikers(ebCurrentEditBox, _ACCOUNTSERVICE);
                            }
                            else
                            {
                                SetBindAndMonikers(ebCurrentEditBox, _ADDRESSSERVICE);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Result += new Result(this,
                               1,
                               ResultSeverity.Critical,
                               ex.Message + " in FindControlsToSetBindAndMonikers().");
            }

            return _Result;
        }

        /// <summary>
        /// Prefixes an edit box's Bind with the component ID and sets its Moniker to the Billing
        /// namespace prefix plus that ID. Edit boxes with an empty Bind are skipped, as are the
        /// start date, stop date, status, status date and area boxes. Example: with p_sBindString
        /// "S" and Bind "Field", Bind becomes "S.Field". The rewrite is not idempotent, so a second
        /// pass over the same control gives "S.S.Field".
        /// </summary>
        private static void SetBindAndMonikers(EditBox p_ebCurrentControl, string p_sBindString)
        {
            if (!p_ebCurrentControl.Bind.Equals(NullDefault.StringDefault)
                && !p_ebCurrentControl.ID.Equals(_STARTDATEEditBox)
                && !p_ebCurrentControl.ID.Equals(_STOPDATEEditBox)
                && !p_ebCurrentControl.ID.Equals(_STATUSEditBox)
                && !p_ebCurrentControl.ID.Equals(_STATUSDATETIMEEditBox)
                && !p_ebCurrentControl.ID.Equals(_AREAEditBox))
            {
                p_ebCurrentControl.Bind = p_sBindString + "." + p_ebCurrentControl.Bind;
                p_ebCurrentControl.Moniker = "Welririx.Billing." + p_sBindString;
            }
        }

        #endregion ReadOnly Methods
    }
}
