<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ucListBuilder.ascx.cs" Inherits="Fendetra.TeamSystem.SubscribedEventHandler.WebUI.UserControls.ucListBuilder" %>
<fieldset>
    <legend><asp:Label ID="lblTitle" runat="server" /></legend>
    <asp:HiddenField ID="hdnProjectName" runat="server" />
    <asp:ListBox ID="lbItemList" runat="server" Rows="6" Width="250px" />
    <asp:Button ID="butMoveUp" runat="server" Text="Move up" OnClick="butMoveUp_Click" />
    <asp:Button ID="butMoveDown" runat="server" Text="Move down" OnClick="butMoveDown_Click" />
    <asp:Button ID="butRemove" runat="server" Text="Remove" OnClick="butRemove_Click" />
    <br />
    <asp:TextBox ID="txtAddItem" runat="server" />
    <asp:Button ID="butAddItem" runat="server" Text="Add" OnClick="butAddItem_Click" />
    <asp:Label ID="lblMsg" runat="server" />
</fieldset>
