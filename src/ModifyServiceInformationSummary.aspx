<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html><head><title>Modify Account Service</title></head>
<body><form runat="server">
  <w:GroupArea runat="server" ID="gaServiceSummary" Title="SUMMARY"><w:UserControlContainer runat="server" ID="UccServiceSummary" /></w:GroupArea>
  <w:NavigationBar runat="server" ID="nbServiceSummary">
    <w:Button runat="server" ID="btnPrevious" Text="Previous" ClickRuleId="OnClickServiceInformationSummaryPrevious" />
    <w:Button runat="server" ID="btnDone" Text="Done" ClickRuleId="OnClickServiceInformationSummaryDone" />
  </w:NavigationBar>
</form></body></html>
