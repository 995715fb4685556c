<%@ Page Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.ModifyServicePositionInformation" %>
<html><head><title>Modify Account Service</title></head>
<body><form runat="server">
  <w:GroupArea runat="server" ID="gaServiceInfo" Title="SERVICE POSITION">
    <w:EditBox runat="server" ID="ebAssetType" LabelText="Asset Type" Enabled="false" />
    <w:UserControlContainer runat="server" ID="uccPosition" />
    <w:UserControlContainer runat="server" ID="uccMessage" />
    <w:EditBox runat="server" ID="ebRoute" LabelText="Route" Enabled="false" />
    <w:EditBox runat="server" ID="ebSequence" LabelText="Sequence" Enabled="false" />
    <w:EditBox runat="server" ID="ebCurrentMeterId" LabelText="Current Meter" Enabled="false" />
    <w:EditBox runat="server" ID="ebServicePeriodFromInfo" LabelText="Service Period From" FormatType="ShortDateTime" Required="true" />
    <w:EditBox runat="server" ID="ebServicePeriodToInfo" LabelText="To" FormatType="ShortDateTime" />
    <w:EditBox runat="server" ID="ebWinterAverage" LabelText="Winter Average" FormatType="Double" />
    <w:CheckBox runat="server" ID="chkSubtractive" Text="Subtractive" />
    <w:CheckBox runat="server" ID="chkHideReadingOnBill" Text="Hide readings on bill" />
    <w:CheckBox runat="server" ID="chkIncludeReadingInUsageHistory" Text="Include readings in usage history" />
    <w:CheckBox runat="server" ID="chkUseFordaysBetweenReading" Text="Use for days between readings" />
    <w:CheckBox runat="server" ID="chkIsGraphable" Text="Include readings in consumption graph" />
    <w:CheckBox runat="server" ID="chkDontUseService" Text="Do not use this service position" ClickRuleId="OnSelectDoNotUseServicePosition" />
  </w:GroupArea>
  <w:NavigationBar runat="server" ID="nbServicePosition">
    <w:Button runat="server" ID="btnMapDrawer" Text="Find Address" ClickRuleId="OnClickAddressPopUp" />
    <w:Button runat="server" ID="btnPrevious" Text="Previous" ClickRuleId="OnClickModifyServicePositionPrevious" />
    <w:Button runat="server" ID="btnNext" Text="Next" ClickRuleId="OnClickModifyServicePositionNext" />
    <w:Button runat="server" ID="btnDone" Text="Done" ClickRuleId="OnClickModifyServicePositionDone" />
  </w:NavigationBar>
</form></body></html>
