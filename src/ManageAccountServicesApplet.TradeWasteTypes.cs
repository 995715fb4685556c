/*
 * Builds and maintains the trade waste section of the account services applet. LoadTradeWasteTypes
 * draws one row per trade waste field through DynamicGUI, each with an "Expire" link that routes
 * to OnClickExpire. The selection and expiry paths both work on an IAccountTWFieldCollection kept
 * in page state under "AccountTWFieldCollection". Each path reads the collection, changes it,
 * saves it back and calls RenderTradeWasteTypeSection. Expiry is two-step:
 * ConfirmExpireTradeWasteType shows a confirmation whose answer is routed to
 * OnConfirmExpireTradeWasteType, and ExpireTradeWasteType then acts on the key stored under the
 * message id.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web.UI;


namespace Welririx.Billing 
{
	public partial class ManageAccountServicesApplet : Welririx.UI.Web.InfoViewerApplet
	{
		/// <summary>
		/// Result codes this applet attaches to the Result objects it builds.
		/// </summary>
		public struct AppletResultCodes
		{
			/// <summary>
			/// Constant codes 0 to 3 that this applet attaches to the Result objects it builds.
			/// </summary>
			public const long NULLComponent =0;
			public const long FAILEDOperation=1;
			public const long NOTFOUNDControl=2;
			public const long ENDOFRECORD=3;
		}

        #region Load Account Trade Waste Fields
        /// <summary>
        /// Draws one trade waste field, and p_isParent picks between a top-level entry and an entry
        /// nested in its own group area. The field key is appended to every control id so rows
        /// don't clash, e.g. key 42 gives ttTradeWasteType42 and lblExpire42.
        /// </summary>
        private Result LoadTradeWasteTypes(DynamicGUI p_tradeWasteType, int p_tradeWasteFieldKey, string p_tradeWasteFieldTitle, int p_row, bool p_isParent)
        {
            Result rslt = Result.Success;

            // Resets the insertion point so the row is not nested under the container left by a
            // previous call.
            p_tradeWasteType.SetToDefaultParent();

            if (p_isParent)
            {
                // A parent entry's template goes directly at row p_row.
                rslt += p_tradeWasteType.AddTextTemplate("ttTradeWasteType" + p_tradeWasteFieldKey, @"{img:BulletImage.gif}{0} {1}", 500, false, 1, p_row);
                // The two labels added next are nested inside this template.
                p_tradeWasteType.SetParent("ttTradeWasteType" + p_tradeWasteFieldKey);

                if (rslt.IsSuccess)
                    rslt += p_tradeWasteType.AddLabel("lblTradeWasteType" + p_tradeWasteFieldKey, p_tradeWasteFieldTitle, NullDefault.StringDefault, false,
                        DynamicGUI.ControlAlignment.Left, false, NullDefault.IntDefault, p_tradeWasteFieldTitle, true);
                if (rslt.IsSuccess)
                {
                    // The click is routed by the handler name "OnClickExpire", and the label is
                    // then found again by the same id to style it.
                    rslt += p_tradeWasteType.AddLabel("lblExpire" + p_tradeWasteFieldKey, "Expire", "OnClickExpire", true, DynamicGUI.ControlAlignment.Left, false, NullDefault.IntDefault, "Expire Trade Waste Type", true);
                    //Turns label to a hot link
                    Welririx.UI.Web.Controls.Label lbl = (this.FindControl("lblExpire" + p_tradeWasteFieldKey) as Welririx.UI.Web.Controls.Label);
                    // If the lookup fails, the label stays plain text and no error is raised.
                    if (lbl != null)
                    {
                        lbl.InfoViewerEnabled = true;
                        lbl.CssClass = "LabelBlue";
                    }
                }
            }
            else
            {
                // A child entry is wrapped in its own group area, with its template at row 0
                // inside it rather than at p_row.
                rslt += p_tradeWasteType.AddGroupArea("gaWasteType" + p_tradeWasteFieldKey, DynamicGUI.ControlAlignment.Left, true);

                if (rslt.IsSuccess)
                {
                    p_tradeWasteType.SetParent("gaWasteType" + p_tradeWasteFieldKey);
                    rslt += p_tradeWasteType.AddTextTemplate("ttTradeWasteType" + p_tradeWasteFieldKey, @"{img:Billing\Account\ServiceApplet\Bullet2.gif} {0} {1}", 500, false, 1, 0);
                }
                if (rslt.IsSuccess)
                {
                    p_tradeWasteType.SetParent("ttTradeWasteType" + p_tradeWasteFieldKey);
                }

                if (rslt.IsSuccess)
                    rslt += p_tradeWasteType.AddLabel("lblTradeWasteType" + p_tradeWasteFieldKey, p_tradeWasteFieldTitle, NullDefault.StringDefault, false,
                        DynamicGUI.ControlAlignment.Left, false, NullDefault.IntDefault, p_tradeWasteFieldTitle, true);
                if (rslt.IsSuccess)
                {
                    rslt += p_tradeWasteType.AddLabel("lblExpire" + p_tradeWasteFieldKey, "Expire", "OnClickExpire", true, DynamicGUI.ControlAlignment.Left, false, NullDefault.IntDefault, "Expire Trade Waste Type", true);
                    if (rslt.IsSuccess)
                    {
                        //Turns label to a hot link
                        Welririx.UI.Web.Controls.Label lbl = (this.FindControl("lblExpire" + p_tradeWasteFieldKey) as Welririx.UI.Web.Controls.Label);
                        if (lbl != null)
                        {
                            lbl.InfoViewerEnabled = true;
                            lbl.CssClass = "LabelBlue";
                        }
                    }
                }
            }

            // Restores the default parent so later additions by the caller are not nested inside
            // this row.
            p_tradeWasteType.SetToDefaultParent();

            return rslt;
        }
        #region Store Trade Wastes Types after the user select from pop-up window
        private Result ProcessSelectTradeWaste(object[] p_selectedAccountTWFields)
        {
            Result rslt = Result.Success;

            IAccountService objAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;

            if (null != objAccountService)
            {
                IAccountTWFieldCollection objAccountTWFields = (IAccountTWFieldCollection)GetStateValue("AccountTWFieldCollection");

                // With no collection in state, nothing is stored and Success is returned without
                // an error.
                if (null != objAccountTWFields)
                {
                    rslt += StoreEachTradeWaste(p_selectedAccountTWFields, objAccountTWFields, objAccountService.AccountServiceKey);

                    if (rslt.IsSuccess)
                    {
                        // Written back to state only after every add succeeded, so the next
                        // request sees the new fields before the section is redrawn.
                        SaveStateValue("AccountTWFieldCollection", objAccountTWFields);
                        rslt += RenderTradeWasteTypeSection(objAccountService);
                    }
                }
            }
            else
            {
                rslt += new Result(this, AppletResultCodes.NULLComponent,
                    ResultSeverity.SEV_ERROR, "Null object AccountService in CompList in OnCloseSelectTradeWasteApplet().");
            }

            return rslt;
        }

        /// <summary>
        /// p_params must not be null. An empty array adds nothing and returns Success.
        /// </summary>
        private Result StoreEachTradeWaste(object[] p_params, IAccountTWFieldCollection p_accountTWFields, int p_accountServiceKey)
        {
            Result rslt = Result.Success;

            //Store each fields into the collection
            for (int intCount = 0; intCount < p_params.Length; intCount++)
            {
                // If the component cannot be created, that entry is skipped without an error.
                IAccountTWField objAccountTWField = NewComponent("Welririx.Billing.AccountTWField") as IAccountTWField;

                if (null != objAccountTWField)
                {
                    //Assign attributes
                    objAccountTWField.TradeWasteFieldKey.TradeWasteFieldKey = Converter.CastToInt(p_params[intCount]);
                    // The key is set before LoadByKey so the field definition loads and its
                    // ResultValue can be copied below.
                    objAccountTWField.TradeWasteFieldKey.LoadByKey();
                    objAccountTWField.AccountService.AccountServiceKey = p_accountServiceKey;
                    // The effective date comes from the server's clock, and the starting value is
                    // copied from the field definition.
                    objAccountTWField.EffectiveDate = ServerApplication.GetDateNow();
                    objAccountTWField.ResultValue = objAccountTWField.TradeWasteFieldKey.ResultValue;

                    //Add to the collection
                    rslt += p_accountTWFields.Add(objAccountTWField);
                }
            }

            return rslt;
        }
        #endregion Store Trade Waste after the user select from pop-up window

        #region Expire Trade Waste Type
        private Result ConfirmExpireTradeWasteType()
        {
            Result rslt = Result.Success;

            // The user's answer is routed by name to OnConfirmExpireTradeWasteType.
            rslt += DisplayMessage("CONFIRMExpireWasteType", NullDefault.StringDefault, "OnConfirmExpireTradeWasteType", NullDefault.StringDefault, NullDefault.IntDefault);

            return rslt;
        }

        private Result ExpireTradeWasteType()
        {
            Result rslt = Result.Success;

            IAccountService objAccountService = CompList.GetByID(_ACCOUNTSERVICE) as IAccountService;

            if (null != objAccountService)
            {
                IAccountTWFieldCollection objAccountTWFields = (IAccountTWFieldCollection)GetStateValue("AccountTWFieldCollection");

                if (null != objAccountTWFields)
                {
                    // The key to expire must already be stored under the message id
                    // "CONFIRMExpireWasteType" before this runs.
                    int TheKeyToExpire = Converter.CastToInt(GetStateValue("CONFIRMExpireWasteType"));

                    foreach (IAccountTWField tmpAccountTWField in objAccountTWFields)
                    {
                        //Look for the key based on 'CONFIRMExpireWasteType'
                        if (tmpAccountTWField.TradeWasteFieldKey.TradeWasteFieldKey == TheKeyToExpire && tmpAccountTWField.TradeWasteFieldKey.Parent != -1)
                        {
                            // A key above 1 is expired and written back through Update. Otherwise
                            // the entry is only removed from the in-memory collection, with no
                            // update call.
                            if (tmpAccountTWField.AccountTWFieldKey > 1)
                            {
                                tmpAccountTWField.TradeWasteFieldKey.Parent = -1; //Block it from being selected
                                tmpAccountTWField.ExpireDate = DateTime.Now; //Expire the Account Trade Waste Field
                                rslt += tmpAccountTWField.Update();

                                if (rslt.IsSuccess)
                                    objAccountTWFields.Remove(tmpAccountTWField); //Remove it from the collection

                                // Leaves the loop right after the change so enumeration does not
                                // continue over a modified collection; only the first match is
                                // handled.
                                break;
                            }
                            else
                            {
                                objAccountTWFields.Remove(tmpAccountTWField); //Remove it from the collection
                                break;
                            }
                        }
                    }

                    // When nothing matched, the unchanged collection is still saved and the
                    // section redrawn.
                    if (rslt.IsSuccess)
                    {
                        SaveStateValue("AccountTWFieldCollection", objAccountTWFields);
                        rslt += RenderTradeWasteTypeSection(objAccountService);
                    }
                }
                else
                {
                    rslt += new Result(this, AppletResultCodes.NULLComponent,
                        ResultSeverity.SEV_ERROR, "Null object AccountTWFieldCollection in ExpireTradeWasteType().");
                }
            }
            else
            {
                rslt += new Result(this, AppletResultCodes.NULLComponent,
                    ResultSeverity.SEV_ERROR, "Null object AccountService in CompList in ExpireTradeWasteType().");
            }

            return rslt;
        }
        #endregion Expire Trade Waste Type
        #endregion Load Account Trade Waste Fields
    }
}
