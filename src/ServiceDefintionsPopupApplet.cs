namespace Welririx.Billing
{
	using System;
	using System.Resources;
	using Welririx.Core;
	using Welririx.Addresses;
	using Welririx.Billing;
	using Welririx.Core.Business;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;

	/// <summary>
	/// Represents the applet class for ServiceDefintionsPopup.aspx
	/// </summary>
	public class ServiceDefintionsPopupApplet : ChildVisualApplet
	{
		#region CONSTANTS

		/// <summary>
		/// Constant for the catalog object name of the Account component.
		/// </summary>
		private const string m_ACCOUNTMoniker = "Welririx.Billing.Account";

		/// <summary>
		/// The name of the ServiceDefintionsPopup.aspx page.
		/// </summary>
		private const string m_SERVICEDEFINITIONPOPUPPAGE = "ServiceDefintionsPopup.aspx";

		/// <summary>
		/// Constant for the Key Name in the State Basket for the Account
		/// </summary>
		private const string m_SVACCOUNTKEY = "AccountKey";

		/// <summary>
		/// The width of the Service Point Popup.
		/// </summary>
		private const int m_WIDTH = 695;

		/// <summary>
		/// The height of the Service Point Popup.
		/// </summary>
		private const int m_HEIGHT = 545;

		/// <summary>
		/// The title of the page.
		/// </summary>
		private const string m_PAGETITLE = "TITLEOfPage";

		#endregion 

		#region OVERRIDES

		/// <summary>
		/// Restriction - Applet page must be hosted by ServiceDefintionsPopup.aspx
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				// The popup loads only from this page under the applet's own path; renaming the
				// .aspx file means changing the page-name constant too.
				return this.PagePath + "/" + m_SERVICEDEFINITIONPOPUPPAGE;
			}
		}

		#endregion 

		#region STANDARD HANDLERS

		/// <summary>
		/// Sets default values when the applet is first started.
		/// </summary>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;
			res += base.SetDefaultValues();

			return res;
		}

		/// <summary>
		/// Clean up state settings before closing the applet.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue(m_SVACCOUNTKEY);
		}

		/// <summary>
		/// Public interface to open this applet.
		/// </summary>
		/// <param name="p_iAccountKey">The account key.</param>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		public Result InitView(int p_iAccountKey)
		{
			Result res = Result.Success;

			string sMsg = m_PAGETITLE;
			// sMsg starts as the resource key itself, so if the lookup fails the title falls back
			// to the key text rather than null.
			res += Strings.LoadLocalString(ref sMsg, this, m_PAGETITLE);

			if (res.IsSuccess)
			{
				// The account key is saved only when the window opened without error, so
				// InitialLoad finds no key after a failed title lookup and shows an empty grid.
				res += base.OpenModalWindow(this.PageUrl, m_WIDTH, m_HEIGHT, sMsg);
				this.SaveStateValue(m_SVACCOUNTKEY, p_iAccountKey);				
			}

			return res;
		}

		/// <summary>
		/// Load the Account object when the applet is first started.
		/// </summary>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			res += base.InitialLoad();

			if (res.IsSuccess)
			{
				// Get the Data table and fill the grid
				int? iAccountKey = (int?)GetStateValue(m_SVACCOUNTKEY);
				
				if( iAccountKey.HasValue )
				{
					IAccount objAccount = NewComponent(m_ACCOUNTMoniker, CurrentUser) as IAccount;

					if (objAccount != null)
					{					
                        objAccount.AccountKey = iAccountKey.Value;
						res += objAccount.LoadByKey();
						// The services grid fills only for an account that loaded, has a non-empty
						// number and has an address key above 1; otherwise the grid stays empty
						// and no error is added.
						if (res.IsSuccess && objAccount.Number != null && objAccount.Number.Length > 0
							&& objAccount.Address.AddressKey > 1)
						{
							System.Data.DataTable dtServices = null;
							res += CreateServicesDataTable(ref dtServices);

							IAddressServiceCollection acCollection = NewComponent(
								"Welririx.Billing.AddressServiceCollection", CurrentUser) as IAddressServiceCollection;
						    if (acCollection != null)
							{
								// GetServices fills the table built just above, so the column
								// names there must match what the collection writes and what the
								// grid columns bind to.
								res += acCollection.GetServices(objAccount.Address.AddressKey, objAccount.Occupant,
									ref dtServices);
							}
                            else
                            {
                                // This error is added but the check below stops the bind, so the
                                // grid is left empty.
                                res += new Result(this, ResultCodesApplet.NULLComponent
                                    , ResultSeverity.Error, "Unable to create object of AddressServiceCollection in InitView().");
                            }

							if (res.IsSuccess)
							{
								res += BindServicesGrid(dtServices);
							}
						}
					}
					else
					{
						res += new Result(this, ResultCodesApplet.NULLComponent
							, ResultSeverity.Error, "Unable to create object of Account in InitView().");
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Return the grid data of the selected row.
		/// </summary>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		public override Result DefaultSelectRule()
		{
			// Both OK and double-click close the modal with the grid state, so the caller receives
			// the selected row either way.
			GridState grdServices = GetControlValueContaining("gdServices") as GridState;

			return CloseModalView(grdServices);
		}

		/// <summary>
		/// Return the selected record if double clicked on the grid.
		/// </summary>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		public Result OnDblClickSendSelectedRecord()
		{
			GridState grdServices = GetControlValueContaining("gdServices") as GridState;
			return CloseModalView(grdServices);
		}

		#endregion
		
		#region PRIVATE HELPERS
		
		/// <summary>
		/// Bind the Services grid with the data.</summary>
		/// <param name="p_dtServices">Data Table to bind to the grid.</param>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		private Result BindServicesGrid(System.Data.DataTable p_dtServices)
		{
			Result res = Result.Success;
			Grid grdServices = FindControl("gdServices") as Grid;

			if (grdServices != null)
			{
				// The second argument is passed as false here and in the meter-readings popup
				// alike.
				res += grdServices.AddData(p_dtServices, false);
				
			}
			else
			{
				res += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
					"Null Grid Control gdServices in BindServicesGrid().");
			}

			return res;
		}

		/// <summary>
		/// Create the DataTable which is to be associated to the Grid
		/// </summary>
		/// <param name="p_dtServices">Data table of services</param>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		private Result CreateServicesDataTable(ref System.Data.DataTable p_dtServices)
		{
			Result res = Result.Success;

			try
			{
				p_dtServices = new System.Data.DataTable();

                p_dtServices.Columns.Add(new System.Data.DataColumn("gcAddressServiceKey", typeof(Int32)));
                p_dtServices.Columns.Add(new System.Data.DataColumn("gcAddressKey", typeof(Int32)));
                p_dtServices.Columns.Add(new System.Data.DataColumn("gcServiceOptionsKey", typeof(Int32)));
                p_dtServices.Columns.Add(new System.Data.DataColumn("gcServiceCategory", typeof(String)));
                p_dtServices.Columns.Add(new System.Data.DataColumn("gcService", typeof(String)));
                p_dtServices.Columns.Add(new System.Data.DataColumn("gcDistrict", typeof(String)));
                p_dtServices.Columns.Add(new System.Data.DataColumn("gcAccountClass", typeof(String)));
                p_dtServices.Columns.Add(new System.Data.DataColumn("gcMoveInInst", typeof(String)));

				// The identity column is added last and is not filled by the caller: each new row
				// gets 1000, 1001, 1002 and so on as a row key.
				System.Data.DataColumn identityColumn = new System.Data.DataColumn("gcServiceIdentityKey"
					, typeof(System.Int32));
				identityColumn.AutoIncrement = true;
				identityColumn.AutoIncrementSeed = 1000;
				identityColumn.AutoIncrementStep = 1;
				p_dtServices.Columns.Add(identityColumn);
            }
            catch (System.Exception e)
            {
                res += new Result(this, ResultCodesApplet.FAILEDOperation
                    , ResultSeverity.Error, e.Message + " in CreateServicesDataTable().");
            }

			return res;
		}
		#endregion

		#region RESULT CODES
		/// <summary>
		/// Represents the base struct for Result codes used in this applet.
		/// </summary>
		public struct ResultCodesApplet
		{
			/// <summary>
			/// 0 : NOTFOUNDControl : Control within the page cannot be found
			/// </summary>
			public const long NOTFOUNDControl = 0;
			/// <summary>
			/// 1 : NULLComponent : The component that being tried to instantiate is null.
			/// </summary>
			public const long NULLComponent = 1;
            /// <summary>
            /// 2 : FAILEDOperation : The called method failed.
            /// </summary>
            public const long FAILEDOperation = 2;            
		}
		#endregion
	}
}
