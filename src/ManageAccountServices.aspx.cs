/*
 * Info-viewer page for managing an account service. It declares a form, three group areas,
 * thirteen edit boxes for service and option values, a navigation bar with three buttons, two
 * user-control containers and an HTML comments control. Page_Load is empty and this class does not
 * subscribe it, so nothing here loads, validates or saves the displayed values.
 */
namespace Welririx.Billing
{
    using System;
    using System.Web.UI;
    using Welririx.UI.Web.Controls;

    public class ManageAccountServices : Welririx.UI.Web.Controls.InfoViewerPage
    {
        /// <summary>
        /// form1 uses the full HtmlControls type name because that namespace is not among the
        /// imports, which are only System, System.Web.UI and Welririx.UI.Web.Controls.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Welririx.UI.Web.Controls.GroupArea gaServiceDef;
        protected Welririx.UI.Web.Controls.EditBox ebDistrict;
        protected Welririx.UI.Web.Controls.EditBox ebAccountClass;
        protected Welririx.UI.Web.Controls.EditBox ebService;
        protected Welririx.UI.Web.Controls.EditBox ebStartDate;
        protected Welririx.UI.Web.Controls.EditBox ebStopDate;
        protected Welririx.UI.Web.Controls.EditBox ebStatus;
        protected Welririx.UI.Web.Controls.EditBox ebStatusDateTime;
        protected Welririx.UI.Web.Controls.Label lblLoadOrEditService;
        protected Welririx.UI.Web.Controls.GroupArea gaOptions;
        protected Welririx.UI.Web.Controls.EditBox ebServiceType;
        protected Welririx.UI.Web.Controls.EditBox ebClass1;
        protected Welririx.UI.Web.Controls.EditBox ebArea;
        protected Welririx.UI.Web.Controls.EditBox ebClass2;
        protected Welririx.UI.Web.Controls.EditBox ebConsumptionBillable;
        protected Welririx.UI.Web.Controls.EditBox ebImperviousArea;
        protected Welririx.UI.Web.Controls.NavigationBar nbAccountService;
        protected Welririx.UI.Web.Controls.Button btnSave;
        protected Welririx.UI.Web.Controls.Button btnSpacer;
        protected Welririx.UI.Web.Controls.Button btnClose;
        /// <summary>
        /// UCCServiceField and UCCQuantityGarbageField are containers, and no code in this class
        /// loads a control into either one.
        /// </summary>
        protected Welririx.UI.Web.Controls.UserControlContainer UCCServiceField;
        protected Welririx.UI.Web.Controls.UserControlContainer UCCQuantityGarbageField;
        protected Welririx.UI.Web.Controls.GroupArea gaServiceComments;
        /// <summary>
        /// htmlCmmntServiceComments is the only HTMLComments field in these classes, placed with
        /// the gaServiceComments group area.
        /// </summary>
        protected Welririx.UI.Web.Controls.HTMLComments htmlCmmntServiceComments;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
