namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;

    /// <summary>
    /// Work item and event helpers shared by the event processors.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// The ids of the work items that a work item has related links to.
        /// </summary>
        public static IEnumerable<int> RelatedLinkIds(WorkItem workItem)
        {
            return workItem.Links.OfType<RelatedLink>().Select(l => l.RelatedWorkItemId).Distinct().ToArray();
        }

        public static IEnumerable<WorkItem> GetRelatedWorkItems(WorkItem workItem)
        {
            return GetRelatedWorkItems(workItem, null);
        }

        /// <summary>
        /// The related work items that also meet the WIQL condition, when one is given.
        /// </summary>
        public static IEnumerable<WorkItem> GetRelatedWorkItems(WorkItem workItem, string wiqlWhereClause)
        {
            int[] ids = RelatedLinkIds(workItem).ToArray();
            if (ids.Length == 0)
            {
                return new WorkItem[0];
            }
            Hashtable context = new Hashtable();
            for (int i = 0; i < ids.Length; i++)
            {
                context["id" + i] = ids[i];
            }
            string query = string.Format("SELECT [System.Id] FROM WorkItems WHERE [System.Id] IN ({0})",
                string.Join(", ", ids.Select((id, i) => "@id" + i).ToArray()));
            if (!string.IsNullOrEmpty(wiqlWhereClause))
            {
                query += " AND " + wiqlWhereClause;
            }
            return workItem.Store.Query(query, context).Cast<WorkItem>().ToArray();
        }

        /// <summary>
        /// The new value of a core string field of the event, or null when it has none.
        /// </summary>
        public static string GetCoreFieldString(string referenceName, WorkItemChangedEvent wicEvent)
        {
            StringField field = wicEvent.CoreFields.StringFields.FirstOrDefault(f => f.ReferenceName == referenceName);
            return field == null ? null : field.NewValue;
        }

        /// <summary>
        /// The new value of a core integer field of the event, or 0 when it has none.
        /// </summary>
        public static int GetCoreFieldInt(string referenceName, WorkItemChangedEvent wicEvent)
        {
            IntegerField field = wicEvent.CoreFields.IntegerFields.FirstOrDefault(f => f.ReferenceName == referenceName);
            return field == null ? 0 : field.NewValue;
        }
    }
}
