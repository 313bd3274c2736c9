/*
 * Drives a server connection view: on load it flags an expired session, and on Connect it
 * validates the entered server name and port, builds the server URL and connects through the
 * connection service. A successful or null connection result is written to both the service's and
 * the view's connection state. An exception only fills the view's ConnectionError and changes
 * neither state.
 */
using System;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Enums = Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Presentation
{
    public class ServerConnectionPresenter
    {
        private IServerConnectionView mView;
        private IServerConnectionService mServerConnectionService;

        public ServerConnectionPresenter(IServerConnectionView view) : this(view, DependencyResolver.GetImplementation<IServerConnectionService>())
        { }

        public ServerConnectionPresenter(IServerConnectionView view, IServerConnectionService serverConnectionService)
        {
            mServerConnectionService = serverConnectionService;
            mView = view;
            mView.Connect += new EventHandler(mView_Connect);
            mView.Load += new EventHandler(mView_Load);
        }

        void mView_Load(object sender, EventArgs e)
        {
            // A missing server after the first run counts as an expired session; on the first run
            // no server is expected yet.
            if (mView.ConnectedServer == null && !mView.IsFirstRun)
            {
                mView.SessionExpired = true;
            }
        }

        void mView_Connect(object sender, EventArgs e)
        {
            bool isValidDetails = ValidateConnectionDetails(mView);
            // The validity flag is set on the view before returning, so invalid details still
            // update it.
            mView.HasValidConnectionDetails = isValidDetails;
            if (!isValidDetails)
            {
                return;
            }
            // IsFirstRun is cleared only once details pass validation, so an invalid first attempt
            // keeps the first-run state for the next load.
            mView.IsFirstRun = false;
            string url = GetConnectionString(mView);
            mView.Uri = url;
            
            try
            {
                var tfs = mServerConnectionService.ConnectToServer(url);
                // The result is stored even when null, replacing any earlier server on the view.
                mView.ConnectedServer = tfs;
                if(tfs == null)
                {
                    mServerConnectionService.ChangeConnectionState = Enums.ConnectionState.Error;
                    mView.ConnectionState = Enums.ConnectionState.Error;
                }
                else
                {
                    mServerConnectionService.ChangeConnectionState = Enums.ConnectionState.Connected;
                    mView.ConnectionState = Enums.ConnectionState.Connected;
                }
            }
            catch (Exception exc)
            {
                string message = string.Empty;
                while (exc != null)
                {
                    message += exc.Message;
                    exc = exc.InnerException;
                }
                mView.ConnectionError = message;
            }
        }

        private string GetConnectionString(IServerConnectionView view)
        {
            return mServerConnectionService.GetServerUrl(view.UseSSL, view.ServerName, view.Port);
        }

        private bool ValidateConnectionDetails(IServerConnectionView view)
        {
            return mServerConnectionService.IsValidConnectionDetails(view.ServerName, view.Port);
        }
    }
}
