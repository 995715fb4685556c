<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.CreateServiceInformation" %>
<html><head><title>Add Service</title></head>
<body><form runat="server">
  <w:GroupArea runat="server" ID="gaMain" Title="SERVICE" />
  <w:GroupArea runat="server" ID="gaCustomField"><w:UserControlContainer runat="server" ID="UCCCustomFields" /></w:GroupArea>
  <w:NavigationBar runat="server" ID="nbCreateService">
    <w:Button runat="server" ID="button1" Text="Next" ClickRuleId="OnClickCreateServiceNext" />
    <w:Button runat="server" ID="btnDone" Text="Done" ClickRuleId="OnClickCreateServiceDone" />
  </w:NavigationBar>
</form></body></html>
