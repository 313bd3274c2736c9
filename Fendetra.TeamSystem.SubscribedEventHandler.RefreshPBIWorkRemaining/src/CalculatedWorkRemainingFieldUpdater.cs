/*
 * Recomputes roll-up fields on a target work item by summing the same fields over its related
 * items of contributing types, and writes only the values that differ.
 * CalculatedFieldUpdater.Update fetches the related items once. It then compares each configured
 * field the target has with the new sum, sets the fields that differ, raises WorkItemUpdated for
 * each change, and saves once at the end. After a save, the item's ChangedDate goes into
 * InternalUpdateHistory, a process-wide map keyed by server URL and work item id.
 * UpdateWorkRemainingProcessor reads that map to tell whether a linked item was already recomputed
 * after a given change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure;

namespace Fendetra.TeamSystem.SubscribedEventHandler.RefreshPBIWorkRemaining
{
    /// <summary>
    /// Holds, for the whole process, the time each work item was last saved by the updater; the
    /// single instance is made by the static constructor and is reached only through the static
    /// methods.
    /// </summary>
    internal class InternalUpdateHistory
    {
        private static InternalUpdateHistory mInstance;
        /// <summary>
        /// The key is the server URL and the work item id joined by two underscores; the value is
        /// the ChangedDate read back after a save.
        /// </summary>
        Dictionary<string, DateTime> mUpdateHistoryMap;
        static InternalUpdateHistory()
        {
            mInstance = new InternalUpdateHistory();
        }
        /// <summary>
        /// Gives DateTime.MinValue for a null item or one without a store, server or URI, the same
        /// as for an item never recorded, so a caller comparing it with a change date treats it as
        /// out of date.
        /// </summary>
        public static DateTime WorkItemLastUpdate(WorkItem workItem)
        {
            if (!IsValidWorkItem(workItem))
            {
                return DateTime.MinValue;
            }
            string serverUrl = workItem.Store.TeamFoundationServer.Uri.AbsoluteUri;
            return WorkItemLastUpdate(serverUrl, workItem.Id);
        }
        public static DateTime WorkItemLastUpdate(string tfsUrl, int workItemId)
        {
            return mInstance.LastUpdated(mInstance.GenerateWorkItemUniqueId(tfsUrl, workItemId));
        }
        public static void SetWorkItemLastUpdate(DateTime lastUpdate, WorkItem workItem)
        {
            if (!IsValidWorkItem(workItem))
            {
                return;
            }
            string serverUrl = workItem.Store.TeamFoundationServer.Uri.AbsoluteUri;
            SetWorkItemLastUpdate(lastUpdate, serverUrl, workItem.Id);
        }
        public static void SetWorkItemLastUpdate(DateTime lastUpdate, string tfsUrl, int workItemId)
        {
            mInstance.RecordLastUpdate(mInstance.GenerateWorkItemUniqueId(tfsUrl, workItemId), lastUpdate);
        }
        private static bool IsValidWorkItem(WorkItem workItem)
        {
            return workItem != null && workItem.Store != null && workItem.Store.TeamFoundationServer != null && workItem.Store.TeamFoundationServer.Uri != null;
        }
        private InternalUpdateHistory()
        {
            mUpdateHistoryMap = new Dictionary<string, DateTime>();
        }
        /// <summary>
        /// Putting the server URL in the key keeps the same id on two servers as two separate
        /// entries.
        /// </summary>
        private string GenerateWorkItemUniqueId(string tfsUrl, int workItemId)
        {
            return string.Format("{0}__{1}", tfsUrl, workItemId);
        }
        /// <summary>
        /// An id never recorded gives DateTime.MinValue, which is earlier than any real change
        /// date.
        /// </summary>
        private DateTime LastUpdated(string workItemUniqueId)
        {
            if (!mUpdateHistoryMap.ContainsKey(workItemUniqueId))
            {
                return DateTime.MinValue;
            }
            return mUpdateHistoryMap[workItemUniqueId];
        }
        /// <summary>
        /// An existing entry is overwritten, so only the latest save time is kept for each item.
        /// </summary>
        private void RecordLastUpdate(string workItemUniqueId, DateTime lastUpdated)
        {
            if (mUpdateHistoryMap.ContainsKey(workItemUniqueId))
            {
                mUpdateHistoryMap[workItemUniqueId] = lastUpdated;
            } 
            else
            {
                mUpdateHistoryMap.Add(workItemUniqueId, lastUpdated);
            }
        }
    }
    internal class WorkItemUpdatedEventArgs : EventArgs
    {
        public string Message { get; set; }
        public WorkItemUpdatedEventArgs(string message)
        {
            Message = message;
        }
    }
    /// <summary>
    /// Keeps the configured type, state and field lists for its lifetime; each Update call changes
    /// only the item passed to it.
    /// </summary>
    internal class CalculatedFieldUpdater
    {
        string[] mTargetWorkItemTypeNames;
        string[] mExcludedStates;
        string[] mSourceFieldNames;
        string[] mContributingItemTypeNames;
        private string mFilter;

    
        /// <summary>
        /// Built on first use and cached in mFilter: contributing types Task and Bug give
        /// [System.WorkItemType] IN ('Task','Bug').
        /// </summary>
        private string RelatedWorkItemFilter
        {
            get
            {
                if (string.IsNullOrEmpty(mFilter))
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    foreach (string item in mContributingItemTypeNames)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(",");
                        }
                        sb.Append(string.Format("'{0}'", item));
                    }
                    mFilter = string.Format("[System.WorkItemType] IN ({0})", sb.ToString());
                }
                return mFilter;
            }
        }
        /// <summary>
        /// Raised once for each field whose value changed, before the item is saved.
        /// </summary>
        public event EventHandler<WorkItemUpdatedEventArgs> WorkItemUpdated;

        /// <summary>
        /// Reads all four lists from application settings; each entry of a setting becomes one
        /// array element.
        /// </summary>
        public CalculatedFieldUpdater()
            :this (Properties.Settings.Default.TargetWorkItemTypeNames.Cast<string>().ToArray(), 
                   Properties.Settings.Default.ExcludedStates.Cast<string>().ToArray(),                    
                   Properties.Settings.Default.SumFieldNames.Cast<string>().ToArray(), 
                   Properties.Settings.Default.ContributingWorkItemTypeNames.Cast<string>().ToArray())
        {
        }
        public CalculatedFieldUpdater(string[] targetWorkItemTypeNames, string[] excludedStates, string[] sourceFieldNames, string[] contributingWorkItemTypeNames)
        {
            mTargetWorkItemTypeNames = targetWorkItemTypeNames;
            mExcludedStates = excludedStates;
            mSourceFieldNames = sourceFieldNames;
            mContributingItemTypeNames = contributingWorkItemTypeNames;
        }

        public void Update(WorkItem targetWorkItem)
        {
            bool isDirty = false;
            double thisCalculatedValue = 0;
            double previousCalculatedValue = 0;

            // The related items are fetched once and reused for every source field.
            WorkItem[] relatedWorkItems = GetRelatedWorkItems(targetWorkItem);

            foreach (string sourceField in mSourceFieldNames)
            {
                // The field is matched by its display Name; a configured field that the target's
                // type lacks is skipped, not created.
                if (targetWorkItem.Fields.Cast<Field>().Any(f => f.Name.Equals(sourceField)))
                {
                    thisCalculatedValue = CalculateSumOfChildren(relatedWorkItems, sourceField);
                    previousCalculatedValue = Convert.ToDouble(targetWorkItem.Fields[sourceField].Value);

                    // The comparison is an exact double comparison: a sum of 7.5 against a stored
                    // 7 writes 7.5, while equal values cause no write and no event.
                    if (!previousCalculatedValue.Equals(thisCalculatedValue))
                    {
                        // The item is opened only for the first changed field; later fields find
                        // it already open.
                        if (!targetWorkItem.IsOpen)
                        {
                            targetWorkItem.Open();
                        }
                        targetWorkItem.Fields[sourceField].Value = thisCalculatedValue;
                        isDirty = true;
                        if (WorkItemUpdated != null)
                        {
                            WorkItemUpdated(this, new WorkItemUpdatedEventArgs(string.Format("{0} - '{1}': field '{2}' set to '{3}'", 
                                                                               targetWorkItem.Type.Name, targetWorkItem.Id, sourceField, thisCalculatedValue)));
                        }
                    }
                }
            }
            // Saving once after all fields gives one revision for several changes; when nothing
            // changed, there is no save and no history entry.
            if (isDirty)
            {
                targetWorkItem.Save();
                // ChangedDate is read after Save, so the recorded time matches the new revision,
                // and UpdateWorkRemainingProcessor compares this time with a child's change date.
                InternalUpdateHistory.SetWorkItemLastUpdate(targetWorkItem.ChangedDate, targetWorkItem);
            }
        }
        private double CalculateSumOfChildren(WorkItem[] relatedWorkItems, string fieldName)
        {
            // A child whose state is in the excluded list, or whose type lacks the field, adds
            // nothing, for example children at 3, 5 and 2 hours where the 2-hour one is excluded
            // give 8.
            var sum = relatedWorkItems.
                      Where(w => !mExcludedStates.Contains(w.State) && w.Fields.Contains(fieldName)).
                      Select<WorkItem, double>(w => Convert.ToDouble(w.Fields[fieldName].Value));

            // When nothing is left after filtering, the sum is 0, so a target whose related items
            // are all excluded is set to 0.
            return sum.Sum();
        }
        private WorkItem[] GetRelatedWorkItems(WorkItem targetWorkItem)
        {
            return Helpers.GetRelatedWorkItems(targetWorkItem, RelatedWorkItemFilter).ToArray();
        }
    }
}
