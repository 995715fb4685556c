/*
 * Handles the account services applet's prompt callbacks, service-definition selection and the
 * account service position popup. They also launch meter details and meter reading child applets.
 * The handlers share components fetched from CompList by ID: "AccountService", "AddressService"
 * and the dummy account service position that the popup edits. They also share state values such
 * as the current position, address key, position key and the m_NEXT direction flag. Each handler
 * adds every step's Result into one value with += and usually runs the next step only while
 * IsSuccess holds. Next/Previous, the save-changes prompt and the popup close handler coordinate
 * through m_NEXT.
 */
using System;
using System.Data;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
    public partial class ManageAccountServicesApplet : InfoViewerApplet
    {
        #region OnConfirmDeleteAccountService
        /// <summary>
        /// OnConfirmDeleteAccountService
        /// </summary>
        /// <param name="p_objPromptOptions">Options from Prompt window</param>
        /// <returns>return result</returns>
        public Result OnConfirmDeleteAccountService(params object[] p_objPromptOptions)
        {
            // Starts as Success, so a declined prompt or an empty option list returns success
            // without touching any component.
            Result res = Result.Success;
            // Only a first option equal to "Yes" (case-sensitive Equals) deletes; "No", any other
            // text, null or an empty array skip everything.
            if (p_objPromptOptions != null && p_objPromptOptions.Length > 0 && Converter.CastToString(p_objPromptOptions[0]).Equals("Yes"))
            {
                IAccountService objAccountService = CompList.GetByID("AccountService") as IAccountService;
                if (objAccountService != null)
                {
                    // The removal result is added into res, so the IsSuccess test below reflects
                    // whether RemoveAccountService worked.
                    res += objAccountService.RemoveAccountService();
                    if (res.IsSuccess)
                    {
                        // The success message uses the service's key, and the modal view closes
                        // with "Refresh" only if both the removal and the message succeeded.
                        res += DisplayMessage("SUCCESSFULDeletedAccountService", NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault, objAccountService.AccountServiceKey);
                        if (res.IsSuccess)
                        {
                            res += CloseModalView(true, "Refresh");
                        }
                    }
                    else if (res.Code == 6012)
                    {
                        // For removal result code 6012 only, the account activities that reference
                        // this service's key are loaded to decide whether to show CANNOTDELETE.
                        IAccountActivityCollection coll = ServerApplication.NewComponent<IAccountActivityCollection>();
                        DBOperativeCollection dbopCollWhere = new DBOperativeCollection();
                        // The where-collection holds a single condition: an activity's
                        // AccountService.AccountServiceKey equals the key of the service being
                        // removed.
                        dbopCollWhere.Add<IAccountActivity>(x => x.AccountService.AccountServiceKey == objAccountService.AccountServiceKey);
                        res += coll.Load(null, dbopCollWhere);
                        if (coll.Count > 0)
                        {
                            // Plain assignment replaces the accumulated result, so the removal
                            // failure is dropped and only the message's result is returned. With
                            // no matching activities, res keeps the 6012 failure and no message
                            // appears.
                            res = DisplayMessage("CANNOTDELETE", NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault, objAccountService.AccountServiceKey);
                        }
                    }
                }
                else
                {
                    // Reached when "Yes" was chosen but no AccountService component is registered
                    // in CompList.
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in CompList in OnConfirmDeleteAccountService().");
                }
            }
            return res;
        }
        #endregion OnConfirmDeleteAccountService
        
        #region OnConfirmSaveAccountService
        /// <summary>
        /// Function that is called when user selects to save pending suspension changes in updated account service detail
        /// </summary>
        /// <param name="p_objPromptOptions">choice yes/no/cancel from the prompt window</param>
        /// <returns>Result object</returns>
        public Result OnConfirmSaveAccountService(params object[] p_objPromptOptions)
        {
            Result res = Result.Success;
            // Any non-empty option array enters. An answer other than "Yes", "No" or "Cancel"
            // leaves everything unchanged and returns Success.
            if (p_objPromptOptions != null && p_objPromptOptions.Length > 0)
            {
                IAccountService objAccountSerice = CompList.GetByID("AccountService") as IAccountService;
                if (objAccountSerice != null)
                {
                    // These defaults are overwritten by SaveSuspendService's out parameters before
                    // anything reads them.
                    bool blnChangeSuspendedFrom = false;
                    bool blnChangeSuspendedTo = false;
                    string strScenario = NullDefault.StringDefault;
                    DateTime dtOldSuspendedFrom = NullDefault.DateTimeDefault;
                    DateTime dtOldSuspendedTo = NullDefault.DateTimeDefault;
                    if (Converter.CastToString(p_objPromptOptions[0]).Equals("Yes"))
                    {
                        // The "Yes" and "No" branches make the same calls with the same arguments
                        // and differ only in the value saved here.
                        SaveStateValue(_SVPROMPTOPTIONFORACCOUNTSERVICE, "Yes");
                        // SaveSuspendService reports through its out flags whether the
                        // suspended-from and suspended-to values changed, and returns the scenario
                        // and the old dates.
                        res += SaveSuspendService(objAccountSerice, out blnChangeSuspendedFrom, out blnChangeSuspendedTo, out strScenario, out dtOldSuspendedFrom, out dtOldSuspendedTo);
                        if (res.IsSuccess)
                        {
                            // SaveAccountServiceWithSuspend runs, with false as its second
                            // argument, only when neither suspension date changed. If either
                            // changed, this handler does nothing more after SaveSuspendService.
                            if ((!blnChangeSuspendedFrom) && (!blnChangeSuspendedTo))
                                res += SaveAccountServiceWithSuspend(objAccountSerice, false, blnChangeSuspendedFrom, blnChangeSuspendedTo, strScenario, dtOldSuspendedFrom, dtOldSuspendedTo);
                        }
                    }
                    else if (Converter.CastToString(p_objPromptOptions[0]).Equals("No"))
                    {
                        SaveStateValue(_SVPROMPTOPTIONFORACCOUNTSERVICE, "No");
                        res += SaveSuspendService(objAccountSerice, out blnChangeSuspendedFrom, out blnChangeSuspendedTo, out strScenario, out dtOldSuspendedFrom, out dtOldSuspendedTo);
                        if (res.IsSuccess)
                        {
                            if ((!blnChangeSuspendedFrom) && (!blnChangeSuspendedTo))
                                res += SaveAccountServiceWithSuspend(objAccountSerice, false, blnChangeSuspendedFrom, blnChangeSuspendedTo, strScenario, dtOldSuspendedFrom, dtOldSuspendedTo);
                        }
                    }
                    else if (Converter.CastToString(p_objPromptOptions[0]).Equals("Cancel"))
                    {
                        // Cancel reloads the account service's AddressService by its key, and
                        // "Cancel" is recorded in state only if that reload succeeded.
                        res += objAccountSerice.AddressService.LoadByKey();
                        if (res.IsSuccess)
                        {
                            SaveStateValue(_SVPROMPTOPTIONFORACCOUNTSERVICE, "Cancel");
                        }
                    }
                }
                else
                {
                    // Reached when an option was supplied but the AccountService component is
                    // missing from CompList.
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in CompList in OnConfirmSaveAccountService().");
                }
            }           
            return res;
        }
        #endregion OnConfirmSaveAccountService

        #region OnSelectServiceDefinition
        /// <summary>
        /// Function that is called when user selects an address service from grid and open Load or Edit applet.
        /// </summary>
        /// <param name="p_objAddressServicesGrid">Grid which holds the list of address service or service options</param>
        /// <returns>Result object</returns>
        public Result OnSelectServiceDefinition(params object[] p_objAddressServicesGrid)
        {
            Result res = Result.Success;
            // Without arguments, or without a GridState that has a selected row, the method
            // returns Success and does nothing.
            if (p_objAddressServicesGrid != null && p_objAddressServicesGrid.Length > 0)
            {
                GridState objAddressServicesGridState = p_objAddressServicesGrid[0] as GridState;
                if (objAddressServicesGridState != null && objAddressServicesGridState.SelectedRows.Count > 0)
                {
                    // Only the first selected row is used, even when several rows are selected.
                    GridState.GridRow oRow = objAddressServicesGridState.SelectedRows[0];
                    int intAddressServiceKey = Converter.CastToInt(oRow.Cells["gcAddressServiceKey"].Value);
                    int intServiceOptionsKey = Converter.CastToInt(oRow.Cells["gcServiceOptionsKey"].Value);
                    IAddressService objAddressService = CompList.GetByID("AddressService") as IAddressService;
                    if (objAddressService != null)
                    {
                        // An address service key above 1 loads that AddressService directly;
                        // otherwise only its ServiceOptions load, by the row's options key. For
                        // example, key 57 loads address service 57, while key 0 or 1 loads the
                        // options row instead.
                        if (intAddressServiceKey>1)
                        {
                            objAddressService.AddressServiceKey = intAddressServiceKey;
                            res += objAddressService.LoadByKey();
                        }
                        else
                        {
                            // Only ServiceOptions is loaded on this path; the AddressService's own
                            // key and fields stay as they were.
                            objAddressService.ServiceOptions.ServiceOptionsKey = intServiceOptionsKey;
                            res += objAddressService.ServiceOptions.LoadByKey();
                        }
                        if (res.IsSuccess)
                        {
                            IAccountService objAccountSerice = CompList.GetByID("AccountService") as IAccountService;
                            if (objAccountSerice != null)
                            {
                                // The load-or-edit label is set to "Edit" on both paths, before
                                // any copying happens.
                                res += SetControlValueContaining(_LOADOREDITSERVICELable, "Edit");
                                if (intAddressServiceKey>1)
                                {
                                    // The loaded address service is copied into the account
                                    // service. Its ServiceOptions are copied too, but only if that
                                    // first copy succeeded.
                                    res += objAccountSerice.AddressService.CopyFrom(objAddressService);
                                    if (res.IsSuccess)
                                        res += objAccountSerice.ServiceOptions.CopyFrom(objAddressService.ServiceOptions);
                                }
                                else
                                {
                                    // On the options-only path, the account service loads its own
                                    // ServiceOptions by the same key before the address service's
                                    // options are copied into its AddressService.
                                    objAccountSerice.ServiceOptions.ServiceOptionsKey = intServiceOptionsKey;
                                    res += objAccountSerice.ServiceOptions.LoadByKey();
                                    if (res.IsSuccess)
                                        res += objAccountSerice.AddressService.ServiceOptions.CopyFrom(objAddressService.ServiceOptions);
                                    // These four service-class copies run whatever the earlier
                                    // steps returned. Their results still add into res, so a
                                    // failure anywhere still shows in the final result.
                                    res += objAccountSerice.ServiceClass1.CopyFrom(objAddressService.ServiceOptions.ServiceClass1);
                                    res += objAccountSerice.ServiceClass2.CopyFrom(objAddressService.ServiceOptions.ServiceClass2);
                                    res += objAddressService.ServiceClass1.CopyFrom(objAddressService.ServiceOptions.ServiceClass1);
                                    res += objAddressService.ServiceClass2.CopyFrom(objAddressService.ServiceOptions.ServiceClass2);
                                    // Both the address service and the account service take the
                                    // consumption percentage from the loaded ServiceOptions.
                                    objAddressService.ConsumptionPercentage = objAddressService.ServiceOptions.ConsumptionPercentage;
                                    objAccountSerice.ConsumptionPercentage = objAddressService.ServiceOptions.ConsumptionPercentage;
                                    //Set impervious percentage to 100% if this is impervious area only, else leave untouched.
                                    if (objAddressService.ServiceOptions.IsBillImperviousAreaOnly)
                                    {
                                        // Both objects get 100; when IsBillImperviousAreaOnly is
                                        // false, their impervious percentages keep their current
                                        // values.
                                        objAccountSerice.ImperviousPercentage = 100;
                                        objAddressService.ImperviousPercentage = 100;
                                    }
                                }
                                // Visibility, then the trade waste section, then the quantity and
                                // garbage fields render in that order, each step only if
                                // everything before it succeeded.
                                if (res.IsSuccess)
                                    res += SetControlsVisibility(objAccountSerice);
                                
                                if (res.IsSuccess)
                                {
                                    res += RenderTradeWasteTypeSection(objAccountSerice);
                                    if (res.IsSuccess)
                                    {
                                        // StatusDateTime is set to the server's current date just
                                        // before the quantity fields render, and only when the
                                        // earlier rendering succeeded.
                                        objAccountSerice.StatusDateTime = ServerApplication.GetDateNow();
                                        res += RenderQtyGarbageServiceFieldsAndPossSections(objAccountSerice, false, true);
                                    }
                                }
                                // PerformToWindow is set whenever the AccountService component
                                // exists, even if a load, copy or render step failed.
                                PerformToWindow = true;
                            }
                            else
                            {
                                res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in Complist in OnSelectServiceDefinition().");
                            }
                        }
                        // Any failure so far, including a failed load or a missing AccountService,
                        // adds a generic FAILEDOperation error on top of the existing result.
                        if (!res.IsSuccess)
                        {
                            res += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load either AddressService/ServiceOptions in OnSelectServiceDefinition().");
                        }
                    }
                    else
                    {
                        // Only the missing-AddressService case skips the load and the
                        // FAILEDOperation result above.
                        res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AddressService in Complist in OnSelectServiceDefinition().");
                    }
                }
            }
            return res;
        }
        #endregion OnSelectServiceDefinition

        #region OnContinueRenderDuplicate
        /// <summary>
        /// On selection of yes/no from duplicate positions prompt
        /// </summary>
        /// <param name="objYesNo">Yes/No</param>
        /// <returns>Result</returns>
        public Result OnContinueRenderDuplicate(params object[] objYesNo)
        {
            // The array is read without a prior null test, unlike the other prompt handlers.
            Result res = Result.Success;
            IAccountService objAccountService = CompList.GetByID("AccountService") as IAccountService;
            if (objAccountService != null)
            {

                // Only "Yes" stores true; "No", any other answer or an empty array stores false.
                if (objYesNo.Length > 0 && Converter.CastToString(objYesNo[0]).Equals("Yes"))
                {
                    //For duplicate yes  grid should render from session hence state value should be true.
                    SaveStateValue(m_ShowDuplicate, true);
                }
                else
                {
                    //For duplicate no  grid should not render from session hence state value should be false.
                    SaveStateValue(m_ShowDuplicate, false);
                }
                // The positions render again after the flag is stored, with false as the second
                // argument, whatever the answer was.
                res += RenderServicePositionsForAccountBasedService(objAccountService, false);
            }
            else
            {
                res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AddressService in CompList in OnContinueRenderDuplicate().");
            }
            return res;
        }
        #endregion OnContinueRenderDuplicate

        #region OnCloseAccountServicePosition
        /// <summary>
        /// To handle popup close vbevent
        /// </summary>
        /// <returns>Return status</returns>
        public Result OnCloseAccountServicePosition()
        {
            // Closes the popup and clears its dummy position for both the Cancel/close path and
            // the Next/Previous path.
            Result res = Result.Success;
            int accountserviceposkey = 0;
            int addresskey = 0;
            int position = 0;
            string componentid = NullDefault.StringDefault;
            // These state values are the ones set by OnEditAccountServicePosition or
            // OnAddAccountServicePosition before they opened the popup.
            accountserviceposkey = Converter.CastToInt(GetStateValue(m_ACCOUNTSERVICEPOSITIONKEY));
            addresskey = Converter.CastToInt(GetStateValue(m_CURRENTADDRESSKEY));
            position = Converter.CastToInt(GetStateValue(m_CURRENTPOSITION));
            componentid = GetComponentidFromComplist(accountserviceposkey, addresskey, position);
            // A direct cast is used, so a missing component or one of another type throws instead
            // of producing a Result.
            IAccountServicePosition serpos = (IAccountServicePosition)CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION);
            // Clear and then SetClean empty the shared dummy position and reset its change
            // tracking, which InfoNextButtonClicked and InfoPreviousButtonClicked test with
            // IsDirty.
            serpos.Clear();
            serpos.SetClean();
            // The position key goes back to 0 so a later add or edit starts from the value it
            // saves itself.
            SaveStateValue(m_ACCOUNTSERVICEPOSITIONKEY, 0);
            // Callback delegates registered for the popup are dropped before it closes.
            ChildDelegates.Clear();
            //close popup
            if (GetStateValue(m_NEXT) == null || Converter.CastToString(GetStateValue(m_NEXT)) == NullDefault.StringDefault)
            {
                // When m_NEXT is null or an empty string, the window simply closes; any other
                // stored value closes the modal view with "ReloadAccountServicePosition".
                res += CloseWindow();
            }
            else
            {
                res += CloseModalView("ReloadAccountServicePosition");
            }
            // m_NEXT is reset to an empty string, so the next close takes the CloseWindow path
            // unless Next or Previous sets it again.
            SaveStateValue(m_NEXT, NullDefault.StringDefault);
            return res;
        }
        #endregion OnCloseAccountServicePosition

        #region InfoNextButtonClicked

        /// <summary>
        /// NextButtonClicked
        /// </summary>
        /// <returns>Result</returns>
        public Result InfoNextButtonClicked()
        {
            Result res = Result.Success;
            // If page validation fails, nothing moves and Success is returned.
            if (ValidatePageControls())
            {
                IAccountServicePosition objAccountServicePosition = CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;
                // A dirty dummy position sends navigation through a save prompt instead of moving
                // immediately.
                if (objAccountServicePosition.IsDirty())
                {
                    // true means "next"; OnContinueSaveAccountServicePosition reads this flag to
                    // move in the same direction once the prompt is answered.
                    SaveStateValue(m_NEXT, true);
                    string strSaveChanges = NullDefault.StringDefault;
                    res += ServerApplication.Strings.LoadLocalString(ref strSaveChanges, this, "SAVECHANGES");
                    // The Yes/No answer reaches OnContinueSaveAccountServicePosition, which does
                    // the save (on Yes) and the move.
                    res += OpenMessageBox(strSaveChanges, CmdShowMessageBox.MessageBoxType.Warning, OnContinueSaveAccountServicePosition, CmdShowMessageBox.MessageBoxButton.YesNo);
                }
                else
                {
                    // With no unsaved edits, this moves straight to the next row and renders the
                    // popup for it.
                    res += GetNextPrevRow(true);
                    if (res.IsSuccess)
                    {
                        // Delegates from the previous render are cleared before the popup renders
                        // again with a null argument.
                        ChildDelegates.Clear();
                        res += RenderAccountServicePositionPopup(null);
                    }
                    else if (res.Code == 3)
                    {
                        // A result code of 3 from GetNextPrevRow is answered with the ENDOFRECORD
                        // message. res still carries that code, so the handler returns it together
                        // with the message results.
                        string strEndOfRecordMsg = NullDefault.StringDefault;
                        res += ServerApplication.Strings.LoadLocalString(ref strEndOfRecordMsg, this, "ENDOFRECORD");
                        res += OpenMessageBox(strEndOfRecordMsg, CmdShowMessageBox.MessageBoxType.Information);
                    }
                }
            }
            return res;
        }
        #endregion

        #region InfoPreviousButtonClicked
        /// <summary>
        /// PreviousButtonClicked
        /// </summary>
        /// <returns>Result</returns>
        public Result InfoPreviousButtonClicked()
        {
            // Mirrors InfoNextButtonClicked, with false as the direction throughout.
            Result res = Result.Success;
            if (ValidatePageControls())
            {
                IAccountServicePosition objAccountServicePosition = CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;
                if (objAccountServicePosition.IsDirty())
                {
                    // false means "previous" when OnContinueSaveAccountServicePosition reads
                    // m_NEXT after the prompt.
                    SaveStateValue(m_NEXT, false);
                    string strSaveChanges = NullDefault.StringDefault;
                    res += ServerApplication.Strings.LoadLocalString(ref strSaveChanges, this, "SAVECHANGES");
                    res += OpenMessageBox(strSaveChanges, CmdShowMessageBox.MessageBoxType.Warning, OnContinueSaveAccountServicePosition, CmdShowMessageBox.MessageBoxButton.YesNo);
                }
                else
                {
                    // Moves to the previous row directly because nothing is unsaved.
                    res += GetNextPrevRow(false);
                    if (res.IsSuccess)
                    {
                        ChildDelegates.Clear();
                        res += RenderAccountServicePositionPopup(null);
                    }
                    else if (res.Code == 3)
                    {
                        // A code of 3 from GetNextPrevRow gets the same ENDOFRECORD message as in
                        // the next-button handler.
                        string strEndOfRecordMsg = NullDefault.StringDefault;
                        res += ServerApplication.Strings.LoadLocalString(ref strEndOfRecordMsg, this, "ENDOFRECORD");
                        res += OpenMessageBox(strEndOfRecordMsg, CmdShowMessageBox.MessageBoxType.Information);
                    }
                }
            }
            return res;
        }
        #endregion
        #region OnContinueSaveAccountServicePosition
        /// <summary>
        /// On selection of yes/no from save changes prompt
        /// </summary>
        /// <param name="objYesNo">Yes/No</param>
        /// <returns>Result</returns>
        public Result OnContinueSaveAccountServicePosition(params object[] objYesNo)
        {
            Result res = Result.Success;
            // diagResult starts true, so a "No" answer skips saving and goes straight to
            // navigation.
            bool diagResult = true;
            if (objYesNo.Length > 0 && Converter.CastToString(objYesNo[0]).Equals("Yes"))
            {
                // Only "Yes" validates and saves; ValidateAndSaveAccountServicePosition can set
                // diagResult to false through the ref argument, which stops navigation below.
                res += ValidateAndSaveAccountServicePosition(false, ref diagResult);
            }
            if (diagResult && res.IsSuccess)
            {
                // The direction comes from m_NEXT, which holds the bool stored by Next or
                // Previous; CastToBoolFromBoolOrStr accepts it as either a bool or a string.
                res += GetNextPrevRow(Converter.CastToBoolFromBoolOrStr(GetStateValue(m_NEXT)));
                if (res.IsSuccess)
                {
                    ChildDelegates.Clear();
                    res += RenderAccountServicePositionPopup(null);
                }
                else if (res.Code == 3)
                {
                    // Code 3 gets the same end-of-records handling as a direct Next/Previous
                    // click.
                    string strEndOfRecordMsg = NullDefault.StringDefault;
                    res += ServerApplication.Strings.LoadLocalString(ref strEndOfRecordMsg, this, "ENDOFRECORD");
                    res += OpenMessageBox(strEndOfRecordMsg, CmdShowMessageBox.MessageBoxType.Information);
                }
            }
            return res;
        }
        #endregion

        #region OnEditAccountServicePosition
        /// <summary>
        /// OnEditAccountServicePosition
        /// </summary>
        /// <param name="uniqueKey">uniquekey</param>
        /// <returns>Result</returns>        
        public Result OnEditAccountServicePosition(object uniqueKey)
        {
            Result res = Result.Success;
            // Determine the currently selected service position data 
            object objDataGrid = GetControlValueContaining(m_SERVICEPOSGrid);
            // A null grid value means the positions grid control was not found; that case returns
            // NOTFOUNDControl.
            if (objDataGrid != null)
            {
                // The row is looked up with a DataTable.Select filter built from the integer key.
                // For example, uniqueKey "7" produces the filter "gcUniquekey=7".
                GridState gs = (GridState)objDataGrid;
                // Get DataRow from  DataGrid using uniquekey 
                DataRow[] arrReturnValue = gs.Data.Table.Select("gcUniquekey=" + Converter.CastToInt(uniqueKey));
                // Make sure row is found in DataTable 
                if (arrReturnValue.Length == 1)
                {
                    // The row's values are read only when exactly one row matches. Zero or several
                    // matches return Success without opening the popup.
                    int intPosition = Converter.CastToInt(arrReturnValue[0]["gcPosition"]);
                    int intAccountServicePositionKey = Converter.CastToInt(arrReturnValue[0]["gcAccountServicePositionKey"]);
                    int intAddressKey = Converter.CastToInt(arrReturnValue[0]["gcAddressKey"]);
                    int intUniqueKey = Converter.CastToInt(arrReturnValue[0]["gcUniqueKey"]);
                    // Save these 
                    SaveStateValue(m_CURRENTPOSITION, intPosition);
                    // These keys describe the chosen row; OnCloseAccountServicePosition later
                    // reads the position key, address key and position back from state.
                    SaveStateValue(m_ACCOUNTSERVICEPOSITIONKEY, intAccountServicePositionKey);
                    SaveStateValue(m_CURRENTADDRESSKEY, intAddressKey);
                    SaveStateValue(m_CURRENTINDEXONGRID, intUniqueKey);
                    // The whole grid state and the row's unique key are kept in state along with
                    // the position data.
                    SaveStateValue(m_GRIDSTATE, gs);
                    SaveStateValue(m_SESSION_CALLEDFROMACCOUNTERVICEPOSITIONPOPUP, "ACCOUNTSERVICEPOSITIONPOPUP");

                    // EDIT mode is stored before the popup opens modally at _WIDTH by 636 with the
                    // update title.
                    SaveStateValue(m_AddUpdateMode, "EDIT");
                    res += OpenModalWindow(PagePath + "/AccountServicePositionPopUp.aspx", _WIDTH, 636, "Update Service Position");
                }
            }
            else
            {
                res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, LoadLocalString("OnEditAddressServicePosition"));
            }
            return res;
        }
        #endregion OnEditAccountServicePosition

        #region OnAddAccountServicePosition
        /// <summary>
        /// OnAddAccountServicePosition
        /// </summary>
        /// <returns>Result</returns>
        public Result OnAddAccountServicePosition()
        {
            // Chooses the position and address key for a new position, stores ADD mode and opens
            // the same popup used for editing.
            Result res = Result.Success;

            // Every CompList entry whose upper-cased key contains ACCOUNTSERVICEPOSITION is
            // checked. Only positive ID suffixes are resolved, to "AccountServicePosition_" plus
            // the suffix, and their highest Position is kept.
            int controlidsuffix = NullDefault.IntDefault;
            int intMaxPositionInComplist = 0;
            foreach (DictionaryEntry objEntry in CompList)
            {
                if (Converter.CastToString(objEntry.Key).ToUpper().Contains("ACCOUNTSERVICEPOSITION"))
                {
                    controlidsuffix = Converter.CastToInt(GetControlIDSuffix(Converter.CastToString(objEntry.Key)));
                    if (controlidsuffix > 0)
                    {
                        IAccountServicePosition o_objAccountServicePosition = CompList.GetByID("AccountServicePosition_" + Converter.CastToString(controlidsuffix)) as IAccountServicePosition;
                        // For example, entries with suffixes 1 and 2 holding Positions 2 and 5
                        // leave the maximum at 5.
                        if (intMaxPositionInComplist < o_objAccountServicePosition.Position)
                        {
                            intMaxPositionInComplist = o_objAccountServicePosition.Position;
                        }
                    }
                }
            }
            // Below the m_MaxPosition limit, the new position is the maximum plus 1 at the
            // account's address; with maximum 5 and limit 8 it becomes 6. At or above the limit,
            // address key 1 and position 0 are stored instead.
            if (intMaxPositionInComplist < Converter.CastToInt(GetStateValue(m_MaxPosition)))
            {
                // If the AccountService component is missing, neither the address key nor the
                // position is saved here, so the state keeps its earlier values.
                IAccountService objAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
                if (objAccountService != null)
                {

                    SaveStateValue(m_CURRENTADDRESSKEY, objAccountService.Account.Address.AddressKey);
                    SaveStateValue(m_CURRENTPOSITION, intMaxPositionInComplist + 1);
                }                
            }
            else
            {
                SaveStateValue(m_CURRENTADDRESSKEY, 1);
                SaveStateValue(m_CURRENTPOSITION, 0);
            }

            // The position key state is set to 1 whichever branch ran above.
            SaveStateValue(m_ACCOUNTSERVICEPOSITIONKEY, 1);
            SaveStateValue(m_SESSION_CALLEDFROMACCOUNTERVICEPOSITIONPOPUP, "ACCOUNTSERVICEPOSITIONPOPUP");
            SaveStateValue(m_AddUpdateMode, "ADD");
            // Opens the same popup page and size as edit, with ADD mode and the add title.
            res += OpenModalWindow(PagePath + "/AccountServicePositionPopUp.aspx", _WIDTH, 636, "Add Service Position");
            return res;
        }
        #endregion OnAddAccountServicePosition

        #region RemovePosition
        /// <summary>
        /// OnRemoveAccountServicePosition
        /// </summary>        
        /// <param name="uniqueKey">uniqueKey</param>
        /// <returns>Result</returns>
        public Result OnRemoveAccountServicePosition(object uniqueKey)
        {
            Result res = Result.Success;
            // Determine the currently selected service position data 
            object objDataGrid = GetControlValueContaining(m_SERVICEPOSGrid);
            if (objDataGrid != null)
            {
                // The row is found from the grid's first deleted key, not from the uniqueKey
                // parameter.
                GridState gs = (GridState)objDataGrid;
                // Get DataRow from  DataGrid using uniquekey 
                DataRow[] arrReturnValue = gs.Data.Table.Select("gcUniquekey=" + Converter.CastToInt(gs.DeletedKeys[0]));
                // Make sure row is found in DataTable 
                if (arrReturnValue.Length == 1)
                {
                    int intAddressKey = Converter.CastToInt(arrReturnValue[0]["gcAddressKey"]);
                    int intPosition = Converter.CastToInt(arrReturnValue[0]["gcPosition"]);
                    int intAccountPosKey = Converter.CastToInt(arrReturnValue[0]["gcAccountServicePositionKey"]);
                    // A position is removed from CompList only when the grid has more than one
                    // row. With a single row, the AtleastOneServicePositionAtAddress message is
                    // shown instead.
                    if (gs.Data.Table.Rows.Count > 1)
                    {
                        //remove the position only if it is not the only one
                        CompList.RemoveByID(GetComponentidFromComplist(intAccountPosKey, intAddressKey, intPosition));
                    }
                    else
                    {
                        string strATLEASTONESERVICEPOSITIONATADDRESS = NullDefault.StringDefault;
                        res += ServerApplication.Strings.LoadLocalString(ref strATLEASTONESERVICEPOSITIONATADDRESS, this, "AtleastOneServicePositionAtAddress");
                        res += OpenMessageBox(strATLEASTONESERVICEPOSITIONATADDRESS, CmdShowMessageBox.MessageBoxType.Information);
                    }

                }
                // The positions reload whenever the grid was found: after a removal, after the
                // single-row refusal, or when no row matched.
                res += ReloadAccountServicePosition();
            }
            else
            {
                // The error text is loaded with the "OnEditAccountServicePosition" string key.
                res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, LoadLocalString("OnEditAccountServicePosition"));
            }
            return res;
        }
        #endregion RemovePosition

        #region OnClickLoadMeterDetails
        /// <summary>
        /// OnClickLoadMeterDetails
        /// </summary>
        /// <returns>Result</returns>
        public Result OnClickLoadMeterDetails()
        {
            Result res = Result.Success;
            string strSuffix = GetControlIDSuffix(VContext.SourceID);
            // Works on the popup's dummy position and fills or clears the meter detail section and
            // the readings grid for it.
            IAccountServicePosition objAccountServicePosition = CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;
            if (objAccountServicePosition != null)
            {
                int intAddressKey = 1;
                int intUniqueAddressKey = NullDefault.IntDefault;
                
                // The address key and unique address key come from the address control; the
                // initial value 1 is replaced by the out argument.
                res += GetAddressKeyFromAddressControl(out intAddressKey, out intUniqueAddressKey);
                if (res.IsSuccess)
                {
                    // Details load only when the address key is above 1, the unique address key is
                    // above IntDefault and the position is above 0. Otherwise the section is
                    // blanked.
                    if (intAddressKey > 1 && intUniqueAddressKey > NullDefault.IntDefault && objAccountServicePosition.Position > 0)
                    {
                        //load AccountServicePosition for specified Address and Position.
                        objAccountServicePosition.Address.AddressKey = intAddressKey;
                        // The dummy position's address key was set to the control's key just
                        // above, so the lookups below use the newly chosen address.
                        string strMeterID = NullDefault.StringDefault;
                        string strMeterType = NullDefault.StringDefault;
                        DateTime dtInstalledDate = NullDefault.DateTimeDefault;
                        string strRouteDescription = NullDefault.StringDefault;
                        int intMeterIndex = NullDefault.IntDefault;
                        bool isMultiMeter = false;
                        // Meter details are looked up as of the server's current date for this
                        // position's asset type, position and address.
                        res += GetMeterDetails(objAccountServicePosition.AssetType, objAccountServicePosition.Position, objAccountServicePosition.Address.AddressKey,
                                                ServerApplication.GetDateNow(), out strMeterID, out strMeterType, out dtInstalledDate, out isMultiMeter);
                        if (res.IsSuccess)
                        {
                            // Route description and meter index are fetched only for the WRKCNT
                            // asset type; for other types they stay at their defaults.
                            if (ServiceDefinitionAssetType.WRKCNT.Equals(objAccountServicePosition.AssetType))
                            {
                                res += GetRouteAddressInfo(objAccountServicePosition.Address.AddressKey, objAccountServicePosition.Position, out strRouteDescription, out intMeterIndex);
                            }
                            if (res.IsSuccess)
                            {
                                // Readings fill the grid from the default date through today,
                                // passing the position's start and stop times along with that
                                // range.
                                res += PopulateMeterReadingsGrid(objAccountServicePosition, objAccountServicePosition.Address.AddressKey, objAccountServicePosition.Position,
                                        objAccountServicePosition.AssetType, NullDefault.DateTimeDefault, DateTime.Today, objAccountServicePosition.StartDateTime,
                                        objAccountServicePosition.StopDateTime);
                            }
                        }
                        // The section's controls are filled only when every lookup succeeded, so a
                        // failure leaves them unchanged.
                        if (res.IsSuccess)
                        {
                            res += SetMeterDetailSectionControlsValue(strMeterID, strMeterType, dtInstalledDate, strRouteDescription, intMeterIndex);
                        }
                    }
                    else
                    {
                        //Do not load meter details if address or position is not valid
                        res += SetMeterDetailSectionControlsValue(NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.DateTimeDefault, NullDefault.StringDefault, NullDefault.IntDefault);

                        //clear the readings grid if AccountServicePosition is not valid.
                        if (res.IsSuccess)
                        {
                            // The readings grid is emptied and refreshed so readings from a
                            // previous address or position do not remain; a missing grid gives
                            // NOTFOUNDControl.
                            GridState gdMeterReadings = GetControlValueContaining(_READINGSGrid) as GridState;
                            if (gdMeterReadings != null)
                            {
                                if (res.IsSuccess)
                                {
                                    res += gdMeterReadings.ClearData();
                                    if (res.IsSuccess)
                                    {
                                        res += gdMeterReadings.Refresh(true);
                                    }
                                }

                            }
                            else
                            {
                                res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Unable to find gsReadings GridState in OnClickLoadMeterDetails().");
                            }
                        }
                    }
                }
            }
            else
            {
                res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AddressServicePosition in CompList in OnClickLoadMeterDetails().");
            }
            return res;
        }
        #endregion OnClickLoadMeterDetails

        #region OnClickSetFinalMeterReadings
        /// <summary>
        /// Load Service Meter Readings screen to set final stop readings.
        /// </summary>
        /// <returns>Result</returns>
        public Result OnClickSetFinalMeterReadings()
        {
            Result res = Result.Success;
            string strSuffix = GetControlIDSuffix(VContext.SourceID);
            // Nothing happens when the event's source control ID has no suffix.
            if (strSuffix.Length > 0)
            {
                IAccountServicePosition objAccountServicePosition = CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;
                if (objAccountServicePosition != null)
                {
                    // A default StopDateTime shows a required-date message naming the stop date
                    // edit box. Otherwise the stop date is saved under the popup moniker and the
                    // child applet is called with the stop date, position, address key and asset
                    // type, with OnCloseSetFinalMeterReadingDetails as its close callback.
                    if (objAccountServicePosition.StopDateTime.Equals(NullDefault.DateTimeDefault))
                    {
                        res += DisplayMessage(_REQUIREDSTARTDATEFORFINALREADING, GetDecoratedName(_SPSTOPDATEEditBox));
                    }
                    else
                    {
                        //save state values in complist
                        SaveStateValue(_SERVICEMETERREADINGDETAILSPOPUPAPPLETMoniker, objAccountServicePosition.StopDateTime);
                        //call child
                        res += CallChildApplet
                            (_SERVICEMETERREADINGDETAILSPOPUPAPPLETMoniker, new EventDelegate(OnCloseSetFinalMeterReadingDetails),
                                                                                                                objAccountServicePosition.StopDateTime,
                                                                                                                objAccountServicePosition.Position,
                                                                                                                objAccountServicePosition.Address.AddressKey,
                                                                                                                objAccountServicePosition.AssetType);
                    }
                }
                else
                {
                    // Reached when the source had a suffix but the dummy position is not in
                    // CompList.
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountServicePosition in Complist in OnClickSetFinalMeterReadings().");
                }
            }
            return res;
        }
        #endregion OnClickSetFinalMeterReadings

        #region OnClickSetInitialMeterReadings
        /// <summary>
        /// Load Service Meter Readings screen to set initial start readings.
        /// </summary>
        /// <returns>Result</returns>
        public Result OnClickSetInitialMeterReadings()
        {            
            Result res = Result.Success;
            string strSuffix = GetControlIDSuffix(VContext.SourceID);
            // Same flow as the final-readings handler, but driven by StartDateTime and closed by
            // OnCloseSetInitialMeterReadingDetails.
            if (strSuffix.Length > 0)
            {
                IAccountServicePosition objAccountServicePosition = CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;
                if (objAccountServicePosition != null)
                {
                    // A default StartDateTime shows a required-date message naming the start date
                    // edit box. Otherwise the start date is saved under the popup moniker and
                    // passed to the child applet with the position, address key and asset type.
                    if (objAccountServicePosition.StartDateTime.Equals(NullDefault.DateTimeDefault))
                    {
                        res += DisplayMessage(_REQUIREDSTARTDATEFORINITIALREADING, GetDecoratedName(_SPSTARTDATEEditBox));
                    }
                    else
                    {
                        //save state values in complist

                        SaveStateValue(_SERVICEMETERREADINGDETAILSPOPUPAPPLETMoniker, objAccountServicePosition.StartDateTime);
                        //call child
                        res += CallChildApplet
                            (_SERVICEMETERREADINGDETAILSPOPUPAPPLETMoniker, new EventDelegate(OnCloseSetInitialMeterReadingDetails),
                                                                                                                objAccountServicePosition.StartDateTime,
                                                                                                                objAccountServicePosition.Position,
                                                                                                                objAccountServicePosition.Address.AddressKey,
                                                                                                                objAccountServicePosition.AssetType);
                    }

                }
                else
                {
                    // Reached when the source had a suffix but no dummy position is registered.
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountServicePosition in Complist in OnClickSetInitialMeterReadings().");
                }
            }
            return res;
        }
        #endregion OnClickSetInitialMeterReadings
    }
}
