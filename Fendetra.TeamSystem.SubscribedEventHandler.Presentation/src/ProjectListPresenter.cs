/*
 * Keeps a project list view in step with the server connection state and passes the chosen project
 * name to the project list service. On a Connected event it loads the filtered projects from the
 * view's server. If any exist, it keeps the user's current selection or falls back to the first
 * project. Any other state empties the list and clears the selection. A non-empty Connected event
 * and a user selection both end by writing the name to the service's SelectedProjectName.
 */
using System;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;
using Enums = Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Presentation
{
    public class ProjectListPresenter
    {
        private IProjectListView mView;
        private IServerConnectionService mServerConnectionService;
        private IProjectListService mProjectsService;

        public ProjectListPresenter(IProjectListView view) : this(view, DependencyResolver.GetImplementation<IProjectListService>(), DependencyResolver.GetImplementation<IServerConnectionService>())
        { }

        public ProjectListPresenter(IProjectListView view, IProjectListService projectsService, IServerConnectionService serverConnectionService)
        {
            mProjectsService = projectsService;
            mServerConnectionService = serverConnectionService;
            mServerConnectionService.ConnectedStateSet += new EventHandler<ConnectionStateChangedEventArgs>(mServerConnectionService_ConnectedStateSet);
            mView = view;
            mView.ProjectSelected += new EventHandler(mView_ProjectSelected);
        }

        void mServerConnectionService_ConnectedStateSet(object sender, ConnectionStateChangedEventArgs e)
        {
            if (e.ConnectionState == Enums.ConnectionState.Connected)
            {
                Microsoft.TeamFoundation.Client.TeamFoundationServer tfs = mView.ConnectedServer;
                Microsoft.TeamFoundation.WorkItemTracking.Client.Project[] projects = mProjectsService.GetFilteredProjects(tfs);
                mView.Projects = projects;
                // With no projects, the service's SelectedProjectName is left as it was.
                if (projects.Length != 0)
                {
                    // An existing selection is kept across reconnects; only an empty one defaults
                    // to projects[0], the first entry in the order GetFilteredProjects returns.
                    if (string.IsNullOrEmpty(mView.SelectedProjectName))
                    {
                        mView.SelectedProjectName = projects[0].Name;
                    }
                    mProjectsService.SelectedProjectName = mView.SelectedProjectName;
                }
            }
            else
            {
                mView.Projects = new Microsoft.TeamFoundation.WorkItemTracking.Client.Project[0];
                mView.SelectedProjectName = null;
            }
        }

        void mView_ProjectSelected(object sender, EventArgs e)
        {
            mProjectsService.SelectedProjectName = mView.SelectedProjectName;
        }
    }
}
