<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ucListBuilderContainer.ascx.cs" Inherits="Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls.ucListBuilderContainer" %>
<asp:PlaceHolder ID="phGlobalListControls" runat="server" />
<p>
    <asp:Button ID="butSaveLists" runat="server" Text="Save lists" OnClick="butSaveLists_OnClick" />
    <asp:Button ID="butRefresh" runat="server" Text="Refresh" OnClick="butRefresh_Click" />
</p>
<p><asp:Label ID="lblMessage" runat="server" /></p>
