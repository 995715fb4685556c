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
	/// Summary description for ServiceSuspendedServicesApplet.
	/// </summary>
	public class ServiceSuspendedServicesApplet : ChildVisualApplet
	{
        #region CONSTANTS

		/// <summary>
		/// The Alias string for the AccountServicePopup Object.
		/// </summary>
		private const string m_ACCOUNTSERVICE = "AccountService";
		/// <summary>
		/// The Object name of the Account Service Component.
		/// </summary>
		private const string m_ACCOUNTSERVICEMoniker = "Welririx.Billing.AccountService";
		
		/// <summary>
		/// The name of the ServiceSuspendedServices.aspx page.
		/// </summary>
		private const string m_SERVICESUSPENDEDSERVICESPAGE = "ServiceSuspendedServices.aspx";

		/// <summary>
		/// String name of the Suspended Date From text box.
		/// </summary>
		private const string m_SUSPENDFROMDATEEditBox = "ebSuspendFromDate";
		/// <summary>
		/// String name of the Suspended Date End text box.
		/// </summary>
		private const string m_SUSPENDENDDATEEditBox = "ebStopDate";
		/// <summary>
		/// String name of the Reverse Charges check box.
		/// </summary>
		private const string m_REVERSECHARGESCheckBox = "cbReverseCharges";
		/// <summary>
		/// The Message Alias for the warning message from Suspend and Unsuspend.
		/// </summary>
		private const string m_VALIDATEDATE = "ValidateDate";
		/// <summary>
		/// The Message Alias for the error message of the Comparison of between Suspended Dates.
		/// </summary>
		private const string m_COMPAREDATE = "CompareDate";
		/// <summary>
		/// The Message Alias for the error message required suspend dates.
		/// </summary>
		private const string m_REQUIREDDATE = "RequiredDate";

		/// <summary>
		/// String name for the status.
		/// </summary>
		private const string m_SVSTATUS = "Status";
		/// <summary>
		/// String name for the old Suspended date from.
		/// </summary>
		private const string m_SVOLDSUSPENDEDDATEFROM = "OldSuspendedDateFrom";
		/// <summary>
		/// String name for the old Suspended date to.
		/// </summary>
		private const string m_SVOLDSUSPENDEDDATETO = "OldSuspendedDateTo";
		/// <summary>
		/// String name for the Reverse Credit.
		/// </summary>
		private const string m_SVREVERSECREDIT = "ReverseCredit";
				
		/// <summary>
		/// Width of the suspend dates page not un-suspended.
		/// </summary>
		private const int m_SUSPENDWIDTH = 485;
		/// <summary>
		/// Width of the suspend dates page un-suspended.
		/// </summary>
		private const int m_UNSUSPENDWIDTH = 700;
		/// <summary>
		/// The height of the suspended date page.
		/// </summary>
		private const int m_HEIGHT = 320;

		/// <summary>
		/// The title of the page.
		/// </summary>
		private const string m_TITLEOFPAGE = "TITLEOfPage";
		#endregion

		#region OVERRIDES

		/// <summary>
		/// Restriction - Applet page must be hosted by ServiceSuspendedServices.aspx
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return this.PagePath + "/" + m_SERVICESUSPENDEDSERVICESPAGE;
			}
		}
		#endregion
		
		/// <summary>
		/// The constructor for this applet.
		/// </summary>
		public ServiceSuspendedServicesApplet()
		{
		}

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

            //Set the default values.
            if ( res.IsSuccess )
			{
				IAccountService objAccountService = NewComponent(m_ACCOUNTSERVICEMoniker
					, CurrentUser) as IAccountService;
				if (objAccountService != null)
				{
					// The component is registered under an alias so InitView and the save handler
					// can fetch the same instance from CompList.
					base.CompList.Add(objAccountService, m_ACCOUNTSERVICE);
				}
			}
			else
			{
				// This error is added only when the base defaults failed; if creating the
				// component returns null, nothing is reported here and InitView later reports the
				// null object.
				res += new Result(this, AppletResultCodes.FAILEDOperation
					, ResultSeverity.Error, "Unable to execute SetDefaultValues().");
			}
			return res;
		}

		/// <summary>
		/// Clean up state settings before closing the applet.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			this.ClearStateValue(m_SVSTATUS);
			this.ClearStateValue(m_SVOLDSUSPENDEDDATEFROM);
			this.ClearStateValue(m_SVOLDSUSPENDEDDATETO);
			this.ClearStateValue(m_SVREVERSECREDIT);
		}

		/// <summary>
		/// Public interface to open this applet.
		/// </summary>
		/// <param name="p_dtSuspendedFrom">The suspend from date.</param>
		/// <param name="p_dtSuspendedTo">The suspend to date.</param>
		/// <param name="p_dtOldSuspendedFrom">The previous suspend from date.</param>
		/// <param name="p_dtOldSuspendedTo">The previous suspend to date.</param>
		/// <param name="p_bReverseCredit">Whether the charges are reversed.</param>
		/// <param name="p_bStatus">Whether the service is suspended.</param>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		public Result InitView(DateTime p_dtSuspendedFrom, DateTime p_dtSuspendedTo
			, DateTime p_dtOldSuspendedFrom, DateTime p_dtOldSuspendedTo, bool p_bReverseCredit, bool p_bStatus)
		{
			Result res = Result.Success;

			IAccountService objAccountService = CompList.GetByID(m_ACCOUNTSERVICE) as IAccountService;
			if ( objAccountService != null ) 
			{
				// The new dates are kept on the component, not in state, so the save handler
				// validates whatever the page wrote back into these properties.
				objAccountService.SuspendFromDate = p_dtSuspendedFrom;
				objAccountService.SuspendToDate = p_dtSuspendedTo;

				// saving the message values in the state
				this.SaveStateValue(m_SVOLDSUSPENDEDDATEFROM, p_dtOldSuspendedFrom);
				this.SaveStateValue(m_SVOLDSUSPENDEDDATETO, p_dtOldSuspendedTo);
				this.SaveStateValue(m_SVREVERSECREDIT, p_bReverseCredit);

				if (res.IsSuccess)   // Should not change
				{
					// initialize the title
					string sMsg = m_TITLEOFPAGE;
					this.SaveStateValue(m_SVSTATUS, p_bStatus);
					res += this.GetPageTitle(ref sMsg);

					// show suspend applet
					if(p_dtOldSuspendedFrom == NullDefault.DateTimeDefault
						&& p_dtOldSuspendedTo == NullDefault.DateTimeDefault)
					{
						res += this.OpenModalWindow(this.PageUrl, m_SUSPENDWIDTH, m_HEIGHT, sMsg);
					}
					else
					{
						res += this.OpenModalWindow(this.PageUrl, m_UNSUSPENDWIDTH, m_HEIGHT, sMsg);
					}
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent
					, ResultSeverity.Error, "Null Account Service object in InitView().");
			}

			return res;
		}

		/// <summary>
		/// Loads values into the account service component. 
		/// </summary>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			res += base.InitialLoad();

			if (res.IsSuccess)   // Should not change
			{				
				CheckBox cbReverseCharges = FindControl(m_REVERSECHARGESCheckBox) as CheckBox;
				if (cbReverseCharges != null)
				{
					DateTime dtOldSuspendedDateFrom = Convert.ToDateTime(this.GetStateValue(
						m_SVOLDSUSPENDEDDATEFROM));
					DateTime dtOldSuspendedDateTo = Convert.ToDateTime(this.GetStateValue(
						m_SVOLDSUSPENDEDDATETO));

					// Perform this if the page is unsuspending.
					if(dtOldSuspendedDateFrom != NullDefault.DateTimeDefault
						&& dtOldSuspendedDateTo != NullDefault.DateTimeDefault)
					{
						// The saved flag is read back through string conversion because state
						// returns it as an object.
						cbReverseCharges.Checked 
							= Converter.StringToBoolean(Converter.CastToString(
								GetStateValue(m_SVREVERSECREDIT)));
						// The old period is appended to the checkbox caption, for example "
						// 01/03/2020 to 15/03/2020" in the short date format of the server
						// culture.
						cbReverseCharges.Text +=  " " + dtOldSuspendedDateFrom.Date.ToShortDateString()
							 + " to " + dtOldSuspendedDateTo.Date.ToShortDateString();
					}
					// Suspend page
					else
					{
						// With no earlier suspension there is nothing to reverse, so the checkbox
						// is hidden.
						cbReverseCharges.Visible = false;
					}
				}
			}

			return res;
		}
		#endregion

		#region COMPONENT RULES

		/// <summary>
		/// Saves the data into the Account Services component.
		/// </summary>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		public Result OnSaveSuspendAccountService()
		{
			Result res = Result.Success;
			IAccountService objAccountService = CompList.GetByID(m_ACCOUNTSERVICE) as IAccountService;

			if (objAccountService != null) 
			{
				// Validates the page to check if the dates that the user has entered are in correct order.
				bool bValid = NullDefault.BoolDefault;
				// ValidatePage may show a message or a field error and set bValid false; the
				// window closes only when both res and bValid are true.
				res += ValidatePage(objAccountService, out bValid);

				bool bReverseCredit = NullDefault.BoolDefault;
				if (res.IsSuccess)    // Should not change
				{
					if (bValid) // Should not change
					{
						// Get the reverse check value
						object objreverseChargesVal = base.GetControlValContaining(m_REVERSECHARGESCheckBox);
						if (objreverseChargesVal != null)
						{
							// The checkbox value is read only after validation passes, so an
							// invalid entry leaves bReverseCredit false for the check below.
							bReverseCredit = Converter.StringToBoolean(Converter.CastToString(objreverseChargesVal));
						}
					}
				}

				DateTime dtOldSuspendedFrom = Convert.ToDateTime(this.GetStateValue(
					m_SVOLDSUSPENDEDDATEFROM));
				DateTime dtOldSuspendedTo = Convert.ToDateTime(this.GetStateValue(
					m_SVOLDSUSPENDEDDATETO));
				if(dtOldSuspendedFrom != NullDefault.DateTimeDefault 
					&& dtOldSuspendedTo != NullDefault.DateTimeDefault)
				{
					// Reverse was asked for while the dates still equal the earlier suspension, so
					// a message is shown and the window closes below with bReverseCredit false.
					if (bReverseCredit && dtOldSuspendedFrom == objAccountService.SuspendFromDate
						&& dtOldSuspendedTo == objAccountService.SuspendToDate)
					{
						string sMsg = NullDefault.StringDefault;
						Strings.LoadLocalString(ref sMsg, this, "NOREVERSEACTION", 
							dtOldSuspendedFrom.Date.ToShortDateString(), dtOldSuspendedTo.Date.ToShortDateString());
						this.OpenMessageBox(sMsg);
						bReverseCredit = false;
					}
				}

				if (res.IsSuccess) //Should not change
				{
					if (bValid)  // Should not change
					{
						// close the modal window and send the values to the account applet
						res += base.CloseModalView(objAccountService.SuspendFromDate
							, objAccountService.SuspendToDate, bReverseCredit);
					}
				}
			}
			else
			{
				res += new Result(this, AppletResultCodes.NULLComponent
					, ResultSeverity.Error, "Null Account Service object in OnSaveSuspendAccountService().");
			}

			return res;
		}

		/// <summary>
		/// Load the message text for the page title
		/// </summary>
		/// <param name="sMsg">The string to be returned take in as a ref.</param>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		private Result GetPageTitle(ref string sMsg)
		{
			Result res = Result.Success;

			res += Strings.LoadLocalString(ref sMsg, this, m_TITLEOFPAGE);
			
			return res;
		}

		/// <summary>
		/// Validates the page to check if the dates that the user 
		/// has entered are in correct order.
		/// </summary>
		/// <param name="p_objAccountService">The account service object.</param>
		/// <param name="p_bValid">The true or false value passed out.</param>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		private Result ValidatePage(IAccountService p_objAccountService, out bool p_bValid)
		{
			Result res = Result.Success;

			p_bValid = NullDefault.BoolDefault;

			// initialize the title for the error message box.
			string sMsg = m_TITLEOFPAGE;
			res += this.GetPageTitle(ref sMsg);

			// check to see if one of the suspend dates has a value and the other doesn't.
			if((p_objAccountService.SuspendFromDate != NullDefault.DateTimeDefault
				&& p_objAccountService.SuspendToDate == NullDefault.DateTimeDefault)
				|| (p_objAccountService.SuspendFromDate == NullDefault.DateTimeDefault
				&& p_objAccountService.SuspendToDate != NullDefault.DateTimeDefault))
			{
				string sValidateDateMessage = m_VALIDATEDATE;
				res += Strings.LoadLocalString(ref sValidateDateMessage, this, m_VALIDATEDATE);

				res += this.OpenMessageBox(sValidateDateMessage, 
					CmdShowMessageBox.MessageBoxType.Ok	, sMsg, "", null, null);
			}
			else
			{
				p_bValid = true;
			}

			// only compare if there are valid dates entered
			if (p_bValid)
			{
				// Equal dates pass, so a one-day suspension is allowed. When both are empty they
				// compare equal and also pass.
				if(p_objAccountService.SuspendFromDate > p_objAccountService.SuspendToDate)
				{
					p_bValid = false;
					string sCompareMessage = m_COMPAREDATE;
					res += Strings.LoadLocalString(ref sCompareMessage, this, m_COMPAREDATE);
					res += this.Page.AddCommand(new CmdSetValidationMsg(
						m_SUSPENDENDDATEEditBox, sCompareMessage));
				}
				else
				{
					p_bValid = true;
				}
			}
			// validate if both the suspend fields need to be filled
			if(p_bValid)
			{
				object objStatus = GetStateValue(m_SVSTATUS);
				if (objStatus != null)
				{	
					// if the status is suspended, the dates are required when both fields are empty.
					if ((bool)objStatus)
					{
						// This check uses DateTime.MinValue while the checks above use
						// NullDefault.DateTimeDefault; it matches an empty field only if those two
						// values are the same.
						if(p_objAccountService.SuspendFromDate == System.DateTime.MinValue 
							&& p_objAccountService.SuspendToDate == System.DateTime.MinValue)
						{
							p_bValid = false;
							string sRequiredMessage = m_REQUIREDDATE;
							res += Strings.LoadLocalString(ref sRequiredMessage, this, m_REQUIREDDATE);
							res += this.Page.AddCommand(new CmdSetValidationMsg(
								m_SUSPENDFROMDATEEditBox, sRequiredMessage));
							res += this.Page.AddCommand(new CmdSetValidationMsg(
								m_SUSPENDENDDATEEditBox, sRequiredMessage));
						}
						else
						{
							p_bValid = true;
						}
					}
				}
				else
				{
					// A missing status adds an error but leaves p_bValid true; the save handler
					// still won't close because res is no longer a success.
					res += new Result(this, AppletResultCodes.NULLComponent 
						, ResultSeverity.Error, "Null Status State object in ValidatePage().");
				}
			}

			return res;
		}
		#endregion	

		#region APPLET RESULT CODES

		/// <summary>
		/// Result codes for this applet
		/// </summary>
		public struct AppletResultCodes
		{
			/// <summary>
			/// 0 : NULLComponent : The component or state object is null.
			/// </summary>
			public const long NULLComponent = 0;			
			/// <summary>
			/// 1 : FAILEDOperation : The called method failed.
			/// </summary>
			public const long FAILEDOperation = 1;
		}
		#endregion
	}
}
