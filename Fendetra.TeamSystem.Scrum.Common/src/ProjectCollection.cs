using System.Collections.Generic;

using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// A collection of Scrum Projects
    /// </summary>
    public sealed class ProjectCollection : List<Project>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectCollection"/> class.
        /// </summary>
        public ProjectCollection()
        {
            StructureLog.DefaultLog.LogWarning("Default constructor called. Only use for XML serialisation");
        }

        /// <summary>
        /// Builds the list from every project in the work item store, keeping only those that pass
        /// IsScrumProject; projects lacking any of the four types are skipped silently.
        /// </summary>
        internal ProjectCollection(Server server)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            StructureLog.DefaultLog.LogVerbose("Creating project collection...");
            foreach (Microsoft.TeamFoundation.WorkItemTracking.Client.Project tfsProject in server.WorkItemStore.Projects)
            {
                // check the name
                StructureLog.DefaultLog.LogError("ProjectCollection constructor", "project name = " + (tfsProject.Name == null ? "Null" : tfsProject.Name));
                // check the object
                StructureLog.DefaultLog.LogError("ProjectCollection constructor", tfsProject == null ? "Is null" : "Not null");
                // write out if this is a scrum project
                StructureLog.DefaultLog.LogError("ProjectCollection constructor", this.IsScrumProject(tfsProject) == true ? "Is Scrum" : "Not Scrum");
                // create the project if it is a Scrum Project
                if (this.IsScrumProject(tfsProject) == true)
                {
                    Project scrumProject = new Project(server, tfsProject);
                    this.Add(scrumProject);
                }
            }
            StructureLog.DefaultLog.LogVerbose("Project collection created");
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// A project counts as Scrum only if all four work item type names are present. Each
        /// matching name adds one, so a project with exactly these four types among others gives 4.
        /// </summary>
        bool IsScrumProject(Microsoft.TeamFoundation.WorkItemTracking.Client.Project tfsProject)
        {
            int matches = 0;
            foreach (WorkItemType workItemType in tfsProject.WorkItemTypes)
            {
                switch (workItemType.Name)
                {
                    case Constants.ProductBacklogItem:
                    case Constants.Sprint:
                    case Constants.SprintBacklogItem:
                    case Constants.SprintRetrospectiveItem:
                        matches += 1;
                        break;
                    default:
                        break;
                }
            }
            // Requires exactly four matches; a project with three of the four types, or none, is
            // rejected.
            return matches == 4;
        }

        /// <summary>
        /// Gets the project with the given name.
        /// </summary>
        /// <value>The project.</value>
        public Project this[string name]
        {
            // Returns null when no project has the given name. With duplicate names the last match
            // wins, because the loop keeps going after a hit.
            get
            {
                StructureLog.DefaultLog.LogVerboseEnter();
                Project found = null;
                // do the search
                foreach (Project p in this)
                    if (p.Name == name)
                        found = p;
                // return the found item
                StructureLog.DefaultLog.LogVerboseExit();
                return found;
            }
        }
    }
}
