using System;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces
{
  /// <summary>
  /// Defines a queue for Team System events.
  /// </summary>
  public interface ITSEventQueueService : IActionProducer
  {
    /// <summary>
    /// Occurs when an object is enqueued.
    /// </summary>
    event EventHandler ObjectEnqueued;

    /// <summary>
    /// Builds a list of all events in the queue.  No events are removed from the queue, they are still available to be dequeued.
    /// </summary>
    /// <returns>An array with in type <see cref="ITSEvent"/></returns>
    ITSEvent[] PeekQueuedEvents();

    /// <summary>
    /// Builds a list of all events in the queue based on the Type supplied.
    /// </summary>
    /// <param name="eventType">The two types of <see cref="System.Type"/> are: <c>typeof(<see cref="WorkItem"/>)</c> and <c>typeof(<see cref="Project"/>)</c>.</param>
    /// <returns>An array with in type <see cref="ITSEvent"/></returns>
    ITSEvent[] PeekQueuedEventsByEventType(Type eventType);

    /// <summary>
    /// Gets a value indicating whether this instance has queued events.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance has queued evenets; otherwise, <c>false</c>.
    /// </value>
    bool HasQueuedEvents { get; }

    /// <summary>
    /// Enqueues the specified event source and adds that event to the event queue.  
    /// </summary>
    /// <param name="eventSource">The object that represents the event source.  For example - TFS WorkItem or Project</param>
    /// <param name="serverIdentity">The server identity.</param>
    void Enqueue(object eventSource, TFSIdentity serverIdentity);

    /// <summary>
    /// Dequeues the first event in the queue.
    /// </summary>
    /// <returns><see cref="ITSEvent"/></returns>
    ITSEvent Dequeue();
  }
}
