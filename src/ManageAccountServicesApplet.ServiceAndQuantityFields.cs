/*
 * Builds and reads back the dynamically created service field and quantity field controls of the
 * account services applet. CreateServiceField first asks GetLengthForServiceField for the widest
 * configured title. It then calls LoadServiceField for each configured field with a running row
 * position, so titles and edit boxes line up. PopulateAndValidateServiceFields later reads the
 * edit boxes back by their generated names, and ValidateServiceFieldValues checks one entry
 * against its allowed list through CheckServiceFieldValue. RenderQtySection swaps in the quantity
 * page and picks a width pass and a render pass by the runtime type of the service object; for
 * account based services the render pass also rebuilds the quantity fields of the AccountService
 * in the component list. The names ebServiceField1 to ebServiceField3 link the render and read
 * steps, so they must stay in step.
 */
using System;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	public partial class ManageAccountServicesApplet : Welririx.UI.Web.InfoViewerApplet
	{
        #region Services/QuantityFields/ServiceFieldValues for Account

        /* The following part of the code provides functionality to both create new services on 
         * this page and to modify services for accounts. The functions and event handlers
         * ensure the proper rendering of the service fields, QuantityFields with their values
         * as well as validation of ServiceFieldValues when ValidateServiceFieldValues is 
         * configured for Service/QuantityField/ServiceFieldValue. In case of invalid service
         * field values, potential correct values will also be displayed on the screen.
         * 
         * Please note that a lot of the controls for service information are dynamically
         * created. Welririx.UI.Web.DynamicGUI class was used to accomplish this task. Even though
         * DynamicGUI has methods to programmatically add controls in respective containers, it
         * does not have necessary methods to control the position of the controls within the
         * containers. Because of this limitation, you have to consider how controls are positioned
         * when rendering them on screen. For this reason, you will find several row count variables
         * like p_iServiceFieldTitleLength, p_iQtyFieldCtrlRowPosition, p_iRowPosition in all parameter
         * lists.
         */

        /// <summary>
        /// This function renders the service fields on the screen.
        /// </summary>
        /// <param name="p_objAccountService">the AccountService/AddressService including Service Number, Name, category and ServiceOptions</param>
        private Result CreateServiceField(DynamicGUI p_dgAccountServices,
                                          IAccountService p_objAccountService)
        {
            // The result is accumulated with += so each later call's outcome is merged in. The row
            // position starts at the integer default and is bumped once per rendered field, which
            // lets the end of the method tell whether any field was shown at all.
            Result result                         = Result.Success;
            int iLengthOfTitleForServiceField     = NullDefault.IntDefault;
            int iServiceFieldCtrlRowPosition      = NullDefault.IntDefault;

            // Get the maximum length of service field title among all three service fields
            if (p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory.
                                                  Equals(ServiceDefinitionCategory.Account))
            {
                // Account category services take the title width from their own options, while
                // address services take it from the options of the linked AddressService. This one
                // width is passed to every LoadServiceField call below, so all three edit boxes
                // start at the same column.
                result += GetLengthForServiceField(p_objAccountService.ServiceOptions,
                                                   ref iLengthOfTitleForServiceField);
            }
            else // Address service
            {
                result += GetLengthForServiceField(p_objAccountService.
                                                   AddressService.ServiceOptions,
                                                   ref iLengthOfTitleForServiceField);
            }

            // A failed title width lookup skips field 1 here.
            if (result.IsSuccess)
            {
                // When AccountServiceKey is above 1, field 1's title comes from the
                // AccountService's own options and its value from ServiceField1Value. Otherwise
                // both come through the linked AddressService.
                if (p_objAccountService.AccountServiceKey > 1)
                {
                    // A ServiceFieldKey above 1 is the test for a field being configured.
                    // Unconfigured fields get no controls and do not advance the row.
                    if (p_objAccountService.ServiceOptions.ServiceField1.ServiceFieldKey > 1)
                    {
                        result += LoadServiceField(p_dgAccountServices, 1,
                                                   p_objAccountService.ServiceOptions.ServiceField1.Title,
                                                   Converter.CastToString(p_objAccountService.ServiceField1Value),
                                                   iLengthOfTitleForServiceField, iServiceFieldCtrlRowPosition,
                                                   NullDefault.StringDefault);
                        // Advancing the row only after a field is drawn keeps the shown fields on
                        // consecutive rows. For example, if only fields 1 and 3 are configured,
                        // they take the first two rows.
                        iServiceFieldCtrlRowPosition ++;
                    }
                }
                else
                {
                    // Without an AccountServiceKey above 1, the field definition is read from the
                    // AddressService options, even for an account category service.
                    if (p_objAccountService.AddressService.ServiceOptions.ServiceField1.
                                                               ServiceFieldKey > 1)
                    {
                        // An account category service shows the field's configured DefaultValue as
                        // the starting entry, whereas an address service shows the value already
                        // stored on the AddressService.
                        if (p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory
                            .Equals(ServiceDefinitionCategory.Account))
                        {
                            result += LoadServiceField(p_dgAccountServices, 1,
                                                       p_objAccountService.AddressService.
                                                       ServiceOptions.ServiceField1.Title,
                                                       Converter.CastToString(p_objAccountService.AddressService.
                                                                              ServiceOptions.ServiceField1.
                                                                              DefaultValue),
                                                       iLengthOfTitleForServiceField,
                                                       iServiceFieldCtrlRowPosition,
                                                       NullDefault.StringDefault);
                        }
                        else
                        {
                            result += LoadServiceField(p_dgAccountServices, 1,
                                                       p_objAccountService.AddressService.ServiceOptions.
                                                       ServiceField1.Title,
                                                       Converter.CastToString(p_objAccountService.AddressService.
                                                                              ServiceField1Value),
                                                       iLengthOfTitleForServiceField, iServiceFieldCtrlRowPosition,
                                                       NullDefault.StringDefault);
                        }
                        // The row advances once, whichever of the two branches drew the field.
                        iServiceFieldCtrlRowPosition ++;
                    }
                }
            }

            // Field 2 repeats the field 1 rules with ServiceField2, continuing from whatever row
            // field 1 left.
            if (p_objAccountService.AccountServiceKey > 1)
            {
                if (p_objAccountService.ServiceOptions.ServiceField2.ServiceFieldKey > 1)
                {
                    result += LoadServiceField(p_dgAccountServices, 2,
                                               p_objAccountService.ServiceOptions.ServiceField2.Title,
                                               Converter.CastToString(p_objAccountService.ServiceField2Value),
                                               iLengthOfTitleForServiceField, iServiceFieldCtrlRowPosition,
                                               NullDefault.StringDefault);
                    iServiceFieldCtrlRowPosition ++;
                }
            }
            else
            {
                // As for field 1, the AddressService options decide whether field 2 is configured
                // when the AccountService key is not above 1.
                if (p_objAccountService.AddressService.ServiceOptions.ServiceField2.
                    ServiceFieldKey > 1)
                {
                    // Account category shows the configured default, while an address service
                    // shows its stored ServiceField2Value.
                    if (p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory
                        .Equals(ServiceDefinitionCategory.Account))
                    {
                        result += LoadServiceField(p_dgAccountServices, 2,
                                                   p_objAccountService.AddressService.ServiceOptions.
                                                   ServiceField2.Title,
                                                   Converter.CastToString(p_objAccountService.AddressService.
                                                                          ServiceOptions.ServiceField2.
                                                                          DefaultValue),
                                                   iLengthOfTitleForServiceField, iServiceFieldCtrlRowPosition,
                                                   NullDefault.StringDefault);
                    }
                    else
                    {
                        result += LoadServiceField(p_dgAccountServices, 2,
                                                   p_objAccountService.AddressService.ServiceOptions.
                                                   ServiceField2.Title,
                                                   Converter.CastToString(p_objAccountService.AddressService.
                                                                          ServiceField2Value),
                                                   iLengthOfTitleForServiceField, iServiceFieldCtrlRowPosition,
                                                   NullDefault.StringDefault);
                    }

                    // The row advances only when field 2 was drawn, so field 3 takes the next free
                    // row.
                    iServiceFieldCtrlRowPosition ++;
                }
            }

            // Field 3 follows the same rules, so this section uses at most three rows.
            if (p_objAccountService.AccountServiceKey > 1)
            {
                if (p_objAccountService.ServiceOptions.ServiceField3.ServiceFieldKey > 1)
                {
                    result += LoadServiceField(p_dgAccountServices, 3,
                                               p_objAccountService.ServiceOptions.ServiceField3.Title,
                                               Converter.CastToString(p_objAccountService.ServiceField3Value),
                                               iLengthOfTitleForServiceField, iServiceFieldCtrlRowPosition,
                                               NullDefault.StringDefault);
                    iServiceFieldCtrlRowPosition ++;
                }
            }
            else
            {
                if (p_objAccountService.AddressService.ServiceOptions.ServiceField3.
                                                           ServiceFieldKey > 1)
                {
                    // Account category again shows the configured DefaultValue rather than a
                    // stored value.
                    if (p_objAccountService.ServiceOptions.ServiceDefinition.ServiceCategory
                        .Equals(ServiceDefinitionCategory.Account))
                    {
                        result += LoadServiceField(p_dgAccountServices, 3,
                                                   p_objAccountService.AddressService.ServiceOptions.ServiceField3.Title,
                                                   Converter.CastToString(p_objAccountService.AddressService.
                                                                          ServiceOptions.ServiceField3.
                                                                          DefaultValue),
                                                   iLengthOfTitleForServiceField,
                                                   iServiceFieldCtrlRowPosition,
                                                   NullDefault.StringDefault);
                    }
                    else
                    {
                        result += LoadServiceField(p_dgAccountServices, 3,
                                                   p_objAccountService.AddressService.ServiceOptions.
                                                   ServiceField3.Title,
                                                   Converter.CastToString(p_objAccountService.AddressService.
                                                                          ServiceField3Value),
                                                   iLengthOfTitleForServiceField, iServiceFieldCtrlRowPosition,
                                                   NullDefault.StringDefault);
                    }
                    // After this step the row position equals the integer default plus the number
                    // of fields drawn.
                    iServiceFieldCtrlRowPosition ++;
                }
            }

            // If no field advanced the row, a full width template with a " None" label is shown
            // instead. On success the section therefore never stays blank.
            if (result.IsSuccess && iServiceFieldCtrlRowPosition.Equals(NullDefault.IntDefault))
            {
                // The template uses the bare name ttServiceField, which differs from the numbered
                // names such as ttServiceField1 that LoadServiceField creates, so the two cannot
                // clash.
                result += p_dgAccountServices.AddTextTemplate("ttServiceField", "{0}", 100, true);
                // SetParent must come before AddLabel so that the label lands inside the template.
                p_dgAccountServices.SetParent("ttServiceField");
                result += p_dgAccountServices.AddLabel("lblNone", " None");
            }

            return result;
        }

        /// <summary>
        /// This function gets the length of the longest service field title. The returned
        /// value will be used to align the service field text.
        /// </summary>
        private Result GetLengthForServiceField(IServiceOptions p_objServiceOption,
                                                ref int p_iServiceFieldTitleLength)
        {
            // The width is reset first, so the out value depends only on the options passed in and
            // not on what the caller held.
            Result result                            = Result.Success;
            p_iServiceFieldTitleLength               = NullDefault.IntDefault;

            // Get the maximum length of service field title among all three service fields
            if (p_objServiceOption.ServiceField1.ServiceFieldKey > 1)
            {
                // Only fields with a ServiceFieldKey above 1 count toward the width. Field 1 sets
                // it to its title length plus one; for example, a 4 character title gives 5.
                p_iServiceFieldTitleLength           = p_objServiceOption.ServiceField1.
                                                       Title.Length + 1;
            }
            
            // A later field replaces the width only when its bare title length exceeds the stored
            // width, and then stores its own length plus one. For example, with 5 stored, a 9
            // character title gives 10, while a 5 character title leaves the width at 5.
            if (p_objServiceOption.ServiceField2.ServiceFieldKey > 1 &&
                p_iServiceFieldTitleLength < p_objServiceOption.ServiceField2.Title.Length)
            {
                p_iServiceFieldTitleLength = p_objServiceOption.ServiceField2.Title.Length + 1;
            }
            
            // Field 3 uses the same rule against whatever field 1 or 2 left, so the order of the
            // three checks decides ties.
            if (p_objServiceOption.ServiceField3.ServiceFieldKey > 1 &&
                p_iServiceFieldTitleLength < p_objServiceOption.ServiceField3.Title.Length)
            {
                p_iServiceFieldTitleLength = p_objServiceOption.ServiceField3.Title.Length + 1;
            }

            // This method has no failure path, so it always returns Success.
            return result;
        }

        /// <summary>
        /// This function displays the service fields on the screen using the length 
        /// returned earlier such that the service fields are nicely aligned with the
        /// service field title being displayed in bold letters.
        /// </summary>
        private Result LoadServiceField(DynamicGUI p_dgAccountServices, int p_iServiceField,
                                        string p_sServiceFieldTitle, string p_sServiceFieldValue,
                                        int p_iServiceFieldTitleLength, int p_iRowPosition,
                                        string p_sTextChangedRuleID)
        {
            Result result = Result.Success;
            // Resetting the parent first puts the template in the top container even if an earlier
            // call left the parent set to another template. The template width is title width
            // times 8 plus 40; for example, a width of 10 gives 120. Every field gets the same
            // width, so the edit boxes after the templates line up.
            p_dgAccountServices.SetToDefaultParent();
            // The text template is used to render element at the correct colwidth position.
            result += p_dgAccountServices.AddTextTemplate("ttServiceField" + p_iServiceField, "{img:BulletImage.gif}{0}", 
                                                          (p_iServiceFieldTitleLength * 8) + 40, false,
                                                          1,
                                                          p_iRowPosition);
            // Switching the parent to the new template puts the title label inside it. The
            // template's format places a bullet image before the placeholder.
            p_dgAccountServices.SetParent("ttServiceField" + p_iServiceField);
            // This label will display the current ServiceField title
            result += p_dgAccountServices.AddLabel("lblServiceField" + p_iServiceField,
                                                    p_sServiceFieldTitle,
                                                    NullDefault.StringDefault,
                                                    false,
                                                    DynamicGUI.ControlAlignment.Left,
                                                    false,
                                                    NullDefault.IntDefault,
                                                    p_sServiceFieldTitle,
                                                    true);
            // Returning to the default parent places the edit box beside the template rather than
            // inside it. The same row position is passed, so both sit on one row. The edit box
            // name ebServiceField plus the field number is what PopulateAndValidateServiceFields
            // and ValidateServiceFieldValues later look up, and it takes decimal input.
            p_dgAccountServices.SetToDefaultParent();
            // This EditBox will display ServiceField value
            result += p_dgAccountServices.AddEditBox("ebServiceField" + p_iServiceField,
                                                     p_sServiceFieldValue,
                                                     false,
                                                     5,
                                                     "",
                                                     "",
                                                     Welririx.UI.Web.Controls.EditBox.TextFormats.Decimal,
                                                     true,
                                                     true,
                                                     75,
                                                     NullDefault.StringDefault,
                                                     NullDefault.StringDefault,
                                                     p_sTextChangedRuleID,
                                                     NullDefault.StringDefault,
                                                     NullDefault.StringDefault,
                                                     NullDefault.StringDefault,
                                                     1,
                                                     false,
                                                     2,
                                                     2,
                                                     p_iRowPosition);

            // The result combines the template, label and edit box additions, so a failure in any
            // one of them shows here.
            return result;
        }

        /// <summary>
        /// This function retrieves the values for the three service fields. Additionally,
        /// it also checks to see if the value for any of the service fields has been changed.
        /// </summary>
        private Result PopulateAndValidateServiceFields(IAccountService p_objAccountService,
                                                        ref bool bIsServiceDataDiffer)
        {
            Result result = Result.Success;
            // The same local is reused for all three fields, reloaded before each check.
            object oControlValue = null;

            // The lookup is by a name containing ebServiceField1, matching the edit box
            // LoadServiceField created. A null value skips the field entirely, leaving both the
            // AccountService and the AddressService unchanged.
            oControlValue = GetControlValueContaining("ebServiceField1");
            if (oControlValue != null)
            {
                // The entry is always written to the AccountService. The AddressService copy is
                // replaced, and the flag raised, only when the converted value differs from it.
                p_objAccountService.ServiceField1Value = Converter.CastToDouble(oControlValue);
                double dOldValue = p_objAccountService.AddressService.ServiceField1Value;
                // Equality is an exact double comparison, so for example an entry of 2 against a
                // stored 2.0 counts as unchanged.
                if (!dOldValue.Equals(Converter.CastToDouble(oControlValue)))
                {
                    // The flag is only ever set to true here and never cleared, so the caller must
                    // start it at false for it to mean that something changed.
                    bIsServiceDataDiffer = true;
                    p_objAccountService.AddressService.ServiceField1Value = Converter.CastToDouble(oControlValue);
                }
            }

            // Field 2 follows the same read, store and compare steps with ebServiceField2.
            oControlValue = GetControlValueContaining("ebServiceField2");
            if (oControlValue != null)
            {
                p_objAccountService.ServiceField2Value = Converter.CastToDouble(oControlValue);
                double dOldValue = p_objAccountService.AddressService.ServiceField2Value;
                if (!dOldValue.Equals(Converter.CastToDouble(oControlValue)))
                {
                    bIsServiceDataDiffer = true;
                    p_objAccountService.AddressService.ServiceField2Value = Converter.CastToDouble(oControlValue);
                }
            }

            // Field 3 does the same comparison inline, without the dOldValue local.
            oControlValue = GetControlValueContaining("ebServiceField3");
            if (oControlValue != null)
            {
                p_objAccountService.ServiceField3Value = Converter.CastToDouble(oControlValue);
                if (!p_objAccountService.AddressService.ServiceField3Value.Equals(Converter.CastToDouble(oControlValue)))
                {
                    bIsServiceDataDiffer = true;
                    p_objAccountService.AddressService.ServiceField3Value = Converter.CastToDouble(oControlValue);
                }
            }
            // Nothing here produces a failure, so the result is always Success.
            return result;
        }

        /// <summary>
        /// This function validates the service field values if ValidateServiceFieldValues
        /// is set to true for the corresponding service field.
        /// </summary>
        private Result ValidateServiceFieldValues(int p_iServiceField, ref bool p_bIsValidValue)
        {
            Result result = Result.Success;
            // The out flag starts true. Every path that does not reach a failed match therefore
            // reports the value as valid, including a missing AddressService, a failed load, or a
            // field not marked for validation.
            p_bIsValidValue = true;
            // The field definitions come from the AddressService held in the component list, not
            // from a parameter, so it must be there before this runs. If it is missing, an error
            // result is returned.
            IAddressService objAddressService = base.CompList.GetByID(_ADDRESSSERVICE) as IAddressService;
            if (objAddressService != null)
            {
                bool bValidateServiceFieldValue = false;
                int iServiceFieldKey = NullDefault.IntDefault;
                // Any field number other than 1 to 3 leaves validation off, so the value counts as
                // valid.
                switch (p_iServiceField)
                {
                    case 1:
                        bValidateServiceFieldValue = objAddressService.ServiceOptions.ServiceField1.IsValidateValue;
                        iServiceFieldKey = objAddressService.ServiceOptions.ServiceField1.ServiceFieldKey;
                        break;
                    case 2:
                        bValidateServiceFieldValue = objAddressService.ServiceOptions.ServiceField2.IsValidateValue;
                        iServiceFieldKey = objAddressService.ServiceOptions.ServiceField2.ServiceFieldKey;
                        break;
                    case 3:
                        bValidateServiceFieldValue = objAddressService.ServiceOptions.ServiceField3.IsValidateValue;
                        iServiceFieldKey = objAddressService.ServiceOptions.ServiceField3.ServiceFieldKey;
                        break;
                }
                // Only fields flagged IsValidateValue are checked against a list; others pass
                // through untouched.
                if (bValidateServiceFieldValue)
                {
                    // A fresh collection is built on each call and filtered by the field's
                    // ServiceFieldKey before Load, so it holds only that field's allowed values.
                    IServiceFieldValueCollection objServiceFieldValues = base.NewComponent(_SERVICEFIELDVALUESMoniker, CurrentUser) as IServiceFieldValueCollection;
                    if (objServiceFieldValues != null)
                    {
                        string sValueToSelect = NullDefault.StringDefault;
                        bool bValidValue = NullDefault.BoolDefault;
                        objServiceFieldValues.ServiceField = iServiceFieldKey;
                        result += objServiceFieldValues.Load();
                        if (result.IsSuccess)
                        {
                            // The entered value is read again from the edit box named
                            // ebServiceField plus the field number, and converted to double before
                            // comparison.
                            result += this.CheckServiceFieldValue(objServiceFieldValues,
                                Converter.CastToDouble(GetControlValueContaining("ebServiceField" +
                                Converter.CastToString(p_iServiceField))), ref bValidValue, ref sValueToSelect);
                        }
                        else
                        {
                            // A failed load adds its own error, which also keeps the invalid
                            // branch below from running.
                            result += new Result(this, (int)HandlerErrorCodes.LoadFailure,
                                ResultSeverity.Error, "Unable to load ServiceFieldValues in " +
                                "ValidateServiceFieldValues().");
                        }
                        // bValidValue is set true only by a match in CheckServiceFieldValue, so a
                        // loaded list with no match leads here. The message gets the decorated
                        // edit box name and the comma separated list of allowed values, such as 1,
                        // 2, 3.
                        if (result.IsSuccess && !bValidValue)
                        {
                            p_bIsValidValue = false;
                            result += DisplayMessage(_INVALIDSERVICEFIELDVALUE, GetDecoratedName("ebServiceField" +
                                                     Converter.CastToString(p_iServiceField)),
                                                     NullDefault.StringDefault, sValueToSelect, 1);
                        }
                    }
                    else
                    {
                        // A collection that cannot be created is reported as an error, but
                        // p_bIsValidValue stays true.
                        result += new Result(this, (int)HandlerErrorCodes.NullArgument,
                            ResultSeverity.Error, "Unable to create ServiceFieldValueCollection " +
                            "object in ValidateServiceFieldValues().");
                    }
                }
            }
            else
            {
                result += new Result(this, (int)HandlerErrorCodes.NullArgument, ResultSeverity.Error,
                    "Null object AddressService in CompList in ValidateServiceFieldValues().");
            }
            return result;
        }

        /// <summary>
        /// This function checks the ServiceFieldValue to see if it is valid. It also
        /// prepares an appropriate message for the MessageBox if the value is invalid.
        /// </summary>
        private Result CheckServiceFieldValue(IServiceFieldValueCollection p_objServiceFieldValues,
                                              double p_dValueToCompare, ref bool p_bValidValue,
                                              ref string p_sValueToSelect)
        {
            // The scan below both sets the validity flag and builds the list of allowed values for
            // the message.
            Result result = Result.Success;

            #region description

            //A collection of all the service field values is compared with the 
            //user entered service field value.
            //p_sValueToSelect contains the string wherein the service field values are
            //separated by commas.

            #endregion
            foreach (IServiceFieldValue objServiceFieldValue in p_objServiceFieldValues)
            {
                // The match uses exact == on doubles, so an entry must equal a stored value
                // exactly. The first match stops the scan.
                if (objServiceFieldValue.Value == p_dValueToCompare)
                {
                    // p_bValidValue is never set false here; its starting value comes from the
                    // caller.
                    p_bValidValue = true;
                    break;
                }
                // Each non-matching value is appended with a trailing comma and space. The string
                // then holds the values seen before a match, or all of them when none matches, and
                // it is appended to whatever the caller passed in.
                p_sValueToSelect += Converter.CastToString(objServiceFieldValue.Value) + ", ";
            }
            // The cleanup runs only when something was appended. For values that print as 1, 2 and
            // 3, "1, 2, 3, " is trimmed to "1, 2, 3," and then the last character, the comma, is
            // removed to give "1, 2, 3".
            if (p_sValueToSelect != NullDefault.StringDefault)
            {
                p_sValueToSelect = p_sValueToSelect.Trim();
                p_sValueToSelect = p_sValueToSelect.Remove(p_sValueToSelect.Length-1 , 1);
            }
            return result;
        }
        #endregion

        #region Quantity Fields for Account

        /* The following part of the code provides functionality to both create new services on 
         * this page and to modify services for accounts. The functions and event handlers
         * ensure the proper rendering of QuantityFields for the service. This part of the code
         * also checks to see if QuantityItems for the service compares with their Minimum and
         * Maximum values.
         * 
         * Please refer to the notes of service fields for identification of control variables
         * like p_iQtyFieldLength, p_iQtyItemLength, p_iRowPosition
         */


        /// <summary>
        /// This function renders QtyFields on the screen for both account and address based
        /// service. This function determines the service category and uses the appropriate 
        /// function accordingly.
        /// </summary>
        private Result RenderQtySection(object p_objAccountAddressService)
        {
            Result result = Result.Success;
            // The quantity page is swapped into its container first, and the group area looked up
            // below is expected on that page. A failed swap skips everything and returns that
            // failure.
            result += this.SwapView(_QUANTITYGARBAGEFIELDUserControlContainer,
                                    base.PagePath + _ACCOUNTQTYGARBAGESERVICEPOSFIELDSPage);
            
            if (result.IsSuccess)
            {
                // A missing group area yields a NullControl error result, and nothing is drawn.
                GroupArea gaQuantityFields = this.FindControl(_QTYGARBAGESERVICEPOSFIELDGroupArea) as GroupArea;
                if (gaQuantityFields != null)
                {
                    // All three layout values start at the integer default. The two lengths are
                    // raised by the width pass, while the start row is handed unchanged to the
                    // render pass.
                    int iStartPos        = NullDefault.IntDefault;
                    int iQuantityFieldLength = NullDefault.IntDefault;
                    int iQuantityItemLength  = NullDefault.IntDefault;
                    gaQuantityFields.Title = "QUANTITY FIELDS";
                    gaQuantityFields.IconUrl = @"Billing\Account\ServiceApplet\32x32_QuantityFields.gif";
                    // The title and icon are set and the old controls cleared before a new
                    // DynamicGUI wraps the group area, so each call redraws the whole section.
                    gaQuantityFields.Controls.Clear();
                    DynamicGUI dgQuantityFields = new DynamicGUI(gaQuantityFields);
                    dgQuantityFields.SetToDefaultParent();
                    
                    // The type tests run in this order and the first match wins. A quantity field
                    // collection has its items loaded during both passes, an AddressService uses
                    // its attached quantity fields, and an AccountService uses its own. Any other
                    // object draws nothing and returns success.
                    if (p_objAccountAddressService is IQuantityFieldCollection)
                    {
                        // Get the maximum length for QuantityField title/description and QuantityItem
                        // to align the quantity fields and quantity items.
                        result += GetLengthForQtyFieldForAccountBasedService((IQuantityFieldCollection)
                                                                             p_objAccountAddressService,
                                                                             ref iQuantityFieldLength,
                                                                             ref iQuantityItemLength);
                        // Rendering happens only when the width pass succeeded, since every
                        // control position depends on those two widths.
                        if (result.IsSuccess)
                        {
                            result += RenderQtyFieldsForAccountBasedService(dgQuantityFields,
                                                                            iQuantityFieldLength,
                                                                            iStartPos,
                                                                            iQuantityItemLength,
                                                                            (IQuantityFieldCollection)
                                                                            p_objAccountAddressService);
                        }
                    }
                    else if (p_objAccountAddressService is IAddressService)
                    {
                        // Get the maximum length for QuantityField title/description and QuantityItem
                        // to align the quantity fields and quantity items.
                        result += GetLengthForQtyFieldUsingAddressService((IAddressService)
                                                                           p_objAccountAddressService,
                                                                          ref iQuantityFieldLength,
                                                                          ref iQuantityItemLength);
                        // The address path reads widths from already attached items, so this check
                        // fails only through the width method's result.
                        if (result.IsSuccess)
                        {
                            result += RenderQtyFieldsUsingAddressService(dgQuantityFields,
                                                                          iQuantityFieldLength,
                                                                          iStartPos,
                                                                          iQuantityItemLength,
                                                                          (IAddressService)
                                                                          p_objAccountAddressService);
                        }
                    }
                    else if (p_objAccountAddressService is IAccountService)
                    {
                        // The account path measures quantity fields already held on the
                        // AccountService; unlike the first branch, it loads nothing.
                        result += GetLengthForQtyFieldUsingAccountService((IAccountService)
                                                                           p_objAccountAddressService,
                                                                          ref iQuantityFieldLength,
                                                                          ref iQuantityItemLength);
                        if (result.IsSuccess)
                        {
                            result += RenderQtyFieldUsingAccountService(dgQuantityFields,
                                                                         iQuantityFieldLength,
                                                                         iStartPos,
                                                                         iQuantityItemLength,
                                                                         (IAccountService)
                                                                         p_objAccountAddressService);
                        }
                    }
                    
                }
                else
                {
                    result += new Result(this, (int)HandlerErrorCodes.NullControl, ResultSeverity.Error,
                                        "Null Control gaGarbageQuantityServiceFieldPos in RenderQtySection().");
                }
            
            }
            return result;
        }

        /// <summary>
        /// This function calculates the length for prefix for QuantityField title and
        /// Description and longest quantity item title for an account based service.
        /// The returned values are used to properly align the controls.
        /// </summary>
        private Result GetLengthForQtyFieldForAccountBasedService(IQuantityFieldCollection p_objQuantityFields,
                                                                  ref int p_iQtyFieldLength,
                                                                  ref int p_iQtyItemLength)
        {
            Result result            = Result.Success;

            // Each quantity field's width counts the title, the " - " separator and the
            // description. For example, a 4 character title with a 13 character description gives
            // 20; when that beats the stored width, the stored width becomes 23.
            foreach (IQuantityField objQtyField in p_objQuantityFields)
            {
                // Calculate maximum length of ((Title + " - ") + Description) for quantity fields
                if (objQtyField.Title.Length + " - ".Length + objQtyField.Description.Length > p_iQtyFieldLength)
                {
                    p_iQtyFieldLength = objQtyField.Title.Length + " - ".Length + objQtyField.Description.Length + 3;
                }

                // Items are loaded per quantity field through a new collection filtered by
                // QuantityFieldKey, so this pass costs one Load per field.
                // RenderQtyFieldsForAccountBasedService then loads the same items again.
                IQuantityItemCollection objQuantityItems = base.NewComponent(_QUANTITYITEMSMoniker, CurrentUser) as
                                                           IQuantityItemCollection;
                if (objQuantityItems != null)
                {
                    objQuantityItems.QuantityField = objQtyField.QuantityFieldKey;
                    result += objQuantityItems.Load();
                    if (result.IsSuccess)
                    {
                        foreach (IQuantityItem objQuantityItem in objQuantityItems)
                        {
                            // Calculate maximum length of (Title + " - ") for quantity items
                            if (objQuantityItem.Title.Length + " - ".Length > p_iQtyItemLength)
                            {
                                // An item title is tested with the separator but stored as its
                                // length plus 5. For example, a 5 character title tests as 8 and,
                                // if 8 beats the stored width, stores 10.
                                p_iQtyItemLength = objQuantityItem.Title.Length + 5;
                            }
                        }
                    }
                    else
                    {
                        // A failed load or creation adds an error, but the loop goes on to the
                        // next quantity field.
                        result += new Result(this, (int)HandlerErrorCodes.LoadFailure, ResultSeverity.Error,
                                             "Unable to load QuantityItems in GetLengthForQtyFieldForAccountBasedService().");
                    }
                }
                else
                {
                    result += new Result(this, (int)HandlerErrorCodes.NullArgument, ResultSeverity.Error,
                                         "Unable to create QuantityItemCollection object in GetLengthForQtyFieldForAccountBasedService().");
                }

            }
            return result;
        }

        /// <summary>
        /// This function renders QuantityFields and QuantityItems on the screen for an account
        /// based service such that QuantityField title/description and QuantityItem title/description
        /// are aligned properly.
        /// </summary>
        private Result RenderQtyFieldsForAccountBasedService(DynamicGUI p_dgAccountServices,
                                                            int p_iQtyFieldLength,
                                                            int p_iQtyFieldCtrlRowPosition,
                                                            int p_iQtyItemLength,
                                                            IQuantityFieldCollection p_objQuantityFields)
        {
            Result result = Result.Success;
            // The AccountService is taken from the component list, not from the parameters. Its
            // quantity fields are rebuilt here alongside the controls, so they match what is
            // drawn.
            IAccountService objAccountService = base.CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;
            if (objAccountService != null)
            {
                // Clear old data, not necessary on the first time though
                result += objAccountService.AccountQuantityFields.Clear();
                // Clearing before adding keeps a redraw from duplicating fields on the
                // AccountService. A failed clear means nothing is drawn.
                if (result.IsSuccess)
                {
                    foreach (IQuantityField objQtyField in p_objQuantityFields)
                    {
                        // Each definition gets a new AccountQuantityField, which is added to the
                        // AccountService only after all of its items succeed.
                        IAccountQuantityField objAccountQuantityField = base.NewComponent(_ACCOUNTQUANTITYFIELDMoniker, CurrentUser) as IAccountQuantityField;
                        if (objAccountQuantityField != null)
                        {
                            // Position value for generating a control
                            int iPos = 1;
                            // Position value in the row for a control
                            int iQtyItemRowPos = NullDefault.IntDefault;
                            // iPos starts at 1 for every field and is passed by reference, so
                            // CreateControlsForQuantityFields can move it on. iQtyItemRowPos
                            // likewise restarts for each field and is threaded by reference
                            // through every item's controls.
                            result += objAccountQuantityField.QuantityField.CopyFrom(objQtyField);
                            
                            if (result.IsSuccess)
                            {
                                // Every field header receives the same p_iQtyFieldCtrlRowPosition,
                                // since this method never changes that parameter.
                                result += CreateControlsForQuantityFields(p_dgAccountServices,
                                          p_iQtyFieldLength,
                                          p_iQtyFieldCtrlRowPosition,
                                          Converter.CastToString(objQtyField.QuantityFieldKey),
                                          objQtyField.Title, objQtyField.Description,
                                          ref iPos);
                            }
                            if (result.IsSuccess)
                            {
                                IQuantityItemCollection objQuantityItems = base.NewComponent(_QUANTITYITEMSMoniker, CurrentUser) as IQuantityItemCollection;
                                if (objQuantityItems != null)
                                {
                                    // The item collection is filtered by the current field's key
                                    // before Load, so each field draws only its own items.
                                    objQuantityItems.QuantityField = objQtyField.QuantityFieldKey;
                                    result += objQuantityItems.Load();
                                    if (result.IsSuccess)
                                    {
                                        foreach (IQuantityItem objQuantityItem in objQuantityItems)
                                        {
                                            // Each loaded item is wrapped in a new
                                            // AccountQuantityItem, and its controls get the item's
                                            // keys, limits, title, description and default
                                            // quantity.
                                            IAccountQuantityItem objAccountQuantityItem = base.NewComponent(_ACCOUNTQUANTITYITEMMoniker, CurrentUser) as IAccountQuantityItem;
                                            if (objAccountQuantityItem != null)
                                            {
                                                result += objAccountQuantityItem.QuantityItem.CopyFrom(objQuantityItem);
                                                if (result.IsSuccess)
                                                {
                                                    result += CreateControlsForQuantityItems(p_dgAccountServices,
                                                              p_iQtyItemLength,
                                                              Converter.CastToString(objQtyField.QuantityFieldKey),
                                                              Converter.CastToString(objQuantityItem.QuantityItemKey),
                                                              objQuantityItem.MaximumQuantity,
                                                              objQuantityItem.MinumumQuantity,
                                                              objQuantityItem.Title,
                                                              objQuantityItem.Description,
                                                              objQuantityItem.DefaultQuantity,
                                                              ref iQtyItemRowPos);
                                                }
                                                // An item joins the field's items only after both
                                                // its copy and its controls succeeded.
                                                if (result.IsSuccess)
                                                {
                                                    result += objAccountQuantityField.AccountQuantityItems.Add(objAccountQuantityItem);
                                                }
                                            }
                                            else
                                            {
                                                result += new Result(this, (int)HandlerErrorCodes.NullArgument,
                                                                     ResultSeverity.Error,
                                                                     "Unable to create object of AccountQuantityItem in " +
                                                                     "RenderQtyFieldsForAccountBasedService().");
                                                break;
                                            }
                                            if (!result.IsSuccess)
                                            {
                                                // Any failure breaks out of the item loop, and the
                                                // check below then keeps the field off the
                                                // AccountService.
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        result += new Result(this, (int)HandlerErrorCodes.LoadFailure,
                                                             ResultSeverity.Error,
                                                             "Unable to load QuantityItems in " +
                                                             "RenderQtyFieldsForAccountBasedService().");
                                        // A load failure or a null collection breaks out of the
                                        // field loop entirely, so later fields get neither
                                        // controls nor account data.
                                        break;
                                    }
                                }
                                else
                                {
                                    result += new Result(this, (int)HandlerErrorCodes.NullArgument, ResultSeverity.Error,
                                                         "Unable to create QuantityItemCollection object in " +
                                                         "RenderQtyFieldsForAccountBasedService().");
                                    break;
                                }
                            }
                           
                            // A failed field stops the whole loop. Fields already added stay on
                            // the AccountService, and their controls stay drawn.
                            if (!result.IsSuccess)
                            {
                                break;
                            }
                            if (result.IsSuccess)
                            {
                                // The field is added with every one of its items already attached.
                                result += objAccountService.AccountQuantityFields.Add(objAccountQuantityField);
                            }
                        }
                        else
                        {
                            result += new Result(this, (int)HandlerErrorCodes.NullArgument,
                                                 ResultSeverity.Error,
                                                            "Unable to create object of AccountQuantityField in RenderQtyFieldsForAccountBasedService().");
                            break;
                        }
                    }
                }
            }
            else
            {
                // Without an AccountService in the component list, no controls are drawn and an
                // error result is returned.
                result += new Result(this, (int)HandlerErrorCodes.NullArgument,
                            ResultSeverity.Error,
                            "Null object AccountService in CompList in RenderQtyFieldsForAccountBasedService().");
            }
            return result;
        }

        /// <summary>
        /// This function calculates the length for prefix for QuantityField title and
        /// Description and longest quantity item title for an address based service.
        /// The returned values are used to properly align the controls.
        /// </summary>
        private Result GetLengthForQtyFieldUsingAddressService(IAddressService p_objAddressService,
                                                               ref int p_iQtyFieldLength,
                                                               ref int p_iQtyItemLength)
        {
            Result result               = Result.Success;
            // Address based services already carry their quantity fields and items, so this pass
            // only reads them and never loads anything. The widths follow the same rule as the
            // account based pass.
            foreach (IAddressQuantityField objAddressQuantityField in p_objAddressService.AddressQuantityFields)
            {
                // Calculate maximum length of ((Title + " - ") + Description) for quantity fields
                if ((objAddressQuantityField.QuantityField.Title.Length + " - ".Length +
                     objAddressQuantityField.QuantityField.Description.Length) > p_iQtyFieldLength)
                {
                    // For example, a 6 character title with a 12 character description gives 21,
                    // and the stored width becomes 24 when 21 beats it.
                    p_iQtyFieldLength = objAddressQuantityField.QuantityField.Title.Length + " - ".Length +
                                        objAddressQuantityField.QuantityField.Description.Length + 3;
                }
                foreach (IAddressQuantityItem objAddressQuantityItem in objAddressQuantityField.AddressQuantityItems)
                {
                    // Calculate maximum length of (Title + " - ") for quantity items
                    if (objAddressQuantityItem.QuantityItem.Title.Length + " - ".Length > p_iQtyItemLength)
                    {
                        // The item width is title length plus 5, tested against title length plus
                        // 3.
                        p_iQtyItemLength = objAddressQuantityItem.QuantityItem.Title.Length + 5;
                    }
                }
            }

            // This pass has no failure path, so it always returns Success.
            return result;
        }

        /// <summary>
        /// This function calculates the length for prefix for QuantityField title and
        /// Description and longest quantity item title for an account/address service.
        /// The returned values are used to properly align the controls.
        /// </summary>
        private Result GetLengthForQtyFieldUsingAccountService(IAccountService p_objAccountService,
                                                               ref int p_iQtyFieldLength,
                                                               ref int p_iQtyItemLength)
        {
            Result result = Result.Success;
            // The same width rules apply here, read from the AccountService's own
            // AccountQuantityFields and their AccountQuantityItems. No Load is involved, so an
            // empty list leaves both widths at what the caller passed.
            foreach (IAccountQuantityField objAccountQuantityField in p_objAccountService.AccountQuantityFields)
            {
                // Calculate maximum length of ((Title + " - ") + Description) for quantity fields
                if ((objAccountQuantityField.QuantityField.Title.Length + " - ".Length +
                     objAccountQuantityField.QuantityField.Description.Length) > p_iQtyFieldLength)
                {
                    p_iQtyFieldLength = objAccountQuantityField.QuantityField.Title.Length + " - ".Length +
                                        objAccountQuantityField.QuantityField.Description.Length + 3;
                }
                foreach (IAccountQuantityItem objAccountQuantityItem in objAccountQuantityField.AccountQuantityItems)
                {
                    // Calculate maximum length of (Title + " - ") for quantity items
                    if (objAccountQuantityItem.QuantityItem.Title.Length + " - ".Length > p_iQtyItemLength)
                    {
                        // For example, a 7 character title tests as 10 and stores 12 when it beats
                        // the current item width.
                        p_iQtyItemLength = objAccountQuantityItem.QuantityItem.Title.Length + 5;
                    }
                }
            }
            // This pass always returns Success, so RenderQtySection always goes on to
            // RenderQtyFieldUsingAccountService on this path.
            return result;
        }
        #endregion
    }
}
