<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%-- The one page of the stand-ins for other modules' applets (see stubs/Welririx.Billing/StandInApplets.cs). --%>
<html><head><title>Stand-in</title></head>
<body><form runat="server">
  <p>Stand-in applet of another module. It was handed:</p>
  <p><w:Label runat="server" ID="lblShown" /></p>
  <w:NavigationBar runat="server" ID="nbStandIn"><w:Button runat="server" ID="btnClose" Text="Close" ClickRuleId="OnClickClose" /></w:NavigationBar>
</form></body></html>
