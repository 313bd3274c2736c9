namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces {
    using System;

    /// <summary>
    /// This view displays and edits a single global list
    /// </summary>
    public interface IGlobalListView : ISessionObject {
        /// <summary>
        /// Occurs when [remove].
        /// </summary>
        event EventHandler Remove;
        /// <summary>
        /// Occurs when [move up].
        /// </summary>
        event EventHandler MoveUp;
        /// <summary>
        /// Occurs when [move down].
        /// </summary>
        event EventHandler MoveDown;
        /// <summary>
        /// Occurs when [add new].
        /// </summary>
        event EventHandler AddNew;

        /// <summary>
        /// Gets or sets the name of the global list.
        /// </summary>
        /// <value>The name of the global list.</value>
        string GlobalListName { get; set; }

        /// <summary>
        /// Gets or sets the name of the project.
        /// </summary>
        /// <value>The name of the project.</value>
        string ProjectName { get; set; }

        /// <summary>
        /// Gets or sets the list.
        /// </summary>
        /// <value>The list.</value>
        string[] List { get; set; }

        /// <summary>
        /// Gets or sets the selected list item.
        /// </summary>
        /// <value>The selected list item.</value>
        string SelectedListItem { get; set; }

        /// <summary>
        /// Gets the new item.
        /// </summary>
        /// <value>The new item.</value>
        string NewItem { get; }
    }
}
