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
	///		Summary description for RemoveServiceDeletionSummary.
	/// </summary>
	public class RemoveServiceDeletionSummary : Page
	{
		/// <summary>
		/// Controls below are declared for the page markup; the summary label is filled by the
		/// applet through SetLabelValue with the deleted service name.
		/// </summary>
		protected NavigationBar nbServiceDeletionSummary;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.Button button3;
		protected Welririx.UI.Web.Controls.Button button4;
		protected GroupArea gaDeleteServiceSummary;
		protected Welririx.UI.Web.Controls.Label lblDeletedServiceMessage;
	
		#region Web Form Designer generated code

		//This call is required by the Web Form Designer.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		

		private void Page_Load(object sender, System.EventArgs e)
		{
		}


		/// <summary>
		/// InitializeComponent must run before base.OnInit so the Load handler is attached in time.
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
