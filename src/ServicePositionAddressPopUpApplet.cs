namespace Welririx.Billing
{
	using System.Resources;
	using Welririx.Core;
	using Welririx.Addresses;
	using Welririx.Search;
	using Welririx.Core.Business;

	/// <summary>
	/// Summary description for ServicePositionAddressPopUpApplet.	
	/// </summary>
	public class ServicePositionAddressPopUpApplet : SearchApplet
	{
		#region CONSTANTS
		/// <summary>
		/// ADDRESS User Control Url
		/// </summary>
		private const string m_ADDRESSControlUrl = "/ServicePositionAddressPopUp.ascx";

		#endregion

		/// <summary>
		/// Creates a new service position address pop-up applet.
		/// </summary>
		public ServicePositionAddressPopUpApplet()
		{

		}

        #region OVERRIDES

		/// <summary>
		/// This method runs when the applets are first started.
		/// </summary>
		/// <returns>The Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		public override Result InitView()
		{
			Result res = Result.Success;
			// Initialize the search controls
			res += base.InitView(true, false, this.PagePath + m_ADDRESSControlUrl);

			return res;
		}

		/// <summary>
		/// This method runs right before the main page appears, and is meant as a "final filter" for
		/// saved searches.  Return a non successfull Result object from the overridden method if 
		/// you don't want to show it.
		/// After determining whether or not to show the main page, you can call PerformSearch to 
		/// automatically run your search.
		/// </summary>
		/// <returns>A Result object containing information regarding success/failure of the 
		/// execution of this method.</returns>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			res += base.InitialLoad();
			if (res.IsSuccess)
			{
				// The search runs as soon as the applet loads, so the user sees results without
				// pressing search.
				res += this.PerformSearch();
			}

			return res;
		}

        /// <summary>
        /// This overridable method will call the search on the search applet class. Overriding
        /// sub classes are allowed to make the method public, thus allowing for the applet to be searchable 
        /// at all times, even when another applet being accessed.
        /// </summary>
        /// <returns> A Result object containing information regarding success/failure of
        /// the search</returns>
        public override Result PerformSearch()
        {
            Result res = Result.Success;

            res += base.PerformSearch();

            return res;
        }
		#endregion
    }
}
