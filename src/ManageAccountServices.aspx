<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.ManageAccountServices" %>
<html><head runat="server"><title>Account Service</title></head>
<body><form runat="server" id="form1">
  <w:GroupArea runat="server" ID="gaServiceDef" Title="SERVICE DEFINITION">
    <w:Label runat="server" ID="lblLoadOrEditService" Text="Load" ClickRuleId="OnClickLoadOrEditServiceDefinition" />
    <w:EditBox runat="server" ID="ebService" LabelText="Service" Bind="ServiceOptions.ServiceDefinition.Service" Enabled="false" />
    <w:EditBox runat="server" ID="ebDistrict" LabelText="District" Bind="ServiceOptions.ServiceDistrict.Code" Enabled="false" />
    <w:EditBox runat="server" ID="ebAccountClass" LabelText="Account Class" Bind="ServiceOptions.Class.Code" Enabled="false" />
    <w:EditBox runat="server" ID="ebStartDate" LabelText="Start Date" Bind="AccountService.StartDateTime" FormatType="Date" Required="true" />
    <w:EditBox runat="server" ID="ebStopDate" LabelText="Stop Date" Bind="AccountService.StopDateTime" FormatType="Date" />
    <w:EditBox runat="server" ID="ebStatus" LabelText="Status" Bind="AccountService.Status.Code" />
    <w:EditBox runat="server" ID="ebStatusDateTime" LabelText="Status Date" Bind="AccountService.StatusDateTime" FormatType="Date" Enabled="false" />
  </w:GroupArea>
  <w:GroupArea runat="server" ID="gaOptions" Title="OPTIONS">
    <w:EditBox runat="server" ID="ebServiceType" LabelText="Service Type" Bind="ServiceOptions.ServiceType" Enabled="false" />
    <w:EditBox runat="server" ID="ebClass1" LabelText="Class 1" Bind="ServiceClass1.Code" />
    <w:EditBox runat="server" ID="ebClass2" LabelText="Class 2" Bind="ServiceClass2.Code" />
    <w:EditBox runat="server" ID="ebArea" LabelText="Area" Bind="AccountService.Area.Code" />
    <w:EditBox runat="server" ID="ebConsumptionBillable" LabelText="Consumption Billable %" Bind="ConsumptionPercentage" FormatType="Double" />
    <w:EditBox runat="server" ID="ebImperviousArea" LabelText="Impervious Area %" Bind="ImperviousPercentage" FormatType="Double" />
    <w:EditBox runat="server" ID="ebWasteMax" LabelText="Trade Waste Maximum" Enabled="false" Visible="false" />
    <w:EditBox runat="server" ID="ebRateType" LabelText="Rate Type" Bind="ServiceOptions.AssetType" Enabled="false" Visible="false" />
  </w:GroupArea>
  <w:UserControlContainer runat="server" ID="uccSuspended" />
  <w:UserControlContainer runat="server" ID="UCCServiceField" />
  <w:UserControlContainer runat="server" ID="UCCQuantityGarbageField" />
  <w:UserControlContainer runat="server" ID="uccTradeWasteTypes" />
  <w:GroupArea runat="server" ID="gaCalculatedConsumption" />
  <w:GroupArea runat="server" ID="gaCalculatedDate" />
  <w:GroupArea runat="server" ID="gaServiceComments" Title="COMMENTS"><w:HTMLComments runat="server" ID="htmlCmmntServiceComments" /></w:GroupArea>
  <w:NavigationBar runat="server" ID="nbAccountService">
    <w:Button runat="server" ID="btnPrevious" Text="Previous" ClickRuleId="InfoViewerPrevious" />
    <w:Button runat="server" ID="btnSave" Text="Save" ClickRuleId="OnSaveAccountService" />
    <w:Button runat="server" ID="btnNext" Text="Next" ClickRuleId="InfoViewerNext" />
  </w:NavigationBar>
</form></body></html>
