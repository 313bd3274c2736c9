using System;

using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// A sprint backlog item in a scrum project
    /// </summary>
    public sealed class SprintBacklogItem : CustomWorkItem, IComparable<ProductBacklogItem>
    {
        private ProductBacklogItem parent;
        private string description;
        private int sprintNumber;

        private int estimatedEffort;
        private string backlogItemType;
        private string ownedBy;

        private int workRemaining;
        private String state;

        /// <summary>
        /// Gets or sets the parent ProductBacklogItem.
        /// </summary>
        /// <value>The parent.</value>
        public ProductBacklogItem Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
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
        /// Gets or sets the type of the backlog item.
        /// </summary>
        /// <value>The type of the backlog item.</value>
        public String BacklogItemType
        {
            get { return this.backlogItemType; }
            set { this.backlogItemType = value; this.SetField(Constants.WitFields.SprintBacklogItemType, value); }
        }

        /// <summary>
        /// Gets or sets the name of the owned by.
        /// </summary>
        /// <value>The name of the owned by.</value>
        public String OwnedBy
        {
            get { return this.ownedBy; }
            set { this.ownedBy = value; this.SetField(Constants.WitFields.OwnedBy, value); }
        }

        /// <summary>
        /// Gets the sprint.
        /// </summary>
        /// <value>The sprint.</value>
        public int SprintNumber
        {
            get { return sprintNumber; }
            // Changes only the local copy and never writes back to the work item.
            set
            {
                StructureLog.DefaultLog.LogWarning("The setter for this property has been used. It should only use for XML serialisation");
                sprintNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the estimated effort.
        /// </summary>
        /// <value>The estimated effort.</value>
        public int EstimatedEffort
        {
            get { return this.estimatedEffort; }
            set { this.estimatedEffort = value; this.SetField(Constants.WitFields.EstimatedEffort, value); }
        }

        /// <summary>
        /// Gets or sets the work remaining.
        /// </summary>
        /// <value>The work remaining.</value>
        public int WorkRemaining
        {
            get { return this.workRemaining; }
            set { this.workRemaining = value; this.SetField(Constants.WitFields.WorkRemaining, value); }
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
        /// Initializes a new instance of the <see cref="SprintBacklogItem"/> class.
        /// </summary>
        public SprintBacklogItem() : base(Constants.SprintBacklogItem)
        {
            StructureLog.DefaultLog.LogWarning("Default constructor called. Only use for XML serialisation");
        }

        /// <summary>
        /// Reads every field from the work item once; the properties then serve these copies, and
        /// their setters write through to the work item as well.
        /// </summary>
        internal SprintBacklogItem(Project project, WorkItem workItem) : base(project, workItem, Constants.SprintBacklogItem)
        {
            StructureLog.DefaultLog.LogVerboseEnter();

            // gets the properties
            this.ownedBy = GetFieldAsString(Constants.WitFields.OwnedBy);
            this.backlogItemType = GetFieldAsString(Constants.WitFields.SprintBacklogItemType);
            this.estimatedEffort = GetFieldAsInt(Constants.WitFields.EstimatedEffort);
            this.workRemaining = GetFieldAsInt(Constants.WitFields.WorkRemaining);
            this.description = GetFieldAsString(Constants.WitFields.Description);
            this.state = GetFieldAsString(Constants.WitFields.CurrentStatus);

            // Returns the sprint number for that SBI
            this.sprintNumber = GetFieldAsInt(Constants.WitFields.SprintNumber);

            // Looking up the parent costs one server fetch per related link until a parent type is
            // found.
            FindParentProductBacklogItem(workItem);
            
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// Takes the first related work item whose type is a product backlog item or a bug item; if
        /// none is linked, Parent stays null.
        /// </summary>
        private void FindParentProductBacklogItem(WorkItem workItem)
        {
            // Loop through all the links until I find one that is a Parent Product Backlog Item
            foreach (Link link in workItem.Links)
            {
                RelatedLink relatedLink = link as RelatedLink;
                if (relatedLink != null)
                {
                    // Fetches the full work item, because the link carries only the related item's
                    // id and not its type.
                    WorkItem relatedItem = this.Project.Server.WorkItemStore.GetWorkItem(relatedLink.RelatedWorkItemId);

                    if (this.IsParentItemName(relatedItem.Type.Name))
                    {
                        // we have the Parent so return it.
                        parent = new ProductBacklogItem(this.Project,relatedItem);
                        break;
                    }
                }
            }
        }

        private bool IsParentItemName(string typeName)
        {
            // The comparison is exact and case-sensitive, so only these two type names count as a
            // parent.
            if (typeName.Equals(Constants.ProductBacklogItem))
            {
                return true;
            }
            if (typeName.Equals(Constants.ProductBacklogItemBug))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public int CompareTo(ProductBacklogItem other)
        {
            // Compares sprint numbers between this item and a product backlog item; a null other
            // throws.
            return this.SprintNumber.CompareTo(other.SprintNumber);
        }
    }
}
