/*
 * Routes a request to view an account service to a viewer chosen by the service's asset type.
 * InitView checks access, loads a fresh service component by key, maps its asset type to a child
 * applet name and launches that applet with the key. OnCloseServiceInfoApplet relays whatever the
 * child returns to this applet's own parent. The lifecycle overrides only defer to the base class.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
    /// <summary>
    /// Service InfoViewer
    /// </summary>
    public class AccountServiceInfoViewerApplet 
        : Welririx.UI.Web.InfoViewerApplet
    {
        #region Resultcodes
        public struct ResultCodesApplet
        {
            /// <summary>
            /// A static field, not a constant, so as declared it holds the default 0.
            /// </summary>
            public static long NULLComponent;
        }
        #endregion

        #region Construction

        public AccountServiceInfoViewerApplet()
            : base()
        {
        }
        #endregion

        #region Load Default Values
        
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
        }

        protected override Result SetDefaultValues()
        {
            Result rslt = base.SetDefaultValues();

            return rslt;
        }
        #endregion

        #region Initialise View
        /// <summary>
        /// Initialize the provider view for the applet.
        /// </summary>
        public Result InitView(int p_iServiceKey)
        {
            Result rslt = Result.Success;

            // Same access gate as the generic viewer. A failure returns Success without opening
            // anything.
            if (CurrentUser.HasAccess(10047))
            {
                // A local component that is not registered in CompList. It is used only to read
                // the asset type, and the child loads its own copy from the key.
                IAccountService objService = (IAccountService)NewComponent("Welririx.Billing.AccountService", CurrentUser);

                if (objService != null)
                {
                    objService.AccountServiceKey = p_iServiceKey;
                    rslt += objService.LoadByKey();
                }
                else
                {
                    rslt += new Result(this, ResultCodesApplet.NULLComponent
                        , ResultSeverity.SEV_ERROR
                        , "Service component is null in InitView");
                }

                string sAppletName = NullDefault.StringDefault;
                // A null component has already made rslt fail, so the switch never dereferences
                // null.
                if (rslt.IsSuccess)
                {
                    switch (objService.ServiceOptions.AssetType)
                    {
                        case ServiceDefinitionAssetType.Water:
                            sAppletName = "Welririx.Billing.AccountServiceWaterInfoViewerApplet";
                            break;
                        case ServiceDefinitionAssetType.Sewer:
                            sAppletName = "Welririx.Billing.AccountServiceSewerInfoViewerApplet";
                            break;
                        case ServiceDefinitionAssetType.StormWater:
                            sAppletName = "Welririx.Billing.AccountServiceStormInfoViewerApplet";
                            break;
                        // Any asset type not listed falls back to the generic viewer.
                        default:
                            sAppletName = "Welririx.Billing.AccountServiceGenericInfoViewerApplet";
                            break;

                    }
                }

                //Call registered child applet
                if (rslt.IsSuccess && !sAppletName.Equals(NullDefault.StringDefault))
                {
                    // The service key is the child's single argument, and the child's return
                    // arrives in OnCloseServiceInfoApplet.
                    rslt += this.CallChildApplet(sAppletName
                        , new EventDelegate(OnCloseServiceInfoApplet), new object[] { p_iServiceKey });
                }

            }

            return rslt;
        }

        /// <summary>
        /// Setup the controls with initialise data.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result rslt = Result.Success;

            rslt += base.InitialLoad();

            return rslt;
        }
        #endregion

        #region Event Handling

        public Result OnCloseServiceInfoApplet(params object[] p_arrInfo)
        {
            Result rslt = Result.Success;

            // Forwards only when a parent delegate names a method. Otherwise the child's returned
            // values are dropped and Success is returned.
            if (ParentDelegate != null && ParentDelegate.Method != null && ParentDelegate.Method.Length > 0)
            {
                rslt += this.CallParentDelegate(ParentDelegate.Method, p_arrInfo);
            }

            return rslt;
        }
        #endregion

    }
}
