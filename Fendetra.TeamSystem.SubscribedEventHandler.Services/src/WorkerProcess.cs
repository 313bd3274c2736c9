using System;
using System.Collections.Generic;
using System.Threading;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
  /// <summary>
  /// Defines a background worker process that can be used for asynchronouse external method invokation.
  /// </summary>
  /// <remarks>
  /// This class will continually run when the start method is called. The <see cref="T:WorkerProcess"/> class will 
  /// iterate over each event placed in the <see cref="ITSEventQueueService"/> peforming any action specified by the implementor of the  <see cref="ITSEventProcessor"/> interface.
  /// </remarks>
  internal class WorkerProcess : IWorkerProcess
  {
    private readonly int mSleepDuration;
    private readonly ITSEventQueueService mEventQueue;
    private readonly Dictionary<Type, ITSEventProcessor> mTSEventProcessors;
    private Thread mWorkerThread;
    private bool mBreak;
    private volatile bool mRunning;
    private readonly object mRunningLock = new object();

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="T:WorkerProcess"/> class.
    /// </summary>
    /// <param name="tsEventQueueService">A queueing service containing events to be processed.</param>
    public WorkerProcess(ITSEventQueueService tsEventQueueService)
    {
      mEventQueue = tsEventQueueService;
      // Subscribing here lets an enqueue start the worker when AutoStartOnEnqueuedEvent is set.
      mEventQueue.ObjectEnqueued += mEventQueue_ObjectEnqueued;

      mSleepDuration = Properties.Settings.Default.WorkerProcessPauseMilliseconds;
      mTSEventProcessors = new Dictionary<Type, ITSEventProcessor>();
      AutoStartOnEnqueuedEvent = Properties.Settings.Default.AutoStartWorkerProcessOnEnqueueEvent;
    }

    #endregion

    #region Event Handlers

    void mEventQueue_ObjectEnqueued(object sender, EventArgs e)
    {
      if(AutoStartOnEnqueuedEvent)
      {
        StartProcess();
      }
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Gets a value indicating whether this instance is subscribed.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is subscribed; otherwise, <c>false</c>.
    /// </value>
    private bool IsSubscribed
    {
      // Only Action is checked; ExceptionAction is raised only when it has a handler of its own.
      get { return (Action != null); }
    }
    #endregion
    #region IWorkerProcess Members

    /// <summary>
    /// Registers an event processor.
    /// </summary>
    /// <param name="eventProcessor">The event processor.</param>
    public void RegisterEventProcessor(ITSEventProcessor eventProcessor)
    {
      // Processors are keyed by concrete type, so registering a second instance of the same type
      // replaces the first.
      lock (mTSEventProcessors)
      {
        Type t = eventProcessor.GetType();
        if (mTSEventProcessors.ContainsKey(t))
        {
          mTSEventProcessors.Remove(t);
        }
      
        mTSEventProcessors.Add(t, eventProcessor);
      }
      if (IsSubscribed) Action(this, new ActionEventArgs(string.Format("'{0}' registered", eventProcessor.GetType().FullName)));
    }

    /// <summary>
    /// Starts this instance.
    /// </summary>
    public void StartProcess()
    {
      // IsRunning turns true here, under the lock, so two quick StartProcess calls start one
      // thread.
      lock (mRunningLock)
      {
        if (!IsRunning)
        {
          mRunning = true;
          mBreak = false;
          mWorkerThread = new Thread(DoWork);
          mWorkerThread.Name = "Team System EventHandler - Worker Thread";
          mWorkerThread.Start();
          if (IsSubscribed) Action(this, new ActionEventArgs("Process Started"));
        }
      }
    }

    /// <summary>
    /// Stops this instance.
    /// </summary>
    public void StopProcess()
    {
      // Blocks the caller, polling every 100 ms, until the worker has finished its current event
      // and left the loop.
      mBreak = true;
      while (IsRunning)
      {
        // Sleep for some milliseconds to make sure the worker thread has stopped.
        Thread.Sleep(100);
      }
      if (IsSubscribed) Action(this, new ActionEventArgs("Process Stopped"));
    }

    /// <summary>
    /// Gets a value indicating whether this instance is running.
    /// </summary>
    /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
    public bool IsRunning
    {
      get { return mRunning; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance will start processing events when an event is added to the <see cref="ITSEventQueueService"/> object.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if starts the process automatically on enqueued event; otherwise, <c>false</c>.
    /// </value>
    public bool AutoStartOnEnqueuedEvent
    {
      get; set;
    }

    private void DoWork()
    {
      if (IsSubscribed) Action(this, new ActionEventArgs(string.Format("Event Queue Processor '{0}' Started.", Thread.CurrentThread.ManagedThreadId)));

      // The loop ends as soon as the queue is empty, so the thread exits and StartProcess must be
      // called again for later events.
      mRunning = true;
      while (mEventQueue.HasQueuedEvents)
      {
        ITSEvent eventItem = mEventQueue.Dequeue();   
        
        if (eventItem != null
            && eventItem.EventSource != null)
        {
          // Processors are enumerated from a copy taken under the registration lock.
          List<ITSEventProcessor> eventProcessors;
          lock (mTSEventProcessors)
          {
            eventProcessors = new List<ITSEventProcessor>(mTSEventProcessors.Values);
          }
          foreach (ITSEventProcessor eventProcessor in eventProcessors)
          {
            try
            {
              eventProcessor.Process(eventItem);
            }
            catch (Exception ex)
            {
              // The failing processor's type name is wrapped around the original exception, and
              // the other processors still run for this event.
              Exception wrappedException = new Exception(string.Format("Event processor '{0}' threw an exception", eventProcessor.GetType().FullName), ex);
              // Catch all exceptions
              if (ExceptionAction != null)
              {
                ExceptionAction(this, new ExceptionActionEventArgs(wrappedException));
              }
            }
          }
        }

        // A stop request is only checked after the current event has gone through every processor.
        if (mBreak)
        {
          if (!IsSubscribed)
          {
            break;
          }
          else
          {
            Action(this, new ActionEventArgs(string.Format("Event Queue Processor '{0}' Stop requested during event dequeue iteration.", Thread.CurrentThread.ManagedThreadId)));
            break;
          }
        }
        
        // Sleeps mSleepDuration milliseconds between events, taken from the
        // WorkerProcessPauseMilliseconds setting.
        Thread.Sleep(mSleepDuration);
      }
      
      if (IsSubscribed) Action(this, new ActionEventArgs(string.Format("Event Queue Processor '{0}' Exited.", Thread.CurrentThread.ManagedThreadId)));

      bool restart;
      lock (mRunningLock)
      {
        // An event enqueued after the loop found the queue empty met a running worker, so its
        // StartProcess did nothing: unless a stop was asked for, a new worker takes it.
        restart = !mBreak && mEventQueue.HasQueuedEvents;
        mRunning = false;

        // mRunning is already false, so this returns immediately apart from raising "Process
        // Stopped"; under the lock no new worker has started yet for it to stop.
        StopProcess();
      }
      if (restart)
      {
        StartProcess();
      }
    }

    #endregion

    #region IActionProducer Members

    /// <summary>
    /// Occurs when [action].
    /// </summary>
    public event EventHandler<ActionEventArgs> Action;

    /// <summary>
    /// Occurs when an [exception action] occurs.
    /// </summary>
    public event EventHandler<ExceptionActionEventArgs> ExceptionAction;

    #endregion
  }
}
