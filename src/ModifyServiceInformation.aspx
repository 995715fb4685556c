<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html><head><title>Modify Account Service</title></head>
<body><form runat="server">
  <w:GroupArea runat="server" ID="gaMain" Title="SERVICE" />
  <w:GroupArea runat="server" ID="gaCustomField"><w:UserControlContainer runat="server" ID="UCCCustomFields" /></w:GroupArea>
  <w:NavigationBar runat="server" ID="nbModifyService">
    <w:Button runat="server" ID="btnNext" Text="Next" ClickRuleId="OnClickModifyServiceNext" />
    <w:Button runat="server" ID="btnDone" Text="Done" ClickRuleId="OnClickModifyServiceDone" />
  </w:NavigationBar>
</form></body></html>
