<%@ Control Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.AccountServicePositions" %>
<w:GroupArea runat="server" ID="gaServicePos" Title="SERVICE POSITION">
  <p:AddressControl runat="server" ID="AddressCtrl" Bind=".Address" />
  <w:EditBox runat="server" ID="ebPosition" LabelText="Position" Bind=".Position" FormatType="Integer" Enabled="false" />
  <w:EditBox runat="server" ID="ebSStartDate" LabelText="Start Date" Bind=".StartDateTime" FormatType="Date" />
  <w:EditBox runat="server" ID="ebSStopDate" LabelText="Stop Date" Bind=".StopDateTime" FormatType="Date" />
  <w:EditBox runat="server" ID="ebConsumePer" LabelText="Billable %" Bind=".ConsumptionPercentage" FormatType="Double" />
  <w:CheckBox runat="server" ID="chkSubtractive" Text="Subtractive" Bind=".IsSubtractive" />
  <w:Label runat="server" ID="lblLoadMeterDetails" Text="Load Meter Details" ClickRuleId="OnClickLoadMeterDetails" />
  <w:EditBox runat="server" ID="ebMeterID" LabelText="Meter ID" Enabled="false" />
  <w:EditBox runat="server" ID="ebMeterType" LabelText="Meter Type" Enabled="false" />
  <w:EditBox runat="server" ID="ebInstalledDate" LabelText="Installed" Enabled="false" />
  <w:DropDownBox runat="server" ID="ddbCompoundMeter" LabelText="Compound" Enabled="false" />
  <w:EditBox runat="server" ID="ebRouteID" LabelText="Route" Enabled="false" />
  <w:EditBox runat="server" ID="ebRouteSeq" LabelText="Sequence" Enabled="false" />
  <w:EditBox runat="server" ID="ebInitMtrReadingDateTime" LabelText="Initial Reading Date" FormatType="Date" Enabled="false" />
  <w:EditBox runat="server" ID="ebInitMReading" LabelText="Initial Reading" Enabled="false" />
  <w:Label runat="server" ID="lblSetInitMtrRead" Text="Set" InfoViewer="OnClickSetInitialMeterReadings" />
  <w:Label runat="server" ID="lblClearInitMtrRead" Text="Clear" InfoViewer="OnClickClearInitialMeterReadings" />
  <w:EditBox runat="server" ID="ebFinalMtrReadingDateTime" LabelText="Final Reading Date" FormatType="Date" Enabled="false" />
  <w:EditBox runat="server" ID="ebFinalMReading" LabelText="Final Reading" Enabled="false" />
  <w:Label runat="server" ID="lblSetFinalMtrReadings" Text="Set" InfoViewer="OnClickSetFinalMeterReadings" />
  <w:Label runat="server" ID="lblClearFinalMtrReadings" Text="Clear" InfoViewer="OnClickClearFinalMeterReadings" />
</w:GroupArea>
<w:GroupArea runat="server" ID="gaReadings" Title="READINGS">
  <w:Grid runat="server" ID="gdReadings" KeyColumn="gcReadingKey" SortColumn="gcReadingDate" SortAscending="false">
    <w:GridColumn runat="server" ID="gcReadingKey" HeaderText="Reading Key" HideAlways="true" />
    <w:GridColumn runat="server" ID="gcReadingDate" HeaderText="Reading Date" />
    <w:GridColumn runat="server" ID="gcBillNo" HeaderText="Bill #" />
    <w:GridColumn runat="server" ID="gcMeterID" HeaderText="Meter" />
    <w:GridColumn runat="server" ID="gcReading" HeaderText="Reading" />
    <w:GridColumn runat="server" ID="gcUsage" HeaderText="Usage" />
    <w:GridColumn runat="server" ID="gcBillable" HeaderText="Billable" />
    <w:GridColumn runat="server" ID="gcCycle" HeaderText="Cycle" />
    <w:GridColumn runat="server" ID="gcNoRead" HeaderText="No Read" />
    <w:GridColumn runat="server" ID="gcAudit" HeaderText="Audit" />
    <w:GridColumn runat="server" ID="gcReaderCode" HeaderText="Reader" />
    <w:GridColumn runat="server" ID="gcProbCode" HeaderText="Problem" />
    <w:GridColumn runat="server" ID="gcEstimate" HeaderText="Estimate" />
    <w:GridColumn runat="server" ID="gcInitial" HeaderText="Initial" />
    <w:GridColumn runat="server" ID="gcFinal" HeaderText="Final" />
    <w:GridColumn runat="server" ID="gcReadyToBill" HeaderText="Ready To Bill" />
    <w:GridColumn runat="server" ID="gcReadBy" HeaderText="Read By" />
    <w:GridColumn runat="server" ID="gcSource" HeaderText="Source" />
    <w:GridColumn runat="server" ID="gcReason" HeaderText="Reason" />
    <w:GridColumn runat="server" ID="gcFieldNotes" HeaderText="Field Notes" />
    <w:GridColumn runat="server" ID="gcInspection" HeaderText="Inspection" />
    <w:GridColumn runat="server" ID="gcHighReading" HeaderText="High Reading" />
    <w:GridColumn runat="server" ID="gcLowReading" HeaderText="Low Reading" />
  </w:Grid>
</w:GroupArea>
