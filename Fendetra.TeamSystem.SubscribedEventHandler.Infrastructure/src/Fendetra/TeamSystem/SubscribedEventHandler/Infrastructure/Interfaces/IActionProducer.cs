namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces
{
    using System;
    using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;

    /// <summary>
    /// Defines properties for classes capable of producing an action or exception event
    /// </summary>
    public interface IActionProducer
    {
        /// <summary>
        /// Occurs when an action has been produced.
        /// </summary>
        event EventHandler<ActionEventArgs> Action;

        /// <summary>
        /// Occurs when an exception has occured and been produced.
        /// </summary>
        event EventHandler<ExceptionActionEventArgs> ExceptionAction;
    }
}
