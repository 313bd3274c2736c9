using System;

using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// A sprint in a scrum project
    /// </summary>
    public sealed class Sprint : CustomWorkItem, IComparable<Sprint>
    {
        /// <summary>
        /// Each field keeps a copy read once in the constructor; setters update the copy and the
        /// work item field.
        /// </summary>
        private int capacity;
        private string description;
        private DateTime? endDate;
        private int number;
        private string state;
        private DateTime? startDate;
        private string iterationPath;
        private string currentStatus;


        /// <summary>
        /// Gets or sets the capacity.
        /// </summary>
        /// <value>The capacity.</value>
        public int Capacity
        {
            get { return this.capacity; }
            set { this.capacity = value; this.SetField(Constants.WitFields.Capacity, value); }
        }
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public String CurrentStatus
        {
            get { return this.currentStatus; }
            // Reads the state when loaded and writes the same field as State, but each property
            // keeps its own copy, so after one is set the other can disagree with the work item.
            set { this.currentStatus = value; this.SetField(Constants.WitFields.CurrentStatus, value); }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return this.description; }
            set { this.description = value; this.SetField(Constants.WitFields.Description, value); }
        }
        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        /// <value>The end date.</value>
        public DateTime? EndDate
        {
            get { return this.endDate; }
            set
            {
                this.endDate = value;
                // A null value clears the field instead of calling Value, which would throw on a
                // null nullable.
                if (value != null)
                {
                    this.SetField(Constants.WitFields.SprintEndDate, value.Value);
                }
                else
                {
                    this.SetField(Constants.WitFields.SprintEndDate, null);
                }

            }
        }
        /// <summary>
        /// Gets the number.
        /// </summary>
        /// <value>The number.</value>
        public int Number
        {
            get { return number; }
            // Changes only the local copy; the sprint number field on the work item stays as it
            // was.
            set
            {
                StructureLog.DefaultLog.LogWarning("The setter for this property has been used. It should only use for XML serialisation");
                number = value;
            }
        }
        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public String State
        {
            get { return this.state; }
            set { this.state = value; this.SetField(Constants.WitFields.CurrentStatus, value); }
        }


        /// <summary>
        /// Gets or sets the iteration path.
        /// </summary>
        /// <value>The iteration path.</value>
        public String IterationPath
        {
            // Reads straight from the work item rather than from the stored copy, so it shows the
            // last value written through the setter.
            get { return this.WorkItem.IterationPath; }
            set { this.iterationPath = value; this.SetField(Constants.WitFields.IterationPath, value); }
        }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        /// <value>The start date.</value>
        public DateTime? StartDate
        {
            get { return this.startDate; }
            set
            {
                this.startDate = value;
                if (value != null)
                {
                    this.SetField(Constants.WitFields.SprintStartDate, value.Value);
                }
                else
                {
                    this.SetField(Constants.WitFields.SprintStartDate, null);
                }
            }
        }
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public override String Title
        {
            get { return base.Title; }
            set
            {
                StructureLog.DefaultLog.LogWarning("The setter for this property has been used. It should only use for XML serialisation");
                base.Title = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Sprint"/> class.
        /// </summary>
        public Sprint() : base(Constants.Sprint)
        {
            StructureLog.DefaultLog.LogWarning("Default constructor called. Only use for XML serialisation");
        }

        internal Sprint(Project project, WorkItem workItem)
            : base(project, workItem, Constants.Sprint)
        {
            StructureLog.DefaultLog.LogVerboseEnter();

            this.capacity = GetFieldAsInt(Constants.WitFields.Capacity);
            this.description = GetFieldAsString(Constants.WitFields.Description);
            this.state = GetFieldAsString(Constants.WitFields.CurrentStatus);
            this.currentStatus = this.state;
            // The number is read from the field; sorting, lookups and numbering in the collections
            // all depend on it.
            this.number = GetFieldAsInt(Constants.WitFields.SprintNumber);
            this.startDate = GetFieldAsDateTime(Constants.WitFields.SprintStartDate);
            this.endDate = GetFieldAsDateTime(Constants.WitFields.SprintEndDate);
            
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public int CompareTo(Sprint other)
        {
            // Orders by sprint number; a null other throws.
            return this.Number.CompareTo(other.Number);
        }
    }
}
