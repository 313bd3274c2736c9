using System;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using MSTS = Microsoft.TeamFoundation.Server;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
  internal class UserAuthenticationService : IUserAuthentication
  {
    private const string PROJECT_LEVEL_WRITE = "GENERIC_WRITE";
    private const string PROJECT_LEVEL_READ = "GENERIC_READ";

    /// <summary>
    /// Occurs when [action].
    /// </summary>
    public event EventHandler<ActionEventArgs> Action;

    /// <summary>
    /// Occurs when an [exception action] occurs.
    /// </summary>
    public event EventHandler<ExceptionActionEventArgs> ExceptionAction;

    /// <summary>
    /// Gets a value indicating whether this instance is subscribed.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is subscribed; otherwise, <c>false</c>.
    /// </value>
    private bool IsSubscribed
    {
      get
      {
        // Both Action and ExceptionAction must have handlers; with only one attached, failures are
        // neither reported nor, for the early returns, raised.
        return Action != null && ExceptionAction != null;
      }
    }

    #region IUserAuthentication Members
    /// <summary>
    /// Determines whether the specified project has project level write permission for a user.
    /// </summary>
    /// <param name="project">A TFS project.</param>
    /// <param name="userName">Name of the user.</param>    
    /// <returns>
    /// 	<c>true</c> if the user has project level write permission; otherwise, <c>false</c>.
    /// </returns>
    public bool HasProjectLevelWritePermission(Project project, string userName)
    {
      return HasPermission(project, userName, PROJECT_LEVEL_WRITE);
    }

    /// <summary>
    /// Determines whether the specified project has project level read permission for a user.
    /// </summary>
    /// <param name="project">A TFS project.</param>
    /// <param name="userName">Name of the user.</param>    
    /// <returns>
    /// 	<c>true</c> if the user has project level read permission; otherwise, <c>false</c>.
    /// </returns>
    public bool HasProjectLevelReadPermission(Project project, string userName)
    {
      return HasPermission(project, userName, PROJECT_LEVEL_READ);
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Returns false for a null project or one with no work item types, because the server is
    /// reached through the first work item type's store.
    /// </summary>
    private bool HasPermission(Project project, string userName, string action)
    {
      if (project == null || project.WorkItemTypes.Count == 0)
      {
        if(IsSubscribed) Action(this, new ActionEventArgs(string.Format("{0} permission check failed. The project parameter was not valid.", action)));
        return false;
      }

      try
      {
        TeamFoundationServer tfs = project.WorkItemTypes[0].Store.TeamFoundationServer;
        IAuthorizationService authService = (IAuthorizationService)tfs.GetService(typeof(IAuthorizationService));
        IGroupSecurityService groupSecurityService = (IGroupSecurityService)tfs.GetService(typeof(IGroupSecurityService));

        // A null identity means the account name was not found, which gives false rather than an
        // exception.
        MSTS.Identity identity = groupSecurityService.ReadIdentityFromSource(SearchFactor.AccountName, userName);
        if (identity == null)
        {
          if (IsSubscribed) Action(this, new ActionEventArgs(string.Format("{0} permission check failed. The specified user name was not found.", action)));
          return false;
        }
        string sid = identity.Sid;
        // Project-level permissions are keyed by the project URI behind the "$PROJECT:" prefix.
        string token = string.Format(@"$PROJECT:{0}", project.Uri.AbsoluteUri);
        bool[] permissions = authService.IsPermitted(token, action, new string[] { sid });

        // One SID is passed, so the result holds a single entry for that user.
        return permissions[0];
      }
      catch (Exception ex)
      {
        // Exceptions are only swallowed, and false returned, when both events have handlers;
        // otherwise they are rethrown to the caller.
        if(IsSubscribed)
        {
          ExceptionAction(this, new ExceptionActionEventArgs(ex));
          return false;
        }
        throw;
      }
    }

    #endregion
  }
}
