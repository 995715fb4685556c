<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.ServiceMeterReadingDetailsPopup" %>
<html><head><title>Meter Readings</title></head>
<body><form runat="server">
  <w:GroupArea runat="server" ID="gaAddressServices" Title="METER READINGS">
    <w:Grid runat="server" ID="gdReadings" KeyColumn="gcReadingKey" DblClickRuleId="OnDblClickSendSelectedRecord">
      <w:GridColumn runat="server" ID="gcReadingKey" HeaderText="Reading Key" HideAlways="true" />
      <w:GridColumn runat="server" ID="gcReadingDate" HeaderText="Reading Date" />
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
    </w:Grid>
  </w:GroupArea>
  <w:NavigationBar runat="server" ID="nbReadings"><w:Button runat="server" ID="btnOk" Text="OK" ClickRuleId="DefaultSelectRule" /></w:NavigationBar>
</form></body></html>
