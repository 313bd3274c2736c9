<%@ Page Language="C#" AutoEventWireup="true" Inherits="Fendetra.TeamSystem.Scrum.Sharepoint.Pages.listmanagerredirect" %>
<!DOCTYPE html>
<html>
<head>
    <title>List Manager</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="errorDiv" runat="server"></div>
    </form>
</body>
</html>
