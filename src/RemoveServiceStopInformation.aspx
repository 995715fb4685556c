<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html><head><title>Stop Service</title></head>
<body><form runat="server">
  <w:GroupArea runat="server" ID="gaMain" Title="STOP SERVICE" />
  <w:NavigationBar runat="server" ID="nbStopService">
    <w:Button runat="server" ID="btnDone" Text="Done" ClickRuleId="OnClickStopServiceDone" />
  </w:NavigationBar>
</form></body></html>
