/*
 * Wraps an Enterprise Library cache manager that stores and fetches items by string id. Each item
 * is kept under a sliding expiration of CacheDurationSeconds, read from settings. The class also
 * produces Action and ExceptionAction events. When both events have handlers, a failed typed fetch
 * is reported through ExceptionAction, and otherwise it is rethrown. Each store is announced
 * through Action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
    internal class CachingService : ICachingService, IActionProducer
    {
        private readonly CacheManager mCacheManager;
        private readonly int mCacheDuration;

        public CachingService()
        {
            mCacheManager = CacheFactory.GetCacheManager();
            mCacheDuration = Properties.Settings.Default.CacheDurationSeconds;
        }

        #region ICachingService Members

        /// <summary>
        /// Returns default(T) when the id is absent, or when a type mismatch or read error goes to
        /// subscribers instead of being rethrown.
        /// </summary>
        public T GetCachedItem<T>(string cacheId)
        {
            T aItem = default(T);
            if (ContainsKey(cacheId))
            {
                try
                {
                    if (!IsTypeOf(cacheId, typeof(T)))
                    {
                        throw new ApplicationException(string.Format("Get Cached Item Error: The cached item with Id '{0}' is not of the specified type '{1}'", cacheId, typeof(T).FullName));
                    }

                    aItem = (T)mCacheManager[cacheId];
                }
                catch (Exception ex)
                {
                    if (IsSubscribed)
                    {
                        ExceptionAction(this, new ExceptionActionEventArgs(ex));
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            return aItem;
        }

        /// <summary>
        /// Any existing entry is removed first so the new item replaces it with a fresh expiration.
        /// </summary>
        public void CacheObject<T>(string cacheId, T item)
        {
            if (ContainsKey(cacheId))
            {
                mCacheManager.Remove(cacheId);
            }

            // A sliding expiration restarts on each access, so with a duration of 60 seconds an
            // item read every 30 seconds stays cached.
            mCacheManager.Add(cacheId, item, CacheItemPriority.Normal, null, new SlidingTime(TimeSpan.FromSeconds(mCacheDuration)));

            if (IsSubscribed)
            {
                Action(this, new ActionEventArgs(string.Format("Object of type '{0}' added to cache under id '{1}'", item.GetType().FullName, cacheId)));
            }            
        }

        public bool ContainsKey(string cacheId)
        {
            return mCacheManager.Contains(cacheId);
        }
        /// <summary>
        /// IsAssignableFrom lets base types and implemented interfaces pass, so a cached
        /// List&lt;string&gt; matches IEnumerable&lt;string&gt;.
        /// </summary>
        public bool IsTypeOf(string cacheId, Type type)
        {
            return ContainsKey(cacheId) && type.IsAssignableFrom(mCacheManager[cacheId].GetType());
        }

        #endregion

        #region IActionProducer Implementation

        /// <summary>
        /// This is true only when both events have handlers, so with just one attached neither
        /// event is raised.
        /// </summary>
        private bool IsSubscribed
        {
            get { return Action != null && ExceptionAction != null; }
        }

        public event EventHandler<ActionEventArgs> Action;

        public event EventHandler<ExceptionActionEventArgs> ExceptionAction;

        #endregion
    }
}
