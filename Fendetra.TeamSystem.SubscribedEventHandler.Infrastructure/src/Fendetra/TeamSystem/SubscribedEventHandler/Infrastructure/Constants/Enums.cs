namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums
{
    /// <summary>
    /// The state of a view's connection to the team server.
    /// </summary>
    public enum ConnectionState
    {
        NotConnected,
        Connected,
        Error,
    }

    /// <summary>
    /// The state of a queued team server event.
    /// </summary>
    public enum TFSEventState
    {
        None,
        EventAdded,
    }
}
