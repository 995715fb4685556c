/*
 * Drives a remove-service wizard shown in a modal dialog, with all pages sharing one account
 * service component and two state values. InitView checks delete permission, loads the service by
 * key and opens either the stop page, when the service has billing transactions, or the deletion
 * confirmation page. The current page name is kept in state, and InitialLoad reads it back to
 * build the stop page's edit boxes or the summary message. Confirming deletion removes the service
 * and shows the summary; declining goes to the stop page, whose Done handler checks the dates,
 * stops the service and closes the dialog. Results are accumulated with += and most later steps
 * run only while the result is still a success.
 */
namespace Welririx.Billing
{
	using System;
	using System.Security;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;

	public class RemoveServiceApplet : ChildVisualApplet
	{
		#region Members

		/// <summary>
		/// Key under which SetDefaultValues adds the service component to CompList; every handler
		/// looks it up again by this key.
		/// </summary>
		private const string m_SERVICE						= "AccountService";
		/// <summary>
		/// Moniker used to create the service component and given to most generated edit boxes as
		/// their binding source.
		/// </summary>
		private const string m_MONIKER_SERVICE				= "Welririx.Billing.AccountService";
		// State variables
		private const string m_SV_CurrentPage				= "CurrentPage";
		/// <summary>
		/// State key holding the service code, saved just before removal so the summary page can
		/// still name the deleted service.
		/// </summary>
		private const string m_SV_ServiceName				= "ServiceName";
	
		// Page reference
		private const string m_PAGE_DELETEDSERVICE_SUMMARY	= "RemoveServiceDeletionSummary.aspx";
		private const string m_PAGE_DELETESERVICE_CONFIRMATION = "RemoveServiceDeletionConfirmation.aspx";
		private const string m_PAGE_STOPSERVICE				= "RemoveServiceStopInformation.aspx";

		#endregion Members

		#region Enums

		/// <summary>
		/// Structure to hold result codes
		/// </summary>
		public struct ResultCodesApplet
		{
			/// <summary>
			/// Used whenever the service component cannot be fetched from CompList.
			/// </summary>
			public const long NULLCompList				= 0; // Internal object, should never happen
			/// <summary>
			/// Used by GetStringStateValue when a state key holds no value.
			/// </summary>
			public const long NULLStateValue			= 1; // Internal object, should never happen
			/// <summary>
			/// Used by DisplayMessage when the local string lookup fails.
			/// </summary>
			public const long UNABLEToReadResource		= 2; // Internal object, should never happen
			/// <summary>
			/// Used by DisplayMessage when showing the loaded message fails.
			/// </summary>
			public const long FAILOperation				= 3; // Internal error
		}

		#endregion Enums

		#region Constructors

		/// <summary>
		/// Empty contrustor
		/// </summary>
		public RemoveServiceApplet()
		{
		}
		#endregion Constructors

		#region Protected Methods
			
		/// <summary>
		/// Both wizard values are cleared before base cleanup so a later run cannot pick up a stale
		/// page or service name.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			ClearStateValue(m_SV_CurrentPage);
			ClearStateValue(m_SV_ServiceName);

			base.CleanUpStateSettings ();
		}


		/// <summary>
		/// Initialize the default settings for the applet. This includes
		/// creating the component objects to be used.
		/// Note: You may want to extend the default view due to selection changes.
		/// </summary>
		protected override Result SetDefaultValues() 
		{
			
			Result res = Result.Success;

			// The service component is only created if the base defaults succeeded.
			res += base.SetDefaultValues();

			if (res.IsSuccess)
			{
				IAccountService service = NewComponent(m_MONIKER_SERVICE, CurrentUser) as IAccountService;
				// If creation yields nothing usable, nothing is added and no error is recorded
				// here; the handlers later report NULLCompList instead.
				if (service != null)
				{
					CompList.Add(service, m_SERVICE);
				}
			}

			return res;
		}
		#endregion Protected Methods	
		
		#region Public Methods

