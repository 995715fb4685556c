<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.RemoveServiceDeletionSummary" %>
<html><head><title>Stop Service</title></head>
<body><form runat="server">
  <w:GroupArea runat="server" ID="gaDeleteServiceSummary" Title="SERVICE DELETED"><w:Label runat="server" ID="lblDeletedServiceMessage" /></w:GroupArea>
  <w:NavigationBar runat="server" ID="nbServiceDeletionSummary">
    <w:Button runat="server" ID="button1" Text="Done" ClickRuleId="OnClickServiceDeletionSummaryDone" />
  </w:NavigationBar>
</form></body></html>
