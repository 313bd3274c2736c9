<%@ Page Language="C#" %>
<%@ Register TagPrefix="uc" TagName="ServerConnection" Src="~/UserControls/ucServerConnection.ascx" %>
<%@ Register TagPrefix="uc" TagName="ProjectList" Src="~/UserControls/ucProjectList.ascx" %>
<%@ Register TagPrefix="uc" TagName="ListBuilderContainer" Src="~/UserControls/ucListBuilderContainer.ascx" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Global List Manager</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>Global List Manager</h2>
        <uc:ServerConnection ID="ucServerConnection1" runat="server" />
        <uc:ProjectList ID="ucProjectList1" runat="server" />
        <uc:ListBuilderContainer ID="ucListBuilderContainer1" runat="server" />
    </form>
</body>
</html>
