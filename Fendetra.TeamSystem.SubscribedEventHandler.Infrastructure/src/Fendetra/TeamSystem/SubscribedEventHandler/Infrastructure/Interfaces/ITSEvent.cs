namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces
{
    using System;
    using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
    using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;

    /// <summary>
    /// Defines the properties and methods for a Team System Event. Any class capable of representing a TFS event should
    /// implement this interface 
    /// </summary>
    public interface ITSEvent
    {
        /// <summary>
        /// Occurs when [state changed].
        /// </summary>
        event EventHandler<TSEventArgs> StateChanged;
        /// <summary>
        /// Gets the server identity.
        /// </summary>
        /// <value>The server identity.</value>
        TFSIdentity ServerIdentity { get; }
        /// <summary>
        /// Gets the event source.
        /// </summary>
        /// <value>The event source.</value>
        object EventSource { get;  }

        /// <summary>
        /// Gets the type of the event source.
        /// </summary>
        /// <value>The type of the event source.</value>
        Type EventSourceType { get; }
        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        TFSEventState State { get; set; }
    }
}
