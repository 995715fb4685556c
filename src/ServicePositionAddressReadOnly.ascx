<%@ Control Language="C#" %>
<w:EditBox runat="server" ID="ebAddress" LabelText="Address" Enabled="false" />
<w:EditBox runat="server" ID="Position" LabelText="Position" Enabled="false" />
