<%@ Control Language="C#" %>
<w:GroupArea runat="server" ID="gaMain" Title="SERVICE" />
<w:GroupArea runat="server" ID="gaServicePositions" Title="SERVICE POSITIONS" />
