<%@ Control Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.AccountServiceTradeWasteTypes" %>
<w:GroupArea runat="server" ID="gaTradeWasteTypes" Title="WASTE TYPES" />
