/*
 * Edits one named global list in a view: loads the list when the project list service reports a
 * selected project, and removes, reorders and adds items in response to view events. Every edit
 * builds a new array and assigns it back to the view's List instead of changing the view's array
 * in place; nothing is saved to the server here. Matching differs by action: removal ignores case
 * under the current culture, moving matches exactly, and adding refuses a value equal to an
 * existing one ignoring case.
 */
using System;
using System.Collections.Generic;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using System.Linq;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Presentation
{
    public class GlobalListPresenter
    {
        private IGlobalListView mView;
        private IServerConnectionService mServerConnectionService;
        private IProjectListService mProjectListService;
        private IGlobalListService mGlobalListService;

        public GlobalListPresenter(IGlobalListView view) : this(view, DependencyResolver.GetImplementation<IProjectListService>(), DependencyResolver.GetImplementation<IGlobalListService>(), DependencyResolver.GetImplementation<IServerConnectionService>())
        {}

        public GlobalListPresenter(IGlobalListView view, IProjectListService projectListService, IGlobalListService globalListService, IServerConnectionService serverConnectionService)
        {
            mProjectListService = projectListService;
            // The list reloads on the project list service's ProjectSelected event rather than on
            // a view event.
            mProjectListService.ProjectSelected += new EventHandler<ProjectSelectedEventArgs>(mProjectListService_ProjectSelected);
            mGlobalListService = globalListService;
            mServerConnectionService = serverConnectionService;
            mView = view;
            mView.AddNew += new EventHandler(mView_AddNew);
            mView.MoveDown += new EventHandler(mView_MoveDown);
            mView.MoveUp += new EventHandler(mView_MoveUp);
            mView.Remove += new EventHandler(mView_Remove);
        }

        void mProjectListService_ProjectSelected(object sender, ProjectSelectedEventArgs e)
        {
            // Without a connected server there is no URL to look the list up by, so the selection
            // is ignored and the old list stays.
            if (mView.ConnectedServer == null)
            {
                return;
            }
            string serverUrl = mView.ConnectedServer.Uri.AbsoluteUri;
            mView.ProjectName = e.SelectedProjectName;
            mView.List = mGlobalListService.GetList(mView.SessionId, serverUrl, e.SelectedProjectName, mView.GlobalListName);
        }

        void mView_Remove(object sender, EventArgs e)
        {
            string selected = mView.SelectedListItem;
            if (string.IsNullOrEmpty(selected))
            {
                return;
            }
            List<string> remaining = new List<string>();
            // Every item equal to the selection ignoring case is dropped, so selecting "Red" also
            // removes "red"; the rest keep their order.
            foreach (string item in mView.List)
            {
                if (!item.Equals(selected, StringComparison.CurrentCultureIgnoreCase))
                {
                    remaining.Add(item);
                }
            }
            mView.List = remaining.ToArray();
        }

        void mView_MoveUp(object sender, EventArgs e)
        {
            string selected = mView.SelectedListItem;
            if (string.IsNullOrEmpty(selected))
            {
                return;
            }
            List<string> moved = new List<string>();
            int selectedIndex = -1;
            // The selected item, matched exactly so that values differing only by case stay, is
            // pulled out and its old index noted; the rest keep their order.
            for (int i = 0; i < mView.List.Length; i++)
            {
                string item = mView.List[i];
                if (item.Equals(selected, StringComparison.Ordinal))
                {
                    selectedIndex = i;
                }
                else
                {
                    moved.Add(item);
                }
            }
            // The item goes back one slot up or stays first: in [a, b, c] moving b leaves [a, c]
            // with index 1, decremented to 0, giving [b, a, c]; moving a keeps index 0 and the
            // list unchanged.
            if (selectedIndex > 0)
            {
                selectedIndex--;
            }
            moved.Insert(selectedIndex, selected);
            mView.List = moved.ToArray();
            // Reselects the moved value so the next MoveUp or MoveDown acts on it again.
            mView.SelectedListItem = selected;
        }

        void mView_MoveDown(object sender, EventArgs e)
        {
            string selected = mView.SelectedListItem;
            if (string.IsNullOrEmpty(selected))
            {
                return;
            }
            List<string> moved = new List<string>();
            int selectedIndex = -1;
            for (int i = 0; i < mView.List.Length; i++)
            {
                string item = mView.List[i];
                if (item.Equals(selected, StringComparison.Ordinal))
                {
                    selectedIndex = i;
                }
                else
                {
                    moved.Add(item);
                }
            }
            // The bound uses the old length, one more than moved holds, so the end slot can be
            // reached: in [a, b, c] moving b gives [a, c], index 1 becomes 2, result [a, c, b];
            // moving c keeps index 2 and puts it back at the end.
            if (selectedIndex < mView.List.Length - 1)
            {
                selectedIndex++;
            }
            moved.Insert(selectedIndex, selected);
            mView.List = moved.ToArray();
            mView.SelectedListItem = selected;
        }

        void mView_AddNew(object sender, EventArgs e)
        {
            string newValue = mView.NewItem;
            if (string.IsNullOrEmpty(newValue))
            {
                return;
            }
            List<string> newList = new List<string>(mView.List);
            foreach (string item in newList)
            {
                // A value matching an existing item ignoring case is refused without a message, so
                // this path cannot add a second case variant.
                if (item.Equals(newValue, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }
            newList.Add(newValue);
            mView.List = newList.ToArray();
            // New items go to the end and become the selection, ready to be moved.
            mView.SelectedListItem = newValue;
        }
    }

}
