using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Fendetra.TeamSystem.SubscribedEventHandler.StateTransitions.DataStructure;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;

namespace Fendetra.TeamSystem.SubscribedEventHandler.StateTransitions
{
    /// <summary>
    /// Applies transition rules to work items linked to the changed item. Errors are raised to the
    /// ExceptionAction subscribers when there are any; otherwise they are rethrown.
    /// </summary>
    public class StateTransitionProcessor : ITSEventProcessor, IActionProducer
    {
        private readonly IWorkItemStoreRepository mWorkItemStoreRepository;
        private readonly TransitionRulesRepository mRulesRepository;
        private readonly string[] mExcludedProjects;

        private event EventHandler<ActionEventArgs> _Action;
        private event EventHandler<ExceptionActionEventArgs> _ExceptionAction;

        public StateTransitionProcessor()
            : this(DependencyResolver.GetImplementation<IWorkItemStoreRepository>())
        { }

        public StateTransitionProcessor(IWorkItemStoreRepository workItemStoreRepository)
        {
            this.mWorkItemStoreRepository = workItemStoreRepository;
            this.mRulesRepository = new TransitionRulesRepository();
            this.mExcludedProjects = Properties.Settings.Default.ExcludedProjects.Cast<string>().ToArray();
        }

        /// <summary>
        /// With useSourceValue the value is read from the source field named in the rule's
        /// transition, not from FieldToUpdate; otherwise the literal text from the rules file is
        /// used.
        /// </summary>
        private static object GetReplacementValue(TransitionRule rule, WorkItem sourceWorkItem)
        {
            if(!rule.ReplacementValue.UseSourceValue)
            {
                return rule.ReplacementValue.Value;
            }

            return sourceWorkItem.Fields[rule.Transition.Field].Value;
        }

        /// <summary>
        /// Returns null when the store or the work item cannot be loaded; the caller then adds
        /// nothing.
        /// </summary>
        private StringField CreateDummyStateChange(string tfsUrl, WorkItemChangedEvent wicEvent)
        {
            var wiStore = this.mWorkItemStoreRepository.GetWorkItemStore(tfsUrl);
            if (HasWorkItemStore(wiStore))
            {
                var id = Helpers.GetCoreFieldInt("System.Id", wicEvent);
                var wi = wiStore.GetWorkItem(id);
                if (HasLoadedWorkItem(wi))
                {
                    // Create a dummy StateChange value based on the current value of the System.State. As this is a
                    // relational change we have to assume that the State was not changed when for others field values
                    // are saved in other circumstances.
                    var dummyStateChange = new StringField
                    {
                        ReferenceName = "System.State",
                        NewValue = wi.State,
                        OldValue = wi.State
                    };
                    return dummyStateChange;
                }
            }

            return null;
        }

        private static bool HasCorrectEventSourceType(ITSEvent tsEvent)
        {
            return tsEvent.EventSourceType.Equals(typeof(WorkItemChangedEvent));
        }

        private static bool HasMatchingRules(TransitionRule[] rules)
        {
            return rules.Length != 0;
        }

        private static bool HasLoadedWorkItem(WorkItem workItem)
        {
            return workItem != null;
        }

        private static bool HasRelatedWorkItems(WorkItem[] relatedWorkItems)
        {
            return relatedWorkItems.Length != 0;
        }

        private bool IsSubscribed()
        {
            return this._Action != null;
        }

        private static bool HasWorkItemStore(WorkItemStore wiStore)
        {
            return wiStore != null;
        }

        /// <summary>
        /// Counts related items of the source's type whose field differs from the source's value.
        /// Zero means every sibling agrees. Quotes in values are doubled for WIQL; fieldName is
        /// inserted without escaping. Example: source in "Done" and excludeState "Removed" gives a
        /// clause that skips Removed items and looks for any item not equal to 'Done'.
        /// </summary>
        private static bool AllSiblingsAreEqual(WorkItem parentWorkItem, WorkItem sourceWorkItem, string fieldName, string excludeState)
        {
            string sourceWiType = sourceWorkItem.Type.Name;
            object replacementValue = sourceWorkItem.Fields[fieldName].Value;

            // An empty excludeState adds no state filter.
            string ignoreState = string.IsNullOrEmpty(excludeState) ? string.Empty : String.Format("[System.State] <> '{0}' AND ", excludeState.Replace("'", "''"));
            string wiqlWhereClause = String.Format("{0}[System.WorkItemType] = '{1}' AND [{2}] <> '{3}'"
                , ignoreState //0
                , sourceWiType.Replace("'", "''") //1
                , fieldName //2
                , Convert.ToString(replacementValue).Replace("'", "''")); //3
            var count = Helpers.GetRelatedWorkItems(parentWorkItem, wiqlWhereClause).Count();
            return count == 0;
        }

        private bool IsExcludedProject(WorkItemChangedEvent wicEvent)
        {
            return this.mExcludedProjects.Contains(wicEvent.PortfolioProject);
        }

        private static bool HasChangedRelations(WorkItemChangedEvent wicEvent)
        {
            return ((wicEvent.AddedRelations != null) && (wicEvent.AddedRelations.Length != 0)) || ((wicEvent.DeletedRelations != null) && (wicEvent.DeletedRelations.Length != 0));
        }

