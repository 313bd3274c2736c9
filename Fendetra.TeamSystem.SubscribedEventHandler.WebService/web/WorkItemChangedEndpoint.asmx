<%@ WebService Language="C#" Class="WorkItemChangedEndpoint" %>
