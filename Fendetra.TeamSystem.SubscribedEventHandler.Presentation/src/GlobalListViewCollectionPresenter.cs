/*
 * Manages a container view that holds several global list views. It tracks whether the server
 * connection service last reported the Connected state, fills the container with the available
 * list names on load, and saves every contained list on request. After a save it asks the service
 * to update allowed values for the server, project and session taken from the first list, then
 * reloads each list from the server. On load, lists are refreshed only once a Connected event has
 * been seen.
 */
using System;
using System.Linq;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;
using Enums = Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Presentation
{
    public class GlobalListViewCollectionPresenter
    {
        private IGlobalListContainerView mView;
        private IGlobalListService mGlobalListService;
        private IServerConnectionService mServerConnectionService;
        private IProjectListService mProjectListService;
        /// <summary>
        /// False until a ConnectedStateSet event reports Connected, and set back to false by any
        /// other state.
        /// </summary>
        private bool mConnected;

        public GlobalListViewCollectionPresenter(IGlobalListContainerView view) : this(view, DependencyResolver.GetImplementation<IGlobalListService>(), DependencyResolver.GetImplementation<IServerConnectionService>(), DependencyResolver.GetImplementation<IProjectListService>())
        { }

        public GlobalListViewCollectionPresenter(IGlobalListContainerView view, IGlobalListService globalListService, IServerConnectionService serverConnectionService, IProjectListService projectListService)
        {
            mGlobalListService = globalListService;
            mServerConnectionService = serverConnectionService;
            mServerConnectionService.ConnectedStateSet += new EventHandler<ConnectionStateChangedEventArgs>(mServerConnectionService_ConnectedStateSet);
            mProjectListService = projectListService;
            mView = view;
            mView.Load += new EventHandler(mView_Load);
            mView.SaveLists += new EventHandler(mView_SaveLists);
        }

        void mServerConnectionService_ConnectedStateSet(object sender, ConnectionStateChangedEventArgs e)
        {
            mConnected = e.ConnectionState == Enums.ConnectionState.Connected;
        }

        void mView_SaveLists(object sender, EventArgs e)
        {

            // Deferred LINQ query: each enumeration, including every First() below, builds fresh
            // GlobalListDataContainer objects from the views.
            var containers = from v in mView.GlobalLists
                             select new GlobalListDataContainer(v);
            try
            {
                mGlobalListService.SaveLists(containers.ToArray());
                mView.Message = "Global lists saved to server";

                // All lists are taken to share the first list's server, project and session; with
                // no lists, First() throws and the catch reports it after the save call has
                // returned.
                string serverUrl = containers.First().ServerUrl;
                string projectName = containers.First().ProjectName;
                string sessionId = containers.First().SessionId;

                mGlobalListService.UpdateAllowedValues(sessionId, serverUrl, projectName);
                RefreshLists();
            }
            catch (Exception exc)
            {
                string message = string.Empty;
                // Joins the messages from the outermost exception down its InnerException chain
                // with no separator, e.g. "Save failed." over "Access denied." gives "Save
                // failed.Access denied.".
                while (exc != null)
                {
                    message += exc.Message;
                    exc = exc.InnerException;
                }
                mView.Error = message;
            }
        }

        void mView_Load(object sender, EventArgs e)
        {
            mView.GlobalListNames = mGlobalListService.GlobalListNames;
            if (mConnected)
            {
                RefreshLists();    
            } 
        }

        private void RefreshLists()
        {
            foreach (IGlobalListView view in mView.GlobalLists)
            {
                // Views with no connected server are skipped and keep their current items.
                if (view.ConnectedServer != null)
                {
                    view.List = mGlobalListService.GetList(view.SessionId, view.ConnectedServer.Uri.AbsoluteUri, view.ProjectName, view.GlobalListName);
                }
            }
        }
    }
}
