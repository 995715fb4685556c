/*
 * Code-behind for a popup page that declares a search grid layout, a group area and a services
 * grid with columns for address service, address and service options keys, service, category,
 * district and account class; its load handler is empty, so it fills nothing itself.
 */
namespace Welririx.Billing
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;


	/// <summary>
	///		Summary description for ServiceDefintionsPopup.
	/// </summary>
	public class ServiceDefintionsPopup : Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected SearchGridLayout sglAddressServices;
		protected GroupArea gaAddressServices;
		protected Grid gdServices;
		protected GridColumn gcAddressServiceKey;
		protected GridColumn gcAddressKey;
		protected GridColumn gcServiceOptionsKey;
		protected GridColumn gcService;
		protected GridColumn gcServiceCategory;
		protected GridColumn gcDistrict;
		protected GridColumn gcAccountClass;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
