<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.AccountServiceInfoViewerSwap" %>
<w:GroupArea runat="server" ID="gaMain" Title="SERVICE">
  <w:Label runat="server" ID="lblModifyService" Text="Modify Service" ClickRuleId="OnClickModifyService" />
  <w:Label runat="server" ID="lblStopService" Text="Stop Service" ClickRuleId="OnClickStopService" />
</w:GroupArea>
<w:GroupArea runat="server" ID="gaProratedService" />
<w:GroupArea runat="server" ID="gaServicePositions" />
