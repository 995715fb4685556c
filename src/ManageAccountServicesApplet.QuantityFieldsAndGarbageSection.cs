/*
 * Builds the quantity and garbage sections of the account services screen, and reads the entered
 * quantities back into the business objects. Rendering goes through a DynamicGUI. Each quantity
 * field gets a header group area and a body group area named from its key. Each item then adds a
 * row of bullet-title, edit box and range label inside that body. On postback, the values in the
 * "ebQtyItemAtAddress" edit boxes are copied into account quantity items and compared with the
 * address service's items, and a by-ref flag reports any difference. The garbage section first
 * swaps in its user control, then picks a rendering path by the runtime type of the object passed
 * in.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.UI.Web;
using System.Web.UI.HtmlControls;

namespace Welririx.Billing
{
    /// <summary>
    /// ServiceApplet has functionality to calculate the addresses based on their relationship to the
    /// services that are billed to the account. The service applet has four modes:
    /// Manage Address Services - Here existing addresses connected with the account's services are show
    /// and are the managed. An address can be removed from the 1:n relationship that all the addresses and the services have. 
    /// Addresses can also be added as well.
    /// Add Account Services - In this mode all the services that are given to this account are shown.
    /// A service can be selected and be added to the account as well. When the user selects add select service then the qunatities tab is viewn.
    /// The action * Continue button is disabled in this tab. The user must add the services from the select service tab then only the 
    /// quantities can be viewed and the account can be updated using the action.
    /// Edit Account Services - In this mode services that are attached to the account are shown. Each service can be modified. A new services can be added as well.
    /// When the user selects edit,service to be editted in this mode then the quantities tab is viewn.
    /// The action * Continue button is disabled in this tab. The user must edit the selected service to be editted from the select service tab then only the 
    /// quantities can be viewed and the account can be updated using the action.
    /// View Associated Addresses - Here view only flds and a list of addresses that are attached to the account's services are shown.
    /// An address can be clicked to show more information about the associations that the account's services have with this address. 
    /// 
    /// 
    /// Any addresses that are attached to this account will also be processd when the billables are calculated. 
    /// In other words both the account and the address will be used to calculate the proper billables. 
    /// If the billables are calcualted via a requested based system then the services must be populated to the
    /// billin request so when the system is on call the services can be executed accross many addresses.
    /// 
    /// Additional Garbage and Recycling fields can be added to this tab. Note that this component should only be displayed if the two account type fields
    /// GroupDefinition and ServiceType are used and are sent by the calling applet. If they are then the informaiton in this tab will be stored in the AccountPOSFields
    /// and will be used to override the information in the addresses table.
    /// </summary>
    public partial class ManageAccountServicesApplet : InfoViewerApplet
    {
        #region Methods

        /// <summary>
        /// Renders every quantity field of an account service with its items. Each field is handled
        /// by CreateControlsForQuantityFields first, because the item controls are parented into
        /// the "gaQtyField" group area that call creates. Results are combined with +=, and the
        /// loops stop at the first one that is not IsSuccess.
        /// </summary>
        private Result RenderQtyFieldUsingAccountService(DynamicGUI p_dgAccountServices, int p_iQtyFieldLength, int p_iQtyFieldCtrlRowPosition, int p_iQtyItemLength, IAccountService p_objAccountService)
        {
            Result lobjResult = Result.Success;

            foreach (IAccountQuantityField lobjAccountQuantityField in p_objAccountService.AccountQuantityFields)
            {
                // Column and item row are reset for each field, so every field lays out its items
                // from the same starting row inside its own body group area.
                int liQtyFieldCtrlColPosition = 1;
                int liQtyItemCtrlRowPosition = NullDefault.IntDefault;

                // The field header always uses the same row, p_iQtyFieldCtrlRowPosition. Fields
                // are told apart by their own group areas, not by their rows.
                lobjResult += CreateControlsForQuantityFields(p_dgAccountServices, p_iQtyFieldLength, p_iQtyFieldCtrlRowPosition,
                                                              Converter.CastToString(lobjAccountQuantityField.QuantityField.QuantityFieldKey),
                                                              lobjAccountQuantityField.QuantityField.Title,
                                                              lobjAccountQuantityField.QuantityField.Description,
                                                              ref liQtyFieldCtrlColPosition);
                // Items are rendered only when the field's group areas were added, since
                // CreateControlsForQuantityItems sets its parent to "gaQtyField" plus the field
                // key.
                if (lobjResult.IsSuccess)
                {
                    foreach (IAccountQuantityItem lobjAccountQuantityItem in lobjAccountQuantityField.AccountQuantityItems)
                    {
                        // The row is passed by ref and CreateControlsForQuantityItems moves it
                        // down one after each successful item, so items stack vertically.
                        lobjResult += CreateControlsForQuantityItems(p_dgAccountServices, p_iQtyItemLength,
                                                                     Converter.CastToString(lobjAccountQuantityField.QuantityField.QuantityFieldKey),
                                                                     Converter.CastToString(lobjAccountQuantityItem.QuantityItem.QuantityItemKey),
                                                                     lobjAccountQuantityItem.QuantityItem.MaximumQuantity,
                                                                     lobjAccountQuantityItem.QuantityItem.MinumumQuantity,
                                                                     lobjAccountQuantityItem.QuantityItem.Title,
                                                                     lobjAccountQuantityItem.QuantityItem.Description,
                                                                     lobjAccountQuantityItem.QuantityAtAddress,
                                                                     ref liQtyItemCtrlRowPosition);
                        // This inner break only leaves the item loop, so the same check is
                        // repeated after it to leave the field loop too.
                        if (!lobjResult.IsSuccess)
                            break;

                    }
                }

                if (!lobjResult.IsSuccess)
                    break;

            }


            return lobjResult;
        }

        /// <summary>
        /// Adds one quantity item row inside its field's body group area: a bulleted title in
        /// column 2, an edit box for the quantity in column 3 and a red min-max label in column 4.
        /// On success the caller's row is moved down one, so the next item lands on the following
        /// row.
        /// </summary>
        private Result CreateControlsForQuantityItems(DynamicGUI p_dgAccountServices,
                                                      int p_iQtyItemLength,
                                                      string p_sQtyFieldKey,
                                                      string p_sQtyItemKey,
                                                      int p_iMaxQty,
                                                      int p_iMinQty,
                                                      string p_sTitle,
                                                      string p_sDesc,
                                                      int p_iQtyAtAddress,
                                                      ref int p_iQtyItemCtrlRowPosition)
        {

            Result lobjResult = Result.Success;
            // The column is bumped after each control, so the controls in this row use columns 2,
            // 3 and 4 in that order.
            int liQtyItemCtrlColPosition = 2;

            // The template width is the item length times 9. For example, a p_iQtyItemLength of 20
            // gives 180.
            lobjResult += p_dgAccountServices.AddTextTemplate("ttQtyItem" + p_sQtyItemKey, "{img:Billing\\Account\\ServiceApplet\\Bullet2.gif} {0}"
                                                      , (p_iQtyItemLength * 9), false, liQtyItemCtrlColPosition, p_iQtyItemCtrlRowPosition);
            if (lobjResult.IsSuccess)
            {
                // The label is placed inside the text template so the template's {0} slot shows
                // the item title next to the bullet image.
                p_dgAccountServices.SetParent("ttQtyItem" + p_sQtyItemKey);
                lobjResult += p_dgAccountServices.AddLabel("lblQtyItem" + p_sQtyItemKey, p_sTitle,
                                                           NullDefault.StringDefault, false,
                                                           DynamicGUI.ControlAlignment.AlignLeftDefault, false,
                                                           NullDefault.IntDefault, p_sTitle, true);
            }

            // The parent goes back to the field body created by CreateControlsForQuantityFields.
            // Without this the edit box would be nested inside the text template.
            p_dgAccountServices.SetParent("gaQtyField" + p_sQtyFieldKey);
            liQtyItemCtrlColPosition++;

            // A maximum of 0 is treated as no upper bound, and 9999 is passed to the edit box
            // instead. For example, max 0 becomes "9999" and max 12 stays "12".
            string lsMaxQty = Converter.CastToString(p_iMaxQty) == "0" ? "9999" : Converter.CastToString(p_iMaxQty);
            string lsMinQty = Converter.CastToString(p_iMinQty);

            if (lobjResult.IsSuccess)
            {
                // The edit box ID "ebQtyItemAtAddress" plus the item key is the name
                // PopulateAndValidateAccountQtyFieldsAndItems later uses to read the entered
                // quantity back. Changing one prefix without the other stops the values from being
                // read.
                lobjResult += p_dgAccountServices.AddEditBox("ebQtyItemAtAddress" + p_sQtyItemKey, Converter.CastToString(p_iQtyAtAddress),
                                           false, DynamicGUI.TextCase.Default, string.Empty, string.Empty,
                                           Welririx.UI.Web.Controls.EditBox.TextFormats.None, true, true, 50, lsMaxQty, lsMinQty,
                                           NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault,
                                           p_sTitle + "-" + p_sDesc, 1, false, 0, liQtyItemCtrlColPosition, p_iQtyItemCtrlRowPosition);
            }

            string lsMaxQty1 = string.Empty;

            if (lobjResult.IsSuccess)
            {
                liQtyItemCtrlColPosition++;

                // The visible range shows "?" rather than the 9999 used for the edit box limit
                // when the maximum is 0.
                if (p_iMaxQty == 0)
                {
                    lsMaxQty1 = "?";
                }
                else
                {
                    lsMaxQty1 = Converter.CastToString(p_iMaxQty);
                }

                p_dgAccountServices.SetParent("gaQtyField" + p_sQtyFieldKey);
                // Builds a red range label. For example, min 1 with max 0 shows "(1-?)", and min 1
                // with max 5 shows "(1-5)".
                lobjResult += p_dgAccountServices.AddLabel("lblQtyItemRange" + p_sQtyItemKey,
                                           "<font color=red>(" + Converter.CastToString(p_iMinQty) + "-" + lsMaxQty1 + ")</font>", true,
                                           NullDefault.StringDefault, NullDefault.StringDefault, true, 50,
                                           liQtyItemCtrlColPosition, p_iQtyItemCtrlRowPosition);
                // The row only moves on a fully successful item, so a failed item does not shift
                // later rows. The caller stops on failure anyway.
                p_iQtyItemCtrlRowPosition = p_iQtyItemCtrlRowPosition + 1;
            }

            return lobjResult;

        }

        /// <summary>
        /// Creates two top-level group areas for one quantity field. The header group area
        /// "gaQtyFieldT" plus the key holds a bullet text template with the title label. The body
        /// group area "gaQtyField" plus the key takes the item rows. On return the parent is left
        /// at the body, so item controls added next go into it.
        /// </summary>
        private Result CreateControlsForQuantityFields(DynamicGUI p_dgAccountServices, int p_iQtyFieldLength, int p_iQtyFieldCtrlRowPosition,
                                             string p_sQtyFieldKey, string p_sTitle, string p_sDesc, ref int p_iQtyFieldCtrlColPosition)
        {
            Result lobjResult = Result.Success;

            GroupArea loQtyFieldTitle = new GroupArea();
            loQtyFieldTitle.ID = "gaQtyFieldT" + p_sQtyFieldKey;
            // The parent is reset to the default so each field's header becomes a sibling at top
            // level rather than a child of the previous field's body, which is still the current
            // parent.
            p_dgAccountServices.SetToDefaultParent();

            lobjResult += p_dgAccountServices.AddGroupArea(loQtyFieldTitle);

            p_dgAccountServices.SetParent("gaQtyFieldT" + p_sQtyFieldKey);
            // The width is the field length times 9. For example, a p_iQtyFieldLength of 30 gives
            // 270.
            lobjResult += p_dgAccountServices.AddTextTemplate("ttQtyField" + p_sQtyFieldKey, "{img:BulletImage.gif}{0}"
                                              , (p_iQtyFieldLength * 9), false, p_iQtyFieldCtrlColPosition, p_iQtyFieldCtrlRowPosition);
            if (lobjResult.IsSuccess)
            {
                p_dgAccountServices.SetParent("ttQtyField" + p_sQtyFieldKey);
                // When the description equals NullDefault.StringDefault, only the title is shown.
                // Otherwise the label reads "Title - Description", for example "Bins - Weekly
                // pickup".
                if (p_sDesc.Equals(NullDefault.StringDefault))
                {
                    lobjResult += p_dgAccountServices.AddLabel("lblQtyField" + p_sQtyFieldKey, p_sTitle,
                                                               NullDefault.StringDefault, false,
                                                               DynamicGUI.ControlAlignment.AlignLeftDefault, false,
                                                               NullDefault.IntDefault, p_sTitle, true);
                }
                else
                {
                    lobjResult += p_dgAccountServices.AddLabel("lblQtyField" + p_sQtyFieldKey, p_sTitle + " - " + p_sDesc,
                                                               NullDefault.StringDefault, false,
                                                               DynamicGUI.ControlAlignment.AlignLeftDefault, false,
                                                               NullDefault.IntDefault, p_sTitle + " - " + p_sDesc, true);
                }


            }

            // The column is moved on for the caller through the ref parameter. The callers in this
            // file reset it to 1 for every field.
            p_iQtyFieldCtrlColPosition++;

            GroupArea loQtyField = new GroupArea();
            loQtyField.ID = "gaQtyField" + p_sQtyFieldKey;
            // The body uses a tableless, indented auto layout so item rows sit under the header.
            loQtyField.IndentAutoLayout = true;
            loQtyField.LayoutStyle = GroupArea.AutoLayoutStyle.TableLess;
            // The body is also added at the default parent. Without this reset it would be created
            // inside the header's text template, which is the current parent at this point.
            p_dgAccountServices.SetToDefaultParent();

            lobjResult += p_dgAccountServices.AddGroupArea(loQtyField);

            p_dgAccountServices.SetParent("gaQtyField" + p_sQtyFieldKey);

            return lobjResult;

        }

        /// <summary>
        /// Same rendering as RenderQtyFieldUsingAccountService, but driven by the address service's
        /// quantity fields. Each item's edit box is filled from the address item's
        /// QuantityAtAddress, and it stops at the first failed result.
        /// </summary>
        private Result RenderQtyFieldsUsingAddressService(DynamicGUI p_dgAccountServices, int p_iQtyFieldLength, int p_iQtyFieldCtrlRowPosition,
                                                  int p_iQtyItemLength, IAddressService p_objAddressService)
        {

            Result lobjResult = Result.Success;

            foreach (IAddressQuantityField lobjAddressQuantityField in p_objAddressService.AddressQuantityFields)
            {
                int liQtyFieldCtrlColPosition = 1;
                int liQtyItemCtrlRowPosition = NullDefault.IntDefault;

                lobjResult += CreateControlsForQuantityFields(p_dgAccountServices, p_iQtyFieldLength, p_iQtyFieldCtrlRowPosition,
                                                              Converter.CastToString(lobjAddressQuantityField.QuantityField.QuantityFieldKey),
                                                              lobjAddressQuantityField.QuantityField.Title,
                                                              lobjAddressQuantityField.QuantityField.Description,
                                                              ref liQtyFieldCtrlColPosition);
                if (lobjResult.IsSuccess)
                {
                    foreach (IAddressQuantityItem lobjAddressQuantityItem in lobjAddressQuantityField.AddressQuantityItems)
                    {
                        lobjResult += CreateControlsForQuantityItems(p_dgAccountServices, p_iQtyItemLength,
                                                                     Converter.CastToString(lobjAddressQuantityField.QuantityField.QuantityFieldKey),
                                                                     Converter.CastToString(lobjAddressQuantityItem.QuantityItem.QuantityItemKey),
                                                                     lobjAddressQuantityItem.QuantityItem.MaximumQuantity,
                                                                     lobjAddressQuantityItem.QuantityItem.MinumumQuantity,
                                                                     lobjAddressQuantityItem.QuantityItem.Title,
                                                                     lobjAddressQuantityItem.QuantityItem.Description,
                                                                     lobjAddressQuantityItem.QuantityAtAddress,
                                                                     ref liQtyItemCtrlRowPosition);
                        if (!lobjResult.IsSuccess)
                            break;

                    }
                }

                if (!lobjResult.IsSuccess)
                    break;

            }


            return lobjResult;


        }

        /// <summary>
        /// Reads the entered quantities back into the account service and sets
        /// p_bIsServiceDataDiffer when they differ from the address service's values. When
        /// AccountServiceKey is above 1, the account's own quantity fields are updated in place and
        /// then checked by ValidateQtyItemForDifferent. Otherwise the account quantity fields are
        /// cleared and rebuilt from the address service's fields, and the comparison is done
        /// inline. The flag is only ever set to true here, never cleared, so a true value passed in
        /// stays true.
        /// </summary>
        private Result PopulateAndValidateAccountQtyFieldsAndItems(IAccountService p_objAccountService, ref bool p_bIsServiceDataDiffer)
        {
            Result lobjResult = Result.Success;
            int liQtyAtAddress = NullDefault.IntDefault;

            if (p_objAccountService.AccountServiceKey > 1)
            {
                // Maps each quantity item key to the value entered in its edit box. It is filled
                // only for items whose control was found and is handed to
                // ValidateQtyItemForDifferent.
                Dictionary<int, int> llQtyItemNameAtAddressFromUI = new Dictionary<int, int>();

                foreach (IAccountQuantityField lobjAcctQtyField in p_objAccountService.AccountQuantityFields)
                {
                    // The running total restarts from NullDefault.IntDefault for each field, so a
                    // field's QuantityAtAddress only sums its own items.
                    liQtyAtAddress = NullDefault.IntDefault;

                    foreach (IAccountQuantityItem lobjAcctQtyItem in lobjAcctQtyField.AccountQuantityItems)
                    {
                        // Looks up the edit box by the same "ebQtyItemAtAddress" plus item key
                        // name that CreateControlsForQuantityItems gave it.
                        object lobjQtyAtAddress = GetControlValueContaining("ebQtyItemAtAddress" + Converter.CastToString(lobjAcctQtyItem.QuantityItem.QuantityItemKey));

                        // When no value comes back, the item keeps its stored quantity and is left
                        // out of both the field total and the comparison dictionary.
                        if (lobjQtyAtAddress != null)
                        {
                            // Dictionary.Add throws ArgumentException if the same QuantityItemKey
                            // is met twice, for example if one item key appears under two fields
                            // of this service.
                            llQtyItemNameAtAddressFromUI.Add(lobjAcctQtyItem.QuantityItem.QuantityItemKey, Converter.CastToInt(lobjQtyAtAddress));
                            lobjAcctQtyItem.QuantityAtAddress = Converter.CastToInt(lobjQtyAtAddress);
                            liQtyAtAddress += lobjAcctQtyItem.QuantityAtAddress;
                        }


                    }

                    // The field total is the sum of its entered item quantities. For example,
                    // items entered as 2 and 3 add 5 to the starting value.
                    lobjAcctQtyField.QuantityAtAddress = liQtyAtAddress;


                }

                lobjResult += this.ValidateQtyItemForDifferent(p_objAccountService, llQtyItemNameAtAddressFromUI, ref p_bIsServiceDataDiffer);

            }
            else
            {
                // A key of 1 or lower takes this branch: the account's quantity fields are cleared
                // and rebuilt from the address service's fields. The rebuild does not start if the
                // clear fails.
                lobjResult += p_objAccountService.AccountQuantityFields.Clear();

                if (lobjResult.IsSuccess)
                {

                    foreach (IAddressQuantityField lobjAddQtyField in p_objAccountService.AddressService.AddressQuantityFields)
                    {
                        // A new account quantity field component is created for each address
                        // quantity field. A null result is reported as NULLComponent and ends the
                        // loop.
                        IAccountQuantityField lobjAccountQtyField = (IAccountQuantityField)
                            this.NewComponent(_ACCOUNTQUANTITYFIELDMoniker, this.CurrentUser);

                        if (lobjAccountQtyField != null)
                        {
                            // Only the field key is copied from the address field, so the new
                            // account field refers to the same quantity field definition.
                            lobjAccountQtyField.QuantityField.QuantityFieldKey = lobjAddQtyField.QuantityField.QuantityFieldKey;
                            liQtyAtAddress = NullDefault.IntDefault;

                            foreach (IAddressQuantityItem lobjAddQtyItem in lobjAddQtyField.AddressQuantityItems)
                            {
                                IAccountQuantityItem lobjAccountQtyItem = (IAccountQuantityItem)
                                    this.NewComponent(_ACCOUNTQUANTITYITEMMoniker, this.CurrentUser);

                                if (lobjAccountQtyItem != null)
                                {
                                    object lobjQtyAtAddress = GetControlValueContaining("ebQtyItemAtAddress" + Converter.CastToString(lobjAddQtyItem.QuantityItem.QuantityItemKey));
                                    if (lobjQtyAtAddress != null)
                                    {
                                        // When the entered value differs from the address item's
                                        // stored quantity, the flag is raised and the address item
                                        // is overwritten with the UI value. For example, stored 4
                                        // with 6 entered sets the flag and stores 6.
                                        if (!Converter.CastToInt(lobjQtyAtAddress).Equals(lobjAddQtyItem.QuantityAtAddress))
                                        {
                                            p_bIsServiceDataDiffer = true;
                                            lobjAddQtyItem.QuantityAtAddress = Converter.CastToInt(lobjQtyAtAddress);
                                        }

                                        // The key and quantity are copied only when a value was
                                        // read. The new account item is added to the field either
                                        // way.
                                        lobjAccountQtyItem.QuantityItem.QuantityItemKey = lobjAddQtyItem.QuantityItem.QuantityItemKey;
                                        lobjAccountQtyItem.QuantityAtAddress = Converter.CastToInt(lobjQtyAtAddress);
                                        liQtyAtAddress += lobjAccountQtyItem.QuantityAtAddress;
                                    }
                                    lobjResult += lobjAccountQtyField.AccountQuantityItems.Add(lobjAccountQtyItem);

                                }
                                else
                                {
                                    lobjResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                                                             "Unable to create object of AccountQuantityItem in PopulateAndValidateAccountQtyFieldsAndItems().");
                                }

                                if (!lobjResult.IsSuccess)
                                    break;
                            }

                            // The field total is set and the field added only when all of its
                            // items succeeded, so a failed field is never attached to the account
                            // service.
                            if (lobjResult.IsSuccess)
                            {
                                lobjAccountQtyField.QuantityAtAddress = liQtyAtAddress;
                                lobjResult += p_objAccountService.AccountQuantityFields.Add(lobjAccountQtyField);
                            }
                        }
                        else
                        {
                            lobjResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                                                         "Unable to create object of AccountQuantityField in PopulateAndValidateAccountQtyFieldsAndItems().");
                        }

                        if (lobjResult.IsSuccess)
                        {
                            // The address field's total is replaced only while the flag is true.
                            // Because the flag never resets, once any earlier item has differed,
                            // every later field's total is also written back.
                            if (p_bIsServiceDataDiffer)
                            {
                                lobjAddQtyField.QuantityAtAddress = liQtyAtAddress;
                            }

                        }

                        if (!lobjResult.IsSuccess)
                            break;

                    }
                }
            }
            return lobjResult;
        }

        /// <summary>
        /// Compares the entered quantities, keyed by item key, with the address service's items.
        /// Each differing address item is overwritten and the flag is raised. The matched items of
        /// each field are summed, and that sum replaces the field's total while the flag is true.
        /// It adds nothing to its result, so it always returns Result.Success.
        /// </summary>
        private Result ValidateQtyItemForDifferent(IAccountService p_objAccountService, Dictionary<int, int> p_dQtyAtAddressAndKey, ref bool p_bIsServiceDataDiffer)
        {
            Result lobjResult = Result.Success;
            int liQtyAtAddress = NullDefault.IntDefault;

            foreach (IAddressQuantityField lobjAddQtyField in p_objAccountService.AddressService.AddressQuantityFields)
            {
                // The running sum restarts for every address field. Only items that have an
                // entered value are added to it.
                liQtyAtAddress = NullDefault.IntDefault;

                foreach (IAddressQuantityItem lobjAddQtyItem in lobjAddQtyField.AddressQuantityItems)
                {
                    // This is a linear scan over the entered keys. It stops at the first match,
                    // and address items with no entered value are skipped.
                    foreach (int liQtyItemKey in p_dQtyAtAddressAndKey.Keys)
                    {
                        if (liQtyItemKey.Equals(lobjAddQtyItem.QuantityItem.QuantityItemKey))
                        {
                            // When the values are equal, nothing is written. The value is still
                            // counted in the field sum below.
                            if (!lobjAddQtyItem.QuantityAtAddress.Equals(Converter.CastToInt(p_dQtyAtAddressAndKey[liQtyItemKey])))
                            {
                                p_bIsServiceDataDiffer = true;
                                lobjAddQtyItem.QuantityAtAddress = p_dQtyAtAddressAndKey[liQtyItemKey];
                            }
                            liQtyAtAddress += lobjAddQtyItem.QuantityAtAddress;
                            break;
                        }
                    }
                }

                // The flag may have been raised by an earlier field or may have come in already
                // true. Either way, this field's total is rewritten with the sum of its matched
                // items.
                if (p_bIsServiceDataDiffer)
                {
                    lobjAddQtyField.QuantityAtAddress = liQtyAtAddress;
                }
            }


            return lobjResult;
        }

        /// <summary>
        /// Shows the garbage fields panel for whichever object is passed in. The panel's user
        /// control is swapped in first, then its group area is titled and emptied, and a DynamicGUI
        /// is built on it. The object's runtime type then decides which length and render pair is
        /// called. If the object matches none of the three interfaces checked, the panel is left
        /// empty and the result is still success.
        /// </summary>
        private Result RenderGarbageSection(object p_objAccountAddressService)
        {
            Result lobjResult = Result.Success;

            // The group area is looked up only after SwapView succeeds, so it is looked for in the
            // view just loaded into the container.
            lobjResult += this.SwapView(_QUANTITYGARBAGEFIELDUserControlContainer, base.PagePath + _ACCOUNTQTYGARBAGESERVICEPOSFIELDSPage);

            if (lobjResult.IsSuccess)
            {

                GroupArea loQtyGarbageServicePosField = FindControl(_QTYGARBAGESERVICEPOSFIELDGroupArea) as GroupArea;

                if (loQtyGarbageServicePosField != null)
                {
                    int liGarbageFieldLength = NullDefault.IntDefault;
                    int liGarbageItemLength = NullDefault.IntDefault;

                    loQtyGarbageServicePosField.Title = "GARBAGE FIELDS";
                    loQtyGarbageServicePosField.IconUrl = "Billing\\Account\\ServiceApplet\\32x32_GarbageFields.gif";

                    // Existing children are cleared so a re-render does not add controls with IDs
                    // that are already in the group area.
                    loQtyGarbageServicePosField.Controls.Clear();

                    DynamicGUI ldgAccountServices = new DynamicGUI(loQtyGarbageServicePosField);
                    ldgAccountServices.SetToDefaultParent();


                    #region - Account Based Service -

                    // The type checks run in order and only the first match renders. An object
                    // that implements IGarbageFieldCollection is never treated as an address or
                    // account service, even if it also implements those.
                    if (p_objAccountAddressService is IGarbageFieldCollection)
                    {
                        // The widths are worked out over all fields before any control is added,
                        // so every row uses the same widest text length.
                        lobjResult += GetLengthForGarbageFieldForAccountBasedService(p_objAccountAddressService as IGarbageFieldCollection,
                                         ref liGarbageFieldLength, ref liGarbageItemLength);

                        if (lobjResult.IsSuccess)
                        {
                            lobjResult += RenderGarbageFieldsForAccountBasedService(ldgAccountServices, liGarbageFieldLength,
                                             liGarbageItemLength,
                                             p_objAccountAddressService as IGarbageFieldCollection);
                        }
                    }

                    #endregion

                    #region - Address Based Service -

                    else if (p_objAccountAddressService is IAddressService)
                    {
                        // The address service path uses the same two steps: first measure the
                        // lengths, then render with them.
                        lobjResult += GetLengthForGarbageFieldusingAddressService(p_objAccountAddressService as IAddressService,
                                         ref liGarbageFieldLength, ref liGarbageItemLength);

                        if (lobjResult.IsSuccess)
                        {
                            lobjResult += RenderGarbageFieldsUsingAddressService(ldgAccountServices, liGarbageFieldLength, liGarbageItemLength,
                                             p_objAccountAddressService as IAddressService);
                        }
                    }

                    #endregion

                    #region - Account Service -

                    else if (p_objAccountAddressService is IAccountService)
                    {
                        // The account service path also measures first and renders only if
                        // measuring succeeded.
                        lobjResult += GetLengthForGarbageFieldUsingAccountService(p_objAccountAddressService as IAccountService,
                                         ref liGarbageFieldLength, ref liGarbageItemLength);

                        if (lobjResult.IsSuccess)
                        {
                            lobjResult += RenderGarbageFieldUsingAccountService(ldgAccountServices, liGarbageFieldLength, liGarbageItemLength,
                                              p_objAccountAddressService as IAccountService);
                        }
                    }

                    #endregion
                }
                else
                {
                    // Reached when FindControl does not return a GroupArea. The error is added to
                    // the result and nothing is rendered.
                    lobjResult += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error,
                                             "Null Control gaGarbageQuantityServiceFieldPos in RenderGarbageSection().");
                }

            }

            return lobjResult;

        }

        /// <summary>
        /// Widens the two by-ref lengths to fit the longest garbage field heading and the longest
        /// item capacity text. To measure the items it loads each field's item collection, and it
        /// stops at the first load or creation failure.
        /// </summary>
        private Result GetLengthForGarbageFieldForAccountBasedService(IGarbageFieldCollection p_objGarbageFields, ref int p_iGarbageFieldLength, ref int p_iGarbageItemLength)
        {
            Result lobjResult = Result.Success;

            foreach (IGarbageField lobjGarbageField in p_objGarbageFields)
            {
                // The heading is measured as Title plus " - " plus Description. When it beats the
                // current length, 20 is added as padding. For example, "Bin" and "Weekly" give 12,
                // and against a current 10 the new length is 32.
                if (lobjGarbageField.Title.Length + " - ".Length +
                    lobjGarbageField.Description.Length >
                    p_iGarbageFieldLength)
                {
                    p_iGarbageFieldLength = lobjGarbageField.Title.Length +
                                            " - ".Length + lobjGarbageField.Description.Length +
                                            20;
                }

                // A fresh item collection is created and loaded for each field just to measure the
                // capacity text. The loaded items are not kept.
                IGarbageItemCollection lobjGarbageItemCollection = (IGarbageItemCollection)this.NewComponent(
                    _GARBAGEITEMSMoniker, CurrentUser);

                if (lobjGarbageItemCollection != null)
                {
                    lobjGarbageItemCollection.GarbageField = lobjGarbageField.GarbageFieldKey;

                    lobjResult += lobjGarbageItemCollection.Load();

                    if (lobjResult.IsSuccess)
                    {
                        foreach (IGarbageItem lobjGarbageItem in lobjGarbageItemCollection)
                        {
                            // Item text is measured as the capacity, a space and the unit. For
                            // example, capacity 240 with unit "L" gives 3 + 1 + 1 = 5.
                            if (Converter.CastToString(lobjGarbageItem.Capacity).Length + " ".Length +
                                lobjGarbageItem.CapacityUOM.Length >
                                p_iGarbageItemLength)
                            {
                                p_iGarbageItemLength = Converter.CastToString(lobjGarbageItem.Capacity).Length + " ".Length +
                                                       lobjGarbageItem.CapacityUOM.Length;
                            }

                        }

                    }
                    else
                    {
                        // A failed load adds a FAILEDOperation error and stops measuring the
                        // remaining fields.
                        lobjResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load GarbageItems in GetLengthForGarbageFieldForAccountBasedService().");
                        break;

                    }
                }
                else
                {
                    lobjResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create GarbageItemCollection object in GetLengthForGarbageFieldForAccountBasedService().");
                    break;
                }
            }
            return lobjResult;
        }

        /// <summary>
        /// Rebuilds the account service's garbage fields from the given collection while rendering
        /// them. For each field it copies the field into a new account garbage field and renders
        /// its heading. It then adds a bulleted "Contents" line, loads the field's garbage items,
        /// and copies and renders each item. The account field is added to the service only when
        /// all of its steps succeed. The account service comes from CompList by the _ACCOUNTSERVICE
        /// ID, and its existing garbage fields are cleared first, so each render replaces them.
        /// </summary>
        private Result RenderGarbageFieldsForAccountBasedService(DynamicGUI p_dgAccountServices, int p_iGarbageFieldLength,
                                                           int p_iGarbageItemLength,
                                                           IGarbageFieldCollection p_objGarbageFields)
        {
            Result lobjResult = Result.Success;
            // Every field heading is passed this same row value, so headings are told apart by
            // their own group areas, as in the quantity section.
            int liRowPosition = NullDefault.IntDefault;

            IAccountService lobjAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;

            if (lobjAccountService != null)
            {
                // The account's garbage fields are cleared before rebuilding, so calling this
                // again does not duplicate them. If the clear fails, nothing is rendered.
                lobjResult += lobjAccountService.AccountGarbageFields.Clear();

                if (lobjResult.IsSuccess)
                {

                    foreach (IGarbageField lobjGarbageField in p_objGarbageFields)
                    {
                        IAccountGarbageField lobjAccountGarbageField = (IAccountGarbageField)this.NewComponent(
                            _ACCOUNTGARBAGEFIELDMoniker, CurrentUser);

                        if (lobjAccountGarbageField != null)
                        {
                            // These positions are reset for every field. The item row starts from
                            // NullDefault.IntDefault and is moved down once for the contents line
                            // and then by each item.
                            int liGarbageFieldColPosition = 1;
                            int liGarbageItemRowPosition = NullDefault.IntDefault;
                            string lsGarbageFieldKey = Converter.CastToString(lobjGarbageField.GarbageFieldKey);

                            // The garbage field definition is copied into the account field before
                            // any controls are made. A failed copy skips rendering for this field.
                            lobjResult += lobjAccountGarbageField.GarbageField.CopyFrom(lobjGarbageField);

                            if (lobjResult.IsSuccess)
                            {
                                lobjResult += CreateControlsForGarbageFields(p_dgAccountServices, p_iGarbageFieldLength,
                                                                            liRowPosition,
                                                                            lobjGarbageField.Title, lobjGarbageField.Description,
                                                                            ref liGarbageFieldColPosition, lsGarbageFieldKey);
                            }

                            if (lobjResult.IsSuccess)
                            {
                                // The contents line and the item rows share column 2 inside the
                                // field's group area.
                                int liGarbContentsPosition = 2;

                                // The width is ("Contents - ".Length plus the contents length)
                                // times 9. For example, contents "Mixed" give (11 + 5) × 9 = 144.
                                lobjResult += p_dgAccountServices.AddTextTemplate("ttGarbageFieldContent" + lsGarbageFieldKey,
                                                                              "{img:Billing\\Setup\\AddressTemplate\\Bullet2.gif} {0}"
                                                                              , (("Contents - ".Length +
                                                                                  lobjGarbageField.Contents.Length) * 9), false,
                                                                              liGarbContentsPosition, liGarbageItemRowPosition);
                                if (lobjResult.IsSuccess)
                                {
                                    p_dgAccountServices.SetParent("ttGarbageFieldContent" + lsGarbageFieldKey);
                                    // The result of this AddLabel is not added to lobjResult, so
                                    // whether it succeeds does not affect the flow.
                                    p_dgAccountServices.AddLabel("lblGarbageFieldContent" + lsGarbageFieldKey, "Contents - " + lobjGarbageField.Contents,
                                                               NullDefault.StringDefault, false,
                                                               DynamicGUI.ControlAlignment.AlignLeftDefault, false,
                                                               NullDefault.IntDefault, lobjGarbageField.Contents, true);
                                }

                                // The row moves down one so the first garbage item lands below the
                                // contents line.
                                liGarbageItemRowPosition++;
                                // The parent goes back to the "gaGarbageField" group area for this
                                // key, so the items are not nested inside the contents template.
                                p_dgAccountServices.SetParent("gaGarbageField" + lsGarbageFieldKey);
                                // Next Level: Garbage Items

                                IGarbageItemCollection lobjGarbageItemCollection =
                                    (IGarbageItemCollection)this.NewComponent(_GARBAGEITEMSMoniker, CurrentUser);

                                if (lobjGarbageItemCollection != null)
                                {
                                    // The collection is filtered by this field's key before Load,
                                    // so only this field's items are rendered.
                                    lobjGarbageItemCollection.GarbageField =
                                        lobjGarbageField.GarbageFieldKey;

                                    lobjResult += lobjGarbageItemCollection.Load();

                                    if (lobjResult.IsSuccess)
                                    {

                                        foreach (IGarbageItem lobjGarbageItem in lobjGarbageItemCollection)
                                        {
                                            IAccountGarbageItem lobjAccountGarbageItem =
                                                (IAccountGarbageItem)this.NewComponent(
                                                    _ACCOUNTGARBAGEITEMMoniker, CurrentUser);

                                            if (lobjAccountGarbageItem != null)
                                            {
                                                p_dgAccountServices.SetParent("gaGarbageField" +
                                                                              lsGarbageFieldKey);

                                                // The item length is widened to fit the contents
                                                // line. This change lasts for the rest of this call,
                                                // across later items and fields, but does not reach
                                                // the caller. For example, 12 characters of contents
                                                // give 23.
                                                if ("Contents - ".Length +
                                                    lobjGarbageField.Contents.Length >
                                                    p_iGarbageItemLength)
                                                {
                                                    p_iGarbageItemLength = "Contents - ".Length +
                                                                     lobjGarbageField.Contents.Length;
                                                } 

                                                // The item definition is copied into the new account
                                                // item before its controls are made, and both are
                                                // skipped if the copy fails.
                                                lobjResult += lobjAccountGarbageItem.GarbageItem.CopyFrom(
                                                    lobjGarbageItem);

                                                if (lobjResult.IsSuccess)
                                                {
                                                    // The row is passed by ref, so each rendered item
                                                    // can move the next one down.
                                                    lobjResult +=
                                                        CreateControlsForGarbageItems(p_dgAccountServices,
                                                                                      p_iGarbageItemLength,
                                                                                      liGarbContentsPosition, ref liGarbageItemRowPosition,
                                                                                      Converter.CastToString(
                                                                                          lobjGarbageField.
                                                                                              GarbageFieldKey),
                                                                                      Converter.CastToString(
                                                                                          lobjGarbageItem.
                                                                                              GarbageItemKey),
                                                                                      Converter.CastToString(
                                                                                          lobjGarbageItem.Capacity),
                                                                                      lobjGarbageItem.CapacityUOM,
                                                                                      lobjGarbageItem.DefaultQuantity,
                                                                                      lobjGarbageItem.MaximumQuantity,
                                                                                      lobjGarbageItem.MinimumQuantity);
                                                }

                                                if (lobjResult.IsSuccess)
                                                {
                                                    // An account item is attached to its field only
                                                    // after its copy and controls succeeded.
                                                    lobjResult +=
                                                        lobjAccountGarbageField.AccountGarbageItems.Add(
                                                            lobjAccountGarbageItem);
                                                }
                                            }
                                            else
                                            {
                                                lobjResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                                                                         "Unable to create AccountGarbageItemCollection object in RenderGarbageFieldsForAccountBasedService().");
                                                break;

                                            }

                                            if (!lobjResult.IsSuccess)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        lobjResult += new Result(this, AppletResultCodes.FAILEDOperation, ResultSeverity.Error, "Unable to load GarbageItemCollection in RenderGarbageFieldsForAccountBasedService().");
                                        // A failed load adds FAILEDOperation and leaves the field
                                        // loop. The field is not added, and fields already added
                                        // stay on the account service.
                                        break;
                                    }
                                }
                                else
                                {
                                    lobjResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                                                             "Unable to create GarbageItemCollection object in RenderGarbageFieldsForAccountBasedService().");
                                    break;

                                }

                                // The account field is attached only after all its items
                                // succeeded, so a partial field is never added.
                                if (lobjResult.IsSuccess)
                                {
                                    lobjResult += lobjAccountService.AccountGarbageFields.Add(lobjAccountGarbageField);
                                }

                            }

                            if (!lobjResult.IsSuccess)
                            {
                                break;
                            }
                        }
                        else
                        {
                            lobjResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                                                     "Unable to create AccountGarbageFieldCollection object in RenderGarbageFieldsForAccountBasedService().");
                            break;
                        }

                    }
                }
            }
            else
            {
                // If CompList holds no IAccountService under _ACCOUNTSERVICE, nothing is cleared
                // or rendered and an error is returned.
                lobjResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error,
                                         "Null object AccountService in CompList in RenderGarbageFieldsForAccountBasedService().");
            }
            return lobjResult;

        }

        #endregion
    }
}
