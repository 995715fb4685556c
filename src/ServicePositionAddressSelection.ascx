<%@ Control Language="C#" %>
<w:EditBox runat="server" ID="ebAddress" LabelText="Address" Enabled="false" Required="true" />
<w:DropDownBox runat="server" ID="Position" LabelText="Position" Required="true" OnChangeRule="OnSelectPositionDropDown" />
