/*
 * Saves an account service that is edited in this applet, and renders its suspension panel.
 * CheckDuplicateBeforeSave, or OnContinueSaveService when the user answers "Yes" to the duplicate
 * prompt, leads into SaveAccountService. SaveAccountService copies the control values into the
 * IAccountService found in CompList, validates them and calls SaveSuspendService. It then stores
 * "No" as the prompt option in state and, when no suspend boundary changed, calls
 * SaveAccountServiceWithSuspend, which runs ManageAccountService and shows the outcome. The
 * methods share state values and CompList components, and each one combines Results with += and
 * checks IsSuccess before taking its next step.
 */
using System;
using System.Collections;

using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.Billing
{
    /// <summary>
    /// Applet to manage and update a service belonging to an account.
    /// </summary>
    public partial class ManageAccountServicesApplet : Welririx.UI.Web.InfoViewerApplet
    {
        /// <summary>
        /// Runs ManageAccountService only when a prompt option is stored in state, and returns
        /// Success untouched when none is. The option decides the second argument: "YES" passes
        /// true and "NO" passes false, compared without regard to case. Any other value returns at
        /// once, so no messages are shown and the modal stays open. When the m_ShowDuplicate state
        /// is true, each position control gets its own cloned service and its own
        /// ManageAccountService call; otherwise the service passed in is processed once.
        /// </summary>
        private Result SaveAccountServiceWithSuspend(IAccountService p_objAccountService, bool p_bIsSuspend, bool p_bChangeSuspendFrom,
            bool p_bChangeSuspendTo, string p_sScenario, DateTime p_dtOldSuspendedFrom, DateTime p_dtOldSuspendedTo)
        {
            var result = Result.Success;

            var sPromptOption = NullDefault.StringDefault;
            if (GetStateValue(_SVPROMPTOPTIONFORACCOUNTSERVICE) != null)
            {
                // Passed by ref to ManageAccountService so that the call can report the adjustment
                // total, which DisplayAdjustmentAmount shows later.
                decimal dTotalAdjustmentAmount = NullDefault.DecimalDefault;
                sPromptOption = Converter.CastToString(GetStateValue(_SVPROMPTOPTIONFORACCOUNTSERVICE));

                var sComments = NullDefault.StringDefault;
                // Builds the adjustment comment text for scenarios "A", "B" and "C"; for any other
                // scenario sComments stays at the default string.
                result += GetComments(p_objAccountService, p_sScenario, p_dtOldSuspendedFrom, p_dtOldSuspendedTo, out sComments);

                // When loading the comment text fails, nothing is saved and the combined result is
                // returned.
                if (result.IsSuccess)
                {
                    // Creates a new collection on every call and fills it from the
                    // "AccountTWFieldCollection" state value only when that value exists and is of
                    // this interface type; otherwise the new collection is passed on as created.
                    var accountTWFieldCollection = NewComponent("Welririx.Billing.AccountTWFieldCollection",
                        CurrentUser) as IAccountTWFieldCollection;

                    object objProratedBTW = GetStateValue("AccountTWFieldCollection");
                    if (objProratedBTW != null)
                    {
                        var proratedBTW = objProratedBTW as IAccountTWFieldCollection;

                        if (proratedBTW != null)
                        {
                            result += accountTWFieldCollection.CopyFrom(proratedBTW);
                        }
                    }

                    // The flag is stored in state as text and converted back to a boolean; when
                    // the state value is absent, the default bool is used.
                    var bReversedCredit = NullDefault.BoolDefault;
                    if (GetStateValue(_SVREVERSEDCREDIT) != null)
                    {
                        bReversedCredit = Converter.StringToBoolean(Converter.CastToString(GetStateValue(_SVREVERSEDCREDIT)));
                    }

                    // ToUpper lets the "No" that SaveAccountService stores match the "NO" case
                    // here.
                    switch (sPromptOption.ToUpper())
                    {
                        case "YES":
                            // Duplicate mode: the positions on the original service are cleared
                            // first, so none of them stays attached to it, and one clone is built
                            // for each position control instead.
                            if ((bool)GetStateValue(m_ShowDuplicate))
                            {
                                result += p_objAccountService.AccountServicePositions.Clear();
                                int controlSuffix = 0;
                                // Every CompList key whose upper-cased text contains
                                // "ACCOUNTSERVICEPOSITION" is a candidate. Its suffix from
                                // GetControlIDSuffix is converted to an int, and only positive
                                // suffixes are processed. For suffix 3, the position is looked up
                                // again as "AccountServicePosition_3".
                                foreach (DictionaryEntry dictionaryEntry in CompList)
                                {

                                    if (Converter.CastToString(dictionaryEntry.Key).ToUpper().Contains("ACCOUNTSERVICEPOSITION"))
                                    {
                                        controlSuffix = Converter.CastToInt(GetControlIDSuffix(Converter.CastToString(dictionaryEntry.Key)));
                                        if (controlSuffix > 0)
                                        {
                                            // Reset for each clone, so each ManageAccountService
                                            // call starts from the default amount. After the loop
                                            // it holds only the amount from the last processed
                                            // position.
                                            dTotalAdjustmentAmount = NullDefault.DecimalDefault;

                                            var objAccountServicePosition = CompList.GetByID("AccountServicePosition_" + Converter.CastToString(controlSuffix)) as IAccountServicePosition;
                                            // A fresh service is created and copied from the
                                            // original. Comments is assigned separately, and
                                            // CloneData is applied before the single position is
                                            // added.
                                            IAccountService objAccountService = ServerApplication.NewComponent<IAccountService>();
                                            result += objAccountService.CopyFrom(p_objAccountService);
                                            objAccountService.Comments = p_objAccountService.Comments;

                                            result += CloneData(ref objAccountService);

                                            result += objAccountService.AccountServicePositions.Add(objAccountServicePosition);

                                            // The true argument is the "YES" answer to the prompt;
                                            // the "NO" branch below is the same apart from passing
                                            // false.
                                            result += objAccountService.ManageAccountService(p_bIsSuspend, true, p_sScenario,
                                                                    p_bChangeSuspendFrom, p_bChangeSuspendTo,
                                                                    p_dtOldSuspendedFrom, p_dtOldSuspendedTo,
                                                                    sComments, ref dTotalAdjustmentAmount, accountTWFieldCollection, bReversedCredit);

                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Without duplicate mode, the original service keeps its positions
                                // and is processed once.
                                result += p_objAccountService.ManageAccountService(p_bIsSuspend, true, p_sScenario,
                                                                    p_bChangeSuspendFrom, p_bChangeSuspendTo,
                                                                    p_dtOldSuspendedFrom, p_dtOldSuspendedTo,
                                                                    sComments, ref dTotalAdjustmentAmount, accountTWFieldCollection, bReversedCredit);
                            }
                            break;

                        // Identical to the "YES" case apart from passing false as the second
                        // argument to ManageAccountService.
                        case "NO":
                            if ((bool)GetStateValue(m_ShowDuplicate))
                            {
                                result += p_objAccountService.AccountServicePositions.Clear();
                                int controlSuffix = 0;
                                foreach (DictionaryEntry dictionaryEntry in CompList)
                                {

                                    if (Converter.CastToString(dictionaryEntry.Key).ToUpper().Contains("ACCOUNTSERVICEPOSITION"))
                                    {
                                        controlSuffix = Converter.CastToInt(GetControlIDSuffix(Converter.CastToString(dictionaryEntry.Key)));
                                        if (controlSuffix > 0)
                                        {
                                            dTotalAdjustmentAmount = NullDefault.DecimalDefault;

                                            var objAccountServicePosition = CompList.GetByID("AccountServicePosition_" + Converter.CastToString(controlSuffix)) as IAccountServicePosition;
                                            IAccountService objAccountService = ServerApplication.NewComponent<IAccountService>();
                                            result += objAccountService.CopyFrom(p_objAccountService);
                                            objAccountService.Comments = p_objAccountService.Comments;

                                            result += CloneData(ref objAccountService);

                                            result += objAccountService.AccountServicePositions.Add(objAccountServicePosition);

                                            result += objAccountService.ManageAccountService(p_bIsSuspend, false, p_sScenario,
                                                                    p_bChangeSuspendFrom, p_bChangeSuspendTo,
                                                                    p_dtOldSuspendedFrom, p_dtOldSuspendedTo,
                                                                    sComments, ref dTotalAdjustmentAmount, accountTWFieldCollection, bReversedCredit);

                                        }
                                    }
                                }
                            }
                            else
                            {
                                result += p_objAccountService.ManageAccountService(p_bIsSuspend, false, p_sScenario,
                                                                    p_bChangeSuspendFrom, p_bChangeSuspendTo,
                                                                    p_dtOldSuspendedFrom, p_dtOldSuspendedTo,
                                                                    sComments, ref dTotalAdjustmentAmount, accountTWFieldCollection, bReversedCredit);
                            }
                            break;

                        // An unrecognised prompt option ends the method here, so the adjustment
                        // message, the success message and the modal close below are skipped.
                        default:
                            return result;
                    }

                    // The chain runs in order: adjustment message, success message, then closing
                    // the modal with "Refresh". Each step runs only if the combined result is
                    // still successful.
                    if (result.IsSuccess)
                    {
                        result += DisplayAdjustmentAmount(p_objAccountService, dTotalAdjustmentAmount, p_sScenario,
                                p_dtOldSuspendedFrom, p_dtOldSuspendedTo, sComments);
                        if (result.IsSuccess)
                        {
                            result += DisplayMessage(_SUCCESSFULSAVEDACCOUNTSERVICE, NullDefault.StringDefault, NullDefault.StringDefault,
                                NullDefault.StringDefault, p_objAccountService.AccountServiceKey);
                            if (result.IsSuccess)
                            {
                                result += CloseModalView(true, "Refresh");
                            }
                        }
                    }

                    // A result carrying code 1786003 is shown to the user as the _INVALIDTYPECODE
                    // message, and the result is then reset to Success, so the caller receives no
                    // error for it.
                    if (result.Code == 1786003)
                    {
                        result += DisplayMessage(_INVALIDTYPECODE, NullDefault.StringDefault,
                                                                        NullDefault.StringDefault, NullDefault.StringDefault,
                                                                        p_objAccountService.AccountServiceKey);
                        result = Result.Success;
                    }
                }
            }


            return result;
        }
        /// <summary>
        /// Duplicates are checked only for services that are not yet saved (key of 1 or less);
        /// existing services go straight to SaveAccountService. A duplicate may be saved only when
        /// the account's address allows duplicate services and the service is NonBilling. In that
        /// case it saves at once if the m_ShowDuplicate state is true, or otherwise asks the user,
        /// with OnContinueSaveService as the callback. Any other duplicate shows
        /// _FOUNDACTIVEDUPLICATESERVICE and is not saved.
        /// </summary>
        private Result CheckDuplicateBeforeSave()
        {
            Result result = Result.Success;
            var p_objAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;

            if (p_objAccountService != null)
            {
                var bIsDuplicate = false;

                if (p_objAccountService.AccountServiceKey <= 1)
                {
                    result += CheckForDuplicateService(p_objAccountService, out bIsDuplicate);
                }

                if (result.IsSuccess)
                {
                    if (bIsDuplicate)
                    {
                        if (p_objAccountService.Account.Address.AllowDuplicateServices &&
                            p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.NonBilling))
                        {
                            if ((bool)GetStateValue(m_ShowDuplicate))
                            {
                                result += SaveAccountService();
                            }
                            else
                            {
                                result += DisplayMessage(_SAVEDUPLICATESERVICE, NullDefault.StringDefault,
                                                         "OnContinueSaveService", NullDefault.StringDefault,
                                                         p_objAccountService.AccountServiceKey);
                            }
                        }
                        else
                        {
                            result += DisplayMessage(_FOUNDACTIVEDUPLICATESERVICE, NullDefault.StringDefault,
                                                         NullDefault.StringDefault, NullDefault.StringDefault,
                                                         p_objAccountService.AccountServiceKey);
                        }
                    }
                    else
                    {
                        result += SaveAccountService();
                    }
                }
            }
            else
            {
                // A missing service component becomes an error result, and nothing is saved.
                result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in CompList in OnSaveAccountService().");
            }

            return result;
        }
        /// <summary>
        /// Callback named in the _SAVEDUPLICATESERVICE prompt. It saves only when the first option
        /// is exactly "Yes"; the comparison is case-sensitive. A null or empty option array does
        /// nothing and returns Success.
        /// </summary>
        public Result OnContinueSaveService(params object[] p_objPromptOptions)
        {
            Result result = Result.Success;

            if (p_objPromptOptions != null && p_objPromptOptions.Length > 0 )
            {
                if (Converter.CastToString(p_objPromptOptions[0]).Equals("Yes"))
                {
                    result += SaveAccountService();
                }
            }

            return result;
        }


        /// <summary>
        /// Save Service
        /// </summary>
        private Result SaveAccountService()
        {
            // Copies and validates the control values in a fixed order: service options, then
            // service fields, then the asset-type data. It then checks the dates and the service
            // fields, and only after that saves the suspension and the service. A failed result or
            // a false flag at any stage stops the later stages.
            Result result = Result.Success;
            var p_objAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;

            if (p_objAccountService != null)
            {
                var bIsDuplicate = false;
                var bIsValidServicePos = true;

                var bChangeSuspendFrom = false;
                var bChangeSuspendTo = false;
                var sScenario = NullDefault.StringDefault;
                DateTime dtOldSuspendedFrom = NullDefault.DateTimeDefault;
                DateTime dtOldSuspendedTo = NullDefault.DateTimeDefault;


                // NonBilling services copy their options from the address service only when new
                // (key of 1 or less), and existing NonBilling services keep theirs. All other
                // categories are populated and validated here, which can set bIsDuplicate.
                if (p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.NonBilling))
                {
                    if (p_objAccountService.AccountServiceKey <= 1)
                    {
                        result += PopulateServiceOptions(p_objAccountService);
                    }
                }
                else
                {
                    result += PopulateAndValidateServiceOptions(p_objAccountService, ref bIsDuplicate);
                }


                if (result.IsSuccess)
                {
                    if (!p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.NonBilling))
                    {
                        result += PopulateAndValidateServiceFields(p_objAccountService, ref bIsDuplicate);
                    }

                    // The asset type picks one population step. Item uses quantity fields,
                    // GarbageContainer uses garbage fields, and Address, Position and Parcel use
                    // service positions. Any other asset type has none of these steps, and
                    // bIsValidServicePos stays true.
                    if ((p_objAccountService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Item)))
                    {
                        if (p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.NonBilling))
                        {
                            result += PopulateAccountQtyFieldsAndItems(p_objAccountService);
                        }
                        else
                        {
                            result += PopulateAndValidateAccountQtyFieldsAndItems(p_objAccountService, ref bIsDuplicate);
                        }
                    }
                    else if ((p_objAccountService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.GarbageContainer)))
                    {
                        if (p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.NonBilling))
                        {
                            result += PopulateAccountGarbageFieldsAndItems(p_objAccountService);
                        }
                        else
                        {
                            result += PopulateAndValidateAccountGarbageFieldsAndItems(p_objAccountService, ref bIsDuplicate);
                        }
                    }
                    else if ((p_objAccountService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Address)) ||
                    (p_objAccountService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Position)) ||
                    (p_objAccountService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Parcel)))
                    {
                        if (p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.NonBilling))
                        {
                            result += PopulateAccountBasedServicePositions(p_objAccountService, ref bIsValidServicePos);
                        }
                        else
                        {
                            // Only the position branch receives bIsValidServicePos, so only this
                            // step can block the save through that flag.
                            result += PopulateAndValidateAccountServicePositions(p_objAccountService, ref bIsDuplicate, ref bIsValidServicePos);
                        }

                    }
                }




                if (result.IsSuccess)
                {
                    // When the positions are invalid, nothing further happens, and no message is
                    // shown from this method.
                    if (bIsValidServicePos)
                    {
                        var bIsValidDates = true;

                        // A default stop date means the service has no end and always passes. For
                        // example, a stop day of the 5th against a start day of the 10th fails the
                        // check and shows _INVALIDSTARTTODATE.
                        if (!p_objAccountService.StopDateTime.Equals(NullDefault.DateTimeDefault) &&
                            p_objAccountService.StopDateTime < p_objAccountService.StartDateTime)
                        {
                            bIsValidDates = false;
                        }

                        if (bIsValidDates)
                        {
                            var bIsValidServiceFields = true;
                            // Must run before saving, because it writes the validated service
                            // field values onto the service.
                            result += ValidateAndPopulateServiceFields(p_objAccountService, ref bIsValidServiceFields);

                            if (result.IsSuccess)
                            {
                                if (bIsValidServiceFields)
                                {
                                    if (p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.NonBilling))
                                    {
                                        // SaveSuspendService reports whether either suspend
                                        // boundary changed, along with the scenario and the old
                                        // suspend range. The prompt option is then set to "No", so
                                        // the following save takes the NO branch of
                                        // SaveAccountServiceWithSuspend.
                                        result += SaveSuspendService(p_objAccountService, out bChangeSuspendFrom, out bChangeSuspendTo,
                                            out sScenario, out dtOldSuspendedFrom, out dtOldSuspendedTo);

                                        if (result.IsSuccess)
                                        {
                                            this.SaveStateValue(_SVPROMPTOPTIONFORACCOUNTSERVICE, "No");
                                            // This method calls SaveAccountServiceWithSuspend only
                                            // when neither suspend boundary changed.
                                            if (!bChangeSuspendFrom && !bChangeSuspendTo)
                                            {
                                                result += SaveAccountServiceWithSuspend(p_objAccountService, false, bChangeSuspendFrom, bChangeSuspendTo,
                                                    sScenario, dtOldSuspendedFrom, dtOldSuspendedTo);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A billing service that differs from the duplicate data
                                        // is not saved here. The _DIFFERSERVICEDATA prompt is
                                        // shown with OnConfirmSaveAccountService as its callback.
                                        if (bIsDuplicate)
                                        {
                                            result += DisplayMessage(_DIFFERSERVICEDATA, NullDefault.StringDefault,
                                                "OnConfirmSaveAccountService", NullDefault.StringDefault,
                                                p_objAccountService.AccountServiceKey);
                                        }
                                        else
                                        {
                                            result += SaveSuspendService(p_objAccountService, out bChangeSuspendFrom, out bChangeSuspendTo,
                                            out sScenario, out dtOldSuspendedFrom, out dtOldSuspendedTo);

                                            if (result.IsSuccess)
                                            {
                                                this.SaveStateValue(_SVPROMPTOPTIONFORACCOUNTSERVICE, "No");

                                                if (!bChangeSuspendFrom && !bChangeSuspendTo)
                                                {
                                                    result += SaveAccountServiceWithSuspend(p_objAccountService, false, bChangeSuspendFrom, bChangeSuspendTo,
                                                                            sScenario, dtOldSuspendedFrom, dtOldSuspendedTo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }


                        }
                        else
                        {
                            // The message is tied to the stop-date edit box, so it points at that
                            // field.
                            result += DisplayMessage(_INVALIDSTARTTODATE,
                                _STOPDATEEditBox, NullDefault.StringDefault,
                                NullDefault.StringDefault, p_objAccountService.AccountServiceKey);
                        }
                    }
                }

            }
            else
            {
                result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in CompList in OnSaveAccountService().");
            }


            return result;
        }

        /// <summary>
        /// Populates the Account Service Options based on closest Address Service
        /// </summary>
        private Result PopulateServiceOptions(IAccountService p_objAccountService)
        {
            // Copies the consumption and impervious percentages and both service classes from the
            // _ADDRESSSERVICE component in CompList. Without that component an error result is
            // returned, and it stops the later steps of SaveAccountService.
            Result result = Result.Success;

            var objAddressService = CompList.GetByID(_ADDRESSSERVICE) as IAddressService;

            if (objAddressService != null)
            {
                p_objAccountService.ConsumptionPercentage = objAddressService.ConsumptionPercentage;
                p_objAccountService.ImperviousPercentage = objAddressService.ImperviousPercentage;

                result += p_objAccountService.ServiceClass1.CopyFrom(objAddressService.ServiceClass1);
                result += p_objAccountService.ServiceClass2.CopyFrom(objAddressService.ServiceClass2);
            }
            else
            {
                result += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                                    "Null object AddressService in CompList in PopulateServiceOptions().");
            }

            return result;

        }

        /// <summary>
        /// Populate and validate the service fields
        /// </summary>
        private Result ValidateAndPopulateServiceFields(IAccountService p_objAccountService,
                     ref bool p_bIsValidServiceFields)
        {
            // Reads the service fields in order 1, 2, 3 from controls whose IDs contain
            // "ebServiceFieldN". A field with no control value is skipped.
            // ValidateServiceFieldValues checks a field by its index, and the value is stored as a
            // double only when it passes. Once a field fails, the later fields are not read. The
            // flag is never set to true here, so the caller must pass it in as true.
            Result result = Result.Success;
            //service field 1
            object objServiceFieldValue = null;
            objServiceFieldValue = GetControlValueContaining("ebServiceField1");
            if (objServiceFieldValue != null)
            {
                result += ValidateServiceFieldValues(1,
                                                        ref p_bIsValidServiceFields);
                if (result.IsSuccess)
                {
                    if (p_bIsValidServiceFields)
                    {
                        p_objAccountService.ServiceField1Value = Converter.CastToDouble(objServiceFieldValue);
                    }
                }
            }


            //service field 2
            if (p_bIsValidServiceFields)
            {
                objServiceFieldValue = GetControlValueContaining("ebServiceField2");
                if (objServiceFieldValue != null)
                {
                    result += ValidateServiceFieldValues(2,
                                                            ref p_bIsValidServiceFields);
                    if (result.IsSuccess)
                    {
                        if (p_bIsValidServiceFields)
                        {
                            p_objAccountService.ServiceField2Value = Converter.CastToDouble(objServiceFieldValue);
                        }
                    }
                }
            }


            //service field 3
            if (p_bIsValidServiceFields)
            {
                objServiceFieldValue = GetControlValueContaining("ebServiceField3");
                if (objServiceFieldValue != null)
                {
                    result += ValidateServiceFieldValues(3,
                                                            ref p_bIsValidServiceFields);
                    if (result.IsSuccess)
                    {
                        if (p_bIsValidServiceFields)
                        {
                            p_objAccountService.ServiceField3Value = Converter.CastToDouble(objServiceFieldValue);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Populate the Account Based Service Position based on service location from Account service
        /// </summary>
        private Result PopulateAccountBasedServicePositions(IAccountService p_objAccountService, ref bool p_bIsValidServicePos)
        {
            // Edit mode (key above 1) keeps the existing position objects and copies values into
            // each one from its control. The control ID is "AccountServicePosition_" followed by
            // the address key and the position, with no separator between them. Add mode clears
            // the collection and adds every position control, using a case-sensitive match on
            // "AccountServicePosition". Adding stops once a result fails. The validity flag is not
            // changed by this method.
            Result result = Result.Success;

            if (result.IsSuccess)
            {
                if (p_objAccountService.AccountServiceKey > 1)
                {
                    // add account service position to collection if edit mode
                    foreach (IAccountServicePosition objAccountServicePosition in p_objAccountService.AccountServicePositions)
                    {
                        var objAccountServicePositionControl =
                                        CompList.GetByID("AccountServicePosition_" +
                                                        Convert.ToString(objAccountServicePosition.Address.AddressKey) +
                                                        objAccountServicePosition.Position)
                                                        as IAccountServicePosition;
                        if (objAccountServicePositionControl != null)
                        {
                            result += objAccountServicePosition.CopyFrom(objAccountServicePositionControl);
                        }
                    }
                }
                else
                {
                    //remove service positions from collection if add mode
                    result += p_objAccountService.AccountServicePositions.Clear();

                    //add all the account service position controls to collection
                    foreach (DictionaryEntry dictionaryEntry in CompList)
                    {

                        if (Converter.CastToString(dictionaryEntry.Key).Contains("AccountServicePosition"))
                        {
                            // The ID is rebuilt from the control's suffix, and anything that is
                            // not an IAccountServicePosition is skipped by the null check.
                            var objAccountServicePosition = CompList.GetByID("AccountServicePosition_" + GetControlIDSuffix(Converter.CastToString(dictionaryEntry.Key)))
                                                                                                            as IAccountServicePosition;
                            if (objAccountServicePosition != null && result.IsSuccess)
                            {
                                result += p_objAccountService.AccountServicePositions.Add(objAccountServicePosition);
                            }
                        }

                    }

                }

            }

            return result;
        }

        /// <summary>
        /// Validate the dummy Account Service Position shown in the popup
        /// </summary>
        private Result ValidateAccountBasedServicePositionInPopup(IAccountService p_objAccountService, ref bool p_bIsValidServicePos)
        {
            // Validates the single dummy position control shown in the popup through
            // SetAndValidateAccountServicePosFields. When the control is absent, it returns
            // Success and leaves the flag as it was.
            Result result = Result.Success;

            var objAccountServicePositionControl =
                                CompList.GetByID(m_DUMMYACCOUNTSERVICEPOSITION) as IAccountServicePosition;

            if (objAccountServicePositionControl != null)
            {
                result += SetAndValidateAccountServicePosFields(ref p_bIsValidServicePos,
                                                               objAccountServicePositionControl);
            }

            return result;
        }

        /// <summary>
        /// Populates the Account Garbage items collection
        /// </summary>
        private Result PopulateAccountGarbageFieldsAndItems(IAccountService p_objAccountService)
        {
            // For each garbage field, the item quantities are read from controls named
            // "ebGarbageItemQtyAtAddress" followed by the item key. A found value is written onto
            // the item and added to a running total, which becomes the field's QuantityAtAddress.
            // Items without a control keep their value and add nothing. For example, items with 2
            // and 3 give the field 5.
            Result result = Result.Success;
            int iTotalQty = NullDefault.IntDefault;
            //loop through the garbage field collection
            foreach (IAccountGarbageField accountGarbageField in p_objAccountService.AccountGarbageFields)
            {
                // The total is reset for each field, so each field's total counts only its own
                // items.
                iTotalQty = NullDefault.IntDefault;
                //loop through the account garbage items collection
                foreach (IAccountGarbageItem accountGarbageItem in accountGarbageField.AccountGarbageItems)
                {
                    var objEbQtyAtAddressControl = (Int32?)GetControlValueContaining("ebGarbageItemQtyAtAddress" +
                        Converter.CastToString(accountGarbageItem.GarbageItem.GarbageItemKey));
                    if(objEbQtyAtAddressControl != null)
                    {
                        accountGarbageItem.QuantityAtAddress = objEbQtyAtAddressControl.Value;
                        iTotalQty = iTotalQty + Convert.ToInt32(objEbQtyAtAddressControl);
                    }   
                }
                accountGarbageField.QuantityAtAddress = iTotalQty;
            }

            return result;
        }

        /// <summary>
        /// Populates the Account Qty Field and Items collection
        /// </summary>
        private Result PopulateAccountQtyFieldsAndItems(IAccountService p_objAccountService)
        {
            // Same scheme as the garbage version, but for quantity fields and controls named
            // "ebQtyItemAtAddress" followed by the item key. A field with items of 4 and 1 gets a
            // QuantityAtAddress of 5, and a field with no matching controls gets the default int.
            Result result = Result.Success;
            int iTotalQty = NullDefault.IntDefault;
            //loop through the service field collection
            foreach (IAccountQuantityField accountQuantityField in p_objAccountService.AccountQuantityFields)
            {
                iTotalQty = NullDefault.IntDefault;
                //loop through the account items collection
                foreach (IAccountQuantityItem accountQuantityItem in accountQuantityField.AccountQuantityItems)
                {
                    var objEbQtyAtAddressControl = (Int32?)GetControlValueContaining("ebQtyItemAtAddress" +
                        Converter.CastToString(accountQuantityItem.QuantityItem.QuantityItemKey));
                    if (objEbQtyAtAddressControl != null)
                    {
                        accountQuantityItem.QuantityAtAddress = objEbQtyAtAddressControl.Value;
                        iTotalQty = iTotalQty + Convert.ToInt32(objEbQtyAtAddressControl);
                    } 
                }

                accountQuantityField.QuantityAtAddress = iTotalQty;
            }


            return result;
        }

        /// <summary>
        /// Shows a message only when the adjustment amount differs from the default decimal. The
        /// localized _TOTALADJUSTMENTAMOUNT text is a format string with the comments as argument 0
        /// and the amount in currency format as argument 1. When that text is empty, nothing is
        /// shown. The formatted text is assigned to the local parameter only, so the caller's
        /// comments are unchanged.
        /// </summary>
        private Result DisplayAdjustmentAmount(IAccountService p_objAccountService, decimal p_dTotalAdjustmentAmount,
        string p_sScenario, DateTime p_dtOldSuspendedFrom, DateTime p_dtOldSuspendedTo, string p_sComments)
        {
            var result = Result.Success;

            if (p_dTotalAdjustmentAmount != NullDefault.DecimalDefault && result.IsSuccess)
            {
                var sTotalAdjustmentAmountMsg = NullDefault.StringDefault;
                result += ServerApplication.Strings.LoadLocalString(ref sTotalAdjustmentAmountMsg, this, _TOTALADJUSTMENTAMOUNT);

                if (result.IsSuccess && sTotalAdjustmentAmountMsg.Length > 0)
                {
                    p_sComments = string.Format(sTotalAdjustmentAmountMsg, p_sComments,
                                                p_dTotalAdjustmentAmount.ToString("C"));

                    result += DisplayMessage(p_sComments,
                                            NullDefault.StringDefault, NullDefault.StringDefault,
                                            NullDefault.StringDefault, p_objAccountService.AccountServiceKey);
                }
            }

            return result;
        }

        /// <summary>
        /// Chooses the localized comment text by scenario, with the service name always as the
        /// first argument. "A" formats the current suspend range, "B" formats the old range, and
        /// "C" formats the old range followed by the current one, four dates in all. Any other
        /// scenario leaves the comments at the default string and returns Success.
        /// </summary>
        private Result GetComments(IAccountService p_objAccountService, string p_sScenario, DateTime p_dtOldSuspendFrom, DateTime p_dtOldSuspendTo, out string p_sComments)
        {
            var result = Result.Success;
            p_sComments = NullDefault.StringDefault;

            if (p_sScenario == "A")
            {
                var sAdjustmentComments = "AdjustmentCommentsA";
                result += ServerApplication.Strings.LoadLocalString(ref sAdjustmentComments, this,
                                        "AdjustmentCommentsA");

                p_sComments = string.Format(sAdjustmentComments, p_objAccountService.ServiceOptions.ServiceDefinition.Service,
                                            p_objAccountService.SuspendFromDate.ToShortDateString(),
                                            p_objAccountService.SuspendToDate.ToShortDateString());
            }

            else if (p_sScenario == "B")
            {
                var sAdjustmentComments = "AdjustmentCommentsB";
                result += ServerApplication.Strings.LoadLocalString(ref sAdjustmentComments, this,
                                        "AdjustmentCommentsB");

                p_sComments = string.Format(sAdjustmentComments, p_objAccountService.ServiceOptions.ServiceDefinition.Service,
                                            p_dtOldSuspendFrom.ToShortDateString(), p_dtOldSuspendTo.ToShortDateString());
            }

            else if (p_sScenario == "C")
            {
                var sAdjustmentComments = "AdjustmentCommentsC";
                result += ServerApplication.Strings.LoadLocalString(ref sAdjustmentComments, this,
                                        "AdjustmentCommentsC");

                p_sComments = string.Format(sAdjustmentComments, p_objAccountService.ServiceOptions.ServiceDefinition.Service,
                                            p_dtOldSuspendFrom.ToShortDateString(), p_dtOldSuspendTo.ToShortDateString(),
                                            p_objAccountService.SuspendFromDate.ToShortDateString(),
                                            p_objAccountService.SuspendToDate.ToShortDateString());
            }
            return result;
        }

        /// <summary>
        /// On initial load, stores the service's suspend dates in state and then swaps the
        /// suspended page into its container. A SuspendFromDate of DateTime.MinValue means no
        /// suspension, so the suspended-range and modify labels are hidden. Otherwise the
        /// suspend-service label is hidden, and the range label is filled. Each missing label
        /// becomes a NOTFOUNDControl error that skips the second label step.
        /// </summary>
        private Result RenderSuspendAccount(IAccountService objAccountService, bool bInitialLoad)
        {
            var result = Result.Success;

            if (bInitialLoad)
            {
                // Only the initial load writes these state values, so later renders keep the dates
                // first loaded.
                SaveStateValue(_SVSUSPENDFROMDATE, objAccountService.SuspendFromDate);
                SaveStateValue(_SVSUSPENDTODATE, objAccountService.SuspendToDate);
            }

            result += SwapView(_SUSPENDEDUserControlContainer, PagePath + _SERVICESUSPENDEDPage);

            if (objAccountService.SuspendFromDate == DateTime.MinValue)
            {
                //no suspend dates defined, hide the suspended range labels
                var objSuspendedFrom = FindControl(_SUSPENDEDFROMLabel);

                if (objSuspendedFrom != null)
                {
                    var oLabelSusFrom = objSuspendedFrom as Welririx.UI.Web.Controls.Label;
                    oLabelSusFrom.Visible = false;
                }
                else
                {
                    result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Suspend From not found in RenderSuspendAccount().");
                }

                if (result.IsSuccess)
                {
                    var objModify = FindControl(_MODIFYLabel);

                    if (objModify != null)
                    {
                        var oLabelModify = objModify as Welririx.UI.Web.Controls.Label;
                        oLabelModify.Visible = false;
                    }
                    else
                    {
                        result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Suspend Modify not found in RenderSuspendAccount().");
                    }
                }
            }
            else
            {
                var objSuspendService = FindControl(_SUSPENDSERVICELabel);
                if (objSuspendService != null)
                {
                    var oLabelSusService = objSuspendService as Welririx.UI.Web.Controls.Label;
                    oLabelSusService.Visible = false;
                }
                else
                {
                    result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Suspend Service not found in RenderSuspendAccount().");
                }

                if (result.IsSuccess)
                {
                    var objSuspendedFrom = FindControl(_SUSPENDEDFROMLabel);

                    if (objSuspendedFrom != null)
                    {
                        var oLabelSusFrom = objSuspendedFrom as Welririx.UI.Web.Controls.Label;
                        var sSuspend = NullDefault.StringDefault;
                        // When the "SuspendedRange" text is empty or fails to load, the label is
                        // given the unformatted string.
                        result += ServerApplication.Strings.LoadLocalString(ref sSuspend, this, "SuspendedRange");
                        if (result.IsSuccess && sSuspend.Length > 0)
                        {
                            sSuspend = string.Format(sSuspend, objAccountService.SuspendFromDate.ToShortDateString(),
                                                    objAccountService.SuspendToDate.ToShortDateString());
                        }
                        oLabelSusFrom.Text = sSuspend;
                    }
                    else
                    {
                        result += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Suspend From not found in RenderSuspendAccount().");
                    }
                }
            }

            return result;
        }
    }
}
