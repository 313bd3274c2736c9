using System;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
  /// <summary>
  /// Creates work item stores from a server connection, optionally caching them by server URL and
  /// session.
  /// </summary>
  internal class WorkItemStoreRepository : IWorkItemStoreRepository
  {
    private readonly IServerConnectionService mConnectionService;
    private readonly ICachingService mCachingService;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkItemStoreRepository"/> class.
    /// </summary>
    /// <param name="connectionService">The connection service.</param>
    /// <param name="cachingService">The caching service.</param>
    public WorkItemStoreRepository(IServerConnectionService connectionService, ICachingService cachingService)
    {
      mConnectionService = connectionService;
      mCachingService = cachingService;
    }

    /// <summary>
    /// Determines whether a server connection is available.  
    /// </summary>
    /// <param name="tfs">The TFS.</param>
    /// <returns>
    /// 	<c>true</c> if the specified TFS has connection; otherwise, <c>false</c>.
    /// </returns>
    private static bool HasServerConnection(TeamFoundationServer tfs)
    {
      // A server object that has not authenticated counts as having no connection.
      return ((tfs != null) && (tfs.HasAuthenticated));
    }

    #region IWorkItemStoreRepository Members

    #region Overloads

    /// <summary>
    /// Gets a work item store from a TFS url.
    /// </summary>
    /// <param name="tfsUrl">The TFS URL.</param>
    /// <returns></returns>
    public WorkItemStore GetWorkItemStore(string tfsUrl)
    {
      // An empty session id gives cache key "url__", so every session-less caller shares one
      // cached store per URL.
      return GetWorkItemStore(tfsUrl, string.Empty);
    }

    /// <summary>
    /// Gets a work item store from a TFS url and a session identifier.
    /// </summary>
    /// <param name="tfsUri">The TFS URI.</param>
    /// <param name="sessionId">a sessionId string that identifies the current TRE event.</param>
    /// <returns></returns>
    public WorkItemStore GetWorkItemStore(string tfsUri, string sessionId)
    {
      return GetWorkItemStore(tfsUri, sessionId, Properties.Settings.Default.CacheWorkItemStores);
    }

    #endregion

    #endregion

    #region IActionProducer Members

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
      get { return (Action != null); }
    }

    #endregion

    #region Private Members

    private WorkItemStore GetWorkItemStore(string tfsUrl, string sessionId, bool useCache)
    {
      string cacheId = tfsUrl + "__" + sessionId;

      WorkItemStore store;

      if(useCache && mCachingService.ContainsKey(cacheId))
      {
        store = mCachingService.GetCachedItem<WorkItemStore>(cacheId);
        // A null cached entry falls through and a new connection is made.
        if(store != null)
        {
          return store;
        }
      }

      TeamFoundationServer tfs = null;
      try
      {
        tfs = mConnectionService.ConnectToServer(tfsUrl);
      }
      catch (Exception ex)
      {
        // With ExceptionAction subscribed the failure is reported and tfs stays null, so the
        // method returns null instead of throwing.
        if(ExceptionAction != null)
        {
          ExceptionAction(this, new ExceptionActionEventArgs(ex));
        }
        else
        {
          throw;
        }
      }

      // Null is returned and nothing is cached when there is no authenticated connection.
      if (!HasServerConnection(tfs))
      {
        return null;
      }

      store = (WorkItemStore)tfs.GetService(typeof(WorkItemStore));

      if(useCache)
      {
        // Only a successfully loaded store is cached, under the same key that was looked up.
        mCachingService.CacheObject(cacheId, store);
      }

      if(IsSubscribed) Action(this, new ActionEventArgs(string.Format("WorkItemStore service loaded from tfs '{0}'", tfsUrl)));
      return store;
    }

    #endregion
  }
}
