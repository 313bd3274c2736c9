/*
 * Holds the shared string constants of the Scrum layer: exception message formats, naming and path
 * templates for releases and sprints, work item type names, field reference names and WIQL query
 * formats. Callers fill the {n} placeholders with string.Format and the invariant culture, so each
 * format's placeholder count and order must match its callers.
 */
namespace Fendetra.TeamSystem.Scrum.Common
{
    sealed class Constants
    {
        /// <summary>
        /// {0} receives the full name of the wrapper or collection type and {1} the expected work
        /// item type name; both CustomWorkItem and CustomWorkItemCollection throw it when a work
        /// item's type name differs.
        /// </summary>
        public const string ExceptionBadType = "The {0} object can only add a WorkItem of type {1}";
        /// <summary>
        /// {0} appears twice, so a single argument fills both places.
        /// </summary>
        public const string ExceptionCannotAdd = "A {0} cannot be added this way. Call Add() to add the next consecutive {0} number.";
        public const string ExceptionCannotRemove = "{0}s cannot be removed this way.";
        /// <summary>
        /// GetField throws this when no work item is bound, with {0} as the requested field name.
        /// </summary>
        public const string ExceptionNoCustomField = "Custom work item field ({0}) not found.";
        
        public const string Release = "Release";
        /// <summary>
        /// With 2 this yields "Release 2"; the sprint name template likewise gives "Sprint 3" for
        /// 3.
        /// </summary>
        public const string ReleaseNameTemplate = Release + " {0}";
        /// <summary>
        /// For project P this gives "\P\ProjectLifecycle", with a leading backslash, while
        /// SprintPathTemplate gives "P\Iteration" without one.
        /// </summary>
        public const string ReleasePathTemplate = "\\{0}\\ProjectLifecycle";
        public const string ReleaseIterationPathTemplate = Release + " {0}";
        
        public const string Sprint = "Sprint";
        public const string SprintNameTemplate = Sprint + " {0}";
        public const string SprintPathTemplate = "{0}\\Iteration";
        /// <summary>
        /// Unlike the release form, this starts with a backslash: 3 gives "\Sprint 3".
        /// </summary>
        public const string SprintIterationPathTemplate = "\\" + Sprint + " {0}";

        public const string ProductBacklogItem = "Product Backlog Item";
        public const string ProductBacklogItemBug = "Product Backlog Item - Bug";
        public const string SprintBacklogItem = "Sprint Backlog Item";
        public const string SprintRetrospectiveItem = "Sprint Retrospective Item";

        /// <summary>
        /// These reference names use the Fendetra.TeamSystem.Scrum prefix, which differs from the
        /// Fendetra.VSTS.Scrum names in WitFields; the query formats below filter on these.
        /// </summary>
        public const string FendetraFieldReleaseNumber = "Fendetra.TeamSystem.Scrum.ReleaseNumber";
        public const string FendetraFieldSprintNumber = "Fendetra.TeamSystem.Scrum.SprintNumber";
        public const string FendetraFieldStartDate = "Fendetra.TeamSystem.Scrum.StartedDate";
        public const string FendetraFieldCompleteDate = "Fendetra.TeamSystem.Scrum.CompletedDate";
        public const string FendetraFieldSummary = "Microsoft.TeamSystem.Common.Summary";
        
        public const string SystemFieldTitle = "System.Title";

        /// <summary>
        /// {0} is the project name placed inside single quotes, so callers double any quote in it
        /// first, as ProductBacklogItemCollection does.
        /// </summary>
        public const string QueryAllReleases = "Select ID, Title from WorkItems where [System.TeamProject] = '{0}' and [System.WorkItemType] = '" + Release + "'";
        /// <summary>
        /// {1} is inserted without quotes, so it must be a number; for release 2 the filter ends
        /// with "[Fendetra.TeamSystem.Scrum.ReleaseNumber] = 2".
        /// </summary>
        public const string QuerySingleRelease = "Select ID, Title from WorkItems where [System.TeamProject] = '{0}' and [System.WorkItemType] = '" + Release + "' and [" + FendetraFieldReleaseNumber + "] = {1}";
        public const string QueryAllSprints = "Select ID, Title from WorkItems where [System.TeamProject] = '{0}' and [System.WorkItemType] = '" + Sprint + "'";
        public const string QueryAllProductBacklogItems = "Select ID, Title from WorkItems where [System.TeamProject] = '{0}' and [System.WorkItemType] = 'Product Backlog Item'";
        public const string QueryAllSprintBacklogItems = "Select ID, Title from WorkItems where [System.TeamProject] = '{0}' and [System.WorkItemType] = 'Sprint Backlog Item'";
        /// <summary>
        /// Takes three arguments in order: project name, release number, then sprint number, both
        /// numbers unquoted.
        /// </summary>
        public const string QuerySingleSprint = "Select ID, Title from WorkItems where [System.TeamProject] = '{0}' and [System.WorkItemType] = '" + Sprint + "' and [" + FendetraFieldReleaseNumber + "] = {1} and [" + FendetraFieldSprintNumber + "] = {2}";


        public sealed class WitFields
        {
            /// <summary>
            /// Reference names passed to WorkItem.Fields by the wrappers; CurrentStatus and OwnedBy
            /// map onto the system state and assigned-to fields rather than custom ones.
            /// </summary>
            public const string Audit = "Fendetra.VSTS.Scrum.Audit";
            public const string Capacity = "Fendetra.VSTS.Scrum.Capacity";
            public const string CurrentStatus = "System.State";
            public const string Description = "System.Description";
            public const string EstimatedEffort = "Fendetra.VSTS.Scrum.EstimatedEffort";
            public const string RelativeValue = "Fendetra.VSTS.Scrum.RelativeValue";
            public const string OwnedBy = "System.AssignedTo";
            public const string SprintBacklogItemType = "Fendetra.VSTS.Scrum.SprintBacklogItemType";
            public const string SprintEndDate = "Fendetra.VSTS.Scrum.SprintEnd";
            public const string SprintNumber = "Fendetra.VSTS.Scrum.SprintNumber";
            public const string SprintStartDate = "Fendetra.VSTS.Scrum.SprintStart";
            public const string WorkRemaining = "Fendetra.VSTS.Scrum.WorkRemaining";
            /// <summary>
            /// The field name for the iteration (sprint) path
            /// </summary>
            public const string IterationPath = "System.IterationPath";
            /// <summary>
            /// The field name for the area (team) path
            /// </summary>
            public const string AreaPath = "System.AreaPath";
        }
    }
}
