using System;
using System.Web.UI.WebControls;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Search;
using Welririx.Addresses;

namespace Welririx.Billing
{
	/// <summary>
	/// User control.
	/// </summary>
	public class ServicePositionAddressPopUp : System.Web.UI.UserControl
	{
		#region CONTROLS
        /// <summary>
        /// These fields are bound by ID to controls in the .ascx markup, so a field may be renamed
        /// only together with its control.
        /// </summary>
        protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;
        protected Welririx.UI.Web.Controls.UserControlContainer UserControlContainer1;
        protected Welririx.UI.Web.Controls.Label lbAddress;
        protected Welririx.UI.Web.Controls.UserControlContainer AddressUCC1;
        protected Welririx.UI.Web.Controls.Grid gdSearch;
        protected Welririx.UI.Web.Controls.SearchGridLayout SglAssetPopUp;
        protected Welririx.UI.Web.Controls.Grid Grid1;
		#endregion

		#region HANDLES EVENTS

		/// <summary>Handles the Load event of the Page control.
		/// <br/>Does nothing here.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region INTERNALS

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so any handlers wired there exist
			// before the Init event is raised.
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion
	}
}
