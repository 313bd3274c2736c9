/*
 * Holds incoming server events in a first-in, first-out queue, each wrapped as a TSEvent together
 * with the server identity. Enqueue reports to the logger when both Action and ExceptionAction
 * have handlers, then raises ObjectEnqueued for any listener. Dequeue hands out the oldest event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
    internal class EventQueueService : ITSEventQueueService, IActionProducer
    {
        #region Private Fields

        private readonly Queue<ITSEvent> mQueue;

        #endregion

        #region Constructor

        public EventQueueService()
        {
            mQueue = new Queue<ITSEvent>();
        }

        #endregion

        #region IActionProducer Members

        private bool IsSubscribed
        {
            get { return Action != null && ExceptionAction != null; }
        }

        public event EventHandler ObjectEnqueued;

        public event EventHandler<ActionEventArgs> Action;

        public event EventHandler<ExceptionActionEventArgs> ExceptionAction;

        #endregion

        #region ITSEventQueueService Members

        public bool HasQueuedEvents
        {
            get { return mQueue.Count != 0; }
        }

        /// <summary>
        /// Both peek methods return copied arrays, so callers can read them without changing the
        /// queue.
        /// </summary>
        public ITSEvent[] PeekQueuedEvents()
        {
            return mQueue.ToArray();
        }

        public ITSEvent[] PeekQueuedEventsByEventType(Type eventType)
        {
            // Matching uses exact type equality, so events whose source type only derives from
            // eventType are left out.
            var aTypedEvents = mQueue.ToArray().Where(o => o.EventSourceType.Equals(eventType));
            return aTypedEvents.ToArray();
        }

        public void Enqueue(object eventSource, TFSIdentity serverIdentity)
        {
            mQueue.Enqueue(new TSEvent( eventSource, serverIdentity));

            if (IsSubscribed)
            {
                // The count is taken after adding, so enqueuing onto two waiting events logs
                // "Queue Count: 3".
                Action(this, new ActionEventArgs(string.Format("'{0}' Object Enqueued. Queue Count: {1}", eventSource.GetType().Name, mQueue.Count)));
            }

            // ObjectEnqueued is raised whether or not the logging events have handlers, and it
            // comes after the log line.
            if (ObjectEnqueued != null)
            {
                ObjectEnqueued(this, EventArgs.Empty);
            }
        }

        public ITSEvent Dequeue()
        {
            // Queue<T>.Dequeue throws InvalidOperationException on an empty queue, so
            // HasQueuedEvents should be checked first.
            ITSEvent item = mQueue.Dequeue();

            if (IsSubscribed)
            {
                Action(this, new ActionEventArgs(string.Format("'{0}' Object Dequeued. Queue Count: {1}", item.EventSource.GetType().Name, mQueue.Count)));
            }

            return item;
        }

        #endregion
    }
}
