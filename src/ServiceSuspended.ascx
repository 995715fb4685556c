<%@ Control Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.ServiceSuspended" %>
<w:GroupArea runat="server" ID="gaSuspended" Title="SUSPENSION">
  <w:Label runat="server" ID="lblSuspendedFrom" />
  <w:Label runat="server" ID="lblModify" Text="Modify" ClickRuleId="OnClickModifyService" />
  <w:Label runat="server" ID="lblSuspendService" Text="Suspend Service" ClickRuleId="OnClickSuspendService" />
</w:GroupArea>
