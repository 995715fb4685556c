<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.AccountQtyGarbageServicePosFields" %>
<w:GroupArea runat="server" ID="gaQtyGarbageServicePosField" />
