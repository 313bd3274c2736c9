<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ReportSlideShow.aspx.cs" Inherits="Fendetra.TeamSystem.SubscribedEventHandler.WebService.ReportSlideShow" %>
<%@ Register TagPrefix="rsweb" Namespace="Microsoft.Reporting.WebForms" Assembly="Microsoft.ReportViewer.WebForms" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Report Slide Show</title>
</head>
<body>
    <form id="ReportSlideForm" runat="server">
        <asp:ScriptManager ID="ReportScriptManager" runat="server" />
        <asp:Timer ID="ReportPauseTimer" runat="server" Interval="30000" />
        <asp:Label ID="lblErrorMessage" runat="server" ForeColor="Red" Visible="false"
            Text="No projects to show: give them as ReportSlideShow.aspx?Projects=Project1,Project2" />
        <rsweb:ReportViewer ID="ReportViewer" runat="server" Width="100%" Height="600px" />
        <input type="hidden" id="hidDisplayIndex" runat="server" />
        <input type="hidden" id="hidProjectNames" runat="server" />
    </form>
</body>
</html>
