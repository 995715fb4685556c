<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.ServiceDefintionsPopup" %>
<html><head><title>Service Definitions</title></head>
<body><form runat="server" id="form1">
  <w:GroupArea runat="server" ID="gaAddressServices" Title="SERVICES AT THE ADDRESS">
    <w:Grid runat="server" ID="gdServices" KeyColumn="gcAddressServiceKey" DblClickRuleId="OnDblClickSendSelectedRecord">
      <w:GridColumn runat="server" ID="gcAddressServiceKey" HeaderText="Key" HideAlways="true" />
      <w:GridColumn runat="server" ID="gcAddressKey" HeaderText="Address Key" HideAlways="true" />
      <w:GridColumn runat="server" ID="gcServiceOptionsKey" HeaderText="Options Key" HideAlways="true" />
      <w:GridColumn runat="server" ID="gcServiceCategory" HeaderText="Category" />
      <w:GridColumn runat="server" ID="gcService" HeaderText="Service" />
      <w:GridColumn runat="server" ID="gcDistrict" HeaderText="District" />
      <w:GridColumn runat="server" ID="gcAccountClass" HeaderText="Account Class" />
      <w:GridColumn runat="server" ID="gcMoveInInst" HeaderText="Move-in Instructions" />
      <w:GridColumn runat="server" ID="gcServiceIdentityKey" HeaderText="Identity" HideAlways="true" />
    </w:Grid>
  </w:GroupArea>
  <w:NavigationBar runat="server" ID="nbServices"><w:Button runat="server" ID="btnOk" Text="OK" ClickRuleId="DefaultSelectRule" /></w:NavigationBar>
</form></body></html>
