using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces
{
  /// <summary>
  /// Defines an interface for a background worker processing service.
  /// </summary>
  public interface IWorkerProcess : IActionProducer
  {
    /// <summary>
    /// Registers an event processor.
    /// </summary>
    /// <param name="eventProcessor">The event processor.</param>
    void RegisterEventProcessor(ITSEventProcessor eventProcessor);

    /// <summary>
    /// Starts this instance.
    /// </summary>
    void StartProcess();

    /// <summary>
    /// Stops this instance.
    /// </summary>
    void StopProcess();

    /// <summary>
    /// Gets a value indicating whether this instance is running.
    /// </summary>
    /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
    bool IsRunning { get; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance will start processing events when an event is added to the <see cref="ITSEventQueueService"/> object.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if starts the process automatically on enqueued event; otherwise, <c>false</c>.
    /// </value>
    bool AutoStartOnEnqueuedEvent { get; set; }
  }
}
