using System;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Microsoft.TeamFoundation.Client;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces
{
  /// <summary>
  /// Defines an interface for issuing team foundation server connections.
  /// </summary>
  public interface IServerConnectionService : IActionProducer
  {
    /// <summary>
    /// Occurs when [connected state set].
    /// </summary>
    event EventHandler<ConnectionStateChangedEventArgs> ConnectedStateSet;

    /// <summary>
    /// Gets the server URL.
    /// </summary>
    /// <param name="useSSL">if set to <c>true</c> [use SSL].</param>
    /// <param name="server">The server.</param>
    /// <param name="port">The port.</param>
    /// <returns></returns>
    string GetServerUrl(bool useSSL, string server, int port);
    /// <summary>
    /// Sets the connection state.
    /// </summary>
    /// <value>The state of the connection.</value>
    ConnectionState ChangeConnectionState { set; }
    /// <summary>
    /// Connects to the TFS server and returns a <see cref="TeamFoundationServer"/> instance representing setting that connection.
    /// </summary>
    /// <param name="connectionString">The connection string.</param>
    /// <returns></returns>
    TeamFoundationServer ConnectToServer(string connectionString);
    /// <summary>
    /// Determines whether the specified host represents a valid server.
    /// </summary>
    /// <param name="host">The host name representing the server name.</param>
    /// <param name="port">The port number.</param>
    /// <returns>
    /// 	<c>true</c> if the specified host is valid; otherwise, <c>false</c>.
    /// </returns>
    bool IsValidConnectionDetails(string host, int port);
  }
}
