/*
 * Chooses which detail section the account-service form shows: quantity fields, garbage fields,
 * service positions, or a blank page. It also builds the service-position grid and looks up the
 * meter readings and assets behind each position. RenderQtyGarbageServiceFieldsAndPossSections
 * first splits existing account services (key above 1) from new ones. It then branches on asset
 * type, and water, sewer and storm services go through RenderServicePositions, which dispatches on
 * the runtime type of its argument. Components are shared through CompList under string IDs such
 * as "AccountServicePosition_" plus address key plus position. The highest position is cached in
 * page state. Every step adds its outcome to a running Result with +=, so later IsSuccess checks
 * reflect all earlier steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.AssetManagement;
using Welririx.AssetManagement.Water;
using Welririx.AssetManagement.Sewer;
using Welririx.AssetManagement.Storm;


namespace Welririx.Billing
{
    /// <summary>
    /// The ManageAccountServicesApplet lets the user create new account services
    /// </summary>
    public partial class ManageAccountServicesApplet : InfoViewerApplet
    {
        #region Private Functions

        /// <summary>
        /// Renders the Quantity Section or Garbage Section or the Service Position Section
        /// </summary>
        /// <param name="p_objAccountService">IAccountService</param>
        /// <param name="reloadServicePositionOnly">bool</param>
        /// <param name="promptUser">bool</param>
        /// <returns>Returns the Result object which gives us the status</returns>
        private Result RenderQtyGarbageServiceFieldsAndPossSections(IAccountService p_objAccountService, bool reloadServicePositionOnly, bool promptUser)
        {
            // Running status for the whole render. Each sub-render adds its own Result, so one
            // failure makes the later IsSuccess checks false.
            Result objResult = Result.Success;

            // Set by every branch that renders a section. If it is still false at the end, the
            // container gets the blank page instead.
            bool blnFieldsOrPositionsPresent = false;

            // render service fields
            if (!reloadServicePositionOnly)
                objResult += RenderServiceFields(p_objAccountService);

            // Render the appropriate sections
            if (objResult.IsSuccess)
            {
                // this will only be true when modifying an existing account service or when loading
                // / editing a service definition
                if (p_objAccountService.AccountServiceKey > 1)
                {
                    // For an existing account service, the asset type comes from
                    // AccountService.ServiceOptions. The new-service branch below reads it from
                    // AddressService.ServiceOptions instead.
                    if (p_objAccountService.AccountService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.PropertyService))
                    {
                        // The quantity section is shown only when the account already has quantity
                        // fields. With none, the flag stays false and the blank page is swapped
                        // in.
                        if (p_objAccountService.AccountQuantityFields.Count > 0)
                        {
                            blnFieldsOrPositionsPresent = true;
                            objResult += RenderQtySection(p_objAccountService);
                        }
                    }
                    else if (p_objAccountService.AccountService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Garbage))
                    {
                        // Same rule for garbage: an empty AccountGarbageFields collection leads to
                        // the blank page.
                        if (p_objAccountService.AccountGarbageFields.Count > 0)
                        {
                            blnFieldsOrPositionsPresent = true;
                            objResult += RenderGarbageSection(p_objAccountService);
                        }
                    }
                    else if ((p_objAccountService.AccountService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Water)
                        || p_objAccountService.AccountService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Sewer)
                        || p_objAccountService.AccountService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Storm))
                        && p_objAccountService.AccountServicePositions.Count > 0)
                    {
                        // Water, sewer and storm share this path. The position count is part of
                        // the else-if condition, so such a service with zero positions also ends
                        // on the blank page.
                        blnFieldsOrPositionsPresent = true;
                        // Passing the IAccountService with key above 1 sends
                        // RenderServicePositions into RenderServicePosUsingAccountService.
                        objResult += RenderServicePositions(p_objAccountService, reloadServicePositionOnly, promptUser);
                    }
                }
                else // for a new account service object
                {
                    // New account service: the asset type of the linked address service decides
                    // the section.
                    if (p_objAccountService.AccountService.AddressService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.PropertyService))
                    {
                        // For a user-defined service template, quantity fields are loaded fresh by
                        // service options key, not read from the address service.
                        if (p_objAccountService.AccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.UserDefinedServiceTemplate))
                        {
                            // Created by moniker; the as-cast yields null when creation fails or
                            // the type does not match, which the else branch reports.
                            IQuantityFieldCollection objQuantityFields = NewComponent(_QUANTITYFIELDSMoniker, CurrentUser) as IQuantityFieldCollection;
                            if (objQuantityFields != null)
                            {
                                // The service options key must be set before Load, because it
                                // scopes which fields are loaded.
                                objQuantityFields.ServiceOptions = p_objAccountService.AccountService.AddressService.ServiceOptions.ServiceOptionsKey;
                                objResult += objQuantityFields.Load();

                                // Renders only when the load succeeded and returned at least one
                                // field. Zero fields leaves the flag false.
                                if (objResult.IsSuccess && objQuantityFields.Count > 0)
                                {
                                    blnFieldsOrPositionsPresent = true;
                                    objResult += RenderQtySection(objQuantityFields);
                                }
                                // objResult accumulates, so this error is also appended when the
                                // load succeeded but RenderQtySection failed.
                                if (!objResult.IsSuccess)
                                    objResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load Quantity Fields in RenderQtyGarbageServiceFieldsAndPossSections().");
                            }
                            else
                                objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create QuantityFieldCollection object in RenderQtyGarbageServiceFieldsAndPossSections().");
                        }
                        else
                        {
                            // Not a template: uses the quantity fields already held on the address
                            // service.
                            if (p_objAccountService.AccountService.AddressService.AddressQuantityFields.Count > 0)
                            {
                                blnFieldsOrPositionsPresent = true;
                                // The address service itself is passed, so the section is built
                                // from its AddressQuantityFields.
                                objResult += RenderQtySection(p_objAccountService.AccountService.AddressService);
                            }
                        }
                    }
                    else if (p_objAccountService.AccountService.AddressService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Garbage))
                    {
                        // Garbage mirrors the quantity logic: templates load GarbageFields by
                        // service options key, other services use the address service's own
                        // fields.
                        if (p_objAccountService.AccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.UserDefinedServiceTemplate))
                        {
                            // A null result from creation or casting is reported by the matching
                            // else branch.
                            IGarbageFieldCollection objGarbageFields = NewComponent(_GARBAGEFIELDSMoniker, CurrentUser) as IGarbageFieldCollection;
                            if (objGarbageFields != null)
                            {
                                // The scope key is set before Load, as for quantity fields.
                                objGarbageFields.ServiceOptions = p_objAccountService.AccountService.AddressService.ServiceOptions.ServiceOptionsKey;
                                objResult += objGarbageFields.Load();

                                // Only a successful load with rows sets the flag and renders.
                                if (objResult.IsSuccess && objGarbageFields.Count > 0)
                                {
                                    blnFieldsOrPositionsPresent = true;
                                    objResult += RenderGarbageSection(objGarbageFields);
                                }
                                // This also fires when RenderGarbageSection fails after a good
                                // load, because both outcomes share objResult.
                                if (!objResult.IsSuccess)
                                    objResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load GarbageFields in RenderQtyGarbageServiceFieldsAndPossSections().");
                            }
                            else
                                objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create GarbageFieldCollection object in RenderQtyGarbageServiceFieldsAndPossSections().");
                        }
                        else
                        {
                            // Non-template garbage services render from AddressGarbageFields, and
                            // only when that collection is non-empty.
                            if (p_objAccountService.AccountService.AddressService.AddressGarbageFields.Count > 0)
                            {
                                blnFieldsOrPositionsPresent = true;
                                // The address service is passed so its garbage fields feed the
                                // section.
                                objResult += RenderGarbageSection(p_objAccountService.AccountService.AddressService);
                            }
                        }

                    }
                    else if (p_objAccountService.AccountService.AddressService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Water)
                        || p_objAccountService.AccountService.AddressService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Sewer)
                        || p_objAccountService.AccountService.AddressService.ServiceOptions.AssetType.Equals(ServiceDefinitionAssetType.Storm))
                    {
                        // For templates, positions are rendered and the flag is set without any
                        // count check. The account service is passed with key 1 or less, so
                        // RenderServicePositions takes the new-account path, including the
                        // duplicate-position prompt.
                        if (p_objAccountService.AccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.UserDefinedServiceTemplate))
                        {
                            blnFieldsOrPositionsPresent = true;
                            // reloadServicePositionOnly and promptUser are passed through
                            // unchanged.
                            objResult += RenderServicePositions(p_objAccountService, reloadServicePositionOnly, promptUser);
                        }
                        else if (p_objAccountService.AccountService.AddressService.AddressServicePositions.Count > 0)
                        {
                            // Non-template services need at least one address service position;
                            // otherwise the blank page is used.
                            blnFieldsOrPositionsPresent = true;
                            // Passing the IAddressService makes RenderServicePositions call
                            // RenderServicePosUsingAddressService.
                            objResult += RenderServicePositions(p_objAccountService.AccountService.AddressService, reloadServicePositionOnly, promptUser);
                        }
                    }
                }

                // swap in a blank control if fields or service positions are not present
                if (!blnFieldsOrPositionsPresent)
                    objResult += this.SwapView(_QUANTITYGARBAGEFIELDUserControlContainer, this.PagePath + _ACCOUNTSERVICEBLANKPage);
            }

            // Aggregate of field rendering, section rendering and any swap to the blank page.
            return objResult;
        }

        /// <summary>
        /// This function checks for duplicate active account service objects
        /// </summary>
        /// <param name="p_objAccountService">IAccountService</param>
        /// <param name="p_bIsActiveDuplicateServiceFound">return bool flag to specify active duplicate service</param>
        /// <returns>Returns the Result object which gives us the status</returns>
        private Result CheckForDuplicateService(IAccountService p_objAccountService, out bool p_bIsActiveDuplicateServiceFound)
        {
            // Status of the duplicate lookup.
            Result objResult = Result.Success;

            // The out flag is set first, so it is false on every path where no duplicate is
            // confirmed, including component-creation failure.
            p_bIsActiveDuplicateServiceFound = false;

            IAccountServiceCollection objAccountServiceCollection = NewComponent<IAccountServiceCollection>();
            // Stays at NullDefault.IntDefault for user-defined templates and is passed to the
            // query with that value.
            int iAddressServiceKey = NullDefault.IntDefault;

            if (objAccountServiceCollection != null)
            {
                // Only non-template services narrow the lookup by the linked address service key.
                if (!p_objAccountService.AccountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.UserDefinedServiceTemplate))
                    iAddressServiceKey = p_objAccountService.AccountService.AddressService.AddressServiceKey;

                // Fills the collection with active services that match the account key, service
                // options key and address service key.
                objResult += objAccountServiceCollection.GetActiveDuplicateServices(p_objAccountService.AccountService.Account.AccountKey,
                    p_objAccountService.AccountService.ServiceOptions.ServiceOptionsKey, iAddressServiceKey);

                // A duplicate is flagged only when the query succeeded and the count exceeds
                // NullDefault.IntDefault.
                if (objResult.IsSuccess && objAccountServiceCollection.Count > NullDefault.IntDefault)
                    p_bIsActiveDuplicateServiceFound = true;

                // A failed query leaves the flag false and adds an error result.
                if (!objResult.IsSuccess)
                    objResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load AccountService object in CheckForDuplicateService().");
            }
            else
                objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object AccountService in CheckForDuplicateService().");

            // The caller must read both the Result and the out flag; the flag alone does not tell
            // a failed query from "no duplicates".
            return objResult;
        }

        /// <summary>
        /// Populates the AccountService Decimal properties and Service Options from the AddressService
        /// </summary>
        /// <param name="p_objAccountService">IAccountService</param>
        /// <param name="bIsServiceDataDiffer">set to true when the service data of the address service had to be updated</param>
        /// <returns>Returns the Result object which gives us the status</returns>
        private Result PopulateAndValidateServiceOptions(IAccountService p_objAccountService, ref bool bIsServiceDataDiffer)
        {
            // Status of the copy operations.
            Result objResult = Result.Success;

            // Existing account service: its own class codes and percentages are authoritative and
            // are pushed down to its AddressService.
            if (p_objAccountService.AccountServiceKey > 1)
            {
                // Codes are compared after Trim, so "R1 " and "R1" count as equal. Percentages use
                // exact Equals, so 50.0 and 50.0001 differ and trigger a copy.
                if (!(p_objAccountService.ServiceClass1.Code.Trim().Equals(p_objAccountService.AddressService.ServiceClass1.Code.Trim()) &&
                    p_objAccountService.ServiceClass2.Code.Trim().Equals(p_objAccountService.AddressService.ServiceClass2.Code.Trim()) &&
                    p_objAccountService.ConsumptionPercentage.Equals(p_objAccountService.AddressService.ConsumptionPercentage) && p_objAccountService.ImperviousPercentage.Equals(p_objAccountService.AddressService.ImperviousPercentage)))
                {
                    // The ref flag is only ever set to true, never reset. The caller must
                    // initialize it, and it stays true across calls once set.
                    bIsServiceDataDiffer = true;
                    // CopyFrom results are added so a failed copy shows in the returned Result.
                    objResult += p_objAccountService.AddressService.ServiceClass1.CopyFrom(p_objAccountService.ServiceClass1);
                    objResult += p_objAccountService.AddressService.ServiceClass2.CopyFrom(p_objAccountService.ServiceClass2);
                    // Percentages are plain assignments and cannot fail.
                    p_objAccountService.AddressService.ConsumptionPercentage = p_objAccountService.ConsumptionPercentage;
                    p_objAccountService.AddressService.ImperviousPercentage = p_objAccountService.ImperviousPercentage;
                }
            }
            else
            {
                // New account service: values come from the address service component stored in
                // CompList under _ADDRESSSERVICE.
                IAddressService objAddressService = CompList.GetByID(_ADDRESSSERVICE) as IAddressService;
                if (objAddressService != null)
                {
                    // The account service takes its percentages, service options key and both
                    // service classes from that component.
                    p_objAccountService.ConsumptionPercentage = objAddressService.ConsumptionPercentage;
                    p_objAccountService.ImperviousPercentage = objAddressService.ImperviousPercentage;
                    p_objAccountService.ServiceOptions.ServiceOptionsKey = objAddressService.ServiceOptions.ServiceOptionsKey;
                    // Class copies are added to objResult, and the comparison below runs only if
                    // they succeeded.
                    objResult += p_objAccountService.ServiceClass1.CopyFrom(objAddressService.ServiceClass1);
                    objResult += p_objAccountService.ServiceClass2.CopyFrom(objAddressService.ServiceClass2);

                    // Skips syncing the linked AddressService when copying into the account
                    // service failed.
                    if (objResult.IsSuccess)
                    {
                        // Compares the CompList address service with the account service's own
                        // AddressService using the same trimmed-code and exact-percentage rules as
                        // above.
                        if (!(objAddressService.ServiceClass1.Code.Trim().Equals(p_objAccountService.AddressService.ServiceClass1.Code.Trim()) &&
                            objAddressService.ServiceClass2.Code.Trim().Equals(p_objAccountService.AddressService.ServiceClass2.Code.Trim()) &&
                            objAddressService.ConsumptionPercentage.Equals(p_objAccountService.AddressService.ConsumptionPercentage) && objAddressService.ImperviousPercentage.Equals(p_objAccountService.AddressService.ImperviousPercentage)))
                        {
                            // When they differ, the linked AddressService is overwritten so both
                            // objects hold the same values afterwards.
                            bIsServiceDataDiffer = true;
                            objResult += p_objAccountService.AddressService.ServiceClass1.CopyFrom(objAddressService.ServiceClass1);
                            objResult += p_objAccountService.AddressService.ServiceClass2.CopyFrom(objAddressService.ServiceClass2);
                            p_objAccountService.AddressService.ConsumptionPercentage = objAddressService.ConsumptionPercentage;
                            p_objAccountService.AddressService.ImperviousPercentage = objAddressService.ImperviousPercentage;
                        }
                    }
                }
                else
                    objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AddressService in CompList in PopulateAndValidateServiceOptions().");
            }

            // The caller learns whether anything changed only through bIsServiceDataDiffer.
            return objResult;
        }

        /// <summary>
        /// Method to remove address service positions of the account service from the comp list and only render the
        /// account service positions of the account service.
        /// </summary>
        /// <returns>Returns the Result object which gives us the status</returns>
        private Result RemoveAddressServicePositionsFromCompList()
        {
            // No step in this method changes this value.
            Result objResult = Result.Success;

            // The account service in CompList decides which position entries are removed.
            IAccountService accountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
            if (accountService != null)
            {
                // Removal runs only when CompList holds more than two entries; with two or fewer,
                // nothing is removed.
                if (CompList.Count > 2)
                {
                    // Templates have no address positions to enumerate, so the matching entries
                    // are found by scanning CompList keys.
                    if (accountService.ServiceOptions.ServiceDefinition.ServiceCategory.Equals(ServiceDefinitionCategory.UserDefinedServiceTemplate))
                    {
                        // IDs are collected first and removed in a second loop, so CompList is not
                        // modified while it is being enumerated.
                        List<string> lstComponentID = new List<string>();
                        foreach (DictionaryEntry objEntry in CompList)
                        {
                            // A substring match: any key containing "AccountServicePosition"
                            // qualifies.
                            if (Converter.CastToString(objEntry.Key).Contains("AccountServicePosition"))
                            {
                                // Keeps the suffix from GetControlIDSuffix, which is recombined
                                // with the "AccountServicePosition_" prefix for removal.
                                lstComponentID.Add(GetControlIDSuffix(Converter.CastToString(objEntry.Key)));
                            }
                        }

                        // loop through the positions for removing them from complist

                        for (int i = 0; i < lstComponentID.Count; i++)
                        {
                            // Rebuilds the full component ID from the saved suffix.
                            CompList.RemoveByID("AccountServicePosition_" + lstComponentID[i]);
                        }
                    }
                    else
                    {
                        // loop through the positions and remove from comp list.
                        foreach (IAddressServicePosition objAddressServicePosition in accountService.AddressService.AddressServicePositions)
                        {
                            // Builds the ID the same way entries are added when rendering: prefix,
                            // address key, then position, with no separator. For example, address
                            // key 12 and position 3 give "AccountServicePosition_123".
                            CompList.RemoveByID("AccountServicePosition_" + Converter.CastToString(objAddressServicePosition.Address.AddressKey) + Converter.CastToString(objAddressServicePosition.Position));
                        }
                    }
                }

                if (!objResult.IsSuccess)
                    objResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to perform operation in OnClickLoadOrEditServiceDefinition().");
            }
            else
                objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null object AccountService in Complist in OnClickLoadOrEditServiceDefinition().");

            // With a valid account service, the returned status here is Result.Success.
            return objResult;
        }

        /// <summary>
        /// Method to get the max position for Account Address and Service
        /// </summary>
        /// <returns>The maximum position</returns>
        private int GetMaxPosition()
        {
            // Returned unchanged when the account service or asset location component cannot be
            // obtained and nothing is cached.
            int maxPosition = NullDefault.IntDefault;
            // The highest position is cached in page state under m_MaxPosition, so repeated calls
            // avoid a query.
            object objMaxPosition = GetStateValue(m_MaxPosition);
            // A cached value that converts to 0 triggers a new query. Because "no data" stores 0,
            // such addresses are queried again on every call.
            if (Converter.CastToInt(objMaxPosition) == 0)
            {
                // The query uses the account's address and the service's asset type.
                IAccountService accountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
                if (accountService != null)
                {
                    IAssetLocation objAssetLocation = NewComponent<IAssetLocation>();
                    if (objAssetLocation != null)
                    {
                        // The address key and asset type are set on the asset location before the
                        // query, which reads them.
                        objAssetLocation.Address.AddressKey = accountService.Account.Address.AddressKey;
                        // The asset type enum is stored as its integer value.
                        objAssetLocation.AssetType.AssetType = Converter.CastToInt(accountService.ServiceOptions.AssetType);
                        Result objResult = Result.Success;
                        objResult += objAssetLocation.GetMaxPosition();
                        // No data means no asset is placed at the address, which is treated as
                        // maximum position 0.
                        if (objResult.IsNoDataFound)
                            maxPosition = 0;
                        else
                            maxPosition = objAssetLocation.Position;
                        // Cached for later calls; a 0 is stored too, but it does not prevent the
                        // next query.
                        SaveStateValue(m_MaxPosition, maxPosition);
                    }
                }
            }
            else
                maxPosition = Converter.CastToInt(objMaxPosition);
            // Either the freshly queried value or the cached one.
            return maxPosition;
        }

        /// <summary>
        /// Renders the Service Positions
        /// </summary>
        /// <param name="p_objAccountAddressService">IAddressService or IAccountService</param>
        /// <returns>Returns the Result object which gives us the status</returns>
        private Result RenderServicePositions(object p_objAccountAddressService, bool reloadServicePositionOnly, bool promptUser)
        {
            // this section is called by both the address and account service so we need to cast the objAccountAddressService
            // to a Service object.

            Result objResult = Result.Success;
            // used for Addresss
            if (p_objAccountAddressService is IAddressService)
            {
                // Address services always use the address-based renderer; promptUser is not used
                // on this path.
                objResult += RenderServicePosUsingAddressService(p_objAccountAddressService as IAddressService, reloadServicePositionOnly);
            }
            // used for Account
            else if (p_objAccountAddressService is IAccountService)
            {
                // For updating existing Account
                if ((p_objAccountAddressService as IAccountService).AccountServiceKey > 1)
                {
                    // Existing account services render from their stored AccountServicePositions.
                    objResult += RenderServicePosUsingAccountService(p_objAccountAddressService as IAccountService, reloadServicePositionOnly);
                }
                // For New Account
                else
                {
                    // Look to see if the address allows duplicate services with same position then prompt the user
                    if (promptUser && (p_objAccountAddressService as IAccountService).Account.Address.AllowDuplicateServices && GetMaxPosition() > 1)
                    {
                        // Message text is loaded from local strings under
                        // m_ALLOWDUPLICATEPOSITIONATADDRESS.
                        string sMessage = NullDefault.StringDefault;
                        // The prompt appears only when the caller asks for it, the address allows
                        // duplicate services, and more than one position exists. Maximum position
                        // 3 prompts; maximum position 1 renders directly.
                        objResult += Strings.LoadLocalString(ref sMessage, this, m_ALLOWDUPLICATEPOSITIONATADDRESS);
                        // Yes is the default button. OnContinueRenderDuplicate handles the answer,
                        // and this method returns without rendering.
                        objResult += OpenMessageBox(sMessage, CmdShowMessageBox.MessageBoxType.YesNo, OnContinueRenderDuplicate, CmdShowMessageBox.MessageBoxButton.Yes);
                        // rendering continues once the user has answered
                        return objResult;
                    }

                    // New account without a prompt: positions come from the account-based
                    // renderer.
                    objResult += RenderServicePositionsForAccountBasedService(p_objAccountAddressService as IAccountService, reloadServicePositionOnly);
                }
            }

            // The caller receives only the swap or render status; the message-box answer arrives
            // later through the callback.
            return objResult;
        }

        /// <summary>
        /// Renders the Service Positions using the account service passed.
        /// </summary>
        /// <param name="p_objAccountService">IAccountService</param>
        /// <returns>Returns the Result object which gives us the status</returns>
        private Result RenderServicePosUsingAccountService(IAccountService p_objAccountService, bool reloadServicePositionOnly)
        {
            // Status of swap, lookup and grid build.
            Result objResult = Result.Success;

            // The page holding the group area must be swapped in before FindControl below can find
            // it.
            objResult += this.SwapView(_QUANTITYGARBAGEFIELDUserControlContainer, this.PagePath + _ACCOUNTQTYGARBAGESERVICEPOSFIELDSPage);
            // A failed swap adds an error and skips all rendering.
            if (!objResult.IsSuccess)
                objResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to perform swap operation in RenderServicePosUsingAccountService().");

            // Nothing is built unless the swap succeeded.
            if (objResult.IsSuccess)
            {
                // The group area is looked up by ID; the else branch reports it missing.
                GroupArea gaGarbageQuantityField = this.FindControl(_QTYGARBAGESERVICEPOSFIELDGroupArea) as GroupArea;
                if (gaGarbageQuantityField != null)
                {
                    // Clearing first keeps a re-render from adding a second set of controls.
                    gaGarbageQuantityField.Controls.Clear();
                    gaGarbageQuantityField.IndentAutoLayout = true;
                    // DynamicGUI builds the generated controls into this group area.
                    DynamicGUI dgui = new DynamicGUI(gaGarbageQuantityField);
                    dgui.SetToDefaultParent();

                    // local variables
                    ArrayList objStartMeterReadings = new ArrayList();
                    // Each list holds a reading date followed by a reading value for the current
                    // position.
                    ArrayList objStopMeterReadings = new ArrayList();

                    // Row serial numbers start at 1 and count only positions that were added.
                    int iServiceSerial = 1;

                    // Collects one row per position and is handed to the grid renderer after the
                    // loop.
                    DataTable dtTable = new DataTable();

                    // Reload mode rebuilds the rows from the account service key with
                    // ReloadServicePositions and returns early. CompList is not refilled and the
                    // grid call below is skipped.
                    if (reloadServicePositionOnly)
                    {
                        objResult += ReloadServicePositions(dgui, dtTable, p_objAccountService.AccountServiceKey, false);
                        return objResult;
                    }

                    // One grid row and one CompList entry per stored position.
                    foreach (IAccountServicePosition objAccountServicePosition in p_objAccountService.AccountServicePositions)
                    {
                        // Clearing matters when the else branch adds to a list; the out calls
                        // assign a new list.
                        objStartMeterReadings.Clear();
                        objStopMeterReadings.Clear();

                        // get the meter reading details for the start position
                        if (objAccountServicePosition.MoveInReading > 1)
                            objResult += GetMeterReadingDetails(objAccountServicePosition.MoveInReading, p_objAccountService.ServiceOptions.AssetType, out objStartMeterReadings);
                        else
                        {
                            // No move-in reading (key 1 or less): the default date and -1 as the
                            // reading stand in for "no reading".
                            objStartMeterReadings.Add(NullDefault.DateTimeDefault);
                            objStartMeterReadings.Add(-1);
                        }

                        // get the meter reading details for the stop position
                        if (objAccountServicePosition.MoveOutReading > 1)
                            objResult += GetMeterReadingDetails(objAccountServicePosition.MoveOutReading, p_objAccountService.ServiceOptions.AssetType, out objStopMeterReadings);
                        else
                        {
                            // Same placeholder pair for a missing move-out reading.
                            objStopMeterReadings.Add(NullDefault.DateTimeDefault);
                            objStopMeterReadings.Add(-1);
                        }

                        // A separate component receives a copy, so the object kept in CompList is
                        // distinct from the one in AccountServicePositions.
                        IAccountServicePosition objTempAccountServicePosition = NewComponent(_ACCOUNTSERVICEPOSITIONMoniker, CurrentUser) as IAccountServicePosition;
                        if (objTempAccountServicePosition != null)
                        {
                            // Only a successful copy is registered and turned into a row.
                            objResult += objTempAccountServicePosition.CopyFrom(objAccountServicePosition);

                            if (objResult.IsSuccess)
                            {
                                // Key format is prefix, address key and position with no
                                // separator. RemoveAddressServicePositionsFromCompList builds the
                                // same format.
                                CompList.Add(objTempAccountServicePosition, "AccountServicePosition_" + Converter.CastToString(objAccountServicePosition.Address.AddressKey) + Converter.CastToString(objAccountServicePosition.Position));

                                // Adds one row with the position's address, type, subtractive
                                // flag, percentage, dates, both meter reading lists and the serial
                                // number.
                                objResult += BuildAccountServicePositionDataTable(ref dtTable,
                                    objAccountServicePosition.AccountServicePositionKey,
                                    objAccountServicePosition.Address,
                                    objAccountServicePosition.Position,
                                    objAccountServicePosition.AssetType,
                                    objAccountServicePosition.IsSubtractive,
                                    objAccountServicePosition.ConsumptionPercentage,
                                    objAccountServicePosition.StartDateTime,
                                    objAccountServicePosition.StopDateTime,
                                    objStartMeterReadings, objStopMeterReadings, iServiceSerial);
                                // Incremented only after a row was added.
                                iServiceSerial++;
                            }
                        }
                        else
                            objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object AccountServicePosition in RenderServicePosUsingAccountService().");

                        // The loop stops at the first failure, but the rows built so far are still
                        // rendered below.
                        if (!objResult.IsSuccess)
                            break;
                    }
                    // Runs after the loop even when it broke early.
                    objResult += RenderServicePositionSectionsInGrid(dgui, dtTable, false);
                }
                else
                    objResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "Null Control gaGarbageQuantityField in RenderServicePosUsingAccountService().");
            }

            // Includes any meter-reading, copy or row-building errors.
            return objResult;
        }

        /// <summary>
        /// Method to get the meter reading details on a given reading reading date and time for a given position
        /// </summary>
        /// <param name="p_iAddressKey">AddressKey</param>
        /// <param name="p_iPosition">Position</param>
        /// <param name="p_dtToDateTime">DateTime</param>
        /// <param name="p_dtReadingDateTime">DateTime</param>
        /// <param name="p_eAssetType">ServiceDefinitionAssetType</param>
        /// <param name="p_iReadingKey">ReadingKey</param>
        /// <param name="p_dReading">Reading</param>
        /// <returns>Result object</returns>
        private Result GetMeterReadingDetailsOnGivenReadingDateTime(int p_iAddressKey, int p_iPosition, DateTime p_dtToDateTime, DateTime p_dtReadingDateTime, ServiceDefinitionAssetType p_eAssetType, out int p_iReadingKey, out double p_dReading)
        {
            // Asset types other than water, sewer and storm fall through every branch and return
            // success with the default outputs.
            Result objResult = Result.Success;
            // Filled by GetAssetOnDateSpecified and used to narrow the reading lookup.
            int iAssetKey = NullDefault.IntDefault;
            // Stays at NullDefault.IntDefault when no reading is found.
            p_iReadingKey = NullDefault.IntDefault;
            // -1 tells the caller that no reading was found.
            p_dReading = -1;

            // The three branches have the same shape but use each asset namespace's own collection
            // and reading types.
            if (p_eAssetType.Equals(ServiceDefinitionAssetType.Water))
            {
                // Created by full type name; a null result is reported as a component error.
                Welririx.AssetManagement.Water.IMeterReadingCollection objMeterReadingCollection = NewComponent("Welririx.AssetManagement.Water.MeterReadingCollection", CurrentUser) as Welririx.AssetManagement.Water.IMeterReadingCollection;
                if (objMeterReadingCollection != null)
                {
                    // Finds which asset occupied the address and position at p_dtToDateTime; that
                    // asset key narrows the reading search.
                    objResult += GetAssetOnDateSpecified(p_dtToDateTime, p_iAddressKey, p_iPosition, p_eAssetType, out iAssetKey);

                    if (objResult.IsSuccess)
                    {
                        // The search window runs from one minute before the reading time to the
                        // reading time. A reading at 10:30 is searched between 10:29 and 10:30.
                        // Only the water call passes the extra false argument.
                        objResult += objMeterReadingCollection.GetLatestMeterReading(p_iAddressKey, p_iPosition, iAssetKey, p_dtReadingDateTime.AddMinutes(-1), p_dtReadingDateTime, false);
                        if (objResult.IsSuccess && objMeterReadingCollection.Count > 0)
                        {
                            // The first collection element is taken as the reading.
                            Welririx.AssetManagement.Water.IMeterReading objMeterReading = objMeterReadingCollection[0] as Welririx.AssetManagement.Water.IMeterReading;
                            p_iReadingKey = objMeterReading.ReadingKey;
                            p_dReading = objMeterReading.Reading;
                        }
                    }
                }
                else
                    objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object Water.MeterReadingCollection in GetMeterReadingDetailsOnGivenReadingDateTime().");
            }
            else if (p_eAssetType.Equals(ServiceDefinitionAssetType.Sewer))
            {
                // Sewer variant of the same steps.
                Welririx.AssetManagement.Sewer.IMeterReadingCollection objMeterReadingCollection = NewComponent("Welririx.AssetManagement.Sewer.MeterReadingCollection", CurrentUser) as Welririx.AssetManagement.Sewer.IMeterReadingCollection;
                if (objMeterReadingCollection != null)
                {
                    // The asset on the given date is resolved before the reading search.
                    objResult += GetAssetOnDateSpecified(p_dtToDateTime, p_iAddressKey, p_iPosition, p_eAssetType, out iAssetKey);

                    if (objResult.IsSuccess)
                    {
                        // Same one-minute window as water.
                        objResult += objMeterReadingCollection.GetLatestMeterReading(p_iAddressKey, p_iPosition, iAssetKey, p_dtReadingDateTime.AddMinutes(-1), p_dtReadingDateTime);
                        if (objResult.IsSuccess && objMeterReadingCollection.Count > 0)
                        {
                            Welririx.AssetManagement.Sewer.IMeterReading objMeterReading = objMeterReadingCollection[0] as Welririx.AssetManagement.Sewer.IMeterReading;
                            // The outputs stay at their defaults if the element is not a sewer
                            // meter reading.
                            if (objMeterReading != null)
                            {
                                p_iReadingKey = objMeterReading.ReadingKey;
                                p_dReading = objMeterReading.Reading;
                            }
                        }
                    }
                }
                else
                    objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object Sewer.MeterReadingCollection in GetMeterReadingDetailsOnGivenReadingDateTime().");
            }
            else if (p_eAssetType.Equals(ServiceDefinitionAssetType.Storm))
            {
                // Storm variant of the same steps.
                Welririx.AssetManagement.Storm.IMeterReadingCollection objMeterReadingCollection = NewComponent("Welririx.AssetManagement.Storm.MeterReadingCollection", CurrentUser) as Welririx.AssetManagement.Storm.IMeterReadingCollection;
                if (objMeterReadingCollection != null)
                {
                    // The asset on the given date is resolved before the reading search.
                    objResult += GetAssetOnDateSpecified(p_dtToDateTime, p_iAddressKey, p_iPosition, p_eAssetType, out iAssetKey);

                    if (objResult.IsSuccess)
                    {
                        // Same one-minute window as sewer.
                        objResult += objMeterReadingCollection.GetLatestMeterReading(p_iAddressKey, p_iPosition, iAssetKey, p_dtReadingDateTime.AddMinutes(-1), p_dtReadingDateTime);
                        if (objResult.IsSuccess && objMeterReadingCollection.Count > 0)
                        {
                            Welririx.AssetManagement.Storm.IMeterReading objMeterReading = objMeterReadingCollection[0] as Welririx.AssetManagement.Storm.IMeterReading;
                            // The outputs stay at their defaults if the element is not a storm
                            // meter reading.
                            if (objMeterReading != null)
                            {
                                p_iReadingKey = objMeterReading.ReadingKey;
                                p_dReading = objMeterReading.Reading;
                            }
                        }
                    }
                }
                else
                    objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object Storm.MeterReadingCollection in GetMeterReadingDetailsOnGivenReadingDateTime().");
            }
            // Success with defaults can mean either that no reading or no asset type match was
            // found.
            return objResult;
        }


        /// <summary>
        /// Method to get the date and time when a AssetType was on Address/Position
        /// </summary>
        /// <param name="p_dtToDateTime">DateTime</param>
        /// <param name="p_iAddressKey">int</param>
        /// <param name="p_iPosition">int</param>
        /// <param name="p_eAssetType">ServiceDefinitionAssetType</param>
        /// <param name="p_iAssetKey">int</param>
        /// <returns>Result object</returns>
        private Result GetAssetOnDateSpecified(DateTime p_dtToDateTime, int p_iAddressKey, int p_iPosition, ServiceDefinitionAssetType p_eAssetType, out int p_iAssetKey)
        {
            // Status of the location history query.
            Result objResult = Result.Success;
            // Stays at NullDefault.IntDefault when no history row matches; callers then search
            // readings with that key.
            p_iAssetKey = NullDefault.IntDefault;

            // Created by moniker; a null result is reported below.
            ILocationHistoryCollection objLocationHistoryCollection = NewComponent(_LOCATIONHISTORYCOLLECTIONMoniker, CurrentUser) as ILocationHistoryCollection;
            if (objLocationHistoryCollection != null)
            {
                // Queries which asset sat at the address and position on the given date. The asset
                // type is passed as its integer value.
                objResult += objLocationHistoryCollection.GetAssetOnThisDate(p_dtToDateTime, p_iAddressKey, p_iPosition, Converter.CastToInt(p_eAssetType));
                // Only the first matching history row is used.
                if (objResult.IsSuccess && objLocationHistoryCollection.Count > 0)
                {
                    ILocationHistory objLocationHistory = objLocationHistoryCollection[0] as ILocationHistory;
                    if (objLocationHistory != null)
                    {
                        // The asset key is taken from that row's asset.
                        p_iAssetKey = objLocationHistory.Asset.AssetKey;
                    }
                }
            }
            else
                objResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object LocationHistoryCollection in GetAssetOnDateSpecified().");

            // The caller must check both the Result and whether p_iAssetKey moved off its default.
            return objResult;
        }

        #endregion

    }
}
