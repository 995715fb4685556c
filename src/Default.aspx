<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.Default" %>
<html><head><title>Account services</title>
<style>body{font-family:sans-serif;font-size:13px} .wError{color:#b00}</style></head>
<body>
  <h2>Account services</h2>
  <form method="get" action="Default.aspx">
    <asp:Literal runat="server" ID="litStart" />
  </form>
</body></html>
