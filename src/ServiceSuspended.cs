namespace Welririx.Billing
{
	using System;
	using System.Resources;
	
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;

	/// <summary>
	/// Summary description for ServiceSuspended.
	/// </summary>
	public class ServiceSuspended : System.Web.UI.UserControl
	{
	    #region CONTROLS

	    #pragma warning disable 1591
	    /// <summary>
	    /// The label fields must keep the same IDs as the controls in the .ascx markup.
	    /// </summary>
	    protected Welririx.UI.Web.Controls.Label lblSuspendedFrom;
	    protected Welririx.UI.Web.Controls.Label lblModify;
	    protected Welririx.UI.Web.Controls.Label lblSuspendService;
        #pragma warning restore 1591
	    #endregion
	    #region HANDLES EVENTS

		/// <summary>Handles the Load event of the Page control.
		/// <br/>Does nothing here.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	    #endregion		
	}
}
