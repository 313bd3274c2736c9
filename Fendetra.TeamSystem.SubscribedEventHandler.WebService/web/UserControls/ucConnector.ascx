<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ucConnector.ascx.cs" Inherits="Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls.ucConnector" %>
<p><asp:Label ID="lblMsg" runat="server" /></p>
