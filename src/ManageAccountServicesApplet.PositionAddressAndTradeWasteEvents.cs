using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Search;

namespace Welririx.Billing
{
    public partial class ManageAccountServicesApplet : Welririx.UI.Web.InfoViewerApplet
    {
        /// <summary>
        /// Load message from resource file using Localizer and displays the messages on the applet
        /// or on server message box based on message type
        /// </summary>
        /// <param name="p_sMsgID">Message Id to load error message</param>
        /// <param name="p_strControlID">
        /// ControlID on applet which need to display the message
        /// If ControlId which is passed is NullDefault.StringDefault, it will show the message in message
        /// box with messagebox title as applet title
        /// </param>
        /// <param name="p_sMessageValues">ColumnIdentifier</param>
        /// <returns>Result Welririx.Core.Result</returns>
        private Welririx.Core.Result DisplayMessage(string p_sMsgID, string p_strControlID, string p_sMessageValues)
        {
            Welririx.Core.Result res = Welririx.Core.Result.Success;
            string message = p_sMsgID;

            // Load message from xml file using Localizer
            res += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref message, this, p_sMsgID);

            if (res.IsSuccess)
            {
                // Display message at applet if ControlId is not default value else display msg on messagebox
                if (!p_strControlID.Equals(Welririx.Core.Business.NullDefault.StringDefault))
                {
                    // Add message values for string message like "CANT_MODIFY_MUTUALLY_EXC"
                    if (!p_sMessageValues.Equals(Welririx.Core.Business.NullDefault.StringDefault))
                    {
                        // The message text can hold a single {0} placeholder, which is filled with
                        // p_sMessageValues. Passing the string default leaves the text
                        // unformatted.
                        message = string.Format(message, p_sMessageValues);
                    }

                    // Set Message to control on applet
                    res += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetValidationMsg(p_strControlID, message));

                }
                else
                {
                    // Load title from resource file using Localizer
                    string title = Welririx.Core.Business.NullDefault.StringDefault;
                    // A message with no target control is shown in a box titled with the window
                    // title. That title must load before anything is shown.
                    res += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref title, this, m_ACCOUNTSERVICEWINDOWtitle);

