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
    private bool mRunning;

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
      // Only Action is checked, yet ExceptionAction is raised whenever this is true, so a caller
      // attaching Action must attach ExceptionAction too.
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
      // IsRunning only turns true once DoWork begins, so two quick StartProcess calls can each
      // start a thread.
      if (!IsRunning)
      {
        mBreak = false;
        mWorkerThread = new Thread(DoWork);
        mWorkerThread.Name = "Team System EventHandler - Worker Thread";
        mWorkerThread.Start();
        if (IsSubscribed) Action(this, new ActionEventArgs("Process Started"));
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
          // Processors are enumerated without taking the registration lock.
          foreach (ITSEventProcessor eventProcessor in mTSEventProcessors.Values)
          {
            try
            {
              eventProcessor.Process(eventItem);
            }
            catch (Exception ex)
            {
              // The failing processor's type name is wrapped around the original exception, and
              // the other processors still run for this event.
              Exception szException = new Exception(string.Format("Event processor '{0}' threw an exception", eventProcessor.GetType().FullName), ex);
              // Catch all exceptions
              if (IsSubscribed)
              {
                ExceptionAction(this, new ExceptionActionEventArgs(szException));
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

      mRunning = false;

      // mRunning is already false, so this returns immediately apart from raising "Process
      // Stopped".
      StopProcess();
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
