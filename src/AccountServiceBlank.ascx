<%@ Control Language="C#" AutoEventWireup="true" Inherits="Welririx.Billing.AccountServiceBlank" %>
