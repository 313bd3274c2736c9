using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using System.Globalization;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// List of typed work item wrappers that share one project and one work item type name, filled
    /// from a WIQL query; subclasses decide the wrapper class and the initial field values.
    /// </summary>
    public abstract class CustomWorkItemCollection : List<CustomWorkItem>
    {
        protected string workItemType;
        private Project project;

        #region Properties

        /// <summary>
        /// Gets the <see cref="Fendetra.TeamSystem.Scrum.Common.Project"/> .
        /// </summary>
        /// <value>The project.</value>
        public Project Project
        {
            get { return project; }
            private set { project = value; }
        }
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        protected string Type
        {
            get { return workItemType; }
            set { workItemType = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the type of the custom work item.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        protected abstract CustomWorkItem AddCustomWorkItem(WorkItem workItem);
        /// <summary>
        /// Sets the field values.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <param name="fieldValues">The field values.</param>
        protected abstract void SetFieldValues(WorkItem workItem, object[] fieldValues);

        #endregion
        #region Constructors

        /// <summary>
        /// Standard constructor, required for serialization
        /// </summary>
        public CustomWorkItemCollection()
        {
            StructureLog.DefaultLog.LogWarning("Default constructor called. Only use for XML serialisation");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomWorkItemCollection"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="type">The type.</param>
        protected CustomWorkItemCollection(Project project, string type)
        {
            // Project and Type must be set before AddToCollection runs, which is why the query
            // constructor chains to this one first.
            StructureLog.DefaultLog.LogVerboseEnter();
            this.Project = project;
            Type = type;
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomWorkItemCollection"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="type">The type.</param>
        /// <param name="wiqlQuery">The wiql query.</param>
        protected CustomWorkItemCollection(Project project, string type, string wiqlQuery) : this(project, type)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            // Runs inside the base constructor, so the subclass's AddCustomWorkItem override is
            // called before the subclass constructor body has executed.
            AddToCollection(wiqlQuery);
            StructureLog.DefaultLog.LogVerboseExit();
        }
		
        #endregion
        #region Collection helpers

        /// <summary>
        /// Adds to collection.
        /// </summary>
        /// <param name="wiqlQuery">The wiql query.</param>
        protected void AddToCollection(string wiqlQuery)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            // Queries through the project's store; the WIQL text is not validated here.
            WorkItemCollection workItems = this.Project.WorkItemStore.Query(wiqlQuery);
            AddToCollection(workItems);
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// Adds to collection.
        /// </summary>
        /// <param name="workItems">The work items.</param>
        protected void AddToCollection(WorkItemCollection workItems)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            foreach (WorkItem workItem in workItems)
            {
                AddToCollection(workItem);
            }
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// Adds to collection.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        protected CustomWorkItem AddToCollection(WorkItem workItem)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            // One item of a different type throws and stops the loop, leaving the items added so
            // far in the list.
            if (workItem.Type.Name == this.Type)
            {
                StructureLog.DefaultLog.LogVerboseExit();
                return AddCustomWorkItem(workItem);
            }
            throw StructureLog.DefaultLog.LogError(new ArgumentException(
                    String.Format(CultureInfo.InvariantCulture,
                    Constants.ExceptionBadType, this.GetType().FullName, this.Type)));
        }

        /// <summary>
        /// Creates the classification node and a work item for it.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="projectPath">The project path.</param>
        /// <param name="iterationPath">The iteration path.</param>
        /// <param name="fieldValues">The field values.</param>
        protected WorkItem AddWorkItem(string title, string projectPath, string iterationPath, object[] fieldValues)
        {
            StructureLog.DefaultLog.LogVerboseEnter();

            // Creates a classification node named after the title under projectPath before the
            // work item exists, so iterationPath can point at it.
            NodeInfo parent = Project.ClassificationService.GetNodeFromPath(projectPath);
            Project.ClassificationService.CreateNode(title, parent.Uri);

            WorkItem wi = new WorkItem(Project.WorkItemTypes[Type]);
            wi.Title = title;
            SetFieldValues(wi, fieldValues);

            // The first save happens before IterationPath is assigned.
            wi.Save();
            wi.Open();
            wi.IterationPath = iterationPath;

            // The new node can take a moment to reach the work item store: until the path reads
            // back as assigned, the loop waits a second, reloads the item and assigns it again.
            while (wi.IterationPath != iterationPath)
            {
                Thread.Sleep(1000);
                wi = Project.WorkItemStore.GetWorkItem(wi.Uri);
                wi.Open();
                wi.IterationPath = iterationPath;
            }
            // Only the last loaded copy is saved and returned; earlier copies are thrown away.
            wi.Save();
            StructureLog.DefaultLog.LogVerboseExit();

            return wi;
        }

        /// <summary>
        /// Creates, saves and adds to the collection the work item for sprint number
        /// <paramref name="nextSprintNum"/>, with its classification node.
        /// </summary>
        /// <param name="nextSprintNum">The sprint number.</param>
        protected CustomWorkItem AddNumberedWorkItem(int nextSprintNum)
        {
            // get the iteration path, the work item type name, the number and the
            // title for the new sprint
            String title = String.Format(CultureInfo.InvariantCulture, Constants.SprintNameTemplate, nextSprintNum.ToString(CultureInfo.InvariantCulture));
            // The iteration path is "<project>\Iteration" and the sprint path "\Sprint n"; for
            // project P and number 3 these are "P\Iteration" and "\Sprint 3".
            String iterationPath = String.Format(CultureInfo.InvariantCulture, Constants.SprintPathTemplate, this.Project.Name);
            String sprintPath = String.Format(CultureInfo.InvariantCulture, Constants.SprintIterationPathTemplate, nextSprintNum);
            WorkItem newSprintWorkItem = this.AddWorkItem(title, iterationPath, sprintPath, new object[] { nextSprintNum });

            // save
            newSprintWorkItem.Save();
            // now add the work item to the collection we already have
            return this.AddToCollection(newSprintWorkItem);
        }
        #endregion
    }
}