		/// <summary>
		/// Opens the Remove Service wizard as a modal dialog.
		/// </summary>
		public Result InitView(int p_iServiceKey) 
		{
			Result res = Result.Success;
		
			// Without delete-service access the method returns Success without opening anything.
			if (CurrentUser.HasAccess((int)Welririx.Security.Authorization.FunctionsSecurity.AccessControl.BillingDeleteService) == true)
			{
				string strStartPage = NullDefault.StringDefault;
				IAccountService service = CompList.GetByID(m_SERVICE) as IAccountService;
				if (service != null)
				{
					service.AccountServiceKey = p_iServiceKey;
					res += service.LoadByKey();
				}
				else
				{
					// A failed lookup makes res a failure, so the billing check and the window
					// opening below are both skipped.
					res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get ServiceCollection object from CompList in InitView().");
				}
				if (res.IsSuccess)
				{
					// Then check if the service's process has transactions in Billing process
					bool isServiceInBillingProcess = true;
					res += service.IsServiceInBillingProcess(ref isServiceInBillingProcess);
					
					if (isServiceInBillingProcess == true)
					{
						strStartPage = m_PAGE_STOPSERVICE;
					}
					else
					{
						strStartPage = m_PAGE_DELETESERVICE_CONFIRMATION;
					}
				}

				//
				// Call the method that opens the modal window.
				//
				if (res.IsSuccess)
				{
					// The start page must be in state before the window opens, because InitialLoad
					// on that page reads it to choose what to render.
					SaveStateValue(m_SV_CurrentPage, strStartPage);
					// Opens the chosen page in a 640 by 376 dialog.
					res += OpenModalWindow(PagePath + "/" + strStartPage, 640, 376, "Stop Service");
				}
			}
							
			return res;
		}

		/// <summary>
		/// Called after the applet is sucesfully initialize from the calling applet
		/// to perform an initial loading
		/// </summary>
		protected override Result InitialLoad() 
		{
			
			Result res = Result.Success;
			// Assigned rather than added, so the base result replaces the initial Success.
			res = base.InitialLoad();

			if (res.IsSuccess)
			{
				string strPage = NullDefault.StringDefault;
				// If the page name is missing from state, an error result is returned and nothing
				// is rendered.
				res += GetStringStateValue(m_SV_CurrentPage, ref strPage);
				if (res.IsSuccess)
				{
					// The confirmation page matches no case, so it gets no extra rendering here.
					switch (strPage)
					{

						case m_PAGE_STOPSERVICE:
						{
							// Summary Page
							res += RenderServiceSummaryPage();
							break;
						}
						case m_PAGE_DELETEDSERVICE_SUMMARY: 
						{
							res += SetDeletedServiceSummaryMessage();
							break;
						}
					}
				}
			}
			return res;
		}

