using System;
using System.Collections.Generic;
using System.Globalization;

using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// A collection of SprintBackLogItem.
    /// </summary>
    public sealed class SprintBacklogItemCollection : CustomWorkItemCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SprintBacklogItemCollection"/> class.
        /// </summary>
        public SprintBacklogItemCollection()
        {
            StructureLog.DefaultLog.LogWarning("Default constructor called. Only use for XML serialisation");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SprintBacklogItemCollection"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        internal SprintBacklogItemCollection(Project project)
            : base(project,
            Constants.SprintBacklogItem,
            String.Format(
            CultureInfo.InvariantCulture,
            Constants.QueryAllSprintBacklogItems,
            (project.Name ?? String.Empty).Replace("'", "''")))
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            this.Sort();
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// Wraps items that are already loaded without running a query.
        /// </summary>
        private SprintBacklogItemCollection(Project project, List<CustomWorkItem> sprintBacklogItems)
           : base(project, Constants.SprintBacklogItem) 
        {
            sprintBacklogItems.ForEach(delegate(CustomWorkItem sprintBacklogItem)
            {
                this.Add(sprintBacklogItem);
            });
        }


        /// <summary>
        /// Adds a new Sprint Backlog Item, titled after the next sprint number, to the collection.
        /// </summary>
        /// <returns></returns>
        public SprintBacklogItem Add()
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            // The new number is one more than the highest SprintNumber present, so gaps are not reused;
            // an empty collection gives 1.
            int nextSprintNum = this.GetNextIncrement();
            SprintBacklogItem newSprintBacklogItem = (SprintBacklogItem)this.AddNumberedWorkItem(nextSprintNum);
            // sort the collection
            this.Sort();
            StructureLog.DefaultLog.LogVerboseExit();
            // return the new sprint backlog item
            return newSprintBacklogItem;
        }

        /// <summary>
        /// Gets the first sprint backlog item of the sprint with that number.
        /// </summary>
        /// <param name="sprintNum">The sprint num.</param>
        /// <returns></returns>
        public SprintBacklogItem GetByNumber(int sprintNum)
        {
            StructureLog.DefaultLog.LogVerboseEnterExit();
            // Returns null when no item is in the sprint with that number.
            return (SprintBacklogItem)this.Find(delegate(CustomWorkItem sprint)
            {
                StructureLog.DefaultLog.LogVerboseEnterExit("Custom Find delegate for Sprint");
                return ((SprintBacklogItem)sprint).SprintNumber == sprintNum;
            });
        }

        /// <summary>
        /// Adds the custom work item.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <returns></returns>
        protected override CustomWorkItem AddCustomWorkItem(WorkItem workItem)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            // Each result row of the base query becomes a SprintBacklogItem and is appended here.
            SprintBacklogItem sprintBacklogItem = new SprintBacklogItem(this.Project, workItem);
            this.Add(sprintBacklogItem);
            StructureLog.DefaultLog.LogVerboseExit();
            return sprintBacklogItem;
        }

        public SprintBacklogItem FindById(int id)
        {
            // Returns null when no item has that id.
            return (SprintBacklogItem)Find(delegate(CustomWorkItem wi) { return wi.Id == id; });
        }

        /// <summary>
        /// Sets the field values.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <param name="fieldValues">The field values.</param>
        protected override void SetFieldValues(WorkItem workItem, Object[] fieldValues)
        {
            // Writes no field values at all.
            StructureLog.DefaultLog.LogVerboseEnter();
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// Gets the next increment.
        /// </summary>
        /// <returns></returns>
        private int GetNextIncrement()
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            // what is the next number
            int maxNum = 0;
            this.ForEach(delegate(CustomWorkItem sprint)
            {
                // Keeps the running maximum; for numbers 2, 5 and 3 it ends at 5 and the method
                // returns 6.
                maxNum = maxNum < ((SprintBacklogItem)sprint).SprintNumber ? ((SprintBacklogItem)sprint).SprintNumber : maxNum;
            });
            StructureLog.DefaultLog.LogVerboseExit("Next Sprint number = ", (maxNum + 1).ToString(CultureInfo.InvariantCulture));
            return ++maxNum;
        }

        /// <summary>
        /// Does the sort.
        /// </summary>
        /// <returns></returns>
        private static Comparison<CustomWorkItem> DoSort()
        {
            StructureLog.DefaultLog.LogVerboseEnterExit();
            return delegate(CustomWorkItem x, CustomWorkItem y)
            {
                StructureLog.DefaultLog.LogVerboseEnterExit("Custom Comparison<Sprint> delegate");
                return ((SprintBacklogItem)x).SprintNumber.CompareTo(((SprintBacklogItem)y).SprintNumber);
            };
        }

    }
}
