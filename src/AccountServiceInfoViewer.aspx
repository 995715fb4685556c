<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.AccountServiceInfoViewer" %>
<html><head><title>Services: Infoviewer</title></head>
<body><form runat="server">
  <w:UserControlContainer runat="server" ID="uccServicePositions" />
  <w:NavigationBar runat="server" ID="NavigationBar1">
    <w:Button runat="server" ID="button1" Text="Modify" ClickRuleId="OnClickModifyService" />
    <w:Button runat="server" ID="button2" Text="Stop" ClickRuleId="OnClickStopService" />
    <w:Button runat="server" ID="button3" Text="Close" ClickRuleId="OnClickColse" />
  </w:NavigationBar>
</form></body></html>
