<%@ Control Language="C#" AutoEventWireup="false" Inherits="Welririx.Billing.ServicePositionAddressPopUp" %>
<w:SearchGridLayout runat="server" ID="SearchGridLayout1" Moniker="Welririx.Addresses.AddressSearch" CriteriaID="ebSearchAddress" GridID="gdSearch">
  <w:Label runat="server" ID="lbAddress" Text="Address contains:" />
  <w:EditBox runat="server" ID="ebSearchAddress" />
  <w:Grid runat="server" ID="gdSearch" KeyColumn="gcAddressKey">
    <w:GridColumn runat="server" ID="gcAddressKey" HeaderText="Key" Bind="Address.AddressKey" HideAlways="true" />
    <w:GridColumn runat="server" ID="gcCity" HeaderText="City" Bind="Address.City" />
    <w:GridColumn runat="server" ID="gcAddress" HeaderText="Address" Bind="Address.Text" />
  </w:Grid>
</w:SearchGridLayout>
