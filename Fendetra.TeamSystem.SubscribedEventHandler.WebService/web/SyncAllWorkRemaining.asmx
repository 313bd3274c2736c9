<%@ WebService Language="C#" Class="Fendetra.TeamSystem.SubscribedEventHandler.WebService.SyncAllWorkRemaining" %>
