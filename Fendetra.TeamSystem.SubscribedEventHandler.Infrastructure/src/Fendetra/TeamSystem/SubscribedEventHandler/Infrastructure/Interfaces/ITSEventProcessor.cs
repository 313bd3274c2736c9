namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces
{
    /// <summary>
    /// Defines a method that an object capable of processing Team System Events should implement
    /// </summary>
    public interface ITSEventProcessor
    {
        /// <summary>
        /// Processes the specified tfs event.
        /// </summary>
        /// <param name="tfsEvent">The tfs event.</param>
        void Process(ITSEvent tfsEvent);
    }
}
