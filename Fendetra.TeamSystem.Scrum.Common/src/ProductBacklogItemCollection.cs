using System;
using System.Collections.Generic;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using System.Globalization;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// Collection of all product backlog items in a project, sorted once after loading.
    /// </summary>
    public sealed class ProductBacklogItemCollection : CustomWorkItemCollection
    {
        #region Constructor

        /// <summary>
        /// Standard constructor, required for serialization
        /// </summary>
        public ProductBacklogItemCollection()
        {
            StructureLog.DefaultLog.LogWarning("Default constructor called. Only use for XML serialisation");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductBacklogItemCollection"/> class.
        /// </summary>
        internal ProductBacklogItemCollection(Project project)
            : base(project, Constants.ProductBacklogItem, String.Format(
            CultureInfo.InvariantCulture, Constants.QueryAllProductBacklogItems, (project.Name ?? string.Empty).Replace("'", "''")))
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            //Sort the PBIs
            Sort();
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductBacklogItemCollection"/> class.
        /// </summary>
        /// <param name="productBacklogItems">The product backlog items.</param>
        private ProductBacklogItemCollection(Project project, List<CustomWorkItem> productBacklogItems)
            : base(project, Constants.ProductBacklogItem)
        {
            // Copies references only; these are List.Add calls, so items are not type-checked.
            productBacklogItems.ForEach(delegate(CustomWorkItem productBacklogItem) { Add(productBacklogItem); });
        }

        #endregion

        #region Methods
		
        /// <summary>
        /// Adds the type of the custom work item.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        protected override CustomWorkItem AddCustomWorkItem(WorkItem workItem)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            ProductBacklogItem productBacklogItem = new ProductBacklogItem(this.Project, workItem);
            // base.Add is List.Add; with no override in this chain it adds the wrapper directly.
            base.Add(productBacklogItem);
            StructureLog.DefaultLog.LogVerboseExit();
            return productBacklogItem;
        }

        /// <summary>
        /// Sets the field values.
        /// </summary>
        /// <param name="workItem">The work item.</param>
        /// <param name="fieldValues">The field values.</param>
        protected override void SetFieldValues(WorkItem workItem, object[] fieldValues)
        {
            // No initial field values are set; fieldValues is ignored.
            StructureLog.DefaultLog.LogVerboseEnter();
            StructureLog.DefaultLog.LogVerboseExit();
        }

        #endregion
    }
}
