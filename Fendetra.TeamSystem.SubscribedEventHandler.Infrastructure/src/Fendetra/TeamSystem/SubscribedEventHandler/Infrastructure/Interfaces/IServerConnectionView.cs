namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces
{
    using System;
    using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;

    /// <summary>
    /// This view collects the server connection details
    /// </summary>
    public interface IServerConnectionView : ISessionObject
    {
        /// <summary>
        /// Occurs when [connect].
        /// </summary>
        event EventHandler Connect;

        /// <summary>
        /// Occurs when [load].
        /// </summary>
        event EventHandler Load;

        /// <summary>
        /// Gets the name of the server.
        /// </summary>
        /// <value>The name of the server.</value>
        string ServerName { get; }

        /// <summary>
        /// Gets the port.
        /// </summary>
        /// <value>The port.</value>
        int Port { get; }

        /// <summary>
        /// Gets a value indicating whether [use SSL].
        /// </summary>
        /// <value><c>true</c> if [use SSL]; otherwise, <c>false</c>.</value>
        bool UseSSL { get; }

        /// <summary>
        /// Sets the URI.
        /// </summary>
        /// <value>The URI.</value>
        string Uri { set; }

        /// <summary>
        /// Sets the state of the connection.
        /// </summary>
        /// <value>The state of the connection.</value>
        ConnectionState ConnectionState { set; }

        /// <summary>
        /// Sets the connection error.
        /// </summary>
        /// <value>The connection error.</value>
        string ConnectionError { set; } 

        /// <summary>
        /// Sets a value indicating whether this instance has valid connection details.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has valid connection details; otherwise, <c>false</c>.
        /// </value>
        bool HasValidConnectionDetails { set; }

        /// <summary>
        /// Gets a value indicating whether this instance is first run.
        /// Set on presenter deciding if the view is the first to be displayed
        /// </summary>
        /// <value><c>true</c> if this instance is first run; otherwise, <c>false</c>.</value>
        bool IsFirstRun { get; set; }

        /// <summary>
        /// Sets a value indicating whether [session expired].
        /// </summary>
        bool SessionExpired { set; }
    }
}
