<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ucServerConnection.ascx.cs" Inherits="Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls.ucServerConnection" %>
<p>
    Server <asp:TextBox ID="txtServer" runat="server" />
    Port <asp:TextBox ID="txtPort" runat="server" Text="8080" Width="60px" />
    <asp:CheckBox ID="chkSSL" runat="server" Text="SSL" />
    <asp:Button ID="butConnect" runat="server" Text="Connect" OnClick="butConnect_Click" />
    <asp:Label ID="lblUri" runat="server" />
    <asp:Label ID="lblStatus" runat="server" />
</p>
