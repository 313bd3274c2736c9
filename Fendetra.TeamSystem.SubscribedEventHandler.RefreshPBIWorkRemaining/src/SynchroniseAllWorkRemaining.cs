/*
 * Recomputes the roll-up fields of every target-type work item in one team project, on a
 * background thread. Process accepts only a SynchroniseWorkRemainingEvent with a non-blank project
 * name, sets mIsRunning and passes the event to the BackgroundWorker. DoWork then queries the
 * project's target items and hands each one to the shared CalculatedFieldUpdater.
 * RunWorkerCompleted clears mIsRunning and reports the outcome. Progress, field changes and errors
 * go out through the Action and ExceptionAction events.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using IWorkItemStoreRepository=Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces.IWorkItemStoreRepository;


namespace Fendetra.TeamSystem.SubscribedEventHandler.RefreshPBIWorkRemaining
{
    public class SynchroniseAllWorkRemaining : ITSEventProcessor, IActionProducer
    {
        private IWorkItemStoreRepository mWorkItemStoreRepository;
        private bool mIsRunning;
        private BackgroundWorker mBGWorker;
        private CalculatedFieldUpdater mUpdater;
        private string[] mTargetWorkItemNames;
        event EventHandler<ActionEventArgs> ActionImplementation;
        event EventHandler<ExceptionActionEventArgs> ExceptionActionImplementation;

        private bool IsSubscribed
        {
            // Action is the only subscription checked here; ExceptionAction is raised only when
            // it has a subscriber of its own.
            get { return ActionImplementation != null; }
        }

        public SynchroniseAllWorkRemaining()
            : this(Services.DependencyResolver.GetImplementation<IWorkItemStoreRepository>())
        {
        }
        public SynchroniseAllWorkRemaining(IWorkItemStoreRepository workItemStoreRepository)
        {
            // Only the target type names are kept here; the updater reads the other lists from the
            // same settings itself.
            mTargetWorkItemNames = Properties.Settings.Default.TargetWorkItemTypeNames.Cast<string>().ToArray();


            mWorkItemStoreRepository = workItemStoreRepository;
            mUpdater = new CalculatedFieldUpdater();
            // Messages from the updater are passed on as Action events, with the updater as
            // sender.
            mUpdater.WorkItemUpdated += mUpdater_WorkItemUpdated;

            mBGWorker = new BackgroundWorker();
            mBGWorker.DoWork += mBGWorker_DoWork;
            mBGWorker.RunWorkerCompleted += mBGWorker_RunWorkerCompleted;
        }
        private void mUpdater_WorkItemUpdated(object sender, WorkItemUpdatedEventArgs e)
        {
            if (IsSubscribed)
            {
                ActionImplementation(sender, new ActionEventArgs(e.Message));
            }
        }
        private void mBGWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared before any subscriber runs, so a new Process call can start even if a
            // handler below throws.
            mIsRunning = false;
            if (IsSubscribed)
            {
                // An error reaches ExceptionAction here only when Action also has a subscriber,
                // because this whole block sits inside the IsSubscribed check.
                if (e.Error != null && ExceptionActionImplementation != null)
                {
                    ExceptionActionImplementation(this, new ExceptionActionEventArgs(e.Error));
                }
                if (e.Cancelled)
                {
                    ActionImplementation(this, new ActionEventArgs("Action Cancelled"));
                } 
                else
                {
                    ActionImplementation(this, new ActionEventArgs("Action Completed"));
                }
            }
        }

        private void mBGWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Process has set this already, before RunWorkerAsync, so a second Process call made
            // straight after sees the run.
            mIsRunning = true;
            try
            {
                ITSEvent tfsEvent = (ITSEvent)e.Argument;
                SynchroniseWorkRemainingEvent syncObj = (SynchroniseWorkRemainingEvent)tfsEvent.EventSource;
                string tfsUrl = tfsEvent.ServerIdentity.Url;
                // Each run passes a new id to the repository together with the server URL.
                string jobId = Guid.NewGuid().ToString();


                if (IsSubscribed)
                {
                    ActionImplementation(this, new ActionEventArgs(string.Format("Synchronisation Process Started for Team Foundation Server '{0}' project '{1}'", tfsUrl, syncObj.ProjectName)));
                }

                var wiStore = mWorkItemStoreRepository.GetWorkItemStore(tfsUrl, jobId);
                // Without a store the run ends quietly, and completion still reports Action
                // Completed because no error or cancellation is set.
                if (wiStore == null)
                {
                    return;
                }
                // {0} takes the project name and {1} takes the quoted list of types.
                string queryText = "SELECT [System.Id] FROM WorkItems WHERE [System.TeamProject] = '{0}' AND [System.WorkItemType] IN ({1})";
                string strWorkItemsToSync = string.Empty;

                foreach (var item in mTargetWorkItemNames)
                {
                    if (!strWorkItemsToSync.Equals(string.Empty))
                    {
                        strWorkItemsToSync += ",";
                    }
                    // Single quotes are doubled and a null name becomes an empty entry; types Bug
                    // and Product Backlog Item give 'Bug','Product Backlog Item'.
                    strWorkItemsToSync += string.Format("'{0}'", (item ?? string.Empty).Replace("'", "''"));
                }

                // A project named Team's Work appears in the query as 'Team''s Work'.
                queryText = string.Format(queryText, syncObj.ProjectName.Replace("'", "''"), strWorkItemsToSync);
                var wiQuery = wiStore.Query(queryText);
                // Items are updated one at a time; an exception from any item stops the rest of
                // the loop.
                foreach (WorkItem wi in wiQuery)
                {
                    if (IsSubscribed)
                    {
                        ActionImplementation(this, new ActionEventArgs($"Checking '{wi.Type.Name}' id '{wi.Id}'..."));
                    }
                    mUpdater.Update(wi);
                }
            }
            catch (Exception ex)
            {
                if (ExceptionActionImplementation != null)
                {
                    ExceptionActionImplementation(this, new ExceptionActionEventArgs(ex));
                }
                // Rethrowing lets the BackgroundWorker pass the exception to RunWorkerCompleted as
                // e.Error.
                throw;
            }
        }
        public event EventHandler<ActionEventArgs> Action
        {
            add { ActionImplementation += value; }
            remove { ActionImplementation -= value; }
        }
        public event EventHandler<ExceptionActionEventArgs> ExceptionAction
        {
            add { ExceptionActionImplementation += value; }
            remove { ExceptionActionImplementation -= value; }
        }

        public void Process(ITSEvent tfsEvent)
        {
            if (!IsCorrectType(tfsEvent.EventSource))
            {
                return;
            }

            // A call made during a run is refused, not queued.
            if (mIsRunning)
            {
                if (IsSubscribed)
                {
                    ActionImplementation(this, new ActionEventArgs("Unable to start process. A Synchronisation process is already running"));
                }
                return;
            }

            if (!IsValidProjectName(((SynchroniseWorkRemainingEvent)tfsEvent.EventSource).ProjectName))
            {
                return;
            }

            mIsRunning = true;
            // The whole event is passed to the worker, and DoWork reads it back from e.Argument.
            mBGWorker.RunWorkerAsync(tfsEvent);
        }
        private bool IsCorrectType(object eventSource)
        {
            return eventSource is SynchroniseWorkRemainingEvent;
        }
        private bool IsValidProjectName(string projectName)
        {
            // A whitespace-only name, such as three spaces, trims to empty and is rejected.
            return (!string.IsNullOrEmpty(projectName) && !string.IsNullOrEmpty(projectName.Trim()));
        }
    }
}
