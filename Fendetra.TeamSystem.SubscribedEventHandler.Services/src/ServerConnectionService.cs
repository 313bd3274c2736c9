/*
 * Builds TFS server URLs, checks host and port values, and connects to and authenticates with a
 * server, reporting through events. ConnectToServer uses the configured service account when a
 * domain is set, and otherwise the factory's default credentials. When authentication fails and an
 * ExceptionAction handler exists, it returns null instead of throwing. ChangeConnectionState
 * forwards a state to ConnectedStateSet handlers.
 */
using System;
using System.Net;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure;
using Enums = Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Microsoft.TeamFoundation.Client;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
    class ServerConnectionService : IServerConnectionService, IActionProducer
    {
        public event EventHandler<ConnectionStateChangedEventArgs> ConnectedStateSet;
        public event EventHandler<ActionEventArgs> Action;
        public event EventHandler<ExceptionActionEventArgs> ExceptionAction;

        private bool IsSubscribed
        {
            get { return this.Action != null; }
        }

        /// <summary>
        /// Write-only; the value is passed to handlers and not stored.
        /// </summary>
        public Enums.ConnectionState ChangeConnectionState
        {
            set
            {
                if(this.ConnectedStateSet != null)
                {
                    this.ConnectedStateSet(this,new ConnectionStateChangedEventArgs(value));
                }
            }
        }

        public string GetServerUrl(bool useSSL, string server, int port)
        {
            return string.Format("{0}://{1}:{2}",(useSSL ? "https" : "http"), server, port);
        }

        /// <summary>
        /// A null or empty connection string returns null without raising any event.
        /// </summary>
        public TeamFoundationServer ConnectToServer(string connectionString)
        {
            if(!HasValidConnectionString(connectionString))
            {
                return null;
            }

            TeamFoundationServer server;

            // If the username/password specified for the TFS service account
            if (!string.IsNullOrEmpty(Properties.Settings.Default.TFS_UserDomain))
            {
               // Only the domain is checked; the user name and password are used as they are.
               NetworkCredential nc = new NetworkCredential(Properties.Settings.Default.TFS_UserName,
                                                            Properties.Settings.Default.TFS_UserPassword,
                                                            Properties.Settings.Default.TFS_UserDomain);
                 
               server = new TeamFoundationServer(connectionString,nc);
            }
            else
            {
                // Use the credentials of the EHService machine
                server = TeamFoundationServerFactory.GetServer(connectionString);
            }
            
            // The Action subscriber check is captured before connecting; a failure is reported
            // only to an ExceptionAction subscriber, and rethrown when there is none.
            bool hasSubscriber = IsSubscribed;
            try
            {
                // The Action call is inside the try as well, so an exception from an Action
                // handler also sets the server to null and goes down the same failure path.
                server.EnsureAuthenticated();
                 
                if (hasSubscriber)
                {
                    this.Action(this, new ActionEventArgs(string.Format("Connection to TFS '{0}' made", connectionString)));
                }
            }
            catch (Exception ex)
            {
                server = null;
                if (this.ExceptionAction == null)
                {
                    throw;
                }
                
                this.ExceptionAction(this,new ExceptionActionEventArgs(ex));
            }

            return server;
        }

        /// <summary>
        /// Both checks always run. For example, port 0 or 65536 fails, 65535 passes, and a
        /// whitespace-only host passes.
        /// </summary>
        public bool IsValidConnectionDetails(string host, int port)
        {
            bool hasValidConnectionDetails = true;
            // A port must lie in the TCP port range.
            if (port <= 0 || port > IPEndPoint.MaxPort)
            {
                hasValidConnectionDetails =  false;
            }

            if (string.IsNullOrEmpty(host))
            {
                hasValidConnectionDetails = false;
            }

            return hasValidConnectionDetails;
        }

        private static bool HasValidConnectionString(string connectionString)
        {
            return !string.IsNullOrEmpty(connectionString);
        }
    }
}
