namespace Welririx.Billing
{
	using System;
	using System.Data;
	using System.Resources;
	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.AssetManagement;
	using Welririx.UI.Web.Events;
	using Welririx.Core.Business;

	/// <summary>
	/// Represents the applet class for ServiceMeterReadingDetailsPopup.aspx
	/// </summary>
	public class ServiceMeterReadingDetailsPopupApplet : ChildVisualApplet
	{
        #region  CONSTANTS

		/// <summary>
		/// Name of Service Meter Reading Details Popup page.
		/// </summary>
		private const string m_SERVICEMETERREADINGDETAILSPAGE = "ServiceMeterReadingDetailsPopup.aspx";
		
		/// <summary>
		/// Product family name for the Billing Product.
		/// </summary>
		private const string m_PRODUCTFAMILY = "Billing";
		
		/// <summary>
		/// The width of the Meter Readings Popup.
		/// </summary>
		private const int m_WIDTH = 695;

		/// <summary>
		/// The height of the Meter Readings Popup.
		/// </summary>
		private const int m_HEIGHT = 545;
		
		/// <summary>
		/// Constant for the Key Name in the State Basket for the Meter Readings Params.
		/// </summary>
		private const string m_SVMETERREADINGSPARAMS = "MeterReadingsParams";
		#endregion

		#region OVERRIDES

		/// <summary>
		/// Restriction - Applet page must be hosted by ServiceMeterReadingDetailsPopup.aspx
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return this.PagePath + "/" + m_SERVICEMETERREADINGDETAILSPAGE;
			}
		}

		/// <summary>
		/// Clean up state settings before closing the applet.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue(m_SVMETERREADINGSPARAMS);
		}

		/// <summary>
		/// Public interface to open this applet.
		/// </summary>
		/// <param name="objParamsToLoadMeterReadings">The parameters used to load the meter readings.</param>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		public Result InitView(params object[] objParamsToLoadMeterReadings)
		{
			Result res = Result.Success;

			// The parameters are saved after the window opens; InitialLoad reads them back from
			// state when the popup page loads.
			res += base.OpenModalWindow(this.PageUrl, m_WIDTH, m_HEIGHT, "Meter Readings");
            this.SaveStateValue(m_SVMETERREADINGSPARAMS, objParamsToLoadMeterReadings);

		    return res;
		}

		/// <summary>
		/// This method runs when the applets first starts. Used to load the meter readings into the grid.
		/// </summary>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			res += base.InitialLoad();

			if (res.IsSuccess)
			{
				// The cast throws if nothing was saved under this key. The order is fixed: [0]
				// cycle start date, [1] and [2] ints, [3] a boxed int that must be exactly int for
				// the direct cast.
				object[] objMeterReadingParams = (object[])GetStateValue(m_SVMETERREADINGSPARAMS);
                // An empty parameter array leaves the grid empty without any error.
                if (objMeterReadingParams.Length > 0)
                {
                    ILocationHistoryCollection lhcMeterReadings = NewComponent( 
							"Welririx.AssetManagement.LocationHistoryCollection", CurrentUser) 
							as ILocationHistoryCollection;
					if (lhcMeterReadings != null)
					{
						DateTime billingCycleStarting = Convert.ToDateTime(objMeterReadingParams[0]);
						// The window covers 30 days before the cycle start to the last second of
						// the 30th day after it; a start of 1 March gives 30 January 00:00:00 to
						// 31 March 23:59:59.
						DateTime dtFrom = billingCycleStarting.Date.AddDays(-30);
						DateTime dtTo = billingCycleStarting.Date.AddDays(+31).AddSeconds(-1);

                        Grid grdReadings = FindControl("gdReadings") as Grid;

                        if (grdReadings != null)
                        {
							DataTable dtMeterReadings = new DataTable();
							// Column names must match the grid's column IDs and what
							// GetMeterReadings writes; the grid binds by these names.
							dtMeterReadings.Columns.Add(new DataColumn ("gcReadingKey", typeof(Int32)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcReadingDate", typeof(DateTime)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcMeterID", typeof(string)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcReading", typeof(Double)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcUsage", typeof(Double)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcBillable", typeof(Double)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcCycle", typeof(Boolean)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcNoRead", typeof(Boolean)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcAudit", typeof(Boolean)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcReaderCode", typeof(string)));
                            dtMeterReadings.Columns.Add(new DataColumn("gcProbCode", typeof(string)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcEstimate", typeof(Boolean)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcInitial", typeof(Boolean)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcFinal", typeof(Boolean)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcReadyToBill", typeof(Boolean)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcReadBy", typeof(string)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcSource", typeof(string)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcReason", typeof(string)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcFieldNotes", typeof(string)));
							dtMeterReadings.Columns.Add(new DataColumn ("gcInspection", typeof(Int32)));

                            res += lhcMeterReadings.GetMeterReadings(dtFrom, dtTo, Converter.CastToInt(objMeterReadingParams[1])
								, Converter.CastToInt(objMeterReadingParams[2]), (int)objMeterReadingParams[3]
									, ref dtMeterReadings);

                            if (res.IsSuccess)
                            {
                                res += grdReadings.AddData(dtMeterReadings, false);
                            }
                        }
                        else
                        {
                            res += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
                                "Null Grid Control gdReadings in InitialLoad().");
                        }					
					}
					else
					{
						res += new Result(this, ResultCodesApplet.NULLComponent
							, ResultSeverity.Error, "Unable to create object of LocationHistoryCollection in InitialLoad().");
					}
				}
			}

			return res;
		}
		
        /// <summary>
        /// This method runs when the OK button is clicked.
        /// </summary>
        /// <returns>A Result object containing information regarding success/failure of the 
        /// execution of this method.</returns>
        public override Result DefaultSelectRule()
        {
            GridState sgReadings = GetControlValueContaining("gdReadings") as GridState;

            return CloseModalView(sgReadings);
        }

        /// <summary>
        /// Return the selected record if double clicked on the grid.
        /// </summary>
        /// <returns>A Result object containing information regarding success/failure of the 
        /// execution of this method.</returns>
        public Result OnDblClickSendSelectedRecord()
        {
            GridState sgReadings = GetControlValueContaining("gdReadings") as GridState;
            return CloseModalView(sgReadings);
        }
		#endregion

		#region RESULT CODES
		/// <summary>
		/// Result codes for this applet
		/// </summary>
		public struct ResultCodesApplet
		{
			/// <summary>
			/// 0 : NOTFOUNDControl
			/// </summary>
			public const long NOTFOUNDControl = 0;
			/// <summary>
			/// 1 : NULLComponent
			/// </summary>
			public const long NULLComponent = 1;
		}
		#endregion
	}
}
