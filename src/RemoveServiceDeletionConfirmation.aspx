<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html><head><title>Stop Service</title></head>
<body><form runat="server">
  <p>The service has not been billed. Do you want to delete it?</p>
  <w:NavigationBar runat="server" ID="nbDeleteService">
    <w:Button runat="server" ID="btnYes" Text="Yes" ClickRuleId="OnClickServiceDeletionConfirmationYes" />
    <w:Button runat="server" ID="btnNo" Text="No" ClickRuleId="OnClickServiceDeletionConfirmationNo" />
  </w:NavigationBar>
</form></body></html>
