<%@ Control Language="C#" %>
<w:Label runat="server" ID="lblMessage" SetInnerHtml="true" />
