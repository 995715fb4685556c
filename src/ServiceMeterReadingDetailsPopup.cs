/*
 * Declares the controls of a popup page that lists meter readings: one group area, the gdReadings
 * grid and its twenty columns, plus a Page_Load that does nothing. The companion applet builds a
 * DataTable whose column names match these twenty column fields one for one, then adds it to that
 * grid.
 */
using System;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.AssetManagement;

namespace Welririx.Billing
{
	/// <summary>
	/// Represents the page class for ServiceMeterReadingDetailsPopup.aspx
	/// </summary>
	public class ServiceMeterReadingDetailsPopup : Page
	{		
		#region CONTROLS 
		#pragma warning disable 1591
		protected Welririx.UI.Web.Controls.GroupArea gaAddressServices;
		/// <summary>
		/// The applet finds this grid by the name gdReadings, both to load the readings and to
		/// return its state when the modal view closes.
		/// </summary>
		protected Welririx.UI.Web.Controls.Grid gdReadings;
		protected Welririx.UI.Web.Controls.GridColumn gcReadingKey;
		/// <summary>
		/// Its table column holds DateTime values. Readings run from 30 days before the billing
		/// cycle start to 23:59:59 on the 30th day after it.
		/// </summary>
		protected Welririx.UI.Web.Controls.GridColumn gcReadingDate;
		protected Welririx.UI.Web.Controls.GridColumn gcMeterID;
		protected Welririx.UI.Web.Controls.GridColumn gcReading;
		protected Welririx.UI.Web.Controls.GridColumn gcUsage;
		protected Welririx.UI.Web.Controls.GridColumn gcBillable;
		protected Welririx.UI.Web.Controls.GridColumn gcCycle;
		protected Welririx.UI.Web.Controls.GridColumn gcNoRead;
		protected Welririx.UI.Web.Controls.GridColumn gcAudit;
		protected Welririx.UI.Web.Controls.GridColumn gcReaderCode;
		protected Welririx.UI.Web.Controls.GridColumn gcProbCode;
		protected Welririx.UI.Web.Controls.GridColumn gcEstimate;
		protected Welririx.UI.Web.Controls.GridColumn gcInitial;
		protected Welririx.UI.Web.Controls.GridColumn gcFinal;
		protected Welririx.UI.Web.Controls.GridColumn gcReadyToBill;
		protected Welririx.UI.Web.Controls.GridColumn gcReadBy;
		protected Welririx.UI.Web.Controls.GridColumn gcSource;
		protected Welririx.UI.Web.Controls.GridColumn gcReason;
		protected Welririx.UI.Web.Controls.GridColumn gcFieldNotes;
		/// <summary>
		/// Its table column is Int32, unlike the Boolean flag columns before it.
		/// </summary>
		protected Welririx.UI.Web.Controls.GridColumn gcInspection;        
		#pragma warning restore 1591
		#endregion
		/// <summary>
		/// On Page Load. Does nothing here.
		/// </summary>
		/// <param name="sender">The source object.</param>
		/// <param name="e">The event arguments.</param>
		protected void Page_Load(object sender, EventArgs e)
		{

		}
	}
}
