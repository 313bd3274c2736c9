/*
 * Validates the connection and project details entered in a connector view, connects to a Team
 * Foundation server or reuses the one the view already holds, and confirms that the project exists
 * and that the current Windows user may write to it. Each failed check writes one message to the
 * view's Error and stops. Only a full pass sets the connection service to Connected and writes a
 * summary to Message. The checks run in a fixed order, so later ones can rely on a non-empty
 * project name and a non-null server.
 */
using System;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Enums = Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.Client;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Presentation
{
    public class ConnectorPresenter
    {
        private IServerConnectionService mServerConnectionService;
        private IProjectListService mProjectListService;
        private IConnectorView mView;
        private IUserAuthentication mUserAuthenticationService;


        /// <summary>
        /// Resolves the three services from DependencyResolver and hands them to the full
        /// constructor.
        /// </summary>
        public ConnectorPresenter(IConnectorView view) : this(view, DependencyResolver.GetImplementation<IServerConnectionService>(), DependencyResolver.GetImplementation<IProjectListService>(), DependencyResolver.GetImplementation<IUserAuthentication>())
        { }

        public ConnectorPresenter(IConnectorView view, IServerConnectionService serverConnectionService, IProjectListService projectListService, IUserAuthentication userAuthenticationService)
        {
            mServerConnectionService = serverConnectionService;
            mProjectListService = projectListService;
            mUserAuthenticationService = userAuthenticationService;
            mView = view;
            mView.Connect += new EventHandler(mView_Connect);
        }

        private bool HasValidServerDetails(string serverName, int port)
        {
            // Reads the server name and port from the view rather than from the parameters, and
            // leaves the judgement to the connection service.
            return mServerConnectionService.IsValidConnectionDetails(mView.TfsServerName, mView.TfsPort);
        }

        private bool HasValidProjectName(string projectName)
        {
            return !string.IsNullOrEmpty(projectName);
        }

        private bool HasServerConnection(TeamFoundationServer tfs)
        {
            return tfs != null;
        }

        private bool ServerHasProject(TeamFoundationServer tfs, string projectName)
        {
            return mProjectListService.ProjectExists(tfs, mView.TfsProject);
        }

        private void mView_Connect(object sender, EventArgs e)
        {
            if (!HasValidServerDetails(mView.TfsServerName, mView.TfsPort))
            {
                mView.Error = "The server connection details are not valid.";                
                return;
            }

            if (!HasValidProjectName(mView.TfsProject))
            {
                mView.Error = "The project name is not valid.";
                return;
            }

            string tfUrl = null;
            TeamFoundationServer tfs = null;
            try
            {
                tfUrl = mServerConnectionService.GetServerUrl(mView.UseSSL, mView.TfsServerName, mView.TfsPort);
                // A server already stored on the view is reused without a new connection; tfUrl is
                // then used only in the messages below.
                if (mView.ConnectedServer == null)
                {
                    tfs = mServerConnectionService.ConnectToServer(tfUrl);
                    mView.ConnectedServer = tfs;
                }
                else
                {
                    tfs = mView.ConnectedServer;
                }
            }
            catch (Exception exc)
            {
                mView.Error = string.Format("An error occured during the server connection. ErrorMsg: '{0}'", exc.Message);
                mServerConnectionService.ChangeConnectionState = Enums.ConnectionState.Error;
                return;
            }

            // A null result from ConnectToServer is handled like an exception, with error text and
            // the Error state; the project and permission failures further down leave the state
            // unchanged.
            if (!HasServerConnection(tfs))
            {
                mView.Error = string.Format("Server connection failed. Unable to connect to server: '{0}'", tfUrl);
                mServerConnectionService.ChangeConnectionState = Enums.ConnectionState.Error;
                return;
            }

            if (!ServerHasProject(tfs, mView.TfsProject))
            {
                mView.Error = string.Format("Project: '{0}' not found.", mView.TfsProject);
                return;
            }

            Project proj = mProjectListService.GetProject(tfs, mView.TfsProject);
            // Builds the Windows account as domain, backslash, user name, e.g. domain CORP and
            // user builder give "CORP\builder".
            string currentUser = string.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);
            if (!mUserAuthenticationService.HasProjectLevelWritePermission(proj, currentUser))
            {
                mView.Error = string.Format("The current authenticated user '{0}' does not have Project Level Write permission on project '{1}'", currentUser, mView.TfsProject);
                return;
            }

            mServerConnectionService.ChangeConnectionState = Enums.ConnectionState.Connected;
            // The \r\n splits the message into a user line and a connection line with the URL and
            // project joined by " - ".
            mView.Message = string.Format("User: '{0}'\r\nConnected: '{1}' - '{2}'", currentUser, tfUrl, mView.TfsProject);
        }
    }
}
