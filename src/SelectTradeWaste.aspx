<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%-- Page of the trade waste type chooser stand-in (see stubs/Welririx.Billing/SelectTradeWasteApplet.cs). --%>
<html><head><title>Select Trade Waste Types</title></head>
<body><form runat="server">
  <w:Grid runat="server" ID="gdTradeWasteTypes" MultiSelect="true" KeyColumn="gcTradeWasteFieldKey">
    <w:GridColumn runat="server" ID="gcTradeWasteFieldKey" HeaderText="Key" HideAlways="true" />
    <w:GridColumn runat="server" ID="gcCode" HeaderText="Code" />
    <w:GridColumn runat="server" ID="gcTitle" HeaderText="Trade Waste Type" />
  </w:Grid>
  <w:NavigationBar runat="server" ID="nbSelect">
    <w:Button runat="server" ID="btnOk" Text="OK" ClickRuleId="OnClickOk" />
    <w:Button runat="server" ID="btnCancel" Text="Cancel" ClickRuleId="OnClickCancel" />
  </w:NavigationBar>
</form></body></html>