                    if (res.IsSuccess)
                    {
                        // An empty or null title stops the message box and returns error code 1
                        // instead.
                        if (title != null && title.Length > Welririx.Core.Business.NullDefault.IntDefault)
                        {
                            // Add message values for string message like "CANT_MODIFY_MUTUALLY_EXC"
                            if (!p_sMessageValues.Equals(Welririx.Core.Business.NullDefault.StringDefault))
                            {
                                message = string.Format(message, p_sMessageValues);
                            }

                            // Display message on Messagebox with Ok button
                            res += OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Ok, title, Welririx.Core.Business.NullDefault.StringDefault, null, null);
                        }
                        else
                        {
                            res += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load title from resource file in DisplayMessage().");
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// This method is used to update address key and buname in AccountServicePosition instance. 
        /// If address is selected on AddressBlock control then this method fetches 
        /// address key and bu name from the control and updates the instance. If address is not
        /// entered then the method fetches the position from the instance and return it as 
        /// position in the output paramater p_iPosition.
        /// </summary>
        /// <param name="accountServicePosition">AccountServicePosition instance</param>
        /// <param name="p_bIsAddressEntered">true if address is entered, else false</param>
        /// <param name="p_iPosition">position from AccountServicePosition instance</param>
        /// <param name="p_iAddressLength">Address length</param>
        /// <returns>Result</returns>
        private Result UpdateAddressInAddressServicePositions(IAccountServicePosition accountServicePosition,
            out bool p_bIsAddressEntered, out Int32 p_iAddressKey, out Int32 p_iPosition, out Int32 p_iAddressLength)
        {
            Result result = Welririx.Core.Result.Success;
            p_bIsAddressEntered = true;
            // An address key of 1 means no address was chosen. Only keys greater than 1 count as a
            // real address.
            p_iAddressKey = 1;
            p_iPosition = 0;
            p_iAddressLength = Welririx.Core.Business.NullDefault.IntDefault;
            Int32 validAddressKey = 1;

            if (result.IsSuccess)
            {
                // Get AddressKey from the AddressBlock control on the applet
                result += GetAddressKeyFromAddressControl(out p_iAddressKey, out p_iAddressLength);

                // if address was entered on the AddressBlock control
                if (p_iAddressKey > validAddressKey)
                {
                    // update the AddressKey in the AccountServicePosition instance
                    accountServicePosition.Address.AddressKey = p_iAddressKey;
                }
                else // when address is not selected
                {
                    p_bIsAddressEntered = false;

                    // update address key in AccountServicePosition instance with invalid value
                    accountServicePosition.Address.AddressKey = p_iAddressKey;

                    // get position from the AccountServicePosition instance
                    p_iPosition = accountServicePosition.Position;
                }
            }

            return result;
        }

        /// <summary>
        /// This method works on AddressBlock control and gets AddressKey and address length from it.
        /// This method is used on view and modify trade waste types page.
        /// </summary>
        /// <param name="p_iAddressKey">address key from address block control</param>
        /// <returns>Result</returns>
        private Result GetAddressKeyFromAddressControl(out Int32 p_iAddressKey, out Int32 p_iAddressLength)
        {
            Result result = Welririx.Core.Result.Success;
            // Starts at the "no address" key of 1, so a missing or empty address block reports no
            // address.
            p_iAddressKey = 1;
            p_iAddressLength = Welririx.Core.Business.NullDefault.IntDefault;

            // loop thru child delegates
            foreach (VisualDelegate applet in this.ChildDelegates)
            {
                // A delegate counts as the address block only if its Bind holds a dot after the
                // first character. Only the first such delegate is consulted, because every path
                // below breaks out of the loop.
                if (applet.Bind.Length > 0 && applet.Bind.IndexOf(".") > 0)
                {
                    // The block has to load its existing address before TotalLengthAddress and
                    // PrimaryKey can be read. A failure stops the search and returns the failed
                    // result with the key still 1.
                    result = VisualApplet.CallEventProc(applet.AppletID, applet.Moniker, "GetExistingAddress", this.VContext.Data, null, this.VContext.Page, null);

                    if (!result.IsSuccess)
                    {
                        break;
                    }

                    object totalLengthAddress = this.GetDelegateProperty(applet, "TotalLengthAddress");
                    // A total address length of 0 or less means the block is empty, so the key is
                    // left at 1.
                    if (Welririx.Core.Converter.CastToInt(totalLengthAddress) > 0)
                    {
                        p_iAddressKey = Welririx.Core.Converter.CastToInt(this.GetDelegateProperty(applet, "PrimaryKey"));
                        p_iAddressLength = Welririx.Core.Converter.CastToInt(totalLengthAddress);
                        break;
                    }

                    p_iAddressLength = Welririx.Core.Business.NullDefault.IntDefault;
                    break;

                }
            }

            return result;
        }

        /// <summary>
        /// Validates if the position already exists on the address for which the account 
        /// service is being modified (where position is changed). This method is used on 
        /// modify trade waste types page.
        /// </summary>
        /// <param name="dummyAccountServicePosition">AccountServicePosition instance</param>
        /// <param name="p_bIsDuplicatePositionAtSameAddress">bool</param>
        private Result ValidateDuplicatePositionOnSameAddress(IAccountServicePosition dummyAccountServicePosition, ref bool p_bIsDuplicatePositionAtSameAddress)
        {
            Welririx.Core.Result result = Welririx.Core.Result.Success;
            Int32 componentCode = 0;
            // The position the screen currently shows is excluded. Saving a record without
            // changing its position therefore does not count as a clash with itself.
            Int32 currentPosition = Welririx.Core.Converter.CastToInt(GetStateValue(m_CURRENTPOSITION));
            IAccountServicePosition existingAccountServicePosition;

            // Entries whose key contains "ACCOUNTSERVICEPOSITION", in any case, are the positions
            // already known on this screen. Everything else in CompList is skipped.
            foreach (DictionaryEntry record in this.CompList)
            {
                if (Welririx.Core.Converter.CastToString(record.Key).ToUpper().Contains("ACCOUNTSERVICEPOSITION"))
                {
                    // The suffix is the component code built by GetComponentidFromComplist, such
                    // as "2503" for address 250 at position 3. A suffix of 0 or less is ignored.
                    componentCode = Welririx.Core.Converter.CastToInt(GetControlIDSuffix(Welririx.Core.Converter.CastToString(record.Key)));
                    if (componentCode > 0)
                    {
                        existingAccountServicePosition = this.CompList.GetByID("AccountServicePosition_"
                            + Welririx.Core.Converter.CastToString(componentCode)) as IAccountServicePosition;

                        if (existingAccountServicePosition != null)
                        {
                            if (existingAccountServicePosition.Address.AddressKey.Equals(dummyAccountServicePosition.Address.AddressKey))
                            {
                                if (existingAccountServicePosition.Position.Equals(dummyAccountServicePosition.Position) &&
                                    dummyAccountServicePosition.Position != currentPosition)
                                {
                                    // The flag is only ever set to true here, never cleared. The
                                    // caller must pass it in as false, and it stays true even if
                                    // the loop later stops on an error.
                                    p_bIsDuplicatePositionAtSameAddress = true;
                                }
                            }

                        }
                        else
                        {
                            // A missing component ends the scan. Entries after it are never
                            // checked, so a duplicate further on can go unreported.
                            result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AddressServicePosition_" +
                                Welririx.Core.Converter.CastToString(componentCode) + " in CompList in ValidateDuplicatePositionOnSameAddress().");
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Update position value in the grid state.
        /// </summary>
        /// <param name="positionBeforeUpdate"></param>
        /// <param name="positionAfterUpdate"></param>
        private Result UpdateGridStateBasedData(int positionBeforeUpdate, int positionAfterUpdate)
        {
            Result result = Welririx.Core.Result.Success;

            object oGridState = GetStateValue(m_GRIDSTATE);
            if (oGridState != null)
            {
                GridState gridState = (GridState)oGridState;

                // Finds the grid row by its old position. Two rows sharing one position leave the
                // grid untouched, and so does no match.
                DataRow[] dataRows = gridState.Data.Table.Select("gcPosition=" + Welririx.Core.Converter.CastToInt(positionBeforeUpdate));
                if (dataRows.Length == 1)
                {
                    DataRow dataRow = dataRows[0];
                    dataRow["gcPosition"] = positionAfterUpdate;
                    // Accepting the change keeps the edited row from showing as pending in the
                    // saved grid state.
                    dataRow.AcceptChanges();
                }
            }

            return result;
        }

        #region Public Method
        /// <summary>
        /// Method to refresh window with latest account service position
        /// </summary>
        /// <returns>Reloaded Account Service position</returns>
        public Result ReloadAccountServicePosition()
        {
            Result result = Welririx.Core.Result.Success;

            IAccountService accountService = this.CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
            if (accountService != null)
            {
                // Rebuilds the quantity, garbage service fields and position sections from the
                // account service already held in CompList. Nothing happens when that object is
                // absent.
                result += RenderQtyGarbageServiceFieldsAndPossSections(accountService, true, false);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// This method recreates the component id (of AccountServicePosition, if the 
        /// AccountService is not yet created) using the keys passed as parameters.
        /// </summary>
        /// <param name="accountServicePositionKey">account service position key</param>
        /// <param name="addressKey">address key</param>
        /// <param name="position">position</param>
        /// <returns>component id of the AccountServicePosition</returns>
        private string GetComponentidFromComplist(int accountServicePositionKey, int addressKey, int position)
        {
            string componentId = Welririx.Core.Business.NullDefault.StringDefault;

            // An address key equal to the integer default gets the fixed ID
            // "AddressServicePosition_00" instead of a position-based one.
            if (addressKey == Welririx.Core.Business.NullDefault.IntDefault)
            {
                componentId = "AddressServicePosition_00";
            }
            else
            {
                string componentCode = Welririx.Core.Converter.CastToString(position);
                // A saved position (key > 1) or a real address (key > 1) gives the address key
                // followed by the position. For example, address 250 at position 3 gives "2503".
                // Otherwise the position alone is used, such as "3".
                if (accountServicePositionKey > 1)
                {
                    // The digits are joined without a separator, so different pairs can produce
                    // the same code. Address 25 at position 13 and address 251 at position 3 both
                    // give "2513".
                    componentCode = Welririx.Core.Converter.CastToString(addressKey) +
                        Welririx.Core.Converter.CastToString(position);
                }
                else if (addressKey > 1)
                {
                    componentCode = Welririx.Core.Converter.CastToString(addressKey) +
                        Welririx.Core.Converter.CastToString(position);
                }
                else
                {
                    componentCode = Welririx.Core.Converter.CastToString(position);
                }

                componentId = "AccountServicePosition_" + componentCode;
            }

            return componentId;
        }

        /// <summary>
        /// Sets Meter Details value to the controls on the applet.
        /// </summary>
        /// <param name="p_sMeterID">Meter ID</param>
        /// <param name="p_sMeterType">Meter Type</param>
        /// <param name="p_dtInstalledDateTime">Installed Date</param>
        /// <param name="p_sRouteID">Route ID</param>
        /// <param name="p_iRouteSeq">Route Seq</param>
        private Result SetMeterDetailSectionControlsValue(string p_sMeterID, string p_sMeterType, DateTime p_dtInstalledDateTime, string p_sRouteID, int p_iRouteSeq)
        {
            Result res = Welririx.Core.Result.Success;

            // The initial and final meter reading labels are enabled in the viewer only when a
            // meter ID is present.
            if (p_sMeterID != Welririx.Core.Business.NullDefault.StringDefault)
            {
                // Meter is exist, so enable Meter readings label for IViewer
                res += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_SETINITMTRREADLabel), "InfoViewerEnable", true));
                res += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_SETFINALMTRREADINGSLabel), "InfoViewerEnable", true));
            }
            else
            {
                // Meter is not exist, so disable Meter readings label for IViewer
                res += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_SETINITMTRREADLabel), "InfoViewerEnable", false));
                res += Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(_SETFINALMTRREADINGSLabel), "InfoViewerEnable", false));
            }

            // Set MeterID EditBox Value
            res += this.SetControlValueContaining(_METERIDEditBox, p_sMeterID);
            // Set MeterType EditBox Value
            res += this.SetControlValueContaining(_METERTYPEEditBox, p_sMeterType);

            // Set InstalledDate EditBox Value
            if (!p_dtInstalledDateTime.Equals(Welririx.Core.Business.NullDefault.DateTimeDefault))
            {
                res += this.SetControlValueContaining(_INSTALLEDDATEEditBox, p_dtInstalledDateTime);
            }
            else
            {
                res += this.SetControlValueContaining(_INSTALLEDDATEEditBox, Welririx.Core.Business.NullDefault.StringDefault);
            }

            // Set Route ID EditBox Value
            res += this.SetControlValueContaining(_ROUTEIDEditBox, p_sRouteID);

            // Set Route Seq EditBox Value
            if (p_iRouteSeq > 0)
            {
                res += this.SetControlValueContaining(_ROUTESEQEditBox, p_iRouteSeq);
            }
            else
            {
                res += this.SetControlValueContaining(_ROUTESEQEditBox, Welririx.Core.Business.NullDefault.StringDefault);
            }

            return res;
        }

        /// <summary>
        /// The method gets the next/previous (based on the boolean param) row from the grid state.
        /// </summary>
        /// <param name="getNext">true if get the next row else false</param>
        private Result GetNextPrevRow(bool getNext)
        {
            Result result = Welririx.Core.Result.Success;
            bool isSuccessOnGettingNextPrevRecord = false;

            // Get the GridState saved in the hidden field.
            object oGridState = GetStateValue(m_GRIDSTATE);

            if (oGridState != null)
            {
                GridState gridState = (GridState)oGridState;
                // Get all the rows from the table of the grid state
                DataRow[] dataRows = gridState.Data.Table.Select();

                // Get the index of the record on the grid for which the screen is currently open.
                int currentIndex = Welririx.Core.Converter.CastToInt(GetStateValue(m_CURRENTINDEXONGRID));

                // The first grid row has unique key 1. Because of that it never has a previous
                // row, and 1 is also the starting value for the previous index.
                int prevIndexOnGrid = 1;

                // Moving both forward and back depends on Select() returning rows in ascending
                // gcUniqueKey order. "Next" takes the first row whose key is greater than the
                // current one. "Previous" takes the key of the row just before the current one.
                foreach (DataRow dataRow in dataRows)
                {
                    int indexOnGrid = Welririx.Core.Converter.CastToInt(dataRow["gcUniqueKey"]);

                    if (getNext)
                    {
                        if (indexOnGrid > currentIndex)
                        {
                            // These values are saved to state so the screen can reload the chosen
                            // position on the following request.
                            int position = Welririx.Core.Converter.CastToInt(dataRow["gcPosition"]);
                            int accountServicePositionKey = Welririx.Core.Converter.CastToInt(dataRow["gcAccountServicePositionKey"]);
                            int addressKey = Welririx.Core.Converter.CastToInt(dataRow["gcAddressKey"]);

                            // Save the state values.
                            this.SaveStateValue(m_CURRENTPOSITION, position);
                            this.SaveStateValue(m_ACCOUNTSERVICEPOSITIONKEY, accountServicePositionKey);
                            this.SaveStateValue(m_CURRENTADDRESSKEY, addressKey);
                            this.SaveStateValue(m_CURRENTINDEXONGRID, indexOnGrid);

                            // next record of the account services grid exists.
                            isSuccessOnGettingNextPrevRecord = true;

                            // select the next row on the grid
                            gridState.SelectRow(dataRow, true);

                            break;
                        }
                    }
                    else
                    {
                        // Moving back from the first row (index 1) does nothing, and the method
                        // then reports end of records.
                        if (indexOnGrid == currentIndex && indexOnGrid != 1)
                        {
                            // The previous row is looked up again by its key. If zero rows or more
                            // than one match, the loop goes on and nothing is selected.
                            DataRow[] prevRows = gridState.Data.Table.Select("gcUniquekey=" + Welririx.Core.Converter.CastToInt(prevIndexOnGrid));
                            if (prevRows.Length == 1)
                            {
                                DataRow prevRow = prevRows[0];
                                int position = Welririx.Core.Converter.CastToInt(prevRow["gcPosition"]);
                                int accountServicePositionKey = Welririx.Core.Converter.CastToInt(prevRow["gcAccountServicePositionKey"]);
                                int addressKey = Welririx.Core.Converter.CastToInt(prevRow["gcAddressKey"]);

                                // Save the state values.
                                this.SaveStateValue(m_CURRENTPOSITION, position);
                                this.SaveStateValue(m_ACCOUNTSERVICEPOSITIONKEY, accountServicePositionKey);
                                this.SaveStateValue(m_CURRENTADDRESSKEY, addressKey);
                                this.SaveStateValue(m_CURRENTINDEXONGRID, prevIndexOnGrid);

                                // previous record of the account services grid exists.
                                isSuccessOnGettingNextPrevRecord = true;

                                // select the previous row on the grid
                                gridState.SelectRow(prevRow, true);

                                break;
                            }
                        }
                    }

                    // This is updated after the checks, so on the next iteration it holds the key
                    // of the row just before it.
                    prevIndexOnGrid = indexOnGrid;
                }
            }
            // If the grid state is missing, or there is no row to move to, the method returns the
            // code 3 "End of record reached." error.
            if (!isSuccessOnGettingNextPrevRecord)
            {
                // no more records
                result += new Result(this, AppletResultCodes.ENDOFRECORD, ResultSeverity.Error, "End of record reached.");
            }

            return result;
        }

        /// <summary>
        /// Loads up AccountIWasteField collection so the trade waste type can be expired on confirmation
        /// </summary>
        /// <returns></returns>
        public Result OnClickExpire()
        {
            Result result = Welririx.Core.Result.Success;
            // Takes everything after the 9-character "lblExpire" marker in the clicked control's
            // ID as the waste type key. For example, "xx_lblExpire57" gives "57". The control IDs
            // therefore have to keep that marker directly before the key.
            string wasteTypeToExpire = VContext.SourceID.Substring(VContext.SourceID.IndexOf("lblExpire") + 9);

            //Save which trade waste type to expire
            this.SaveStateValue("CONFIRMExpireWasteType", wasteTypeToExpire);

            if (result.IsSuccess)
            {
                result += ConfirmExpireTradeWasteType();
            }
            return result;
        }

        /// <summary>
        /// Once confirmed set the trade waste type expiry dates on confirmation
        /// </summary>
        /// <param name="p_promptOptions"></param>
        /// <returns></returns>
        public Result OnConfirmExpireTradeWasteType(params object[] p_promptOptions)
        {
            Result result = Welririx.Core.Result.Success;

            if (p_promptOptions != null && p_promptOptions.Length > 0)
            {
                string selection = Welririx.Core.Converter.CastToString(p_promptOptions[0]);
                // Only an exact "Yes" expires the waste type. Any other answer, or no prompt
                // options at all, leaves everything unchanged.
                if (selection.Equals("Yes"))
                {
                    result += ExpireTradeWasteType();
                }
            }
            return result;
        }

        /// <summary>
        /// Adds a new waste type controls in under trade waste section
        /// </summary>
        /// <returns></returns>
        public Result OnClickAddNewWasteType()
        {
            Result result = Welririx.Core.Result.Success;

            IAccountService accountService = this.CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
            if (accountService != null)
            {
                IAccountTWFieldCollection accountTWFieldCollection = (IAccountTWFieldCollection)GetStateValue("AccountTWFieldCollection");
                if (accountTWFieldCollection != null)
                {
                    ArrayList existingTW = new ArrayList();
                    foreach (IAccountTWField accountTWField in accountTWFieldCollection)
                    {
                        // Fields with Parent -1 are left out of the list passed to the selector,
                        // so only the other existing waste types are offered as already chosen.
                        if (accountTWField.TradeWasteFieldKey.Parent != -1)
                        {
                            existingTW.Add(accountTWField.TradeWasteFieldKey.TradeWasteFieldKey);
                        }
                    }

                    // An account service key greater than 1 means the service is already saved and
                    // its own service options apply. Before it is saved, the options come from the
                    // address service.
                    if (accountService.AccountServiceKey > 1)
                    {
                        result += CallChildApplet("Welririx.Billing.SelectTradeWasteApplet", new EventDelegate(OnCloseSelectTradeWasteApplet), accountService.ServiceOptions.ServiceOptionsKey, existingTW);
                    }
                    else
                    {
                        result += CallChildApplet("Welririx.Billing.SelectTradeWasteApplet", new EventDelegate(OnCloseSelectTradeWasteApplet), accountService.AddressService.ServiceOptions.ServiceOptionsKey, existingTW);
                    }
                }
            }
            else
            {
                result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in CompList in OnClickAddNewWasteType().");
            }

            return result;
        }

        /// <summary>
        /// Process selected trade waste types and update the waste type section in both "View" and "Modify" mode
        /// </summary>
        /// <param name="p_selectedAccountTWFields"></param>
        /// <returns></returns>
        public Result OnCloseSelectTradeWasteApplet(params object[] p_selectedAccountTWFields)
        {
            Result result = Welririx.Core.Result.Success;

            // The collection is processed only when the selector returns at least one selection.
            if (p_selectedAccountTWFields.Length > 0)
            {
                result += ProcessSelectTradeWaste(p_selectedAccountTWFields);
            }

            return result;
        }

        /// <summary>
        /// This method renders the trade waste types section on a page.
        /// </summary>
        /// <param name="p_accountService">account service object</param>
        private Result RenderTradeWasteTypeSection(IAccountService p_accountService)
        {
            Result result = Welririx.Core.Result.Success;
            bool istradewaste = Welririx.Core.Business.NullDefault.BoolDefault;

            // The same key rule applies here: a saved service (key > 1) uses its own options, and
            // an unsaved one uses the address service options.
            if (p_accountService.AccountServiceKey > 1) // Account Service has been already created
            {
                if (p_accountService.ServiceOptions.IsTradeWaste) // service type is Trade Waste
                {
                    istradewaste = true;
                }
            }
            else
            {
                if (p_accountService.AddressService.ServiceOptions.IsTradeWaste) // service type is Trade Waste
                {
                    istradewaste = true;
                }
            }

            if (istradewaste)
            {
                result += SwapView("uccTradeWasteTypes", PagePath + "/AccountServiceTradeWasteTypes.ascx");

                #region Generate Section for trade waste types
                if (result.IsSuccess)
                {
                    // UserControl is loaded, looking to display
                    GroupArea tradewastetypes = this.FindControl("gaTradeWasteTypes") as GroupArea;
                    if (tradewastetypes != null)
                    {
                        tradewastetypes.Title = "WASTE TYPES";
                        tradewastetypes.IconUrl = "Billing\\Account\\ServiceApplet\\32x32_ServiceFields.gif";
                        // The group area is cleared before the controls are rebuilt, so
                        // re-rendering does not duplicate the waste type rows.
                        tradewastetypes.Controls.Clear();
                        DynamicGUI dynamicGUI = new DynamicGUI(tradewastetypes);
                        dynamicGUI.SetToDefaultParent();

                        result += LoadAccountTWFields(p_accountService.AccountServiceKey);
                        if (result.IsSuccess)
                        {
                            result += CreateTradeWasteTypes(dynamicGUI);
                        }
                    }
                    else
                    {
                        result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Null Control gaServiceField in RenderServiceFields().");
                    }
                }
                #endregion

            }
            else
            {
                result += this.SwapView("uccTradeWasteTypes", PagePath + _ACCOUNTSERVICEBLANKPage);
            }

            return result;
        }

        /// <summary>
        /// This method loads the account trade waste types for an account service.
        /// </summary>
        /// <param name="p_accountServiceKey">account service key</param>
        private Result LoadAccountTWFields(int p_accountServiceKey)
        {
            Result result = Welririx.Core.Result.Success;
            
            // The collection is loaded only when it is not already in state. Waste types added or
            // expired earlier in the session are kept instead of being reloaded from the database.
            if (GetStateValue("AccountTWFieldCollection") == null)
            {
                IAccountTWFieldCollection accountTWFieldCollection =
                    this.NewComponent("Welririx.Billing.AccountTWFieldCollection") as IAccountTWFieldCollection;

                if (accountTWFieldCollection != null)
                {
                    // Only waste types effective at the current time are loaded.
                    result += accountTWFieldCollection.LoadEffectiveTradeWasteTypes(p_accountServiceKey,
                        Welririx.Core.Business.NullDefault.StringDefault, DateTime.Now);

                    if (result.IsSuccess)
                    {
                        // save the data in state, and this will then be accessed when the fields are created in the create methods.
                        this.SaveStateValue("AccountTWFieldCollection", accountTWFieldCollection);
                    }
                }
                else
                {
                    result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create AccountTWFieldCollection object in LoadAccountTWFields().");
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the trade waste types. If no trade wastes type returned the page will by default render 1 trade waste type slot
        /// </summary>
        /// <param name="p_tradeWasteTypes"></param>
        private Result CreateTradeWasteTypes(DynamicGUI p_tradeWasteTypes)
        {
            Result result = Welririx.Core.Result.Success;
            int tabOrder = Welririx.Core.Business.NullDefault.IntDefault;

            if (GetStateValue("AccountTWFieldCollection") != null)
            {
                IAccountTWFieldCollection accountTWFieldCollection = this.GetStateValue("AccountTWFieldCollection") as IAccountTWFieldCollection;
                if (accountTWFieldCollection != null && accountTWFieldCollection.Count > 0)
                {
                    /*
                     * Since the return is sorted order by parent there is not issues with first record not being a parent
                     */
                    ArrayList loadedItems = new ArrayList();
                    string label = Welririx.Core.Business.NullDefault.StringDefault;

                    foreach (IAccountTWField accountTWField in accountTWFieldCollection)
                    {
                        // A Parent of 1 marks a top-level waste type. Each one is drawn followed
                        // straight away by its children, and tab order rises by one per drawn row.
                        if (accountTWField.TradeWasteFieldKey.Parent == 1)
                        {
                            label = accountTWField.TradeWasteFieldKey.TradeWasteType.Code + " - " + accountTWField.TradeWasteFieldKey.TradeWasteType.Title + " (" + accountTWField.EffectiveDate.ToShortDateString() +")";

                            result += LoadTradeWasteTypes(p_tradeWasteTypes, accountTWField.TradeWasteFieldKey.TradeWasteFieldKey, label, tabOrder, true);

                            if (result.IsSuccess)
                            {
                                loadedItems.Add(accountTWField.TradeWasteFieldKey.TradeWasteFieldKey);
                                tabOrder++;
                                //locate children of item and add them below
                                foreach (IAccountTWField accountTWFieldChild in accountTWFieldCollection)
                                {
                                    // This scans the whole collection for each parent, so the work
                                    // grows with the square of the number of entries.
                                    if (accountTWFieldChild.TradeWasteFieldKey.Parent == accountTWField.TradeWasteFieldKey.TradeWasteFieldKey)
                                    {
                                        label = accountTWFieldChild.TradeWasteFieldKey.TradeWasteType.Code + " - " + accountTWFieldChild.TradeWasteFieldKey.TradeWasteType.Title + " (" + accountTWFieldChild.EffectiveDate.ToShortDateString() + ")";
                                        result += LoadTradeWasteTypes(p_tradeWasteTypes, accountTWFieldChild.TradeWasteFieldKey.TradeWasteFieldKey, label, tabOrder, false);

                                        if (result.IsSuccess)
                                        {
                                            loadedItems.Add(accountTWFieldChild.TradeWasteFieldKey.TradeWasteFieldKey); // make sure the children are not loaded a second time
                                            tabOrder++;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    /*
                     * Children with no parents will not have been loaded so we load them now
                     */
                    foreach (IAccountTWField accountTWField in accountTWFieldCollection)
                    {
                        // Children whose parent was not drawn are shown as top-level rows. Entries
                        // with Parent -1 are never drawn.
                        if (!loadedItems.Contains(accountTWField.TradeWasteFieldKey.TradeWasteFieldKey) && accountTWField.TradeWasteFieldKey.Parent != -1)
                        {
                            label = accountTWField.TradeWasteFieldKey.TradeWasteType.Code + " - " + accountTWField.TradeWasteFieldKey.TradeWasteType.Title + " (" + accountTWField.EffectiveDate.ToShortDateString() + ")";

                            result += LoadTradeWasteTypes(p_tradeWasteTypes, accountTWField.TradeWasteFieldKey.TradeWasteFieldKey, label, tabOrder, true);

                            tabOrder++; // Add tab order on failure on purpose as partial rendering still needs to work.
                        }
                    }
                }
            }

            // create a label as the last entry to act as a link that will expand the trade waste types

            if (result.IsSuccess)
            {
                // The add link is placed last, with the tab order that follows the final waste
                // type row. It is hosted in its own text template.
                result += p_tradeWasteTypes.AddTextTemplate("ttAddNewWasteType", "{0}", 500, false, 1, tabOrder);

                if (result.IsSuccess)
                {
                    p_tradeWasteTypes.SetParent("ttAddNewWasteType");
                }

                if (result.IsSuccess)
                {
                    result += p_tradeWasteTypes.AddLabel("lblAddNewWasteType", "Add New Waste Type", "OnClickAddNewWasteType", false, DynamicGUI.ControlAlignment.Left, false, Welririx.Core.Business.NullDefault.IntDefault, Welririx.Core.Business.NullDefault.StringDefault, true);

                    Welririx.UI.Web.Controls.Label label = this.FindControl("lblAddNewWasteType") as Welririx.UI.Web.Controls.Label;
                    if (label != null)
                    {
                        // The link is enabled for the viewer so waste types can still be added in
                        // view mode.
                        label.InfoViewerEnabled = true;
                        label.CssClass = "LabelBlue";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Renders the trade waste type fields with edit boxes
        /// </summary>
        /// <param name="p_accountService"></param>
        private Result RenderTradeWasteEditBoxes(IAccountService p_accountService)
        {
            Result result = Welririx.Core.Result.Success;

            //Find service for addition option config
            IServiceOptions accountSO = this.NewComponent("Welririx.Billing.ServiceOptions", CurrentUser) as IServiceOptions;
            if (accountSO != null)
            {
                if (p_accountService.AccountServiceKey > 1) // Account Service has been already created
                {
                    // The options are copied into a new component, so changes made here for
                    // display do not alter the account service.
                    result += accountSO.CopyFrom(p_accountService.ServiceOptions);
                }
                else
                {
                    result += accountSO.CopyFrom(p_accountService.AddressService.ServiceOptions);
                }

                // An options key of 1 or less means no options were found, and both boxes are
                // hidden.
                if (accountSO.ServiceOptionsKey > 1)
                {
                    if (accountSO.IsTradeWaste)
                    {
                        bool IswMaxOnScr = Welririx.Core.Business.NullDefault.BoolDefault;
                        // The maximum box is shown only when a maximum greater than 0 is set.
                        // Otherwise it is reset to 0 and hidden.
                        if (accountSO.TradeWasteMax > 0)
                        {
                            result += Page.AddCommand(new CmdSetControlAttribute("ebWasteMax", "Visible", true));
                            result += Page.AddCommand(new CmdSetControlAttribute("ebWasteMax", "TextValue", accountSO.TradeWasteMax));
                            IswMaxOnScr = true;
                        }
                        else
                        {
                            result += Page.AddCommand(new CmdSetControlAttribute("ebWasteMax", "TextValue", 0));
                            result += Page.AddCommand(new CmdSetControlAttribute("ebWasteMax", "Visible", false));
                        }

                        //Modify display depending on service asset type
                        if (accountSO.AssetType == ServiceDefinitionAssetType.TradeWasteInBarrel ||
                            accountSO.AssetType == ServiceDefinitionAssetType.TradeWasteInVolume ||
                            accountSO.AssetType == ServiceDefinitionAssetType.TradeWasteInWeight)
                        {
                            // With the maximum box hidden, the rate type box is moved up to 86px
                            // so it takes the empty space.
                            if (IswMaxOnScr == false)
                            {
                                result += Page.AddCommand(new CmdSetControlAttribute("ebRateType", "offsetTop", "86px"));
                            }
                            result += Page.AddCommand(new CmdSetControlAttribute("ebRateType", "Visible", true));
                        }
                        else
                        {
                            result += Page.AddCommand(new CmdSetControlAttribute("ebRateType", "Visible", false));
                        }
                    }
                    else
                    {
                        result += Page.AddCommand(new CmdSetControlAttribute("ebWasteMax", "Visible", false));
                        result += Page.AddCommand(new CmdSetControlAttribute("ebRateType", "Visible", false));
                    }
                }
                else
                {
                    result += Page.AddCommand(new CmdSetControlAttribute("ebWasteMax", "Visible", false));
                    result += Page.AddCommand(new CmdSetControlAttribute("ebRateType", "Visible", false));
                }
            }
            else
            {
                result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object ServiceOption in CompList in RenderTradeWasteEditBoxes().");
            }

            return result;
        }
    }
}
