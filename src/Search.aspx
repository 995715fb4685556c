<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%-- The framework's search page: a search applet's user control is swapped into uccSearch. --%>
<html><head><title>Search</title></head>
<body><form runat="server">
  <w:UserControlContainer runat="server" ID="uccSearch" />
  <w:NavigationBar runat="server" ID="nbSearch">
    <w:Button runat="server" ID="btnSearch" Text="Search" ClickRuleId="PerformSearch" />
    <w:Button runat="server" ID="btnSelect" Text="Select" ClickRuleId="OnClickSearchSelect" />
  </w:NavigationBar>
</form></body></html>
