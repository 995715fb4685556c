<%@ Page Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.Default" %>
<html><head><title>Account services</title>
<style>body{font-family:sans-serif;font-size:13px} .wError{color:#b00} .wMsg{border:2px solid #2b4f7e;padding:8px;margin:8px 0;background:#eef}</style></head>
<body>
  <h2>Account services</h2>
  <form method="get" action="Default.aspx">
    <asp:Literal runat="server" ID="litStart" />
  </form>
</body></html>
