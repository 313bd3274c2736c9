namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects
{
    using System;
    using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
    using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

    /// <summary>
    /// A step that an action producer reports to the action log.
    /// </summary>
    public class ActionEventArgs : EventArgs
    {
        public ActionEventArgs(string eventMessage)
        {
            EventMessage = eventMessage;
        }

        public string EventMessage { get; private set; }
    }

    /// <summary>
    /// An exception that an action producer reports to the action log instead of throwing it.
    /// </summary>
    public class ExceptionActionEventArgs : EventArgs
    {
        public ExceptionActionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// The event whose state is changing.
    /// </summary>
    public class TSEventArgs : EventArgs
    {
        public TSEventArgs(ITSEvent tsEvent)
        {
            TSEvent = tsEvent;
        }

        public ITSEvent TSEvent { get; private set; }
    }

    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(ConnectionState connectionState)
        {
            ConnectionState = connectionState;
        }

        public ConnectionState ConnectionState { get; private set; }
    }

    public class ProjectSelectedEventArgs : EventArgs
    {
        public ProjectSelectedEventArgs(string selectedProjectName)
        {
            SelectedProjectName = selectedProjectName;
        }

        public string SelectedProjectName { get; private set; }
    }
}
