<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html><head><title>Add Service</title></head>
<body><form runat="server">
  <p><w:Label runat="server" ID="lblConfirmation" /></p>
  <w:NavigationBar runat="server" ID="nbConfirmation">
    <w:Button runat="server" ID="btnYes" Text="Yes" ClickRuleId="OnClickServicePositionConfirmationYes" />
    <w:Button runat="server" ID="btnNo" Text="No" ClickRuleId="OnClickServicePositionConfirmationNo" />
    <w:Button runat="server" ID="btnPrevious" Text="Previous" ClickRuleId="OnClickServicePositionConfirmationPrevious" />
    <w:Button runat="server" ID="btnNext" Text="Next" ClickRuleId="OnClickServicePositionConfirmationNext" />
  </w:NavigationBar>
</form></body></html>
