/*
 * Lists the projects on a TFS server that contain at least one work item type named in the
 * FilteredWorkItemTypes setting. It also looks projects up by name and relays a selected project
 * name through ProjectSelected. The work item store comes from the repository, keyed by the
 * server's absolute URI.
 */
using System;
using System.Collections.Generic;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
    class ProjectListService : IProjectListService
    {
        /// <summary>
        /// Filled once in the constructor from settings, so later changes to the setting are not
        /// seen.
        /// </summary>
        private readonly List<string> mFilterWorkItemNames;
        private readonly IWorkItemStoreRepository mWorkItemStoreRepository;

        public ProjectListService(IWorkItemStoreRepository workItemStoreRepository)
        {
            mFilterWorkItemNames = new List<string>();
            foreach (string workItemName in Properties.Settings.Default.FilteredWorkItemTypes)
            {
                mFilterWorkItemNames.Add(workItemName);
            }

            mWorkItemStoreRepository = workItemStoreRepository;
        }

        public event EventHandler<ProjectSelectedEventArgs> ProjectSelected;

        /// <summary>
        /// Write-only; setting it raises ProjectSelected and stores nothing.
        /// </summary>
        public string SelectedProjectName
        {
            set
            {
                if (ProjectSelected != null)
                {
                    ProjectSelected(this, new ProjectSelectedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// A null server gives null rather than an empty array.
        /// </summary>
        public Project[] GetFilteredProjects(TeamFoundationServer server)
        {
            if (server == null)
            {
                return null;
            }

            List<Project> filteredProjects = new List<Project>();
            WorkItemStore wis = mWorkItemStoreRepository.GetWorkItemStore(server.Uri.AbsoluteUri);

            foreach (Project project in wis.Projects)
            {
                if (IsFilteredProject(project))
                {
                    filteredProjects.Add(project);
                }
            }
            return filteredProjects.ToArray();
        }

        public Project GetProject(TeamFoundationServer server, string projectName)
        {
            // As for the filtered projects, a null server gives null.
            if (server == null)
            {
                return null;
            }

            GetFilteredProjects(server);
            WorkItemStore wis = mWorkItemStoreRepository.GetWorkItemStore(server.Uri.AbsoluteUri);

            // Searches all projects, not only filtered ones, by exact case-sensitive name and
            // returns the first match.
            foreach (Project proj in wis.Projects)
            {
                if (proj.Name.Equals(projectName))
                {
                    return proj;
                }
            }
            return null;
        }

        public bool ProjectExists(TeamFoundationServer server, string projectName)
        {
            return GetProject(server,projectName) != null;
        }

        /// <summary>
        /// Returns true on the first work item type whose name is in the filter list, using exact
        /// case-sensitive matching.
        /// </summary>
        private bool IsFilteredProject(Project project)
        {
            foreach (WorkItemType wit in project.WorkItemTypes)
            {
                if (mFilterWorkItemNames.Contains(wit.Name))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
