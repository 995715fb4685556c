/*
 * Keeps account service positions in step with their address service positions and with the page
 * controls that edit them, and renders them into grids. Edited position components live in
 * base.CompList under keys built as "AccountServicePosition_" plus an address key and a position
 * number. The populate and validate methods copy or check those components, set a ref flag when a
 * consumption percentage differs from the address service position's, and then push the account
 * value onto the address position. The render and reload methods build a DataTable of rows with
 * BuildAccountServicePositionDataTable and draw it through RenderServicePositionSectionsInGrid.
 * Each method adds results together with += and returns the combined Result, and most stop looping
 * at the first failure.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	public partial class ManageAccountServicesApplet : Welririx.UI.Web.InfoViewerApplet
	{  
        /// <summary>
        /// Reconciles the account service's positions with its address service positions. Keys
        /// above 1 take the update path: each loaded position is matched to an address position by
        /// Position and address key, and the edited component from CompList is copied into it. Keys
        /// of 1 or less take the rebuild path: the loaded positions are cleared and refilled from
        /// CompList, one per address position. Both paths set p_bIsServiceDataDiffer when a
        /// percentage differs and copy the account percentage onto the address position.
        /// </summary>
        private Welririx.Core.Result PopulateAndValidateAccountServicePositions(IAccountService p_objAccountService, ref bool p_bIsServiceDataDiffer, ref bool p_bIsValidServicePos)
        {
            Welririx.Core.Result objResult = Welririx.Core.Result.Success;
            System.String strAddrSvcP_DataIdent = Welririx.Core.Business.NullDefault.StringDefault;
            
            Welririx.Billing.IAccountServicePosition AccountServicePositionSA;
            Welririx.Billing.IAccountServicePosition AddrSvcPosAccountServicePositionSA;

            // AccountServiceKey above 1 selects the update path, and 0 or 1 selects the rebuild
            // path. The same threshold is used in ValidateAccountServicePositionInPopup and
            // RenderServicePositionsForAccountBasedService.
            if (p_objAccountService.AccountServiceKey > 1)
            {
                foreach (Welririx.Billing.IAccountServicePosition objAccountServicePositionComponent in p_objAccountService.AccountServicePositions)
                {
                    AccountServicePositionSA = objAccountServicePositionComponent;
                    foreach (Welririx.Billing.IAddressServicePosition objAddressServicePositionComponent in p_objAccountService.AddressService.AddressServicePositions)
                    {
                        Welririx.Billing.IAddressServicePosition AddressServicePositionSA = objAddressServicePositionComponent;

                        // A match needs both the same Position and the same address key. An
                        // address position that matches only on Position is skipped through the
                        // continue below.
                        if (AddressServicePositionSA.Position.Equals(AccountServicePositionSA.Position))
                        {
                            if (AddressServicePositionSA.Address.AddressKey.Equals(AccountServicePositionSA.Address.AddressKey))
                            {
                                // The CompList key joins the address key and the position with no
                                // separator. For example, address key 42 and position 3 give
                                // "AccountServicePosition_423".
                                AddrSvcPosAccountServicePositionSA = base.CompList.GetByID("AccountServicePosition_" + AccountServicePositionSA.Address.AddressKey + AccountServicePositionSA.Position) as IAccountServicePosition;

                                if (AddrSvcPosAccountServicePositionSA != null)
                                {
                                    //---Copy all controls that are not statically rendered here, otherwise all changes
                                    //   made to these controls are lost...
                                    objResult += AccountServicePositionSA.CopyFrom(AddrSvcPosAccountServicePositionSA);
                                    // This break leaves only the inner address loop. The check
                                    // after that loop then stops the outer loop, so no later
                                    // position is copied.
                                    if (!objResult.IsSuccess)
                                    {
                                        break;
                                    }
                                    // The comparison runs after CopyFrom, so it checks the edited
                                    // percentage against the address position's current value, not
                                    // the value first loaded.
                                    if (!AccountServicePositionSA.ConsumptionPercentage.Equals(AddressServicePositionSA.ConsumptionPercentage))
                                        p_bIsServiceDataDiffer = true;
                                    if (!objResult.IsSuccess)
                                    {
                                        break;
                                    }

                                    // Both branches break, so only the first matching address
                                    // position is handled for each account position. For example,
                                    // an account value of 60 against an address value of 100 sets
                                    // the flag above, and here the address value becomes 60.
                                    if (AddressServicePositionSA.ConsumptionPercentage.Equals(AccountServicePositionSA.ConsumptionPercentage))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        AddressServicePositionSA.ConsumptionPercentage = AccountServicePositionSA.ConsumptionPercentage;
                                        break;
                                    }

                                }
                                else
                                {
                                    // A missing CompList component is recorded as an error Result
                                    // with code 0 and ends the inner loop. The check below then
                                    // ends the outer loop too.
                                    objResult += new Welririx.Core.Result(this, 0, ResultSeverity.Error, "Null object AccountServicePosition in CompList in PopulateAndValidateAccountServicePositions().");
                                    break;
                                }
                            }
                            else
                                continue;
                        }
                    }
                    // Any failure stops the walk over account positions, so positions after the
                    // failing one keep their loaded values.
                    if (!objResult.IsSuccess)
                    {
                        break;
                    }
                }


            }
            else
            {
                //---Remove all loaded irrelevant AccountServicePositions...
                objResult += p_objAccountService.AccountServicePositions.Clear();
                // The rebuild runs only when Clear succeeded, so the collection is never filled on
                // top of stale entries.
                if (objResult.IsSuccess)
                {
                    foreach (Welririx.Billing.IAddressServicePosition objAddressServicePositionComponent in p_objAccountService.AddressService.AddressServicePositions)
                    {
                        Welririx.Billing.IAddressServicePosition AddressServicePositionSA = objAddressServicePositionComponent;

                        // The key is built the same way as in the update path, here from the
                        // address position's own address key and Position.
                        AddrSvcPosAccountServicePositionSA = 
                        base.CompList.GetByID("AccountServicePosition_"+ AddressServicePositionSA.Address.AddressKey +AddressServicePositionSA.Position) as IAccountServicePosition;

                        if (AddrSvcPosAccountServicePositionSA != null)
                        {
                            // On this path the flag compares the CompList component with the
                            // address position before anything is added.
                            if (!AddrSvcPosAccountServicePositionSA.ConsumptionPercentage.Equals(AddressServicePositionSA.ConsumptionPercentage))
                                p_bIsServiceDataDiffer = true;

                          
                            // After any failed Add, later iterations skip adding and updating.
                            // They still look up components and can still set the difference flag.
                            if (objResult.IsSuccess)
                            {
                                // The component fetched from CompList is what goes into the
                                // account service's position collection.
                                objResult += p_objAccountService.AccountServicePositions.Add(AddrSvcPosAccountServicePositionSA);
                                    if (objResult.IsSuccess)
                                    {

                                        // The address percentage is updated only after a
                                        // successful Add, so a position that could not be added
                                        // leaves its address position unchanged.
                                        if (!AddressServicePositionSA.ConsumptionPercentage.Equals(AddrSvcPosAccountServicePositionSA.ConsumptionPercentage))
                                        {
                                            AddressServicePositionSA.ConsumptionPercentage = AddrSvcPosAccountServicePositionSA.ConsumptionPercentage;
                                        }
                                        
                                }
                            }
                        }
                        else
                        {
                             // A missing component for any address position adds an error and ends
                             // the rebuild. Positions added before it stay in the collection.
                             objResult += new Welririx.Core.Result(this, 0, ResultSeverity.Error, "Null object AccountServicePosition in CompList in PopulateAndValidateAccountServicePositions().");
                            break;
                        }

                    }
                }

            }


            return objResult;
        }

        /// <summary>
        /// Runs the popup checks on the single dummy position stored under
        /// m_DUMMYACCOUNTSERVICEPOSITION. It finds the address position with the dummy's Position
        /// and address key, flags a percentage difference, validates the reading fields and copies
        /// the dummy's percentage onto that address position. The dummy must already be in
        /// CompList, because its Position and Address are read directly.
        /// </summary>
        private Welririx.Core.Result ValidateAccountServicePositionInPopup(IAccountService p_objAccountService, ref bool p_bIsServiceDataDiffer, ref bool p_bIsValidServicePos)
        {
            Welririx.Core.Result objResult = Welririx.Core.Result.Success;
            IAccountServicePosition AddrSvcPosAccountServicePositionSA;

            IAccountServicePosition dummyAccountServicePositionSA = base.CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;
            System.String strAddrSvcP_DataIdent = Welririx.Core.Business.NullDefault.StringDefault;

            // Keys above 1 also require the matching CompList component to exist and stop after
            // the first match. The other branch does neither.
            if (p_objAccountService.AccountServiceKey > 1)
            {
                foreach (Welririx.Billing.IAddressServicePosition objAddressServicePositionComponent in p_objAccountService.AddressService.AddressServicePositions)
                {
                    Welririx.Billing.IAddressServicePosition AddressServicePositionSA = objAddressServicePositionComponent;

                    if (AddressServicePositionSA.Position.Equals(dummyAccountServicePositionSA.Position))
                    {
                        if (AddressServicePositionSA.Address.AddressKey.Equals(dummyAccountServicePositionSA.Address.AddressKey))
                        {
                            // The fetched component is used only to confirm it exists. All values
                            // compared and written come from the dummy.
                            AddrSvcPosAccountServicePositionSA = base.CompList.GetByID("AccountServicePosition_" + dummyAccountServicePositionSA.Address.AddressKey + dummyAccountServicePositionSA.Position) as IAccountServicePosition;
                            if (AddrSvcPosAccountServicePositionSA != null)
                            {
                                if (!dummyAccountServicePositionSA.ConsumptionPercentage.Equals(AddressServicePositionSA.ConsumptionPercentage))
                                    p_bIsServiceDataDiffer = true;

                                // Validation can set p_bIsValidServicePos to false and show
                                // prompts. Only a failing Result from it ends the loop here.
                                objResult += SetAndValidateAccountServicePosFields(ref p_bIsValidServicePos, dummyAccountServicePositionSA);

                                if (!objResult.IsSuccess)
                                {
                                    break;
                                }

                                // Both branches break, so at most one address position is updated
                                // on this path.
                                if (AddressServicePositionSA.ConsumptionPercentage.Equals(dummyAccountServicePositionSA.ConsumptionPercentage))
                                {
                                    break;
                                }
                                else
                                {
                                    AddressServicePositionSA.ConsumptionPercentage = dummyAccountServicePositionSA.ConsumptionPercentage;
                                    break;
                                }

                            }
                            else
                            {
                                objResult += new Welririx.Core.Result(this, 0, ResultSeverity.Error, "Null object AccountServicePosition in CompList in ValidateAccountServicePositionInPopup().");
                                break;
                            }
                        }
                        else
                            continue;
                    }
                }
            }
            else
            {
                // On the rebuild path there is no existence check and no break. Every address
                // position that matches both Position and address key is validated and updated,
                // and a failed validation does not stop the loop.
                foreach (Welririx.Billing.IAddressServicePosition objAddressServicePositionComponent in p_objAccountService.AddressService.AddressServicePositions)
                {
                    Welririx.Billing.IAddressServicePosition AddressServicePositionSA = objAddressServicePositionComponent;

                    if (AddressServicePositionSA.Position.Equals(dummyAccountServicePositionSA.Position))
                    {
                        if (AddressServicePositionSA.Address.AddressKey.Equals(dummyAccountServicePositionSA.Address.AddressKey))
                        {
                            if (!dummyAccountServicePositionSA.ConsumptionPercentage.Equals(AddressServicePositionSA.ConsumptionPercentage))
                                p_bIsServiceDataDiffer = true;

                            objResult += SetAndValidateAccountServicePosFields(ref p_bIsValidServicePos, dummyAccountServicePositionSA);

                            // The dummy's percentage wins even when validation has cleared
                            // p_bIsValidServicePos.
                            if (!AddressServicePositionSA.ConsumptionPercentage.Equals(dummyAccountServicePositionSA.ConsumptionPercentage))
                            {
                                AddressServicePositionSA.ConsumptionPercentage = dummyAccountServicePositionSA.ConsumptionPercentage;
                            }
                        }
                        else
                            continue;
                    }
                }

            }

            return objResult;
        }

        /// <summary>
        /// Refreshes the meter readings grid for the dummy position. It passes the dummy's address
        /// key, position, asset type and start and stop dates to PopulateMeterReadingsGrid,
        /// together with the given reading date range.
        /// </summary>
        private Welririx.Core.Result ReloadReadingsGrid(String sControlIDSuffix, DateTime p_dtInitialReadingDateTime, DateTime p_dtFinalReadingDateTime)
        {

            Welririx.Core.Result objResult = Welririx.Core.Result.Success;

            IAccountServicePosition objAccountServicePosition = base.CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;

            if (objAccountServicePosition != null)
            {

                objResult += PopulateMeterReadingsGrid(objAccountServicePosition, objAccountServicePosition.Address.AddressKey, objAccountServicePosition.Position, objAccountServicePosition.AssetType, p_dtInitialReadingDateTime, p_dtFinalReadingDateTime, objAccountServicePosition.StartDateTime, objAccountServicePosition.StopDateTime);
            }
            else
            {
                // Without the dummy in CompList no grid is populated, and an error with code 0 is
                // returned.
                objResult += new Welririx.Core.Result(this, 0, ResultSeverity.Error, "Null object AccountServicePosition in CompList in ReloadReadingsGrid().");
            }

            return objResult;
        }

        /// <summary>
        /// Compares the initial and final reading date controls with the position's start and stop
        /// dates. A date entered without the matching start or stop date shows a message with no
        /// callback. A start or stop date set with no reading date shows a prompt that calls back
        /// OnContinueSaveAccountSerPosition. Each failing check sets p_bIsValidServicePos to false.
        /// The method never sets it to true, so the caller's value on entry survives when all
        /// checks pass.
        /// </summary>
        private Welririx.Core.Result SetAndValidateAccountServicePosFields(ref bool p_bIsValidServicePos, IAccountServicePosition p_objAccountServicePosition)
        {
            Welririx.Core.Result objResult = Welririx.Core.Result.Success;


            // A null control value skips the whole initial-reading check, so neither message can
            // be raised for it.
            object objInitialReadingDateTime = base.GetControlValueContaining(_INITMTRREADINGDATETIMEEditBox);

            if (objInitialReadingDateTime != null)
            {
                // Convert.ToDateTime throws on a value it cannot convert, so the control must hold
                // a date or a date string.
                DateTime dtInitialReadingDateTime = Convert.ToDateTime(objInitialReadingDateTime);
                // NullDefault.DateTimeDefault stands for an empty date. Equality with it is how
                // these checks tell an unfilled date from an entered one.
                if (!dtInitialReadingDateTime.Equals(Welririx.Core.Business.NullDefault.DateTimeDefault))
                {
                    if (p_objAccountServicePosition.StartDateTime.Equals(Welririx.Core.Business.NullDefault.DateTimeDefault))
                    {
                        // The message is tied to the decorated start date control and the
                        // position's key, so the message can point at the field to fill.
                        objResult += DisplayMessage(_REQUIREDSTARTDATEFORINITIALREADING, base.GetDecoratedName(_SPSTARTDATEEditBox),
                            Welririx.Core.Business.NullDefault.StringDefault, Welririx.Core.Business.NullDefault.StringDefault,
                            p_objAccountServicePosition.AccountServicePositionKey);
                        p_bIsValidServicePos = false;
                    }
                }
                else
                {
                    // This branch covers a start date with no initial reading date. The user is
                    // prompted rather than simply blocked.
                    if (!p_objAccountServicePosition.StartDateTime.Equals(Welririx.Core.Business.NullDefault.DateTimeDefault))
                    {

                        if (Convert.ToDateTime(objInitialReadingDateTime).Equals(Welririx.Core.Business.NullDefault.DateTimeDefault))
                        {
                            // The prompt names OnContinueSaveAccountSerPosition as its callback
                            // and carries the position key with it.
                            objResult += DisplayMessage(_NOINITIALREADING, base.GetDecoratedName(_INITMREADINGEditBox),
                                "OnContinueSaveAccountSerPosition",
                                Welririx.Core.Business.NullDefault.StringDefault, p_objAccountServicePosition.AccountServicePositionKey);
                            p_bIsValidServicePos = false;
                        }

                    }
                }
            }

            // The final-reading checks mirror the initial ones, using the stop date and the final
            // reading controls.
            object objFinalReadingDateTime = base.GetControlValueContaining(_FINALMTRREADINGDATETIMEEditBox);
            if (objFinalReadingDateTime != null)
            {
                DateTime dtFinalReadingDateTime = Convert.ToDateTime(objFinalReadingDateTime);
                if (!dtFinalReadingDateTime.Equals(Welririx.Core.Business.NullDefault.DateTimeDefault))
                {
                    if (p_objAccountServicePosition.StopDateTime.Equals(Welririx.Core.Business.NullDefault.DateTimeDefault))
                    {
                        // The message is tied to the decorated stop date control, because a final
                        // reading date needs a stop date.
                        objResult += DisplayMessage(_REQUIREDSTARTDATEFORFINALREADING, base.GetDecoratedName(_SPSTOPDATEEditBox),
                            Welririx.Core.Business.NullDefault.StringDefault, Welririx.Core.Business.NullDefault.StringDefault,
                            p_objAccountServicePosition.AccountServicePositionKey);
                        p_bIsValidServicePos = false;
                    }
                }
                else
                {
                    if (!p_objAccountServicePosition.StopDateTime.Equals(Welririx.Core.Business.NullDefault.DateTimeDefault))
                    {
                        if (Convert.ToDateTime(objFinalReadingDateTime).Equals(Welririx.Core.Business.NullDefault.DateTimeDefault))
                        {
                            // As with the initial reading, a stop date with no final reading date
                            // raises a prompt with the save-and-continue callback.
                            objResult += DisplayMessage(_NOFINALALREADING, base.GetDecoratedName(_FINALMREADINGEditBox),
                                "OnContinueSaveAccountSerPosition",
                                Welririx.Core.Business.NullDefault.StringDefault, p_objAccountServicePosition.AccountServicePositionKey);
                            p_bIsValidServicePos = false;
                        }
                    }

                }
            }
            return objResult;
        }

        /// <summary>
        /// Callback for the no-reading prompts. It only acts when the first prompt option is "Yes".
        /// With no m_NEXT state it saves and stays on the position. Otherwise it saves, moves to
        /// the next or previous row given by the m_NEXT Boolean, and renders the popup again.
        /// </summary>
        public Welririx.Core.Result OnContinueSaveAccountSerPosition(params System.Object[] p_objPromptOptions)
        {
            Welririx.Core.Result objResult = Welririx.Core.Result.Success;

            // A null or empty options array does nothing and returns Success.
            if (p_objPromptOptions != null && p_objPromptOptions.Length > 0)
            {
                // The account service is read from CompList only when options are present. If it
                // is missing, the error below is returned.
                IAccountService objAccountService = base.CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
                if (objAccountService != null)
                {
                    // Only the exact text "Yes" in the first option acts. Any other answer returns
                    // Success with nothing saved.
                    if (Welririx.Core.Converter.CastToString(p_objPromptOptions[0]).Equals("Yes"))
                    {

                        // An empty m_NEXT state means there is no pending row move.
                        if (Converter.CastToString(GetStateValue(m_NEXT)) == NullDefault.StringDefault)
                        {
                            objResult += SaveAccountServicePosition(true);
                        }
                        else
                        {
                            objResult += SaveAccountServicePosition(false);
                            if (objResult.IsSuccess)
                            {
                                // When m_NEXT is set it must hold a Boolean, because it is cast
                                // directly. The move is attempted only after the save succeeded.
                                objResult += GetNextPrevRow((Boolean)(GetStateValue(m_NEXT)));
                                if (objResult.IsSuccess)
                                {
                                    // Child delegates are cleared before the popup is rendered
                                    // again for the newly selected row.
                                    this.ChildDelegates.Clear();
                                    objResult += RenderAccountServicePositionPopup(null);

                                }
                                else if (objResult.Code == 3)
                                {
                                    // A combined result with Code 3 after GetNextPrevRow is
                                    // treated as reaching the end of the records. The user sees
                                    // the localised ENDOFRECORD text in an OK box, and the result
                                    // is then reset to Success, so reaching the end is not
                                    // reported as a failure.
                                    String strMessage = NullDefault.StringDefault;
                                    objResult += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strMessage, this, "ENDOFRECORD");
                                    objResult += base.OpenMessageBox(strMessage, Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.Ok);
                                    objResult = Welririx.Core.Result.Success;
                                }
                            }
                        }
                    }

                }
                else
                {
                    // This error applies only when options were supplied but the account service
                    // was not found in CompList.
                    objResult += new Welririx.Core.Result(this, 0, ResultSeverity.Error,
                        "Null object AccountService in CompList in OnConfirmSaveAccountService().");
                }

            }

            return objResult;
        }
   
        /// <summary>
        /// Swaps in the account quantity garbage fields control, clears its group area and fills it
        /// with position rows. With reloadServicePositionOnly it rebuilds from CompList through
        /// ReloadServicePositions and returns. Otherwise GetMaxPosition decides how many new
        /// position components are created. 0 gives one position at address key 1. 1 gives one
        /// position at the account's address starting today. Above 1 gives one position per number
        /// at the account's address. A negative value renders nothing.
        /// </summary>
        private  Welririx.Core.Result RenderServicePositionsForAccountBasedService(IAccountService p_objAccountService, bool reloadServicePositionOnly)
        {
            Welririx.Core.Result objResult = Welririx.Core.Result.Success;

            // A failed swap adds a second error with code 1, and everything below is skipped.
            objResult += this.SwapView(_QUANTITYGARBAGEFIELDUserControlContainer, base.PagePath + _ACCOUNTQTYGARBAGESERVICEPOSFIELDSPage);

            if (!objResult.IsSuccess)
            {
                objResult += new Welririx.Core.Result(this, 1, ResultSeverity.Error, "Unable to perform swap operation in RenderServicePositionsForAccountBasedService().");
            }

            if (objResult.IsSuccess)
            {
                GroupArea ga_QtyGarbageServicePosField = base.FindControl(_QTYGARBAGESERVICEPOSFIELDGroupArea) as GroupArea;
                if (ga_QtyGarbageServicePosField != null)
                {
                    // The group area is cleared first, so each render replaces the earlier rows
                    // instead of adding to them.
                    ga_QtyGarbageServicePosField.Controls.Clear();
                    ga_QtyGarbageServicePosField.IndentAutoLayout = true;
                    DynamicGUI objDGAccountServices = new DynamicGUI(ga_QtyGarbageServicePosField);
                    objDGAccountServices.SetToDefaultParent();

                    //dataset composed of the neccessary readings...
                    ArrayList alInitialReading = new ArrayList();
                    ArrayList alFinalReading = new ArrayList();

                    // Each reading list holds an empty date followed by -1. This placeholder means
                    // "no reading" and is shared by every new row built here.
                    alInitialReading.Add(Welririx.Core.Business.NullDefault.DateTimeDefault);
                    alInitialReading.Add(-1);

                    alFinalReading.Add(Welririx.Core.Business.NullDefault.DateTimeDefault);
                    alFinalReading.Add(-1);

                    //iPosition = max position in servicepositions in current serviceperiod
                    int iPosition = GetMaxPosition();

                    //contains the table storing generated dynamic controlID's                                          
                    System.Data.DataTable dtAccountServicePosition = new System.Data.DataTable();
                    // Reloading returns straight away, so no new components are created and
                    // GetMaxPosition's value is not used.
                    if (reloadServicePositionOnly)
                    {
                        objResult += ReloadServicePositions(objDGAccountServices, dtAccountServicePosition, p_objAccountService.AccountServiceKey, true);
                        return objResult;
                    }
                    // The three branches handle 0, 1 and above 1. The value 1 is tested last but
                    // is still reached, because the branch for values above 1 excludes it.
                    if (iPosition == 0)
                    {
                        IAccountServicePosition objAccountServicePosition = base.NewComponent(_ACCOUNTSERVICEPOSITIONMoniker, base.CurrentUser) as IAccountServicePosition;
                        if (objAccountServicePosition != null)
                        {
                            objAccountServicePosition.Position = 1;

                            // This component goes into CompList under a fixed key before its
                            // address loads. It is stored even when LoadByKey then fails.
                            base.CompList.Add(objAccountServicePosition, "AccountServicePosition_00");
                            objAccountServicePosition.ConsumptionPercentage = 100;

                            objAccountServicePosition.AssetType = p_objAccountService.ServiceOptions.AssetType;

                            // Address key 1 is set and then loaded, instead of the account's own
                            // address used in the other branches.
                            objAccountServicePosition.Address.AddressKey = 1;
                            objResult += objAccountServicePosition.Address.LoadByKey();

                            if (objResult.IsSuccess)
                            {
                                // The row is built with the placeholder readings, then rendered
                                // with the add/delete flag set to true.
                                objResult += BuildAccountServicePositionDataTable(ref dtAccountServicePosition, objAccountServicePosition.AccountServicePositionKey, objAccountServicePosition.Address, 0
                                    , objAccountServicePosition.AssetType, objAccountServicePosition.IsSubtractive, objAccountServicePosition.ConsumptionPercentage,
                                    objAccountServicePosition.StartDateTime, objAccountServicePosition.StopDateTime, alInitialReading, alFinalReading, 1);
                                objResult += RenderServicePositionSectionsInGrid(objDGAccountServices, dtAccountServicePosition, true);
                            }
                        }
                        else
                        {
                            objResult += new Welririx.Core.Result(this, 0, ResultSeverity.Error, "Unable to create AccountServicePosition component in RenderServicePositionsForAccountBasedService().");
                        }

                    }
                    else if (iPosition > 1)
                    {
                        // Creates positions 1 through iPosition with 100 percent each. For
                        // example, an address key of 42 and iPosition 3 store components under
                        // "AccountServicePosition_421", "_422" and "_423".
                        for (int ic = 1; ic <= iPosition; ic++)
                        {
                            IAccountServicePosition objAccountServicePosition = base.NewComponent(_ACCOUNTSERVICEPOSITIONMoniker, base.CurrentUser) as IAccountServicePosition;
                            if (objAccountServicePosition != null)
                            {
                                objAccountServicePosition.Position = ic;
                                objAccountServicePosition.AssetType = p_objAccountService.ServiceOptions.AssetType;
                                objAccountServicePosition.ConsumptionPercentage = 100;
                                //Get address of the service
                                objAccountServicePosition.Address.AddressKey = p_objAccountService.Account.Address.AddressKey;
                                objResult += objAccountServicePosition.Address.LoadByKey();

                                if (objResult.IsSuccess)
                                {
                                    // A component enters CompList only after its address has
                                    // loaded, unlike the branch for 0.
                                    base.CompList.Add(objAccountServicePosition, "AccountServicePosition_" + p_objAccountService.Account.Address.AddressKey + ic);

                                    if (objResult.IsSuccess)
                                    {
                                        objResult += BuildAccountServicePositionDataTable(ref dtAccountServicePosition, objAccountServicePosition.AccountServicePositionKey,
                                                                objAccountServicePosition.Address,
                                                                ic, objAccountServicePosition.AssetType
                                                                , objAccountServicePosition.IsSubtractive, objAccountServicePosition.ConsumptionPercentage,
                                                                objAccountServicePosition.StartDateTime, objAccountServicePosition.StopDateTime, alInitialReading, alFinalReading,
                                                                ic);
                                        // A failed row build adds a code 1 error and stops
                                        // creating positions.
                                        if (!objResult.IsSuccess)
                                        {
                                            objResult += new Welririx.Core.Result(this, 1, ResultSeverity.Error, "Unable to RenderServicePositionSections in RenderServicePositionsForAccountBasedService().");
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // A failed address load stops the loop. Components created
                                    // before it stay in CompList and their rows stay in the table.
                                    objResult += new Welririx.Core.Result(this, 1, ResultSeverity.Error, "Unable to load Address of AccountServicePosition in RenderServicePositionsForAccountBasedService().");
                                    break;
                                }
                            }
                            else
                            {
                                objResult += new Welririx.Core.Result(this, 0, ResultSeverity.Error, "Unable to create AccountServicePosition component in RenderServicePositionsForAccountBasedService().");
                                break;
                            }
                            // Any failure carried in objResult also ends the loop. The grid below
                            // is still rendered with the rows built so far.
                            if (!objResult.IsSuccess)
                            {
                                break;
                            }
                        }
                        if (p_objAccountService.AccountServiceKey > 1)
                        {
                            objResult += RenderServicePositionSectionsInGrid(objDGAccountServices, dtAccountServicePosition, true);
                         
                        }
                        else
                        {
                            objResult += RenderServicePositionSectionsInGrid(objDGAccountServices, dtAccountServicePosition, true);
                        }
                    }
                    else if (iPosition == 1)
                    {
                        // A single position gets 100 percent and the account's address, like each
                        // position in the loop above.
                        IAccountServicePosition objAccountServicePosition = base.NewComponent(_ACCOUNTSERVICEPOSITIONMoniker, base.CurrentUser) as IAccountServicePosition;
                        if (objAccountServicePosition != null)
                        {
                            objAccountServicePosition.Position = 1;
                            objAccountServicePosition.ConsumptionPercentage = 100;
                            objAccountServicePosition.AssetType = p_objAccountService.ServiceOptions.AssetType;
                            //Get address of the service
                            objAccountServicePosition.Address.AddressKey = p_objAccountService.Account.Address.AddressKey;
                            objResult += objAccountServicePosition.Address.LoadByKey();

                            if (objResult.IsSuccess)
                            {
                                // The key ends in the digit 1, matching the key the loop above
                                // would give position 1.
                                base.CompList.Add(objAccountServicePosition, "AccountServicePosition_" + p_objAccountService.Account.Address.AddressKey + 1);
                                objResult += BuildAccountServicePositionDataTable(ref dtAccountServicePosition, objAccountServicePosition.AccountServicePositionKey,
                                                        objAccountServicePosition.Address,
                                                        1, objAccountServicePosition.AssetType,
                                                        objAccountServicePosition.IsSubtractive, objAccountServicePosition.ConsumptionPercentage,
                                                        Welririx.Core.ServerApplication.GetDateToday(), Welririx.Core.Business.NullDefault.DateTimeDefault,
                                                        alInitialReading, alFinalReading, 1);
                                objResult += RenderServicePositionSectionsInGrid(objDGAccountServices, dtAccountServicePosition, true);
                            }
                        }
                        else
                        {
                            objResult += new Welririx.Core.Result(this, 0, ResultSeverity.Error, "Unable to create AccountServicePosition component in RenderServicePositionsForAccountBasedService().");
                        }

                    }
                }
                else
                {
                    // A missing group area is reported with code 2, and no components are created.
                    objResult += new Welririx.Core.Result(this, 2, ResultSeverity.Error, "Null Control gaGarbageQuantityField in RenderServicePositionsForAccountBasedService().");
                }
            }

            return objResult;

            
        }

        /// <summary>
        /// Rebuilds the grid rows from components already held in CompList. Every entry whose
        /// upper-cased key contains "ACCOUNTSERVICEPOSITION" gives a number from its key suffix,
        /// and that number is used to look up "AccountServicePosition_" plus the number. Reading
        /// lists come from GetMeterReadingDetails when a move-in or move-out reading key is above
        /// 1, and from the placeholder otherwise. For entityKey above 1 only numbers above 1 are
        /// used, otherwise numbers of 1 and above.
        /// </summary>
        private Welririx.Core.Result ReloadServicePositions(DynamicGUI dgAccountServices, System.Data.DataTable dtAccountServicePosition, int entityKey, bool showAddDeleteLink)
        {
            Welririx.Core.Result objResult = Welririx.Core.Result.Success;
            ServiceDefinitionAssetType serviceDefAssetType = ServiceDefinitionAssetType.NoMeter;
            Int32 iPosition = Welririx.Core.Business.NullDefault.IntDefault;
            int ict = 1;

            ArrayList alInitialReading = new ArrayList();
            ArrayList alFinalReading = new ArrayList();

            alInitialReading.Add(Welririx.Core.Business.NullDefault.DateTimeDefault);
            alInitialReading.Add(-1);

            alFinalReading.Add(Welririx.Core.Business.NullDefault.DateTimeDefault);
            alFinalReading.Add(-1);

            // Rows are numbered in CompList enumeration order. That order, not the position
            // numbers, decides the row sequence in the table.
            foreach (DictionaryEntry de in base.CompList)
            {
                if (Welririx.Core.Converter.CastToString(de.Key).ToUpper().Contains("ACCOUNTSERVICEPOSITION"))
                {
                    // The suffix is converted with CastToInt and then used as the number in the
                    // lookup key.
                    iPosition = Welririx.Core.Converter.CastToInt(GetControlIDSuffix(Welririx.Core.Converter.CastToString(de.Key)));
                    if (entityKey > 1)
                    {
                        // With an existing entity, numbers of 1 or less are skipped without an
                        // error.
                        if (iPosition > 1)
                        {
                            IAccountServicePosition objAccountServicePosition = base.CompList.GetByID("AccountServicePosition_" + Welririx.Core.Converter.CastToString(iPosition)) as IAccountServicePosition;
                            if (objAccountServicePosition != null)
                            {
                                serviceDefAssetType = objAccountServicePosition.AssetType;

                                // Clearing matters for the one-off branches, which append to the
                                // lists. Without it, the previous entry's values would sit ahead
                                // of the placeholders.
                                alFinalReading.Clear();
                                alInitialReading.Clear();

                                if (objAccountServicePosition.MoveInReading > 1)
                                {
                                    //if not one-off meter reading....get actual reading date and corresponding serial number..
                                    //or else set null date and -1 (only one one-off reading per meter reading request allowed).
                                    //Units first get details
                                    objResult += GetMeterReadingDetails(objAccountServicePosition.MoveInReading, serviceDefAssetType, out alInitialReading);
                                }
                                else
                                {
                                    //one off...no actual date...
                                    alInitialReading.Add(Welririx.Core.Business.NullDefault.DateTimeDefault);
                                    alInitialReading.Add(-1);
                                }
                                if (objAccountServicePosition.MoveOutReading > 1)
                                {
                                    //if not one-off meter reading....get actual reading date and corresponding serial number..
                                    //or else set null date and -1 (only one one-off reading per meter reading request allowed).
                                    //Units first get details
                                    objResult += GetMeterReadingDetails(objAccountServicePosition.MoveOutReading, serviceDefAssetType, out alFinalReading);
                                }
                                else
                                {
                                    //one off...no actual date...
                                    alFinalReading.Add(Welririx.Core.Business.NullDefault.DateTimeDefault);
                                    alFinalReading.Add(-1);
                                }

                                // The row keeps the component's own Position, while ict gives its
                                // running row number.
                                objResult += BuildAccountServicePositionDataTable(ref dtAccountServicePosition, objAccountServicePosition.AccountServicePositionKey, objAccountServicePosition.Address,
                                     objAccountServicePosition.Position, serviceDefAssetType, objAccountServicePosition.IsSubtractive, objAccountServicePosition.ConsumptionPercentage,
                                     objAccountServicePosition.StartDateTime, objAccountServicePosition.StopDateTime, alInitialReading, alFinalReading, ict);
                                // ict advances only when a row is added, so the row numbers run 1,
                                // 2, 3 with no gaps for skipped entries.
                                ict++;

                            }
                            else
                            {
                                // A matching key with no component behind it adds a code 0 error
                                // and ends the walk. The grid below still renders the rows built
                                // so far.
                                objResult += new Welririx.Core.Result(this, 0, ResultSeverity.Error, "Null object AccountServicePosition_" + Welririx.Core.Converter.CastToString(iPosition) + " in CompList in OnClickAddNewServicePosition().");
                                break;
                            }
                        }
                    }
                    else
                    {
                        //For Add Service
                        if (iPosition >= 1)
                        {
                            // On this branch, number 1 is included as well as higher numbers.
                            IAccountServicePosition objAccountServicePosition = base.CompList.GetByID("AccountServicePosition_" + Welririx.Core.Converter.CastToString(iPosition)) as IAccountServicePosition;
                            if (objAccountServicePosition != null)
                            {
                                alFinalReading.Clear();
                                alInitialReading.Clear();

                                serviceDefAssetType = objAccountServicePosition.AssetType;

                                if (objAccountServicePosition.MoveInReading > 1)
                                {
                                    //if not one-off meter reading....get actual reading date and corresponding serial number..
                                    //or else set null date and -1 (only one one-off reading per meter reading request allowed).
                                    //Units first get details
                                    objResult += GetMeterReadingDetails(objAccountServicePosition.MoveInReading, serviceDefAssetType, out alInitialReading);
                                }
                                else
                                {
                                    //one off...no actual date...
                                    alInitialReading.Add(Welririx.Core.Business.NullDefault.DateTimeDefault);
                                    alInitialReading.Add(-1);
                                }
                                if (objAccountServicePosition.MoveOutReading > 1)
                                {
                                    //if not one-off meter reading....get actual reading date and corresponding serial number..
                                    //or else set null date and -1 (only one one-off reading per meter reading request allowed).
                                    //Units first get details
                                    objResult += GetMeterReadingDetails(objAccountServicePosition.MoveOutReading, serviceDefAssetType, out alFinalReading);
                                }
                                else
                                {
                                    //one off...no actual date...
                                    alFinalReading.Add(Welririx.Core.Business.NullDefault.DateTimeDefault);
                                    alFinalReading.Add(-1);
                                }


                                // This row build matches the one above, with ict again giving the
                                // running row number.
                                objResult += BuildAccountServicePositionDataTable(ref dtAccountServicePosition, objAccountServicePosition.AccountServicePositionKey,
                                                            objAccountServicePosition.Address,
                                                            objAccountServicePosition.Position, serviceDefAssetType
                                                            , objAccountServicePosition.IsSubtractive, objAccountServicePosition.ConsumptionPercentage,
                                                            objAccountServicePosition.StartDateTime, objAccountServicePosition.StopDateTime, alInitialReading, alFinalReading,
                                                            ict);
                                ict++;
                            }
                            else
                            {
                                // The error wording and the early stop match the branch for an
                                // existing entity.
                                objResult += new Welririx.Core.Result(this, 0, ResultSeverity.Error, "Null object AccountServicePosition_" + Welririx.Core.Converter.CastToString(iPosition) + " in CompList in OnClickAddNewServicePosition().");
                                break;
                            }
                        }
                    }

                }
            }

            // showAddDeleteLink goes straight through to RenderServicePositionSectionsInGrid. Both
            // branches pass the same grid and table.
            if (showAddDeleteLink)
            {
                objResult += RenderServicePositionSectionsInGrid(dgAccountServices, dtAccountServicePosition, true);
            }
            else
            {
                objResult += RenderServicePositionSectionsInGrid(dgAccountServices, dtAccountServicePosition, false);
            }


            
            return objResult;
        }

        /// <summary>
        /// Swaps the "UCCServiceField" placeholder for ServiceCustomField.ascx, then finds its
        /// "gaServiceFields" group area, sets its title and icon, and clears it. CreateServiceField
        /// then fills it for the given account service.
        /// </summary>
        private  Welririx.Core.Result RenderServiceFields(IAccountService p_objAccountService)
        {
            Welririx.Core.Result objResult = Welririx.Core.Result.Success;

            objResult += this.SwapView("UCCServiceField", PagePath + "/ServiceCustomField.ascx");
            // A failed swap returns its result with no further error. A missing group area after a
            // successful swap adds a code 2 error.
            if (objResult.IsSuccess)
            {
                GroupArea gaServiceField = base.FindControl("gaServiceFields") as GroupArea;
                if (gaServiceField != null)
                {
                    gaServiceField.Title = "SERVICE FIELDS";
                    gaServiceField.IconUrl = @"Billing\Account\ServiceApplet\32x32_ServiceFields.gif";
                    // Existing controls are removed first, so CreateServiceField builds the fields
                    // from an empty area on each render.
                    gaServiceField.Controls.Clear();
                    DynamicGUI objDGServiceFields = new DynamicGUI(gaServiceField);
                    objDGServiceFields.SetToDefaultParent();
                    objResult += CreateServiceField(objDGServiceFields, p_objAccountService);
                }
                else
                {
                    objResult += new Welririx.Core.Result(this, 2, ResultSeverity.Error, "Null Control gaServiceField in RenderServiceFields().");
                }
            }
            return objResult;
        }
	}
}
