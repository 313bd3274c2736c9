<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="GlobalListManagerNoSelector.aspx.cs" Inherits="Fendetra.TeamSystem.SubscribedEventHandler.WebService.GlobalListManagerNoSelector" %>
<%@ Register TagPrefix="uc" TagName="Connector" Src="~/UserControls/ucConnector.ascx" %>
<%@ Register TagPrefix="uc" TagName="ListBuilderContainer" Src="~/UserControls/ucListBuilderContainer.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Global List Manager</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>Global List Manager</h2>
        <uc:Connector ID="ucConnector1" runat="server" />
        <uc:ListBuilderContainer ID="ucListBuilderContainer1" runat="server" />
    </form>
</body>
</html>
