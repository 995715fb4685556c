<%@ Control Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.AccountServicePositionsGrid" %>
<w:GroupArea runat="server" ID="gaServicePos" Title="SERVICE POSITIONS">
  <w:Grid runat="server" ID="gdAccountServicePosition" KeyColumn="gcUniqueKey" CanAdd="true" CanEdit="true" CanDelete="true"
    AddRuleId="OnAddAccountServicePosition" EditRuleId="OnEditAccountServicePosition" DeleteRuleId="OnRemoveAccountServicePosition">
    <w:GridColumn runat="server" ID="gcAccountServicePositionKey" HeaderText="Key" HideAlways="true" />
    <w:GridColumn runat="server" ID="gcAddressKey" HeaderText="Address Key" HideAlways="true" />
    <w:GridColumn runat="server" ID="gcAddress" HeaderText="Address" />
    <w:GridColumn runat="server" ID="gcPosition" HeaderText="Position" />
    <w:GridColumn runat="server" ID="gcBillable" HeaderText="Billable %" />
    <w:GridColumn runat="server" ID="gcSubtractive" HeaderText="Subtractive" />
    <w:GridColumn runat="server" ID="gcStartDate" HeaderText="Start" />
    <w:GridColumn runat="server" ID="gcStopDate" HeaderText="Stop" />
    <w:GridColumn runat="server" ID="gcInitialReadingDate" HeaderText="Initial Reading" />
    <w:GridColumn runat="server" ID="gcFinalReadingDate" HeaderText="Final Reading" />
    <w:GridColumn runat="server" ID="gcMeterId" HeaderText="Meter" />
    <w:GridColumn runat="server" ID="gcMeterType" HeaderText="Meter Type" />
    <w:GridColumn runat="server" ID="gcRouteSequence" HeaderText="Route - Sequence" />
    <w:GridColumn runat="server" ID="gcInstalledDate" HeaderText="Installed" />
    <w:GridColumn runat="server" ID="gcCompound" HeaderText="Compound" />
    <w:GridColumn runat="server" ID="gcUniqueKey" HeaderText="Unique Key" HideAlways="true" />
  </w:Grid>
</w:GroupArea>
