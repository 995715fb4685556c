<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.AccountServicePositionPopUp" %>
<html><head><title>Service Position</title></head>
<body><form runat="server" id="Form1">
  <w:GroupArea runat="server" ID="gaAccountServicePositionPopup" />
  <w:NavigationBar runat="server" ID="NavigationBar1">
    <w:Button runat="server" ID="btnPreviousSP" Text="Previous" ClickRuleId="InfoPreviousButtonClicked" />
    <w:Button runat="server" ID="btnSaveSP" Text="Save" ClickRuleId="OnSaveAccountServicePosition" />
    <w:Button runat="server" ID="btnNextSP" Text="Next" ClickRuleId="InfoNextButtonClicked" />
    <w:Button runat="server" ID="Button1SP" Text="Close" ClickRuleId="OnCloseAccountServicePosition" />
  </w:NavigationBar>
</form></body></html>
