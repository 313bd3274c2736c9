using System;
using System.Collections.Generic;
using System.Globalization;

using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// A collection of Sprints.
    /// </summary>
    public sealed class SprintCollection : CustomWorkItemCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SprintCollection"/> class.
        /// </summary>
        public SprintCollection()
        {
            StructureLog.DefaultLog.LogWarning("Default constructor called. Only use for XML serialisation");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SprintCollection"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        internal SprintCollection(Project project)
            : base(project,
            Constants.Sprint,
            String.Format(
            CultureInfo.InvariantCulture,
            Constants.QueryAllSprints,
            (project.Name ?? String.Empty).Replace("'", "''")))
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            this.Sort();
            StructureLog.DefaultLog.LogVerboseExit();
        }

        private SprintCollection(Project project, List<CustomWorkItem> sprints)
            : base(project, Constants.Sprint) 
        {
            sprints.ForEach(delegate(CustomWorkItem sprint)
            {
                this.Add(sprint);
            });
        }

        /// <summary>
        /// Gives the sprint a path one past the highest number, for example "P\Iteration\Sprint 4"
        /// when the highest is 3, then saves.
        /// </summary>
        public void CreateIterationPath(Sprint sprint)
        {
            // The increment is taken from the sprints currently loaded; a sprint saved elsewhere
            // since loading is not counted.
            int nextIncrement = this.GetNextIncrement();
            String iterationPath = String.Format(CultureInfo.InvariantCulture, Constants.SprintPathTemplate, this.Project.Name);
            String sprintPath = String.Format(CultureInfo.InvariantCulture, Constants.SprintIterationPathTemplate, nextIncrement);

            sprint.IterationPath = iterationPath + sprintPath;

            // save
            sprint.Save();
        }

        public Sprint FindById(int id)
        {
            // Returns null when no sprint has that id.
            return (Sprint)this.Find(delegate(CustomWorkItem wi) { return wi.Id == id; });
        }

        /// <summary>
        /// Adds the next sprint: a new Sprint work item numbered one more than the highest sprint,
        /// with its classification node, added to this collection in order.
        /// </summary>
        /// <returns>The new sprint.</returns>
        public Sprint Add()
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            int nextSprintNum = this.GetNextIncrement();
            Sprint newSprint = (Sprint)this.AddNumberedWorkItem(nextSprintNum);
            this.Sort();
            StructureLog.DefaultLog.LogVerboseExit();
            return newSprint;
        }

        /// <summary>
        /// Gets the sprint by number.
        /// </summary>
        /// <param name="sprintNum">The sprint num.</param>
        /// <returns></returns>
        public Sprint GetByNumber(int sprintNum)
        {
            StructureLog.DefaultLog.LogVerboseEnterExit();
            return (Sprint)this.Find(delegate(CustomWorkItem sprint)
            {
                StructureLog.DefaultLog.LogVerboseEnterExit("Custom Find delegate for Sprint");
                return ((Sprint)sprint).Number == sprintNum;
            });
        }

        /// <summary>
        /// Gets the <see cref="Fendetra.TeamSystem.Scrum.Common.Sprint"/> with the specified index.
        /// </summary>
        /// <value></value>
        public new Sprint this[int index]
        {
            get
            {
                // The cast throws if the entry at that index is not a Sprint; the setter accepts
                // any Sprint and does not re-sort.
                return (Sprint)base[index];
            }
            set
            {
                base[index] = value;
            }
        }

        /// <summary>
        /// Sorts this instance.
        /// </summary>
        public void Sort()
        {
            StructureLog.DefaultLog.LogVerboseEnterExit();
            // Orders ascending by sprint number; equal numbers keep no guaranteed order.
            this.Sort(DoSort());
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// Adds the custom work item.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <returns></returns>
        protected override CustomWorkItem AddCustomWorkItem(WorkItem workItem)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            Sprint newSprint = new Sprint(this.Project, workItem);
            this.Add(newSprint);
            StructureLog.DefaultLog.LogVerboseExit();
            return newSprint;
        }

        /// <summary>
        /// Sets the field values.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <param name="fieldValues">The field values.</param>
        protected override void SetFieldValues(WorkItem workItem, Object[] fieldValues)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            // set the values
            workItem.Fields[Constants.WitFields.SprintNumber].Value = (Int32)fieldValues[0];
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
                // Keeps the running maximum; for an empty collection it stays 0 and the method
                // returns 1.
                maxNum = maxNum < ((Sprint)sprint).Number ? ((Sprint)sprint).Number : maxNum;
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
                return ((Sprint)x).Number.CompareTo(((Sprint)y).Number);
            };
        }

    }
}
