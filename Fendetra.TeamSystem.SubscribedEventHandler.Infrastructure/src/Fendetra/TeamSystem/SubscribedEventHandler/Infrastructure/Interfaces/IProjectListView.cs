namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces {
    using System;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;

    /// <summary>
    /// This view displays the list of projects
    /// </summary>
    public interface IProjectListView : ISessionObject {

        /// <summary>
        /// Occurs when [project selected].
        /// </summary>
        event EventHandler ProjectSelected;
        /// <summary>
        /// Occurs when [load].
        /// </summary>
        event EventHandler Load;
        /// <summary>
        /// Sets the projects.
        /// </summary>
        /// <value>The projects.</value>
        Project[] Projects { set; }
        /// <summary>
        /// Gets or sets the name of the selected project.
        /// </summary>
        /// <value>The name of the selected project.</value>
        string SelectedProjectName { get; set; }
    }
}
