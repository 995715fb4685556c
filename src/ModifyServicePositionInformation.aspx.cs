/*
 * Code-behind for a web page that only declares the server controls its markup binds to: route,
 * sequence, winter average, meter, asset type and service period boxes, several checkbox flags, a
 * navigation bar, two user-control containers and a group area. It subscribes an empty load
 * handler during initialization, so it reads, saves and validates nothing itself.
 */
namespace Welririx.Billing
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;

	/// <summary>
	///		Summary description for ModifyServicePositionInformation.
	/// </summary>
	public class ModifyServicePositionInformation: Page
	{
		protected EditBox ebRoute;
		protected EditBox ebSequence;
		protected EditBox ebWinterAverage;
		protected EditBox ebCurrentMeterId;
		protected Welririx.UI.Web.Controls.CheckBox chkSubtractive;
		protected Welririx.UI.Web.Controls.CheckBox chkHideReadingOnBill;
		protected Welririx.UI.Web.Controls.CheckBox chkIncludeReadingInUsageHistory;
		protected Welririx.UI.Web.Controls.CheckBox chkUseFordaysBetweenReading;
		protected EditBox ebAssetType;
		protected UserControlContainer uccPosition;
		protected EditBox ebServicePeriodFromInfo;
		protected EditBox ebServicePeriodToInfo;
		protected Welririx.UI.Web.Controls.CheckBox chkDontUseService;
		protected NavigationBar nbServicePosition;
		protected UserControlContainer uccMessage;
		protected Welririx.UI.Web.Controls.CheckBox chkIsGraphable;
		protected GroupArea gaServiceInfo;
	
		#region Web Form Designer generated code

		//This call is required by the Web Form Designer.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{    
			Load += new System.EventHandler(Page_Load);
		}
		

		private void Page_Load(object sender, System.EventArgs e)
		{
		}


		/// <summary>
		/// InitializeComponent runs before base.OnInit so the Load subscription is already in place
		/// when the page later raises its Load event.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		#endregion
	}
}
