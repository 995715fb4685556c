<%@ Control Language="C#" %>
<w:GroupArea runat="server" ID="gaServiceCustomField" Title="SERVICE FIELDS" />
<w:GroupArea runat="server" ID="gaServiceFields" Title="SERVICE FIELDS" />
