/*
 * User control that shows service positions in one grid. It declares a group area, the grid
 * gdAccountServicePosition and sixteen GridColumn fields. Page_Load is empty. The fields are
 * protected so that the class generated from the markup can bind them.
 */
namespace Welririx.Billing
{
    using System;
    using System.Web.UI;
    using Welririx.UI.Web.Controls;

    public class AccountServicePositionsGrid : System.Web.UI.UserControl
    {
        /// <summary>
        /// gaServicePos has the same field name as the one in AccountServicePositions, but each
        /// user control binds its own instance, so the two never collide.
        /// </summary>
        protected Welririx.UI.Web.Controls.GroupArea gaServicePos;
        protected Welririx.UI.Web.Controls.Grid gdAccountServicePosition;
        /// <summary>
        /// gcAccountServicePositionKey and gcUniqueKey are separate columns, and no code in this
        /// class relates one to the other.
        /// </summary>
        protected Welririx.UI.Web.Controls.GridColumn gcAccountServicePositionKey;
        protected Welririx.UI.Web.Controls.GridColumn gcAddressKey;
        protected Welririx.UI.Web.Controls.GridColumn gcAddress;
        protected Welririx.UI.Web.Controls.GridColumn gcPosition;
        protected Welririx.UI.Web.Controls.GridColumn gcBillable;
        protected Welririx.UI.Web.Controls.GridColumn gcSubtractive;
        protected Welririx.UI.Web.Controls.GridColumn gcStartDate;
        protected Welririx.UI.Web.Controls.GridColumn gcStopDate;
        protected Welririx.UI.Web.Controls.GridColumn gcInitialReadingDate;
        protected Welririx.UI.Web.Controls.GridColumn gcFinalReadingDate;
        protected Welririx.UI.Web.Controls.GridColumn gcMeterId;
        protected Welririx.UI.Web.Controls.GridColumn gcMeterType;
        protected Welririx.UI.Web.Controls.GridColumn gcRouteSequence;
        protected Welririx.UI.Web.Controls.GridColumn gcInstalledDate;
        protected Welririx.UI.Web.Controls.GridColumn gcCompound;
        protected Welririx.UI.Web.Controls.GridColumn gcUniqueKey;

        protected void Page_Load(object sender, EventArgs e)
        {
            // doing nothing here...
        }
    }
}
