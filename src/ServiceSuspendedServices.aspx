<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.ServiceSuspendedServices" %>
<html><head><title>Suspend Service</title></head>
<body><form runat="server" id="form1">
  <w:GroupArea runat="server" ID="gaServiceDef" Title="SUSPENSION">
    <w:EditBox runat="server" ID="ebSuspendFromDate" LabelText="Suspend From" Bind="AccountService.SuspendFromDate" FormatType="Date" />
    <w:EditBox runat="server" ID="ebStopDate" LabelText="To" Bind="AccountService.SuspendToDate" FormatType="Date" />
    <w:CheckBox runat="server" ID="cbReverseCharges" Text="Reverse the credit of the suspension" />
  </w:GroupArea>
  <w:NavigationBar runat="server" ID="nbAccountService">
    <w:Button runat="server" ID="btnOk" Text="OK" ClickRuleId="OnSaveSuspendAccountService" />
  </w:NavigationBar>
</form></body></html>