        public void Process(ITSEvent tfsEvent)
        {
            // Read once, so the same subscriber state decides both logging and rethrowing for the
            // whole run.
            var hasInvocationList = this.IsSubscribed();
            try
            {
                // Check event type and filter out subscribers to the work item changed event.
                if(!HasCorrectEventSourceType(tfsEvent))
                {
                    return;
                }

                // Get work item changed event.
                var wicEvent = (WorkItemChangedEvent)tfsEvent.EventSource;

                // Excluded projects check.
                if(this.IsExcludedProject(wicEvent))
                {
                    return;
                }

                // Was Relations Changed.
                if(HasChangedRelations(wicEvent))
                {
                    // Add a dummy StateChange as System.State is required within the Transitions Grid for relational changes.
                    var dummyStateChange = this.CreateDummyStateChange(tfsEvent.ServerIdentity.Url, wicEvent);
                    // The dummy change is added to the event itself, so the rule lookup below sees
                    // a State transition whose old and new values are the same.
                    if(dummyStateChange != null)
                    {
                        // Add the dummy value into the existing changed fields collection.
                        wicEvent.ChangedFields.StringFields.Add(dummyStateChange);
                    }
                }

                var rules = this.mRulesRepository.GetTransitionRules(wicEvent);
                if(!HasMatchingRules(rules))
                {
                    return;
                }

                var wiStore = this.mWorkItemStoreRepository.GetWorkItemStore(tfsEvent.ServerIdentity.Url);
                if(!HasWorkItemStore(wiStore))
                {
                    return;
                }

                // Get the src TFS work item.
                int id = Helpers.GetCoreFieldInt("System.Id", wicEvent);
                var wi = wiStore.GetWorkItem(id);
                if (!HasLoadedWorkItem(wi))
                {
                    return;
                }

                // Get related TFS work items
                var relations = Helpers.GetRelatedWorkItems(wi);
                // The relations are enumerated here and again in the join below.
                if(!HasRelatedWorkItems(relations.ToArray()))
                {
                    return;
                }

                // Get work item related IDs that match on the Work Item Type.
                var validTemp = from w in relations
                                join r in rules on w.Type.Name equals r.RelatedWorkItemName
                                select new { TargetWorkItem = w, Rule = r };

                // Filter results on name matching field to update and with work item type and the correct state.
                var valid = from a in validTemp
                            where a.TargetWorkItem.Fields.Cast<Field>()
                                         .Any(f => f.ReferenceName == a.Rule.FieldToUpdate
                                             && a.Rule.IsEligibleState(a.TargetWorkItem.Fields["System.State"].Value.ToString()))
                            select new { a.TargetWorkItem, a.Rule };

                // Stop double updates by storing the unique work item ID's.
                Dictionary<int, WorkItem> open = new Dictionary<int, WorkItem>();

                // Get the target results and update their field values.
                foreach (var target in valid)
                {
                    // Transform value.
                    var setVal = GetReplacementValue(target.Rule, wi);

                    // Determine if the replaced value is the same.
                    bool save = !object.Equals(target.TargetWorkItem.Fields[target.Rule.FieldToUpdate].Value, setVal);

                    // Check for sibling value equal rule match.
                    if (save && target.Rule.AllSiblingsMustBeEqual)
                    {
                        // Uses the target as the parent whose related items are checked, so the
                        // siblings are the source's peers under that target.
                        save = AllSiblingsAreEqual(target.TargetWorkItem, wi, target.Rule.Transition.Field, target.Rule.IgnoreSiblingState);
                    }

                    // Save is false when the value is already the same, so unchanged items are not
                    // opened or saved.
                    if (save)
                    {
                        // Open work item match.
                        if(!target.TargetWorkItem.IsOpen)
                        {
                            target.TargetWorkItem.Open();
                        }                        
                        // Several rules can hit one item; the last one assigned wins before the
                        // single save.
                        target.TargetWorkItem.Fields[target.Rule.FieldToUpdate].Value = setVal;

                        // Unique work item check store.
                        if (!open.ContainsKey(target.TargetWorkItem.Id))
                        {
                            open.Add(target.TargetWorkItem.Id, target.TargetWorkItem);
                        }

                        // Log work item field updated to.
                        if (hasInvocationList)
                        {
                            this._Action(this, new ActionEventArgs(String.Format("Workitem '{0}' - Field: '{1}' updated to '{2}'", target.TargetWorkItem.Id, target.Rule.FieldToUpdate, setVal)));
                        }
                    }
                }

                // Save work item updates.
                foreach (var tempWi in open.Values)
                {
                    // Try save.
                    try
                    {
                        // Each item is saved separately, so when ExceptionAction has subscribers one
                        // failure is reported and the rest still save.
                        tempWi.Save();                        

                        // Log work item saved.
                        if (hasInvocationList)
                        {
                            this._Action(this, new ActionEventArgs(String.Format("Workitem '{0}' - saved", tempWi.Id)));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Without ExceptionAction subscribers the exception is passed back to the
                        // Event Processing.
                        if (this._ExceptionAction == null)
                        {
                            // A bare throw keeps the original stack trace; with no subscribers the
                            // outer catch rethrows it again.
                            throw;
                        }

                        // Log save exception.
                        this._ExceptionAction(this, new ExceptionActionEventArgs(ex));
                        
                    }
                }
            }
            catch (Exception ex)
            {
                // Without ExceptionAction subscribers the exception is passed back to the Event
                // Processing.
                if (this._ExceptionAction == null)
                {
                    throw;
                }

                // Log exception.
                this._ExceptionAction(this, new ExceptionActionEventArgs(ex));
            }
        }

        public event EventHandler<ActionEventArgs> Action
        {
            add { _Action += value; }
            remove { _Action -= value; }
        }

        public event EventHandler<ExceptionActionEventArgs> ExceptionAction
        {
            add { _ExceptionAction += value; }
            remove { _ExceptionAction -= value; }
        }
    }
}
