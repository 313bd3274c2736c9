namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces
{
    using System.Web.SessionState;
    using Microsoft.TeamFoundation.Client;

    /// <summary>
    /// Interface for objects stored in the session
    /// </summary>
    public interface ISessionObject : IRequiresSessionState
    {
        /// <summary>
        /// Gets the session Id.
        /// </summary>
        /// <value>The session Id.</value>
        string SessionId { get; }       

        /// <summary>
        /// Gets or sets the connected server.
        /// </summary>
        /// <value>The connected server.</value>
        TeamFoundationServer ConnectedServer { get; set; }
    }
}
