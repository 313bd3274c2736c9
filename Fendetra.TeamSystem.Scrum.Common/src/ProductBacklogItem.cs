using System;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.Server;
using System.Xml.Serialization;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// Product backlog item wrapper; values read from the work item are cached in fields at
    /// construction. The generic CompareTo orders by sprint number, the base CompareTo by title.
    /// </summary>
    public sealed class ProductBacklogItem : CustomWorkItem, IComparable<ProductBacklogItem>
    {
        #region Fields

        private string description;
        private int sprintNumber;
        private int estimatedEffort;
        private int relativeValue;
        private int workRemaining;
        private string state;
        private SprintBacklogItemCollection children;

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the children.
        /// </summary>
        /// <value>The children.</value>
        public SprintBacklogItemCollection Children
        {
            // Children are loaded once on first read and cached; later link changes are not seen
            // unless Children is set again.
            get
            {
                if (children == null)
                {
                    // Assigned before the lookup because FindSprintBacklogItemChildren adds to
                    // this field directly.
                    children = new SprintBacklogItemCollection();
                    FindSprintBacklogItemChildren();
                }
                return children;
            }
            set { children = value; }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                SetField(Constants.WitFields.Description, value);
            }
        }

        /// <summary>
        /// Gets or sets the sprint number.
        /// </summary>
        /// <value>The sprint number.</value>
        public int SprintNumber
        {
            get { return sprintNumber; }
            set
            {
                // Unlike the other setters this does not write to the work item, so a changed
                // sprint number is never saved.
                StructureLog.DefaultLog.LogWarning("The setter for this property has been used. " +
                    "It should only use for XML serialisation");
                sprintNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the estimated effort.
        /// </summary>
        /// <value>The estimated effort.</value>
        public int EstimatedEffort
        {
            get { return estimatedEffort; }
            set
            {
                estimatedEffort = value;
                SetField(Constants.WitFields.EstimatedEffort, value);
            }
        }

        /// <summary>
        /// Gets or sets the relative value.
        /// </summary>
        /// <value>The relative value.</value>
        public int RelativeValue
        {
            get { return relativeValue; }
            set
            {
                relativeValue = value;
                SetField(Constants.WitFields.RelativeValue, value);
            }
        }

        /// <summary>
        /// Gets or sets the work remaining.
        /// </summary>
        /// <value>The work remaining.</value>
        public int WorkRemaining
        {
            get { return workRemaining; }
            set
            {
                workRemaining = value;
                SetField(Constants.WitFields.WorkRemaining, value);
            }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>The state.</value>
        public string State
        {
            get { return state; }
            set
            {
                state = value;
                SetField(Constants.WitFields.CurrentStatus, value);
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductBacklogItem"/> class.
        /// </summary>
        public ProductBacklogItem() : base(Constants.ProductBacklogItem)
        {
            StructureLog.DefaultLog.LogWarning("Default constructor called. Only use for XML serialisation");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductBacklogItem"/> class.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        internal ProductBacklogItem(Project project, WorkItem workItem)
            : base(project, workItem, Constants.ProductBacklogItem)
        {	
            StructureLog.DefaultLog.LogVerboseEnter();
            // A null field reads as 0 through GetFieldAsInt.
            estimatedEffort = GetFieldAsInt(Constants.WitFields.EstimatedEffort);
            relativeValue = GetFieldAsInt(Constants.WitFields.RelativeValue);
            workRemaining = GetFieldAsInt(Constants.WitFields.WorkRemaining);
			
            description = GetFieldAsString(Constants.WitFields.Description);
            state = GetFieldAsString(Constants.WitFields.CurrentStatus);

            sprintNumber = GetFieldAsInt(Constants.WitFields.SprintNumber);
            StructureLog.DefaultLog.LogVerboseExit();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reloads the item by Id from the server and adds each linked work item of type Sprint
        /// Backlog Item; other link kinds and other types are skipped. One server call is made per
        /// related link.
        /// </summary>
        private void FindSprintBacklogItemChildren()
        {
            WorkItem wi = Project.Server.WorkItemStore.GetWorkItem(Id);

            foreach (Link l in wi.Links)
            {
                RelatedLink rl =  l as RelatedLink;
                if (rl != null)
                {
                    WorkItem linkedItem = Project.Server.WorkItemStore.GetWorkItem(rl.RelatedWorkItemId);

                    // Compares with the type name, so a type renamed on the server is no longer
                    // found.
                    if (linkedItem.Type.Name == Common.Constants.SprintBacklogItem)
                    {
                        children.Add(new SprintBacklogItem(Project, linkedItem));
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the state of the work remaining on the PBI by looking at the work remaining on the child SBIs
        /// </summary>
        public void RefreshWorkRemaining()
        {
            StructureLog.DefaultLog.LogInformation("ProductBacklogItem.RefreshWorkRemaining", string.Format("Current Work Remaining for ProductBacklogItem ({0}) is ({1})", Id, WorkRemaining));
            // Resets to 0 and adds through the property, so each child calls SetField; the item
            // becomes dirty even when the total has not changed.
            WorkRemaining = 0;
            Children.ForEach(delegate(CustomWorkItem sprintBacklogItem)
            {
                // Deleted children are left out. Example: children with 5, 3 and a deleted 4 give
                // 8.
                if (sprintBacklogItem.WorkItem.State != "Deleted")
                    WorkRemaining += ((SprintBacklogItem)sprintBacklogItem).WorkRemaining;
            });
            StructureLog.DefaultLog.LogInformation("ProductBacklogItem.RefreshWorkRemaining", string.Format("Updated Work Remaining for ProductBacklogItem ({0}) is ({1})", Id, WorkRemaining));
        } 

        #endregion

        #region IComparable<ProductBacklogItem> Members

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">Other.</param>
        public int CompareTo(ProductBacklogItem other)
        {
            return SprintNumber.CompareTo(other.SprintNumber);
        }

        #endregion
    }
}
