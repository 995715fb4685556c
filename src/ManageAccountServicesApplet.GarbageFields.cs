/*
 * Builds and reads back the garbage-field section of the account-services screen in the
 * DynamicGUI. The two GetLength methods scan an account service's or an address service's garbage
 * fields and items for their longest label texts. Lengths of that kind are what the Render methods
 * take: for each field they call CreateControlsForGarbageFields for a heading area and a tabular
 * group area, then add a contents line and one row per item through CreateControlsForGarbageItems.
 * Each item row holds an edit box whose ID is built from the garbage item key alone. The Populate
 * method later finds those edit boxes by the same ID and copies the posted quantities onto the
 * account service and, directly or through ValidateGarbageItemForDifferent, onto its address
 * service, raising a ref flag when any address quantity changed. Where each control lands depends
 * on the DynamicGUI's current parent, so the SetParent calls must stay in the order shown.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
#endregion
namespace Welririx.Billing
{
    public partial class ManageAccountServicesApplet : Welririx.UI.Web.InfoViewerApplet
    {
        /// <summary>
        /// Lays out one block per account garbage field: a heading area, a contents line in column
        /// 2, then one row per item, stopping at the first failed Result. The lengths arrive by
        /// value, so any widening of the item length here lasts only for the rest of this call,
        /// across later fields.
        /// </summary>
        private Result RenderGarbageFieldUsingAccountService(DynamicGUI p_dgAccountServices, Int32 p_iGarbageFieldLength, Int32 p_iGarbageItemLength, IAccountService p_objAccountService)
        {
            Result l_rResult = Result.Success;

            // Every heading template is placed at this same default row; only the column, passed
            // by ref, changes inside CreateControlsForGarbageFields.
            Int32 l_iGarbageFieldTitleRowPosition = NullDefault.IntDefault;
            Int32 l_iGarbageFieldCtrlColPosition;
            Int32 l_iGarbageFieldCtrlRowPosition;
            String l_sGarbageFieldKey;
            Int32 l_iGarbageItemCtrlColPosition;

            foreach (IAccountGarbageField l_igfGarbageField in p_objAccountService.AccountGarbageFields)
            {
                l_iGarbageFieldCtrlColPosition = 1;
                // The row counter restarts for each field because every field gets its own tabular
                // group area; it advances once for the contents line and once per item row that
                // renders successfully.
                l_iGarbageFieldCtrlRowPosition = NullDefault.IntDefault;
                l_sGarbageFieldKey = Converter.CastToString(l_igfGarbageField.GarbageField.GarbageFieldKey);
                // On return the current parent is the field's group area "gaGarbageField" plus
                // key, so the contents template below is placed inside it.
                l_rResult += CreateControlsForGarbageFields(p_dgAccountServices, p_iGarbageFieldLength, l_iGarbageFieldTitleRowPosition, l_igfGarbageField.GarbageField.Title, l_igfGarbageField.GarbageField.Description, ref l_iGarbageFieldCtrlColPosition, l_sGarbageFieldKey);
                if (l_rResult.IsSuccess)
                {
                    l_iGarbageItemCtrlColPosition = 2;
                    // Width scales the full label text length by 9; for example, contents "Paper"
                    // gives (11 + 5) * 9 = 144.
                    l_rResult += p_dgAccountServices.AddTextTemplate("ttGarbageFieldContent" + l_sGarbageFieldKey, "{img:Billing\\Setup\\AddressTemplate\\Bullet2.gif} {0}", ("Contents - ".Length + l_igfGarbageField.GarbageField.Contents.Length) * 9, false, l_iGarbageItemCtrlColPosition, l_iGarbageFieldCtrlRowPosition);
                    if (l_rResult.IsSuccess)
                    {
                        // The label is added with the contents template as parent, so it attaches
                        // to that template rather than to the group area.
                        p_dgAccountServices.SetParent("ttGarbageFieldContent" + l_sGarbageFieldKey);
                        p_dgAccountServices.AddLabel("lblGarbageFieldContent" + l_sGarbageFieldKey, "Contents - " + l_igfGarbageField.GarbageField.Contents, NullDefault.StringDefault, false, DynamicGUI.ControlAlignment.Left, false, NullDefault.IntDefault, l_igfGarbageField.GarbageField.Contents, true);
                    }

                    // Moves the first item row below the contents line.
                    l_iGarbageFieldCtrlRowPosition++;

                    p_dgAccountServices.SetParent("gaGarbageField" + l_sGarbageFieldKey);
                    foreach (IAccountGarbageItem l_igiGarbageItem in l_igfGarbageField.AccountGarbageItems)
                    {
                        // Restores the field's group area as parent before each item, because the
                        // item's label step switches the parent to the item's own text template.
                        p_dgAccountServices.SetParent("gaGarbageField" + l_sGarbageFieldKey);

                        // Raises the item length to at least the contents label length; for
                        // example, contents of 5 characters lift an item length of 6 to 16, which
                        // then holds for the remaining items and fields.
                        if (("Contents - ".Length + l_igfGarbageField.GarbageField.Contents.Length) > p_iGarbageItemLength)
                        {
                            p_iGarbageItemLength = "Contents - ".Length + l_igfGarbageField.GarbageField.Contents.Length;
                        }

                        // The row goes by ref; CreateControlsForGarbageItems advances it after a
                        // successful row, so the next item lands one row lower.
                        l_rResult += CreateControlsForGarbageItems(p_dgAccountServices, p_iGarbageItemLength, l_iGarbageItemCtrlColPosition, ref l_iGarbageFieldCtrlRowPosition, Converter.CastToString(l_igfGarbageField.GarbageField.GarbageFieldKey), Converter.CastToString(l_igiGarbageItem.GarbageItem.GarbageItemKey), Converter.CastToString(l_igiGarbageItem.GarbageItem.Capacity), l_igiGarbageItem.GarbageItem.CapacityUOM, l_igiGarbageItem.QuantityAtAddress, l_igiGarbageItem.GarbageItem.MaximumQuantity, l_igiGarbageItem.GarbageItem.MinimumQuantity);
                        if (!l_rResult.IsSuccess)
                        {
                            break;
                        }

                    }
                }

                // Once any control has failed, no further fields are rendered and the accumulated
                // Result is returned.
                if (!l_rResult.IsSuccess)
                {
                    break;
                }
            }

            return l_rResult;
        }

        /// <summary>
        /// Finds the widest field heading and item label over all of the account service's garbage
        /// fields and updates the caller's values in place; the values are only ever raised, and
        /// the method always returns Success.
        /// </summary>
        private Result GetLengthForGarbageFieldUsingAccountService(IAccountService p_objAccountService, ref Int32 p_iGarbageFieldLength, ref Int32 p_iGarbageItemLength)
        {
            Result l_rResult = Result.Success;
            foreach (IAccountGarbageField l_iAGF in p_objAccountService.AccountGarbageFields)
            {
                // A heading is measured as Title, " - " and Description together, and 20 is added
                // as padding when it beats the current length, so later fields must exceed the
                // padded value. For example, Title 9 and Description 6 give 18, stored as 38; a
                // later heading of 25 leaves 38 in place.
                if ((l_iAGF.GarbageField.Title.Length + " - ".Length + l_iAGF.GarbageField.Description.Length) > p_iGarbageFieldLength)
                {
                    p_iGarbageFieldLength = l_iAGF.GarbageField.Title.Length + " - ".Length + l_iAGF.GarbageField.Description.Length + 20;
                }

                foreach (IAccountGarbageItem l_AGI in l_iAGF.AccountGarbageItems)
                {
                    // Measures the same "capacity UOM" text that CreateControlsForGarbageItems
                    // shows; capacity 96 with UOM "gal" gives 2 + 1 + 3 = 6, with no padding
                    // added.
                    if ((Welririx.Core.Converter.CastToString(l_AGI.GarbageItem.Capacity).Length + " ".Length + l_AGI.GarbageItem.CapacityUOM.Length) > p_iGarbageItemLength)
                    {
                        p_iGarbageItemLength = Welririx.Core.Converter.CastToString(l_AGI.GarbageItem.Capacity).Length + " ".Length + l_AGI.GarbageItem.CapacityUOM.Length;
                    }
                }
            }
            return l_rResult;
        }

        /// <summary>
        /// Same layout as RenderGarbageFieldUsingAccountService, but the fields and items come from
        /// an address service; control IDs use the same garbage field and item keys, so the
        /// Populate code finds these edit boxes the same way.
        /// </summary>
        private Result RenderGarbageFieldsUsingAddressService(DynamicGUI p_dgAccountServices, Int32 p_iGarbageFieldLength, Int32 p_iGarbageItemLength, IAddressService p_objAddressService)
        {
            Result l_rResult = Result.Success;

            Int32 l_iGarbageFieldTitleRowPosition = NullDefault.IntDefault;
            Int32 l_iGarbageFieldCtrlColPosition;
            Int32 l_iGarbageFieldCtrlRowPosition;
            String l_sGarbageFieldKey;
            Int32 l_iGarbageItemCtrlColPosition;

            foreach (IAddressGarbageField l_igfGarbageField in p_objAddressService.AddressGarbageFields)
            {
                l_iGarbageFieldCtrlColPosition = 1;
                l_iGarbageFieldCtrlRowPosition = NullDefault.IntDefault;
                l_sGarbageFieldKey = Converter.CastToString(l_igfGarbageField.GarbageField.GarbageFieldKey);
                l_rResult += CreateControlsForGarbageFields(p_dgAccountServices, p_iGarbageFieldLength, l_iGarbageFieldTitleRowPosition, l_igfGarbageField.GarbageField.Title, l_igfGarbageField.GarbageField.Description, ref l_iGarbageFieldCtrlColPosition, l_sGarbageFieldKey);
                if (l_rResult.IsSuccess)
                {
                    l_iGarbageItemCtrlColPosition = 2;
                    l_rResult += p_dgAccountServices.AddTextTemplate("ttGarbageFieldContent" + l_sGarbageFieldKey, "{img:Billing\\Setup\\AddressTemplate\\Bullet2.gif} {0}", ("Contents - ".Length + l_igfGarbageField.GarbageField.Contents.Length) * 9, false, l_iGarbageItemCtrlColPosition, l_iGarbageFieldCtrlRowPosition);
                    if (l_rResult.IsSuccess)
                    {
                        p_dgAccountServices.SetParent("ttGarbageFieldContent" + l_sGarbageFieldKey);
                        p_dgAccountServices.AddLabel("lblGarbageFieldContent" + l_sGarbageFieldKey, "Contents - " + l_igfGarbageField.GarbageField.Contents, NullDefault.StringDefault, false, DynamicGUI.ControlAlignment.Left, false, NullDefault.IntDefault, l_igfGarbageField.GarbageField.Contents, true);
                    }

                    // Moves the first item row below the contents line, as in the account version.
                    l_iGarbageFieldCtrlRowPosition++;

                    p_dgAccountServices.SetParent("gaGarbageField" + l_sGarbageFieldKey);
                    foreach (IAddressGarbageItem l_igiGarbageItem in l_igfGarbageField.AddressGarbageItems)
                    {
                        p_dgAccountServices.SetParent("gaGarbageField" + l_sGarbageFieldKey);

                        // Raises the item length to the contents label length, exactly as in the
                        // account version.
                        if (("Contents - ".Length + l_igfGarbageField.GarbageField.Contents.Length) > p_iGarbageItemLength)
                        {
                            p_iGarbageItemLength = "Contents - ".Length + l_igfGarbageField.GarbageField.Contents.Length;
                        }

                        l_rResult += CreateControlsForGarbageItems(p_dgAccountServices, p_iGarbageItemLength, l_iGarbageItemCtrlColPosition, ref l_iGarbageFieldCtrlRowPosition, Converter.CastToString(l_igfGarbageField.GarbageField.GarbageFieldKey), Converter.CastToString(l_igiGarbageItem.GarbageItem.GarbageItemKey), Converter.CastToString(l_igiGarbageItem.GarbageItem.Capacity), l_igiGarbageItem.GarbageItem.CapacityUOM, l_igiGarbageItem.QuantityAtAddress, l_igiGarbageItem.GarbageItem.MaximumQuantity, l_igiGarbageItem.GarbageItem.MinimumQuantity);
                        if (!l_rResult.IsSuccess)
                        {
                            break;
                        }

                    }
                }

                if (!l_rResult.IsSuccess)
                {
                    break;
                }
            }

            return l_rResult;
        }

        private Result CreateControlsForGarbageItems(DynamicGUI p_dgAccountServices, Int32 p_iGarbageItemLength, Int32 p_iGarbageItemCtrlColPosition, ref Int32 p_iGarbageItemCtrlRowPosition, String p_sGarbageFieldKey, String p_sGarbageItemKey, String p_sCapacity, String p_sCapacityUOM, Int32 p_iQtyAtAddress, Int32 p_iMaxQty, Int32 p_iMinQty)
        {
            Result l_rResult = Result.Success;
            // The column argument is overwritten, so every item row starts in column 2 whatever
            // the caller passed.
            p_iGarbageItemCtrlColPosition = 2;
            String l_sMaxQtyString = NullDefault.StringDefault;
            // Width is the item length times 8; an item length of 16 gives 128.
            l_rResult += p_dgAccountServices.AddTextTemplate("ttGarbageItem" + p_sGarbageItemKey, "{img:Billing\\Setup\\AddressTemplate\\Bullet2.gif} {0}", p_iGarbageItemLength * 8, false, p_iGarbageItemCtrlColPosition, p_iGarbageItemCtrlRowPosition);
            if (l_rResult.IsSuccess)
            {
                // The capacity label attaches to the item's text template; the parent is switched
                // back to the field's group area afterwards so the edit box and range label land
                // in the same row.
                p_dgAccountServices.SetParent("ttGarbageItem" + p_sGarbageItemKey);
                l_rResult += p_dgAccountServices.AddLabel("lblGarbageItem" + p_sGarbageItemKey, p_sCapacity + " " + p_sCapacityUOM, NullDefault.StringDefault, false, DynamicGUI.ControlAlignment.Left, false, NullDefault.IntDefault, p_sCapacity + " " + p_sCapacityUOM, true);
            }

            p_iGarbageItemCtrlColPosition++;          

            p_dgAccountServices.SetParent("gaGarbageField" + p_sGarbageFieldKey);

            // A maximum of 0 is handed to the edit box as "9999", while the range label shows it
            // as a question mark; for minimum 1 and maximum 0 the box gets 1 and 9999 and the
            // label reads (1-?).
            String l_sMaxQuantity = Converter.CastToString(p_iMaxQty) == "0" ? "9999" : Converter.CastToString(p_iMaxQty);
            String l_sMinQuantity = Converter.CastToString(p_iMinQty);

            if (l_rResult.IsSuccess)
            {
                // The edit box ID is "ebGarbageItemQtyAtAddress" plus the item key only, prefilled
                // with the current quantity; PopulateAndValidateAccountGarbageFieldsAndItems reads
                // posted values back by this exact ID, so renaming it on one side breaks the
                // other.
                l_rResult += p_dgAccountServices.AddEditBox("ebGarbageItemQtyAtAddress" + p_sGarbageItemKey, Converter.CastToString(p_iQtyAtAddress), false, 4, "", "", EditBox.TextFormats.Integer, true, true, 50, l_sMaxQuantity, l_sMinQuantity, NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault, NullDefault.StringDefault, 1, false, 0, p_iGarbageItemCtrlColPosition, p_iGarbageItemCtrlRowPosition);

                p_iGarbageItemCtrlColPosition++;
                if (p_iMaxQty == 0)
                {
                    l_sMaxQtyString = "?";
                }
                else
                {
                    l_sMaxQtyString = Converter.CastToString(p_iMaxQty);
                }
                p_dgAccountServices.SetParent("gaGarbageField" + p_sGarbageFieldKey);
                // Red range label in column 4, after the edit box in column 3.
                l_rResult += p_dgAccountServices.AddLabel("lblGarbageItemField" + p_sGarbageItemKey, "<font color=red>(" + Converter.CastToString(p_iMinQty) + "-" + l_sMaxQtyString + ")</font>", true, NullDefault.StringDefault,NullDefault.StringDefault, true, 50, p_iGarbageItemCtrlColPosition, p_iGarbageItemCtrlRowPosition);

                // The caller's row advances only when the whole row succeeded; on failure the
                // caller stops its item loop.
                p_iGarbageItemCtrlRowPosition = p_iGarbageItemCtrlRowPosition + 1;
            }

            return l_rResult;
        }
        /// <summary>
        /// Builds the heading for one garbage field and the tabular group area that its contents
        /// and items go into. Both group areas are added under the default parent, so each field
        /// becomes a separate block; the method returns with "gaGarbageField" plus key as current
        /// parent, which the Render methods depend on.
        /// </summary>
        private Result CreateControlsForGarbageFields(DynamicGUI p_dgAccountServices, Int32 p_iGarbageFieldLength, Int32 p_iGarbageFieldCtrlRowPosition, String p_sTitle, String p_sDesc, ref Int32 p_iGarbageFieldCtrlColPosition, String p_sGarbageFieldKey)
        {
            Result l_rResult = Result.Success;

            // Starting from the default parent keeps this heading area from being nested inside
            // the previous field's group area.
            p_dgAccountServices.SetToDefaultParent();
            GroupArea l_gaTextGroupArea = new GroupArea();
            l_gaTextGroupArea.ID = "gaGarbageFieldT" + p_sGarbageFieldKey;

            l_rResult += p_dgAccountServices.AddGroupArea(l_gaTextGroupArea);

            p_dgAccountServices.SetParent("gaGarbageFieldT" + p_sGarbageFieldKey);
            // Heading width is the field length times 8; a length of 38 gives 304.
            l_rResult += p_dgAccountServices.AddTextTemplate("ttGarbageField" + p_sGarbageFieldKey, "{img:BulletImage.gif}{0}", p_iGarbageFieldLength * 8, false, p_iGarbageFieldCtrlColPosition, p_iGarbageFieldCtrlRowPosition);
            if (l_rResult.IsSuccess)
            {
                p_dgAccountServices.SetParent("ttGarbageField" + p_sGarbageFieldKey);
                // When the description equals NullDefault.StringDefault only the title is shown;
                // otherwise the text is Title - Description, the form the GetLength methods
                // measure.
                if (p_sDesc.Equals(NullDefault.StringDefault))
                {
                    l_rResult += p_dgAccountServices.AddLabel("lblGarbageField" + p_sGarbageFieldKey, p_sTitle, NullDefault.StringDefault, false, DynamicGUI.ControlAlignment.Left, false, NullDefault.IntDefault, p_sTitle, true);
                }
                else
                {
                    l_rResult += p_dgAccountServices.AddLabel("lblGarbageField" + p_sGarbageFieldKey, p_sTitle + " - " + p_sDesc, NullDefault.StringDefault, false, DynamicGUI.ControlAlignment.Left, false, NullDefault.IntDefault, p_sTitle + " - " + p_sDesc, true);
                }
            }
            // Advances the caller's column through the ref parameter.
            p_iGarbageFieldCtrlColPosition = p_iGarbageFieldCtrlColPosition + 1;
            // Back to the default parent so the item group area is a sibling of the heading area,
            // not a child of it.
            p_dgAccountServices.SetToDefaultParent();
            //create GroupArea for place text & labels
            GroupArea l_gaGarbageItemGroupArea = new GroupArea();
            l_gaGarbageItemGroupArea.ID = "gaGarbageField" + p_sGarbageFieldKey;
            l_gaGarbageItemGroupArea.IndentAutoLayout = true;
            l_gaGarbageItemGroupArea.LayoutStyle = GroupArea.AutoLayoutStyle.Tabular;
            l_gaGarbageItemGroupArea.FollowsBottomEdge = false;
            l_rResult += p_dgAccountServices.AddGroupArea(l_gaGarbageItemGroupArea);//end of groupArea
            // Leaves the new group area as current parent on return.
            p_dgAccountServices.SetParent("gaGarbageField" + p_sGarbageFieldKey);

            return l_rResult;
        }


        /// <summary>
        /// Address-service twin of GetLengthForGarbageFieldUsingAccountService, with the same
        /// padding of 20 for headings and none for item labels.
        /// </summary>
        private Result GetLengthForGarbageFieldusingAddressService(IAddressService p_objAddressService, ref Int32 p_iGarbageFieldLength, ref Int32 p_iGarbageItemLength)
        {
            Result l_rResult = Result.Success;
            foreach (IAddressGarbageField l_iAGF in p_objAddressService.AddressGarbageFields)
            {
                if ((l_iAGF.GarbageField.Title.Length + " - ".Length + l_iAGF.GarbageField.Description.Length) > p_iGarbageFieldLength)
                {
                    p_iGarbageFieldLength = l_iAGF.GarbageField.Title.Length + " - ".Length + l_iAGF.GarbageField.Description.Length + 20;
                }

                foreach (IAddressGarbageItem l_AGI in l_iAGF.AddressGarbageItems)
                {
                    if ((Welririx.Core.Converter.CastToString(l_AGI.GarbageItem.Capacity).Length + " ".Length + l_AGI.GarbageItem.CapacityUOM.Length) > p_iGarbageItemLength)
                    {
                        p_iGarbageItemLength = Welririx.Core.Converter.CastToString(l_AGI.GarbageItem.Capacity).Length + " ".Length + l_AGI.GarbageItem.CapacityUOM.Length;
                    }
                }
            }
            return l_rResult;
        }
        
        /// <summary>
        /// Copies the quantities posted in the ebGarbageItemQtyAtAddress edit boxes onto the
        /// account service's garbage fields and items, and sets the ref flag when a quantity on the
        /// linked address service changes. With an AccountServiceKey above 1 the existing account
        /// items are updated in place; otherwise the account fields are cleared and rebuilt from
        /// the address service's fields and items.
        /// </summary>
        private Result PopulateAndValidateAccountGarbageFieldsAndItems(IAccountService p_objAccountService, ref Boolean p_bIsServiceDataDiffer)
        {
            Result l_rResult = Result.Success;
            Int32 l_iAccGIGarbageFieldQtyAtAddress = NullDefault.IntDefault;
            // Created only in the branch for keys above 1 and handed to
            // ValidateGarbageItemForDifferent.
            Dictionary<Int32, Int32> l_dQtyAtAddressAndKey = null;

            if (p_objAccountService.AccountServiceKey > 1)
            {
                l_dQtyAtAddressAndKey = new Dictionary<Int32, Int32>();

                foreach (IAccountGarbageField l_accountGarbageField in p_objAccountService.AccountGarbageFields)
                {
                    // Each account field's total restarts from the default before its items are
                    // summed.
                    l_iAccGIGarbageFieldQtyAtAddress = NullDefault.IntDefault;

                    foreach (IAccountGarbageItem l_accountGarbageItem in l_accountGarbageField.AccountGarbageItems)
                    {
                        Object l_oQtyAtAddress = this.GetControlValueContaining("ebGarbageItemQtyAtAddress" + Converter.CastToString(l_accountGarbageItem.GarbageItem.GarbageItemKey));

                        // An item whose edit box gives null keeps its old quantity, adds nothing
                        // to the field total and is left out of the dictionary.
                        if (l_oQtyAtAddress != null)
                        {
                            // Dictionary.Add throws ArgumentException if the same item key is
                            // found twice among the account fields.
                            l_dQtyAtAddressAndKey.Add(l_accountGarbageItem.GarbageItem.GarbageItemKey, Converter.CastToInt(l_oQtyAtAddress));
                            l_accountGarbageItem.QuantityAtAddress = Converter.CastToInt(l_oQtyAtAddress);
                            l_iAccGIGarbageFieldQtyAtAddress += l_accountGarbageItem.QuantityAtAddress;
                        }
                    }
                    // The field quantity is the sum of its items' posted quantities; items posted
                    // as 2 and 3 give 5.
                    l_accountGarbageField.QuantityAtAddress = l_iAccGIGarbageFieldQtyAtAddress;
                }

                // Applies the same posted values to the address service's items and field totals.
                l_rResult += ValidateGarbageItemForDifferent(p_objAccountService, l_dQtyAtAddressAndKey, ref p_bIsServiceDataDiffer);                   
            }
            else
            {
                // Rebuilding goes ahead only if clearing succeeded.
                l_rResult += p_objAccountService.AccountGarbageFields.Clear();

                if (l_rResult.IsSuccess)
                {
                    foreach (IAddressGarbageField l_igfAddressGarbageField in p_objAccountService.AddressService.AddressGarbageFields)
                    {
                        // Each new account field receives only the garbage field key of its
                        // address field, plus the rebuilt items and their total.
                        IAccountGarbageField l_AGF = this.NewComponent(_ACCOUNTGARBAGEFIELDMoniker, this.CurrentUser) as IAccountGarbageField;
                        if (l_AGF != null)
                        {
                            l_AGF.GarbageField.GarbageFieldKey = l_igfAddressGarbageField.GarbageField.GarbageFieldKey;
                            l_iAccGIGarbageFieldQtyAtAddress = NullDefault.IntDefault;

                            foreach (IAddressGarbageItem l_igiAddressGarbageItem in l_igfAddressGarbageField.AddressGarbageItems)
                            {
                                IAccountGarbageItem l_AGI = this.NewComponent(_ACCOUNTGARBAGEITEMMoniker, this.CurrentUser) as IAccountGarbageItem;

                                if (l_AGI != null)
                                {
                                    Object l_oQtyAtAddress = GetControlValueContaining("ebGarbageItemQtyAtAddress" + Converter.CastToString(l_igiAddressGarbageItem.GarbageItem.GarbageItemKey));

                                    if (l_oQtyAtAddress != null)
                                    {
                                        // Compares against the address item's stored quantity; a
                                        // mismatch sets the flag and writes the posted value onto
                                        // the address item as well.
                                        if (!Converter.CastToInt(l_oQtyAtAddress).Equals(l_igiAddressGarbageItem.QuantityAtAddress))
                                        {
                                            p_bIsServiceDataDiffer = true;
                                            l_igiAddressGarbageItem.QuantityAtAddress = Converter.CastToInt(l_oQtyAtAddress);
                                        }
                                        l_AGI.GarbageItem.GarbageItemKey = l_igiAddressGarbageItem.GarbageItem.GarbageItemKey;
                                        l_AGI.QuantityAtAddress = Converter.CastToInt(l_oQtyAtAddress);
                                        l_iAccGIGarbageFieldQtyAtAddress += l_AGI.QuantityAtAddress;
                                    }
                                    // The new item is added to its field even when no edit box
                                    // value was found for it.
                                    l_rResult += l_AGF.AccountGarbageItems.Add(l_AGI);
                                }
                                else
                                {
                                    l_rResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object of AccountGarbageField in PopulateAndValidateAccountGarbageFieldsAndItems().");
                                }

                                // The first failure stops the item loop, and the field is then not
                                // added to the account service.
                                if (!l_rResult.IsSuccess)
                                {
                                    break;
                                }
                            }
                            if (l_rResult.IsSuccess)
                            {
                                l_AGF.QuantityAtAddress = l_iAccGIGarbageFieldQtyAtAddress;

                                l_rResult += p_objAccountService.AccountGarbageFields.Add(l_AGF);
                            }
                        }
                        else
                        {
                            l_rResult += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Unable to create object of AccountGarbageField in PopulateAndValidateAccountGarbageFieldsAndItems().");
                        }

                        if (l_rResult.IsSuccess)
                        {
                            // The flag is only ever set true and may already be true from the
                            // caller, so once any difference has been seen, every later address
                            // field also gets its total copied.
                            if (p_bIsServiceDataDiffer)
                            {
                                l_igfAddressGarbageField.QuantityAtAddress = l_iAccGIGarbageFieldQtyAtAddress;
                            }
                        }

                        // Stops at the first failed field and returns the accumulated Result.
                        if (!l_rResult.IsSuccess)
                        {
                            break;
                        }
                    }
                }
            }           
                       
            return l_rResult;
        }

        /// <summary>
        /// Matches each address item to the posted quantity recorded under the same garbage item
        /// key, updating the item and setting the flag when they differ, and recomputes each
        /// address field's total from those posted values; it always returns Success.
        /// </summary>
        private Result ValidateGarbageItemForDifferent(IAccountService p_objAccountService, Dictionary<Int32, Int32> p_dQtyAtAddressAndKey, ref Boolean p_bIsServiceDataDiffer)
        {
            Result l_rResult = Result.Success;

            Int32 l_iGarbageFieldQuantityAtAddress = NullDefault.IntDefault;

            foreach (IAddressGarbageField l_addressGarbageField in p_objAccountService.AddressService.AddressGarbageFields)
            {
                l_iGarbageFieldQuantityAtAddress = NullDefault.IntDefault;
                
                foreach (IAddressGarbageItem l_addressGarbageItem in l_addressGarbageField.AddressGarbageItems)
                {
                    // Linear scan over the posted keys that stops at the first match; for example,
                    // an address item with key 7 holding 2 and a posted entry of 7 to 3 sets the
                    // flag, stores 3 and adds 3 to the total. Items with no posted entry add
                    // nothing.
                    foreach (Int32 l_iGarbageItemKey in p_dQtyAtAddressAndKey.Keys)
                    {
                        if (l_iGarbageItemKey.Equals(l_addressGarbageItem.GarbageItem.GarbageItemKey))
                        {                            
                            if (!l_addressGarbageItem.QuantityAtAddress.Equals(p_dQtyAtAddressAndKey[l_iGarbageItemKey]))
                            {
                                p_bIsServiceDataDiffer = true;
                                l_addressGarbageItem.QuantityAtAddress = p_dQtyAtAddressAndKey[l_iGarbageItemKey];
                            }
                            l_iGarbageFieldQuantityAtAddress += p_dQtyAtAddressAndKey[l_iGarbageItemKey];

                            break;
                        }
                    }
                }
                // As in the rebuild branch, the total is written only while the flag is set, and
                // once set it stays set for all later fields.
                if (p_bIsServiceDataDiffer)
                {
                    l_addressGarbageField.QuantityAtAddress = l_iGarbageFieldQuantityAtAddress;
                }
            }
            return l_rResult;
        }
    }
}
