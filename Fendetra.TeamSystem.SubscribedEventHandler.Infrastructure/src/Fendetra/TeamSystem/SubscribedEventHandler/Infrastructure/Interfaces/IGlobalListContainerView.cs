namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces {
    using System;

    /// <summary>
    /// This view displays the global lists of a project
    /// </summary>
    public interface IGlobalListContainerView{

        /// <summary>
        /// Occurs when [save lists].
        /// </summary>
        event EventHandler SaveLists;
        /// <summary>
        /// Occurs when [load].
        /// </summary>
        event EventHandler Load;

        /// <summary>
        /// Gets the global lists.
        /// </summary>
        /// <value>The global lists.</value>
        IGlobalListView[] GlobalLists { get; }

        /// <summary>
        /// Sets the global list names.
        /// </summary>
        /// <value>The global list names.</value>
        string[] GlobalListNames { set; }

        /// <summary>
        /// Gets the name of the project.
        /// </summary>
        /// <value>The name of the project.</value>
        string ProjectName { get; }

        /// <summary>
        /// The message to displays to the user
        /// </summary>
        string Message { set; }

        /// <summary>
        /// The error to display to the user
        /// </summary>
        string Error { set; }
    }
}
