/*
 * Reacts to a single work item change by recomputing the roll-up fields on the target-type items
 * linked to it. Process filters the event in steps: the event type must be right, the project must
 * not be excluded, the changed item must be of a contributing type, and a sum field, a link or an
 * excluded-state boundary must have changed. It then recomputes each target item that lost a link
 * in this change. Last, it recomputes the single target item still linked to the changed item,
 * unless InternalUpdateHistory shows every linked item was already saved after this change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using IWorkItemStoreRepository=Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces.IWorkItemStoreRepository;


namespace Fendetra.TeamSystem.SubscribedEventHandler.RefreshPBIWorkRemaining
{
    public class UpdateWorkRemainingProcessor : ITSEventProcessor, IActionProducer  
    {
        IWorkItemStoreRepository mWorkItemStoreRepository;
        /// <summary>
        /// True until the first WorkItemChangedEvent arrives; the settings arrays stay null until
        /// then, so the helpers that use them must run only after MapSettings.
        /// </summary>
        bool mIsFirstRun;
        string[] mTargetWorkItemTypeNames;
        string[] mExcludedStates;
        string[] mSumFieldNames;
        string[] mContributingWorkItemTypeNames;
        string[] mExcludedProjects;
        CalculatedFieldUpdater mUpdater;
        event EventHandler<ActionEventArgs> ActionImplementation;
        event EventHandler<ExceptionActionEventArgs> ExceptionActionImplementation;
      

        public UpdateWorkRemainingProcessor()
            :this(Services.DependencyResolver.GetImplementation<IWorkItemStoreRepository>())
        {
        }
        public UpdateWorkRemainingProcessor(IWorkItemStoreRepository workItemStoreRepository)
        {
            mIsFirstRun = true;
            mWorkItemStoreRepository = workItemStoreRepository;
            mUpdater = new CalculatedFieldUpdater();
            mUpdater.WorkItemUpdated += mUpdater_WorkItemUpdated;
        }
        /// <summary>
        /// Settings are copied into arrays once, so later changes to them are not seen by this
        /// instance.
        /// </summary>
        private void MapSettings()
        {
            mTargetWorkItemTypeNames = Properties.Settings.Default.TargetWorkItemTypeNames.Cast<string>().ToArray();
            mContributingWorkItemTypeNames = Properties.Settings.Default.ContributingWorkItemTypeNames.Cast<string>().ToArray();
            mExcludedStates = Properties.Settings.Default.ExcludedStates.Cast<string>().ToArray();
            mSumFieldNames = Properties.Settings.Default.SumFieldNames.Cast<string>().ToArray();
            mExcludedProjects = Properties.Settings.Default.ExcludedProjects.Cast<string>().ToArray();
        }

        private void mUpdater_WorkItemUpdated(object sender, WorkItemUpdatedEventArgs e)
        {
            if (IsSubscribed())
            {
                ActionImplementation(sender, new ActionEventArgs(e.Message));
            }
        }
        private bool HasCorrectEventSourceType(ITSEvent tsEvent)
        {
            return tsEvent.EventSourceType.Equals(typeof(WorkItemChangedEvent));
        }
        private bool HasWorkItemStore(WorkItemStore wiStore)
        {
            return !(wiStore == null);
        }
        /// <summary>
        /// The type is read from the event itself, before any store is opened.
        /// </summary>
        private bool IsContributingWorkItem(WorkItemChangedEvent wicEvent)
        {
            return mContributingWorkItemTypeNames.Contains(Helpers.GetCoreFieldString("System.WorkItemType", wicEvent));
        }
        private bool HasLoadedWorkItem(WorkItem workItem)
        {
            return !(workItem == null);
        }
        private bool IsSubscribed()
        {
            return ActionImplementation != null;
        }
        /// <summary>
        /// Matches by field display name in either the integer or the string list of changed fields
        /// in the event.
        /// </summary>
        private bool SumFieldHasChanged(WorkItemChangedEvent wicEvent)
        {
            return wicEvent.ChangedFields.IntegerFields.Any(i => mSumFieldNames.Contains(i.Name)) || wicEvent.ChangedFields.StringFields.Any(s => mSumFieldNames.Contains(s.Name));
        }
        private bool RelatedLinksHaveChanged(WorkItemChangedEvent wicEvent)
        {
            return HasDeletedRelations(wicEvent) || HasAddedRelations(wicEvent);
        }
        /// <summary>
        /// An item with no links has nothing to recompute.
        /// </summary>
        private bool HasRelatedItemThatNeedsUpdating(WorkItem sourceWorkItem)
        {
            if (sourceWorkItem.Links.Count == 0)
            {
                return false;
            }
            DateTime changeDate = sourceWorkItem.ChangedDate;
            string serverUrl = sourceWorkItem.Store.TeamFoundationServer.Uri.AbsoluteUri;

            // Counts linked ids whose recorded save is older than this item's ChangedDate, and
            // unknown ids give MinValue so they count too; with a change at 10:05, a parent
            // recorded at 10:00 counts but one recorded at 10:06 does not, and any link counts
            // whatever the type of the item at its other end.
            int count = Helpers.RelatedLinkIds(sourceWorkItem).Where(id => InternalUpdateHistory.WorkItemLastUpdate(serverUrl, id) < changeDate).Count();
            return (count > 0);
        }
        private bool HasDeletedRelations(WorkItemChangedEvent wicEvent)
        {
            // A null list and an empty list both mean no removed links.
            return (wicEvent.DeletedRelations != null && (wicEvent.DeletedRelations as object[]).Count() > 0);
        }
        private bool HasAddedRelations(WorkItemChangedEvent wicEvent)
        {
            return (wicEvent.AddedRelations != null && (wicEvent.AddedRelations as object[]).Count() > 0);
        }
        private bool IsExcludedProject(WorkItemChangedEvent wicEvent)
        {
            return (mExcludedProjects.Contains(wicEvent.PortfolioProject));
        }
        /// <summary>
        /// True when the state moves from a counted state into an excluded one; with Removed
        /// excluded, a move from Active to Removed qualifies.
        /// </summary>
        private bool HasBeenExcluded(WorkItemChangedEvent wicEvent)
        {
            IEnumerable<StringField> stateUpdates = wicEvent.CoreFields.StringFields.Where(sf => sf.ReferenceName.Equals("System.State") &&
                                                                                                !mExcludedStates.Contains(sf.OldValue) && 
                                                                                                 mExcludedStates.Contains(sf.NewValue));
            return (stateUpdates.Count() != 0);
        }
        /// <summary>
        /// The reverse move, such as Removed back to Active, which makes the item count again.
        /// </summary>
        private bool HasBeenIncluded(WorkItemChangedEvent wicEvent)
        {
             IEnumerable<StringField> stateUpdates = wicEvent.CoreFields.StringFields.Where(sf => sf.ReferenceName.Equals("System.State") &&
                                                                                                 mExcludedStates.Contains(sf.OldValue) && 
                                                                                                !mExcludedStates.Contains(sf.NewValue));
            return (stateUpdates.Count() != 0);
        }

        public void Process(ITSEvent tfsEvent)
        {
            try
            {
                if (!HasCorrectEventSourceType(tfsEvent))
                {
                    return;
                }
                // Settings are loaded here, inside the try, so a failure while reading them goes
                // through the same reporting as other errors.
                if (mIsFirstRun)
                {
                    mIsFirstRun = false;
                    MapSettings();                  
                }
               
                WorkItemChangedEvent wicEvent = (WorkItemChangedEvent)tfsEvent.EventSource;

                // The project and type checks run before any store is opened.
                if (IsExcludedProject(wicEvent) || !IsContributingWorkItem(wicEvent) )
                {
                    return;
                }

                // A change that touches no sum field, adds or removes no link and crosses no
                // excluded-state boundary is ignored.
                if (!(SumFieldHasChanged(wicEvent) || RelatedLinksHaveChanged(wicEvent) || HasBeenExcluded(wicEvent) || HasBeenIncluded(wicEvent)))
                {
                    return;
                }

                WorkItemStore wiStore = mWorkItemStoreRepository.GetWorkItemStore(tfsEvent.ServerIdentity.Url);
                if (!HasWorkItemStore(wiStore))
                {
                    return;
                }
                
                // http://msdn.microsoft.com/en-us/library/microsoft.teamfoundation.workitemtracking.client.workitemchangedevent.aspx
                if (HasDeletedRelations(wicEvent))
                {
                    // Each removed relation names the item at its other end, which may be a former
                    // parent that must drop this item's share of the sum.
                    IEnumerable<int> ids = wicEvent.DeletedRelations.Cast<ChangedRelation>().Select(cr => cr.WorkItemId);
                    
                    foreach (int id in ids)
                    {
                        // A failure here is reported for that item and the loop goes on; unlike
                        // the outer catch, it is not rethrown even when ExceptionAction has no
                        // subscriber.
                        try
                        {
                            WorkItem wiDeletedChild = wiStore.GetWorkItem(id);
                            // Only target-type items are recomputed; other items at the ends of
                            // removed links are skipped.
                            if (HasLoadedWorkItem(wiDeletedChild) && mTargetWorkItemTypeNames.Contains(wiDeletedChild.Type.Name))
                            {
                                mUpdater.Update(wiDeletedChild);
                            }
                        }
                        catch (Exception ex)
                        { 
                            if (ExceptionActionImplementation != null)
                            {
                                ExceptionActionImplementation(this, new ExceptionActionEventArgs(ex));
                            }
                        }
                    }
                }

                //now fix all the Upwards parents
                WorkItem wiThis = wiStore.GetWorkItem(Helpers.GetCoreFieldInt("System.Id", wicEvent));
                // If the changed item cannot be loaded, processing ends here, after the
                // removed-link pass has already run.
                if (!HasLoadedWorkItem(wiThis))
                {
                    return;
                }

                // Stops when every linked item was already saved at or after this change.
                if (!HasRelatedItemThatNeedsUpdating(wiThis))
                {
                    return;
                }
                IEnumerable<WorkItem> wiParents = Helpers.GetRelatedWorkItems(wiThis).Where(w => mTargetWorkItemTypeNames.Contains(w.Type.Name));
                // When there are zero or several related target-type items, no parent is touched;
                // only a single one is recomputed.
                if (wiParents.Count() != 1)
                {
                    return;
                }
                    mUpdater.Update(wiParents.First());
                
            }
            catch (Exception ex)
            {
                // With no ExceptionAction subscriber the exception is rethrown to the caller;
                // otherwise it is only reported.
                if (ExceptionActionImplementation == null)
                {
                    throw;
                }
                ExceptionActionImplementation(this, new ExceptionActionEventArgs(ex));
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
    }
}
