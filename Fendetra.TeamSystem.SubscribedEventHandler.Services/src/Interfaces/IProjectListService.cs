using System;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces
{
  /// <summary>
  /// Looks up and filters projects on a server, with ProjectSelected raised when a project is
  /// selected.
  /// </summary>
  public interface IProjectListService
  {
    /// <summary>
    /// Occurs when project is selected.
    /// </summary>
    event EventHandler<ProjectSelectedEventArgs> ProjectSelected;

    /// <summary>
    /// Determines whether [is project exits] [the specified server].
    /// </summary>
    /// <param name="server">The server.</param>
    /// <param name="projectName">Name of the project.</param>
    /// <returns>
    /// A boolean.
    /// </returns>
    /// 
    /// <c>true</c> if [is project exits] [the specified server]; otherwise, <c>false</c>.
    bool ProjectExists(TeamFoundationServer server, string projectName);
    /// <summary>
    /// Gets or sets the selected project name.
    /// </summary>
    /// <value>The name of the selected project.</value>
    string SelectedProjectName { set; }
    /// <summary>
    /// Gets a collection of hosts filtering the physical colleciton depending on
    /// the value in the configuration file.
    /// </summary>
    /// <param name="server">The server.</param>
    /// <returns>A collection of hosts as designated in the config file.</returns>
    Project[] GetFilteredProjects(TeamFoundationServer server);

    /// <summary>
    /// Gets the project.
    /// </summary>
    /// <param name="server">The TFS server.</param>
    /// <param name="projectName">Name of the project.</param>
    /// <returns></returns>
    Project GetProject(TeamFoundationServer server, string projectName);
  }
}
