/*
 * Declares a string-keyed object cache that also produces actions; callers can test for a key or a
 * stored type before reading.
 */
using System;

using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces
{
  public interface ICachingService : IActionProducer
  {
    void CacheObject<T>(string cacheId, T item);
    T GetCachedItem<T>(string cacheId);
    bool ContainsKey(string cacheId);
    bool IsTypeOf(string cacheId, Type type);
  }
}
