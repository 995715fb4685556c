<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.CreateServiceInformationSummary" %>
<html><head><title>Add Service</title></head>
<body><form runat="server">
  <w:GroupArea runat="server" ID="gaServiceSummary" Title="SUMMARY"><w:UserControlContainer runat="server" ID="UccServiceSummary" /></w:GroupArea>
  <w:NavigationBar runat="server" ID="nbServiceSummary">
    <w:Button runat="server" ID="button1" Text="Previous" ClickRuleId="OnClickServiceInformationSummaryPrevious" />
    <w:Button runat="server" ID="button2" Text="Done" ClickRuleId="OnClickServiceInformationSummaryDone" />
  </w:NavigationBar>
</form></body></html>
