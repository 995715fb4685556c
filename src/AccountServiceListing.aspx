<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.AccountServiceListing" %>
<html><head><title>Account Services</title></head>
<body><form runat="server">
  <w:GroupArea runat="server" ID="gaAccountServices" Title="Services">
    <w:Grid runat="server" ID="gdAccountServices" KeyColumn="gdcPrimaryKey">
      <w:GridColumn runat="server" ID="gdcPrimaryKey" HeaderText="Key" />
      <w:GridColumn runat="server" ID="gdcServicesName" HeaderText="Service" />
      <w:GridColumn runat="server" ID="gdcDescription" HeaderText="Description" />
    </w:Grid>
  </w:GroupArea>
  <w:NavigationBar runat="server" ID="nbAccountServices"><w:Button runat="server" ID="btnSelect" Text="Select" ClickRuleId="OnClickSelect" /></w:NavigationBar>
</form></body></html>
