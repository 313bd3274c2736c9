using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces
{
  /// <summary>
  /// Defines a method for determining whether a user has a particular server permission.
  /// </summary>
  public interface IUserAuthentication : IActionProducer
  {
    /// <summary>
    /// Determines whether the specified project has project level write permission for a user.
    /// </summary>
    /// <param name="project">A TFS project.</param>
    /// <param name="userName">Name of the user.</param>    
    /// <returns>
    /// 	<c>true</c> if the user has project level write permission; otherwise, <c>false</c>.
    /// </returns>
    bool HasProjectLevelWritePermission(Project project, string userName);

    /// <summary>
    /// Determines whether the specified project has project level read permission for a user.
    /// </summary>
    /// <param name="project">A TFS project.</param>
    /// <param name="userName">Name of the user.</param>    
    /// <returns>
    /// 	<c>true</c> if the user has project level read permission; otherwise, <c>false</c>.
    /// </returns>
    bool HasProjectLevelReadPermission(Project project, string userName);
  }
}
