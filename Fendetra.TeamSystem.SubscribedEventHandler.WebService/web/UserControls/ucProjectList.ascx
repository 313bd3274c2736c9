<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ucProjectList.ascx.cs" Inherits="Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls.ucProjectList" %>
<p>Project <asp:DropDownList ID="ddlProjects" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlProjects_SelectedIndexChanged" /></p>
