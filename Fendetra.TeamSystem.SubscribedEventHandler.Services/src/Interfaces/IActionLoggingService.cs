using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces
{
  /// <summary>
  /// Defines a generic interface for logging actions.
  /// </summary>
  public interface IActionLoggingService
  {
    /// <summary>
    /// Gets a value indicating whether this instance has output path.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance has output path; otherwise, <c>false</c>.
    /// </value>
    bool HasOutputPath { get; }
    /// <summary>
    /// Sets the event message.
    /// </summary>
    /// <value>The event message.</value>
    string EventMessage { set; }
    /// <summary>
    /// Registers a <see cref="IActionProducer"/> with this instance.
    /// </summary>
    /// <param name="eventCreator">The event creator.</param>
    void RegisterActionCreator(IActionProducer eventCreator);
  }
}
