/*
 * Holds one queued event: its source object, the server identity it came with, and a processing
 * state that raises StateChanged on each actual change. The source and identity are fixed at
 * construction, and only the state changes afterwards.
 */
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
  internal class TSEvent : ITSEvent
  {
    #region Class Members

    private TFSEventState mState;
    private readonly object mEventSource;
    private readonly TFSIdentity mServerIdentity;

    #endregion

    #region Constructors

    public TSEvent(object eventSourceObject, TFSIdentity serverIdentity)
    {
      // Assigned through the property before any handler can attach, so no StateChanged is raised
      // here.
      State = TFSEventState.EventAdded;
      mEventSource = eventSourceObject;
      mServerIdentity = serverIdentity;
    }

    #endregion

    #region Public Members

    public event System.EventHandler<TSEventArgs> StateChanged;

    public TFSIdentity ServerIdentity
    {
      get { return mServerIdentity; }
    }

    public object EventSource
    {
      get { return mEventSource; }
    }

    public System.Type EventSourceType
    {
      // Throws if the event was built with a null source, because GetType is called on it.
      get { return mEventSource.GetType(); }
    }

    #endregion

    #region ITSEvent Members

    /// <summary>
    /// Gets or sets the state of the event.
    /// </summary>
    /// <value>The state.</value>
    public TFSEventState State
    {
      get { return mState; }
      set
      {
        // Assigning the current value again is ignored, so handlers fire only on a real change.
        if (mState != value)
        {
          // StateChanged is raised after mState is assigned, so handlers reading State see the
          // new value.
          mState = value;
          if (StateChanged != null)
          {
            StateChanged(this, new TSEventArgs(this));
          }
        }
      }
    }

    #endregion
  }
}
