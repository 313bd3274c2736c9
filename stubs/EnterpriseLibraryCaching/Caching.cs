// Stand-in for Enterprise Library caching: the members this project calls, handing the work to
// System.Runtime.Caching's MemoryCache.
using System;
using System.Runtime.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;

namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public enum CacheItemPriority
    {
        None,
        Low,
        Normal,
        High,
        NotRemovable,
    }

    public interface ICacheItemExpiration
    {
    }

    public interface ICacheItemRefreshAction
    {
    }

    public static class CacheFactory
    {
        private static readonly CacheManager defaultCacheManager = new CacheManager(MemoryCache.Default);

        /// <summary>The default cache of the application.</summary>
        public static CacheManager GetCacheManager()
        {
            return defaultCacheManager;
        }
    }

    public class CacheManager
    {
        private readonly MemoryCache cache;

        internal CacheManager(MemoryCache cache)
        {
            this.cache = cache;
        }

        public object this[string key]
        {
            get { return cache.Get(key); }
        }

        public bool Contains(string key)
        {
            return cache.Contains(key);
        }

        public void Remove(string key)
        {
            cache.Remove(key);
        }

        /// <summary>Adds or replaces an item; a sliding expiration restarts at each read.</summary>
        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            // Here every priority but NotRemovable becomes Default, the refresh action is never
            // called and expirations other than SlidingTime are skipped, whereas Enterprise
            // Library scavenges by the given priority, calls the refresh action on removal and
            // honours each expiration given.
            var policy = new CacheItemPolicy
            {
                Priority = scavengingPriority == CacheItemPriority.NotRemovable ? System.Runtime.Caching.CacheItemPriority.NotRemovable : System.Runtime.Caching.CacheItemPriority.Default,
            };
            foreach (ICacheItemExpiration expiration in expirations ?? new ICacheItemExpiration[0])
            {
                SlidingTime sliding = expiration as SlidingTime;
                if (sliding != null)
                {
                    policy.SlidingExpiration = sliding.ItemSlidingExpiration;
                }
            }
            cache.Set(key, value, policy);
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Expirations
{
    /// <summary>An expiration that passes when an item has not been read for the given time.</summary>
    public class SlidingTime : ICacheItemExpiration
    {
        public SlidingTime(TimeSpan slidingExpiration)
        {
            ItemSlidingExpiration = slidingExpiration;
        }

        public TimeSpan ItemSlidingExpiration { get; private set; }
    }
}
