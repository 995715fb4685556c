namespace Welririx.Billing
{
	using System;
	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;
	using Welririx.Core.Business;

	/// <summary>
	/// Represents the page class for ServiceSuspendedServices.aspx
	/// </summary>
	public class ServiceSuspendedServices : Page
	{
        #region CONTROLS
        #pragma warning disable 1591
        /// <summary>
        /// The applet finds these controls by ID string ("ebSuspendFromDate", "ebStopDate"), so
        /// their IDs must not change.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Welririx.UI.Web.Controls.GroupArea gaServiceDef;
        protected Welririx.UI.Web.Controls.EditBox ebSuspendFromDate;
        protected Welririx.UI.Web.Controls.EditBox ebStopDate;
        protected Welririx.UI.Web.Controls.NavigationBar nbAccountService;
        protected Welririx.UI.Web.Controls.Button btnOk;
        protected Welririx.UI.Web.Controls.Button btnSpacer;
        protected Welririx.UI.Web.Controls.Button btnClose;
        #pragma warning restore 1591
        #endregion
        #region HANDLES EVENTS

		/// <summary>
		/// On Page Load. Does nothing here.
		/// </summary>
		/// <param name="sender">The source object.</param>
		/// <param name="e">The event arguments.</param>
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
        #endregion 
    }
}