		public Result OnClickServiceDeletionConfirmationYes() 
		{
			Result res = Result.Success;
			IAccountService service = CompList.GetByID(m_SERVICE) as IAccountService;
			if (service != null)
			{
				// The service code is saved before RemoveService and Clear so
				// SetDeletedServiceSummaryMessage can build its message from state afterwards.
				SaveStateValue(m_SV_ServiceName, service.ServiceOptions.ServiceDefinition.Service);
				res += service.RemoveService();

				if (res.IsSuccess)
				{
					res += service.Clear();
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in OnClickServiceDeletionConfirmationYes().");
			}

			//Go to the summary
			if (res.IsSuccess)
			{
				// The summary is shown only when removal and Clear succeeded; otherwise the
				// current page stays and the failed result is returned.
				res += DisplayPage(m_PAGE_DELETEDSERVICE_SUMMARY);
			}
			return res;
		}
		
		public Result OnClickServiceDeletionConfirmationNo() 
		{
			Result res = Result.Success;
			//Go back to the Stop page
			res += DisplayPage(m_PAGE_STOPSERVICE);
			return res;
		}

		public Result OnClickStopServiceDone() 
		{
			Result res = Result.Success;
			// When page validation fails, nothing is stopped and the method still returns Success.
			if (ValidatePageControls() == true)
			{
				IAccountService service = CompList.GetByID(m_SERVICE) as IAccountService;
				if (service != null)
				{
					// The stop date entered on the page is checked against the start date held by
					// the service; on failure a message is attached to the To box and the dialog
					// stays open.
					if (ValidateDate(service.StartDateTime, service.StopDateTime) == false)
					{
						// The To Date is less that the FROM date
						// Run Common Validation
						res += DisplayMessage("GREATERTODate", "ebServiceToDate");
					}
					else
					{
						// Stops the service and, only on success, closes the dialog asking the
						// caller to refresh.
						res += service.StopAccountService();
                        if (res.IsSuccess)
                        {
                            // Call the refresh method on the client
                            res += CloseModalView(true, "Refresh");
                        }
                    }
				}
				else
				{
					res += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Service object from CompList in OnClickStopServiceDone().");
				}
			}
			return res;
		}

		/// <summary>
		/// Called when the user click on the Search other Knowledge base button.
		/// </summary>
		public Result OnClickSearchKnowledgeBase() 
		{
			// Does nothing and always returns Success.
			Result res = Result.Success;
			
			return res;
		}

		/// <summary>
		/// Called when the user click on the close button.
		/// </summary>
		public Result OnClickServiceDeletionSummaryDone() 
		{
			Result res = Result.Success;
			// Closes the dialog passing "Close" as the caller action.
			res += CloseModalView(true, "Close");
			return res;
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Goes to the page specified.
		/// </summary>
		private Result DisplayPage(string p_strPageName) 
		{
			Result res = Result.Success;
			// The page name is stored before switching so InitialLoad on the new page can pick the
			// right rendering.
			SaveStateValue(m_SV_CurrentPage, p_strPageName);
			res += SetViewPage(PagePath + "/" + p_strPageName);
			return res;
		}
		
		/// <summary>
		/// Sets the validation message for a control.
		/// </summary>
		private Result DisplayMessage(string p_strMsgID, string p_strControlID) 
		{
			Result res = Result.Success;
			string strResourceValue = p_strMsgID;
			// strResourceValue is preset to the message ID before the lookup; the lookup receives
			// it by reference.
			res += ServerApplication.Strings.LoadLocalString(ref strResourceValue, this, p_strMsgID);
			if (res.IsSuccess) 
			{
				// An empty control ID shows a warning message box; any other ID attaches the text
				// to that control, as OnClickStopServiceDone does with ebServiceToDate.
				if (p_strControlID.Equals(NullDefault.StringDefault)) 
				{
					res += OpenMessageBox(strResourceValue, CmdShowMessageBox.MessageBoxType.Warning);
				}
				else 
				{							
					res += SetValidationMessage(p_strControlID, strResourceValue);
				}
				// A display failure adds FAILOperation on top of the failed result.
				if (!res.IsSuccess) 
				{
					res += new Result(this, ResultCodesApplet.FAILOperation, ResultSeverity.Error, "Display Message failed in DisplayMessage().");
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.UNABLEToReadResource, ResultSeverity.Error, "Unable to read resource file in DisplayMessage().");
			}
			return res;
		}

		/// <summary>
		/// Gets a string value from a state variable.
		/// </summary>
		private Result GetStringStateValue(string p_strStateObject, ref string p_strStateValue) 
		{
			Result res = Result.Success;			
			string strValue = NullDefault.StringDefault;
			object objState = GetStateValue(p_strStateObject);
			if (objState != null)
			{
				// A value that is not a string leaves the empty default and still counts as
				// success.
				if (objState is string) 
				{
					strValue = Converter.CastToString(objState);
				}				
			}
			else
			{
				res += new Result(this, ResultCodesApplet.NULLStateValue, ResultSeverity.Error, "Unable to get " + p_strStateObject + " from state in GetStringStateValue().");
			}
			// The out value is always assigned, even when the state value was missing.
			p_strStateValue = strValue;
			return res;
		}

		/// <summary>
		/// Sets the message for the Service Deletion Summary page.
		/// </summary>
		private Result SetDeletedServiceSummaryMessage()
		{
			Result res = Result.Success;
			string strServiceDeleted = NullDefault.StringDefault;

			res += GetStringStateValue(m_SV_ServiceName, ref strServiceDeleted);
			if (res.IsSuccess)
			{
				// For a saved code of WATER the label reads "WATER Service sucessfully deleted."
				string strMessage = strServiceDeleted + " Service sucessfully deleted.";
				res += SetLabelValue("lblDeletedServiceMessage", strMessage);
			}
			return res;
		}

		/// <summary>
		/// Sets a label value.
		/// </summary>
		private Result SetLabelValue(string p_strLabelName, string p_strLabelValue)
		{
			Result res = Result.Success;
			// A missing label is skipped silently and the method still returns Success.
			Label lblLabel = this.FindControl(GetDecoratedName(p_strLabelName)) as Label;

			if(lblLabel != null)
			{
				lblLabel.Text = p_strLabelValue;
			}
			return res;
		}

		/// <summary>
		/// Validates the dates on the Stop summary page.
		/// </summary>
		private bool ValidateDate(DateTime p_dtStartDate, DateTime p_dtStopDate)
		{
			bool blnResult = true;

			// Fails only when a stop date is set and is not after the start: equal start and stop
			// return false, while an unset stop of DateTime.MinValue always passes.
			if (p_dtStopDate > DateTime.MinValue && p_dtStartDate >= p_dtStopDate)
			{
				blnResult = false;
			}
			return blnResult;
		}

		/// <summary>
		/// Renders the Service Summary Page
		/// </summary>
		private Result RenderServiceSummaryPage()
		{
			Result res = Result.Success;

			IAccountService service = CompList.GetByID(m_SERVICE) as IAccountService;
			if (service != null)
			{
				// Left-column fields get a 95 pixel label offset; the description boxes in column
				// 2 pass 0.
				int iLabelOffset = 95;
				// Row counter: a code box and its description share a row in columns 1 and 2, and
				// the post-increment on the column 2 add moves to the next row, e.g. service code
				// and description on row 0, the dates on row 1.
				int iVerticalSpacing = 0;
				GroupArea gaArea = this.FindControl(GetDecoratedName("gaMain")) as GroupArea;
				if (gaArea != null)
				{
					EditBox ebServiceName = CreateEditBox("ebServiceName", "Service", "Code for the service.", m_MONIKER_SERVICE, "AccountService.ServiceOptions.ServiceDefinition.Service", EditBox.TextFormats.Default, false, false, 200, iLabelOffset);	
					ebServiceName.MaxLength = 8;
					ebServiceName.Text = service.ServiceOptions.ServiceDefinition.Service;
					gaArea.PositionedControls.AddAtPosition(ebServiceName, 1, iVerticalSpacing);

					EditBox ebServiceDescription = CreateEditBox("ebServiceDescription", "", "", m_MONIKER_SERVICE, "AccountService.ServiceOptions.ServiceDefinition.Description", EditBox.TextFormats.Default, false, false, 274, 0);	
					ebServiceDescription.MaxLength = 30;
					ebServiceDescription.Text = service.ServiceOptions.ServiceDefinition.Description;
					gaArea.PositionedControls.AddAtPosition(ebServiceDescription, 2, iVerticalSpacing++);
					
					EditBox ebServiceFromDate = CreateEditBox("ebServiceFromDate", "Service From", "Date indicating the start of the service.", m_MONIKER_SERVICE, "AccountService.StartDateTime", EditBox.TextFormats.Date, false, false, 200, iLabelOffset);	
					ebServiceFromDate.Required = false;
					ebServiceFromDate.Text = service.StartDateTime.Date.ToShortDateString();
					gaArea.PositionedControls.AddAtPosition(ebServiceFromDate, 1, iVerticalSpacing);
					
					// Only the To date is enabled, has a popup button and is required; every other
					// box on this page is created disabled.
					EditBox ebServiceToDate = CreateEditBox("ebServiceToDate", "To", "Date  indicating the stop of the service.", m_MONIKER_SERVICE, "AccountService.StopDateTime", EditBox.TextFormats.Date, true, true, 125, 17);	
					ebServiceToDate.Required = true;
					// A stop date of DateTime.MinValue means none is set, so the box is left
					// empty.
					if (service.StopDateTime != DateTime.MinValue)
					{
						ebServiceToDate.Text = service.StopDateTime.Date.ToShortDateString();
					}
					gaArea.PositionedControls.AddAtPosition(ebServiceToDate, 2, iVerticalSpacing++);

					EditBox ebServiceStatusName = CreateEditBox("ebServiceStatusName", "Service Status", "Code for the Service Status.", m_MONIKER_SERVICE, "AccountService.Status.Code", EditBox.TextFormats.Default, false, false, 200, iLabelOffset);	
					ebServiceStatusName.MaxLength = 6;
					ebServiceStatusName.Text = service.Status.Code;
					ebServiceStatusName.OnTextChangedRule = "OnChangeServiceStatus";
					gaArea.PositionedControls.AddAtPosition (ebServiceStatusName, 1, iVerticalSpacing);

					EditBox ebServiceStatusDescription = CreateEditBox("ebServiceStatusDescription", "", "", m_MONIKER_SERVICE, "AccountService.Status.Description", EditBox.TextFormats.Default, false, false, 274, 0);	
					ebServiceStatusDescription.MaxLength = 30;
					ebServiceStatusDescription.Text = service.Status.Description;
					gaArea.PositionedControls.AddAtPosition (ebServiceStatusDescription, 2, iVerticalSpacing++);
				
					EditBox ebServiceClassName = CreateEditBox("ebServiceClassName", "Service Class", "Code for the service class.", m_MONIKER_SERVICE, "AccountService.ServiceClass1.Code", EditBox.TextFormats.Default, false, false, 200, iLabelOffset);	
					ebServiceClassName.MaxLength = 6;
					ebServiceClassName.Text = service.ServiceClass1.Code;
					ebServiceClassName.OnTextChangedRule = "OnChangeServiceClass";
					gaArea.PositionedControls.AddAtPosition(ebServiceClassName, 1, iVerticalSpacing );

					EditBox ebServiceClassDescription = CreateEditBox("ebServiceClassDescription", "", "", m_MONIKER_SERVICE, "AccountService.ServiceClass1.Description", EditBox.TextFormats.Default, false, false, 274, 0);	
					ebServiceClassDescription.Text = service.ServiceClass1.Description;
					ebServiceClassDescription.MaxLength = 30;
					gaArea.PositionedControls.AddAtPosition (ebServiceClassDescription, 2, iVerticalSpacing++);

					EditBox ebServiceAreaName = CreateEditBox("ebServiceAreaName", "Service Area", "Code for the service area.", m_MONIKER_SERVICE, "AccountService.Area.Code", EditBox.TextFormats.Default, false, false, 200, iLabelOffset);	
					ebServiceAreaName.OnTextChangedRule = "OnChangeServiceArea";
					ebServiceAreaName.Text = service.Area.Code;
					ebServiceAreaName.MaxLength = 10;
					gaArea.PositionedControls.AddAtPosition(ebServiceAreaName, 1, iVerticalSpacing);

					EditBox ebServiceAreaDescription = CreateEditBox("ebServiceAreaDescription", "", "", "Welririx.Billing.Service", "Service.Area.Description", EditBox.TextFormats.Default, false, false, 274, 0);	
					ebServiceAreaDescription.MaxLength = 30;
					ebServiceAreaDescription.Text = service.Area.Description;
					gaArea.PositionedControls.AddAtPosition(ebServiceAreaDescription, 2, iVerticalSpacing++);

					// Each custom field is added only when its title is non-empty, takes the whole
					// next row in column 1, and is labelled with that title.
					if (service.ServiceOptions.ServiceField1.Title != NullDefault.StringDefault)
					{
						EditBox ebCustomField1 = CreateEditBox("ebCustomField1", service.ServiceOptions.ServiceField1.Title, "Service Custom Field", "Welririx.Billing.Service", "Service.ServiceValue1", EditBox.TextFormats.Double, false, false, 200, iLabelOffset);	
						// The value is shown only when it is greater than
						// NullDefault.DoubleDefault; otherwise the box stays empty.
						if (service.ServiceField1Value > NullDefault.DoubleDefault)
						{
							ebCustomField1.Text = service.ServiceField1Value.ToString();
						}
						ebCustomField1.MaxLength = 12;
						ebCustomField1.RangeMinValid = "0";
						ebCustomField1.DecimalPlaces = 2;
						gaArea.PositionedControls.AddAtPosition (ebCustomField1, 1, iVerticalSpacing++);
					}

					if (service.ServiceOptions.ServiceField2.Title != NullDefault.StringDefault)
					{
						EditBox ebCustomField2 = CreateEditBox("ebCustomField2", service.ServiceOptions.ServiceField2.Title, "Service Custom Field", "Welririx.Billing.Service", "Service.ServiceValue2", EditBox.TextFormats.Double, false, false, 200, iLabelOffset);	
						if (service.ServiceField2Value > NullDefault.DoubleDefault)
						{
							ebCustomField2.Text = service.ServiceField2Value.ToString();
						}
						ebCustomField2.MaxLength = 12;
						ebCustomField2.RangeMinValid = "0";
						ebCustomField2.DecimalPlaces = 2;
						gaArea.PositionedControls.AddAtPosition (ebCustomField2, 1, iVerticalSpacing++);
					}

					if (service.ServiceOptions.ServiceField3.Title != NullDefault.StringDefault)
					{
						EditBox ebCustomField3 = CreateEditBox("ebCustomField3", service.ServiceOptions.ServiceField3.Title, "Service Custom Field", "Welririx.Billing.Service", "Service.ServiceValue3", EditBox.TextFormats.Double, false, false, 200, iLabelOffset);	
						ebCustomField3.RangeMinValid = "0";
						ebCustomField3.DecimalPlaces = 2;
						ebCustomField3.MaxLength = 12;
						if (service.ServiceField3Value > NullDefault.DoubleDefault)
						{
							ebCustomField3.Text = service.ServiceField3Value.ToString();
						}
						gaArea.PositionedControls.AddAtPosition (ebCustomField3, 1, iVerticalSpacing++);
						iVerticalSpacing++;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Builds one edit box from its ID, label text and tip, binding moniker and path, text
		/// format, popup flag, enabled flag, pixel width and label offset.
		/// </summary>
		private EditBox CreateEditBox(string p_sID, string p_sLabelText, string p_sLabelTip, string p_sMoniker, string p_sBind, EditBox.TextFormats p_eTextFormat, bool p_bHasPopup, bool p_bEnabled, int p_iWidth, int p_iLabelOffset) 
		{
			EditBox eb = new EditBox();
			eb.LabelOffset = System.Web.UI.WebControls.Unit.Pixel(160);
			eb.Width = System.Web.UI.WebControls.Unit.Pixel(p_iWidth);
			eb.Enabled = p_bEnabled;
			eb.HasPopupButton = p_bHasPopup;
			eb.LabelOffset = p_iLabelOffset;
			eb.ID = p_sID;
			eb.LabelText = p_sLabelText;
			eb.LabelTip = p_sLabelTip;
			eb.Moniker = p_sMoniker;
			eb.Bind = p_sBind;
			eb.FormatType = p_eTextFormat;
			return eb;
		}
		#endregion Private Methods	
	}
}
