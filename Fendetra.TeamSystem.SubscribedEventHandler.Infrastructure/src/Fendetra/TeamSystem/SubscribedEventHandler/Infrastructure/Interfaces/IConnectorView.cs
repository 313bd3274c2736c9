namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces {
    using System;

    /// <summary>
    /// This view displays the TFS Integration status and summary
    /// </summary>
    public interface IConnectorView : ISessionObject {
        /// <summary>
        /// Occurs when connect occurs.
        /// </summary>
        event EventHandler Connect;

        /// <summary>
        /// Sets a value indicating whether [connect to server].
        /// </summary>
        /// <value><c>true</c> if [connect to server]; otherwise, <c>false</c>.</value>
        bool ConnectToServer { set; }

        /// <summary>
        /// The message to displays to the user
        /// </summary>
        string Message { set; }

        /// <summary>
        /// The error to display to the user
        /// </summary>
        string Error { set; }

        /// <summary>
        /// The TFS Server Name
        /// </summary>
        string TfsServerName { get; }

        /// <summary>
        /// The TFS Port
        /// </summary>
        int TfsPort { get; }

        /// <summary>
        /// The TFS Project
        /// </summary>
        string TfsProject { get; }

        /// <summary>
        /// Gets a value indicating whether [use SSL].
        /// </summary>
        /// <value><c>true</c> if [use SSL]; otherwise, <c>false</c>.</value>
        bool UseSSL { get; }
    }
}
