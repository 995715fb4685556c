/*
 * User control for one service position. It holds an address control, eleven edit boxes, a
 * subtractive check box, two labels and a readings grid with twenty column fields. The class has
 * no logic: Page_Load is empty, and nothing in this class reads or writes these controls.
 */
namespace Welririx.Billing
{
    using System;
    using System.Web.UI;
    using Welririx.UI.Web.Controls;

    public class AccountServicePositions : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GroupArea gaServicePos;
        /// <summary>
        /// AddressCtrl is the only field typed from the Welririx.Property namespace; every other
        /// field comes from Welririx.UI.Web.Controls.
        /// </summary>
        protected Welririx.Property.AddressControl AddressCtrl;
        protected Welririx.UI.Web.Controls.EditBox ebPosition;
        protected Welririx.UI.Web.Controls.EditBox ebMeterID;
        protected Welririx.UI.Web.Controls.EditBox ebMeterType;
        protected Welririx.UI.Web.Controls.EditBox ebRouteSeq;
        protected Welririx.UI.Web.Controls.EditBox ebInitMtrReading;
        protected Welririx.UI.Web.Controls.EditBox ebConsumePer;
        protected Welririx.UI.Web.Controls.EditBox ebFinalMtrReading;
        protected Welririx.UI.Web.Controls.EditBox ebInstalledDate;
        /// <summary>
        /// EditBox7 keeps its generic name, so the markup control must carry that same ID for the
        /// field to be bound.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox EditBox7;
        protected Welririx.UI.Web.Controls.EditBox ebStartDate;
        protected Welririx.UI.Web.Controls.EditBox ebStopDate;
        protected Welririx.UI.Web.Controls.Label InitMtrRead;
        protected Welririx.UI.Web.Controls.CheckBox chkSubtractive;
        /// <summary>
        /// gdReadings and the twenty GridColumn fields after it are bound by ID like every other
        /// field here, and none of them is referenced in this class.
        /// </summary>
        protected Welririx.UI.Web.Controls.Grid gdReadings;
        protected Welririx.UI.Web.Controls.GridColumn gcReadingKey;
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
        protected Welririx.UI.Web.Controls.GridColumn gcInspection;
        /// <summary>
        /// Like InitMtrRead, this label is only declared; no code in this class sets its text.
        /// </summary>
        protected Welririx.UI.Web.Controls.Label lblGetFinalMtrReadings;

        protected void Page_Load(object sender, EventArgs e)
        {
            // doing nothing here...
        }
    }
}
