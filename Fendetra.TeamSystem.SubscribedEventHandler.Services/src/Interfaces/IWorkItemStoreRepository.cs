using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces
{
  /// <summary>
  /// Defines an interface for a work item store service.
  /// </summary>
  public interface IWorkItemStoreRepository : IActionProducer
  {
    /// <summary>
    /// Gets a work item store from a TFS url.
    /// </summary>
    /// <param name="tfsUri">The TFS URI.</param>
    /// <returns></returns>
    WorkItemStore GetWorkItemStore(string tfsUri);
    /// <summary>
    /// Gets a work item store from a TFS url and a session identifier.
    /// </summary>
    /// <param name="tfsUri">The TFS URI.</param>
    /// <param name="sessionId">a sessionId string that identifies the current TRE event.</param>
    /// <returns></returns>
    WorkItemStore GetWorkItemStore(string tfsUri, string sessionId);
  }
}
