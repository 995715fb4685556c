<%@ Control Language="C#" %>
<w:GroupArea runat="server" ID="gaServiceCustomField" Title="SERVICE FIELDS" />
