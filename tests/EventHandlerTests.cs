/*
 * Tests the subscribed event handler at three levels. The first is whole jobs, entered through the
 * web service endpoint and the sync job. The second is each processor's rules, called directly
 * with a TestEvent. The third is the queue, the worker, the loader and the services beneath them.
 * Each test creates a StandIn server under its own host name and reads the results back with
 * StandIn.Field. All three classes share one collection that does not run in parallel, because
 * SettingScope changes settings shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.RefreshPBIWorkRemaining;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.StateTransitions;
using Fendetra.TeamSystem.SubscribedEventHandler.StateTransitions.DataStructure;
using Fendetra.TeamSystem.SubscribedEventHandler.WebService;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    /// <summary>A repository whose server can't be reached.</summary>
    sealed class UnreachableRepository : IWorkItemStoreRepository
    {
        /// <summary>
        /// Neither event is ever raised. Both GetWorkItemStore overloads throw WebException, so any
        /// path that reaches the server fails the way an unreachable host would.
        /// </summary>
        public event EventHandler<ActionEventArgs> Action;
        public event EventHandler<ExceptionActionEventArgs> ExceptionAction;
        public WorkItemStore GetWorkItemStore(string tfsUri) { throw new WebException("unreachable"); }
        public WorkItemStore GetWorkItemStore(string tfsUri, string sessionId) { throw new WebException("unreachable"); }
    }

    /// <summary>
    /// DisableParallelization stops this collection from running alongside other collections while
    /// its tests change settings shared by the process.
    /// </summary>
    [CollectionDefinition("EventHandler", DisableParallelization = true)]
    public class EventHandlerCollection
    {
    }

    /// <summary>The endpoints as the web application joins them: resolver, loader, worker, plug-ins.</summary>
    [Collection("EventHandler")]
    public class EventHandlerJobTests
    {
        const string WorkRemaining = "Fendetra.VSTS.Scrum.WorkRemaining";

        /// <summary>
        /// Turns both the event and the identity into XML, then calls the endpoint the way a team
        /// server notification would.
        /// </summary>
        static void Notify(WorkItemChangedEvent wicEvent, string url)
        {
            new WorkItemChangedEndpoint().Notify(Events.Xml(wicEvent), Events.Xml(new TFSIdentity { Url = url }));
        }

        [Fact]
        public void NotifyOfAChangedWorkRemainingSumsItIntoTheParent()
        {
            string url = StandIn.NewServer("events-notify");
            // Item 5 is changed on the server before the event arrives. The parent's stored 20 is
            // then replaced by the sum of its children, 11.
            TeamServer.Change(url, 5, WorkRemaining, 6);
            Notify(Events.WorkRemaining(5, 3, 6), url);
            // The result appears only after Notify returns, so the test polls first and then
            // asserts again, which reports a timeout as a failure.
            TeamServer.WaitFor(() => StandIn.Field("events-notify", 3, WorkRemaining) == "11");
            Assert.Equal("11", StandIn.Field("events-notify", 3, WorkRemaining));
        }

        [Fact]
        public void NotifyOfAStateChangeAppliesTheTransitionRule()
        {
            string url = StandIn.NewServer("events-transition");
            // Both children of item 3 are Done before the event for item 5 arrives, so every
            // sibling is done and the parent moves to Done.
            TeamServer.Change(url, 4, "System.State", "Done");
            TeamServer.Change(url, 5, "System.State", "Done");
            Notify(Events.State(5, "In Progress", "Done"), url);
            TeamServer.WaitFor(() => StandIn.Field("events-transition", 3, "System.State") == "Done");
            Assert.Equal("Done", StandIn.Field("events-transition", 3, "System.State"));
        }

        [Fact]
        public void SyncAllWorkRemainingFixesEveryProductBacklogItem()
        {
            string url = StandIn.NewServer("events-sync");
            // Item 3 should end at 8, the sum of its children, and item 7 at 0. The test waits on
            // item 7 only, then reads both.
            new SyncAllWorkRemaining().Start(url, "Scrum");
            TeamServer.WaitFor(() => StandIn.Field("events-sync", 7, WorkRemaining) == "0");
            Assert.Equal("8", StandIn.Field("events-sync", 3, WorkRemaining));
            Assert.Equal("0", StandIn.Field("events-sync", 7, WorkRemaining));
        }
    }

    /// <summary>The rules the processors rest on, each processor called as the worker calls it.</summary>
    [Collection("EventHandler")]
    public class EventProcessorRuleTests
    {
        const string WorkRemaining = "Fendetra.VSTS.Scrum.WorkRemaining";
        const string RefreshSettings = "Fendetra.TeamSystem.SubscribedEventHandler.RefreshPBIWorkRemaining.Properties.Settings";
        const string TransitionSettings = "Fendetra.TeamSystem.SubscribedEventHandler.StateTransitions.Properties.Settings";

        /// <summary>
        /// Looked up again on every use, so each processor gets whatever repository the resolver
        /// returns at that moment.
        /// </summary>
        static IWorkItemStoreRepository Repository
        {
            get { return DependencyResolver.GetImplementation<IWorkItemStoreRepository>(); }
        }

        /// <summary>
        /// Calls the processor directly on this thread, so the results can be asserted right after,
        /// with no polling.
        /// </summary>
        static void Update(string url, WorkItemChangedEvent wicEvent)
        {
            new UpdateWorkRemainingProcessor(Repository).Process(new TestEvent(wicEvent, url));
        }

        static void Transition(string url, WorkItemChangedEvent wicEvent)
        {
            new StateTransitionProcessor(Repository).Process(new TestEvent(wicEvent, url));
        }

        [Fact]
        public void ExcludedProjectsAreLeftAlone()
        {
            string url = StandIn.NewServer("rules-excluded");
            TeamServer.Change(url, 5, WorkRemaining, 6);
            // With Scrum listed in ExcludedProjects, the parent keeps its stored 20 instead of
            // becoming 11. The scope ends before the assertion, so the setting is restored for the
            // next step.
            using (new SettingScope(typeof(UpdateWorkRemainingProcessor), RefreshSettings, "ExcludedProjects", "Scrum"))
            {
                Update(url, Events.WorkRemaining(5, 3, 6));
            }
            Assert.Equal("20", StandIn.Field("rules-excluded", 3, WorkRemaining));
            TeamServer.Change(url, 4, "System.State", "Done");
            TeamServer.Change(url, 5, "System.State", "Done");
            // The same exclusion applies to the transition processor: both children are Done, yet
            // item 3 stays In Progress.
            using (new SettingScope(typeof(StateTransitionProcessor), TransitionSettings, "ExcludedProjects", "Scrum"))
            {
                Transition(url, Events.State(5, "In Progress", "Done"));
            }
            Assert.Equal("In Progress", StandIn.Field("rules-excluded", 3, "System.State"));
        }

        [Fact]
        public void LeavingAndEnteringAnExcludedStateChangeTheSum()
        {
            string url = StandIn.NewServer("rules-states");
            // Item 6 leaves Deleted for In Progress, which brings its work remaining into the sum
            // and gives 12.
            TeamServer.Change(url, 6, "System.State", "In Progress");
            Update(url, Events.State(6, "Deleted", "In Progress"));
            Assert.Equal("12", StandIn.Field("rules-states", 3, WorkRemaining));

            // Moving item 4 into Deleted removes its share: the sum falls from 12 to 7, so item 4
            // contributed 5.
            TeamServer.Change(url, 4, "System.State", "Deleted");
            Update(url, Events.State(4, "In Progress", "Deleted"));
            Assert.Equal("7", StandIn.Field("rules-states", 3, WorkRemaining));
        }

        [Fact]
        public void AnItemWithNoParentOrTwoParentsUpdatesNothing()
        {
            string url = StandIn.NewServer("rules-parents");
            TeamServer.Change(url, 5, WorkRemaining, 6);
            // Linking item 7 to item 5 gives item 5 a second parent. The update then changes
            // neither parent: 3 stays at 20 and 7 at 8.
            TeamServer.Link(url, 7, 5);
            Update(url, Events.WorkRemaining(5, 3, 6));
            Assert.Equal("20", StandIn.Field("rules-parents", 3, WorkRemaining));
            Assert.Equal("8", StandIn.Field("rules-parents", 7, WorkRemaining));

            var store = (WorkItemStore)TeamFoundationServerFactory.GetServer(url).GetService(typeof(WorkItemStore));
            // A new Sprint Backlog Item with no links has no parent to update, so item 7 keeps 8.
            var orphan = new WorkItem(store.Projects["Scrum"].WorkItemTypes["Sprint Backlog Item"]) { Title = "Orphan" };
            orphan.Fields[WorkRemaining].Value = 9;
            orphan.Save();
            Update(url, Events.WorkRemaining(orphan.Id, 0, 9));
            Assert.Equal("8", StandIn.Field("rules-parents", 7, WorkRemaining));
        }

        [Fact]
        public void AContributingItemWithoutTheSumFieldAddsNothing()
        {
            string url = StandIn.NewServer("rules-fieldless");
            TeamServer.Change(url, 5, WorkRemaining, 6);
            // Item 8 is linked to item 3 and Bug joins the contributing types, yet the sum is
            // still 11, so item 8 adds nothing.
            TeamServer.Link(url, 8, 3);
            using (new SettingScope(typeof(UpdateWorkRemainingProcessor), RefreshSettings, "ContributingWorkItemTypeNames", "Sprint Backlog Item", "Bug"))
            {
                Update(url, Events.WorkRemaining(5, 3, 6));
            }
            Assert.Equal("11", StandIn.Field("rules-fieldless", 3, WorkRemaining));
        }

        [Fact]
        public void WithOnlyActionHandledAFailureReachesTheCallerOrTheEndOfTheRun()
        {
            string url = StandIn.NewServer("rules-invalid");
            TeamServer.Change(url, 4, "System.State", "Done");
            TeamServer.Change(url, 5, "System.State", "Done");
            XDocument state = XDocument.Load(StandIn.StatePath("rules-invalid"));
            // Removes System.Title from item 3 in the saved server state, so saving that parent
            // fails with a ValidationException.
            state.Descendants("WorkItem").Single(w => (int)w.Attribute("id") == 3).Elements("Field").Single(f => (string)f.Attribute("name") == "System.Title").Remove();
            state.Save(StandIn.StatePath("rules-invalid"));
            var transitions = new StateTransitionProcessor(Repository);
            // Only Action has a handler and ExceptionAction has none; in that case the
            // ValidationException reaches the caller of Process.
            transitions.Action += delegate { };
            Assert.Throws<ValidationException>(() => transitions.Process(new TestEvent(Events.State(5, "In Progress", "Done"), url)));

            var sync = new SynchroniseAllWorkRemaining(new UnreachableRepository());
            var actions = new List<string>();
            // The list is locked for every add and for every read in the wait condition, so a read
            // never overlaps an add.
            sync.Action += (sender, e) => { lock (actions) actions.Add(e.EventMessage); };
            // Every repository call throws, yet the run still ends by raising Action with "Action
            // Completed".
            sync.Process(new TestEvent(new SynchroniseWorkRemainingEvent { ProjectName = "Scrum" }, url));
            TeamServer.WaitFor(() => { lock (actions) return actions.Contains("Action Completed"); });
            Assert.Contains("Action Completed", actions);
        }

        [Fact]
        public void TransitionsMatchWithWildcards()
        {
            // "*" matches any value on either side of ==, in any of the three parts. A real
            // mismatch, Done against In Progress, still compares false.
            Assert.True(new Transition("System.State", "*", "Done") == new Transition("System.State", "In Progress", "Done"));
            Assert.True(new Transition("System.State", "In Progress", "Done") == new Transition("*", "*", "*"));
            Assert.False(new Transition("System.State", "*", "Done") == new Transition("System.State", "Done", "In Progress"));
            // Assert.Contains compares by equality, so this passes only if Equals also treats "*"
            // as matching "x".
            Assert.Contains(new Transition("System.State", "*", "Done"), new[] { new Transition("Title", "a", "b"), new Transition("System.State", "x", "Done") });
        }

        [Fact]
        public void TheParentIsDoneOnlyWhenEverySiblingIsDone()
        {
            string url = StandIn.NewServer("rules-siblings");
            // With only item 5 Done, the parent stays In Progress. Once item 4 is Done as well,
            // the parent becomes Done.
            TeamServer.Change(url, 5, "System.State", "Done");
            Transition(url, Events.State(5, "Not Started", "Done"));
            Assert.Equal("In Progress", StandIn.Field("rules-siblings", 3, "System.State"));

            TeamServer.Change(url, 4, "System.State", "Done");
            Transition(url, Events.State(4, "In Progress", "Done"));
            Assert.Equal("Done", StandIn.Field("rules-siblings", 3, "System.State"));
        }

        [Fact]
        public void OnlyTargetsInAnEligibleStateChange()
        {
            // A state is eligible only if it is in EligibleStates, unless the list holds "*",
            // which lets any state through.
            var rule = new TransitionRule { EligibleStates = new[] { "Not Started" } };
            Assert.True(rule.IsEligibleState("Not Started"));
            Assert.False(rule.IsEligibleState("Done"));
            Assert.True(new TransitionRule { EligibleStates = new[] { "*" } }.IsEligibleState("Done"));

            string url = StandIn.NewServer("rules-eligible");
            // Item 3 is Accepted, which this rule does not treat as eligible, so it stays Accepted
            // even though both children are Done.
            TeamServer.Change(url, 3, "System.State", "Accepted");
            TeamServer.Change(url, 4, "System.State", "Done");
            TeamServer.Change(url, 5, "System.State", "Done");
            Transition(url, Events.State(5, "Not Started", "Done"));
            Assert.Equal("Accepted", StandIn.Field("rules-eligible", 3, "System.State"));

            // Once item 7 is linked to item 5 and item 5 goes back to In Progress, item 7 follows
            // it to In Progress while item 3 stays Accepted.
            TeamServer.Link(url, 7, 5);
            TeamServer.Change(url, 5, "System.State", "In Progress");
            Transition(url, Events.State(5, "Done", "In Progress"));
            Assert.Equal("In Progress", StandIn.Field("rules-eligible", 7, "System.State"));
            Assert.Equal("Accepted", StandIn.Field("rules-eligible", 3, "System.State"));
        }
    }

    /// <summary>The queue, the worker, and the error paths of the services.</summary>
    [Collection("EventHandler")]
    public class EventServiceTests
    {
        /// <summary>
        /// Creates a type of the services assembly by its name and passes args to its constructor;
        /// NonPublic in the binding flags lets a non-public constructor be found.
        /// </summary>
        static object Internal(string name, params object[] args)
        {
            Type type = typeof(IWorkerProcess).Assembly.GetType("Fendetra.TeamSystem.SubscribedEventHandler.Services." + name);
            return Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, args, null);
        }

        sealed class Recorder : ITSEventProcessor
        {
            /// <summary>
            /// Records each event's source in the order Process receives them.
            /// </summary>
            public readonly List<object> Seen = new List<object>();
            public void Process(ITSEvent tfsEvent) { Seen.Add(tfsEvent.EventSource); }
        }

        sealed class Failing : ITSEventProcessor
        {
            public void Process(ITSEvent tfsEvent) { throw new InvalidOperationException("broken"); }
        }

        [Fact]
        public void TheWorkerHandsEveryQueuedEventToEveryProcessorAndReportsFailures()
        {
            // Two events of different types go in: the type filter finds one, and the unfiltered
            // peek finds both. Peeking leaves both in the queue.
            var queue = (ITSEventQueueService)Internal("EventQueueService");
            var identity = new TFSIdentity { Url = "http://queue:8080/" };
            queue.Enqueue(new SynchroniseWorkRemainingEvent { ProjectName = "Scrum" }, identity);
            queue.Enqueue(new WorkItemChangedEvent(), identity);
            Assert.Single(queue.PeekQueuedEventsByEventType(typeof(WorkItemChangedEvent)));
            Assert.Equal(2, queue.PeekQueuedEvents().Length);

            ITSEvent queued = queue.PeekQueuedEvents()[0];
            TFSEventState seen = TFSEventState.EventAdded;
            // Setting State raises StateChanged, and the handler reads the new value, None.
            queued.StateChanged += delegate { seen = queued.State; };
            queued.State = TFSEventState.None;
            Assert.Equal(TFSEventState.None, seen);

            var worker = (IWorkerProcess)Internal("WorkerProcess", queue);
            var recorder = new Recorder();
            var errors = new List<Exception>();
            worker.Action += delegate { };
            worker.ExceptionAction += (sender, e) => errors.Add(e.Exception);
            // Failing is registered first. Its exception is reported through ExceptionAction for
            // each event and does not stop Recorder, so two events give two errors.
            worker.RegisterEventProcessor(new Failing());
            worker.RegisterEventProcessor(recorder);
            worker.StartProcess();
            TeamServer.WaitFor(() => !queue.HasQueuedEvents && !worker.IsRunning && recorder.Seen.Count == 2);

            Assert.IsType<SynchroniseWorkRemainingEvent>(recorder.Seen[0]);
            Assert.IsType<WorkItemChangedEvent>(recorder.Seen[1]);
            // Events reach the processors in queue order. Each reported error names the failing
            // processor's type in its message and holds the original exception as InnerException.
            Assert.Equal(2, errors.Count);
            Assert.Contains(typeof(Failing).FullName, errors[0].Message);
            Assert.Equal("broken", errors[0].InnerException.Message);
        }

        /// <summary>
        /// An abstract class and an interface that both take the processor interface, in the
        /// assembly the loader reads in the next test; that test asserts only that Recorder is
        /// registered.
        /// </summary>
        abstract class AbstractProcessor : ITSEventProcessor
        {
            public abstract void Process(ITSEvent tfsEvent);
        }

        interface IDerivedProcessor : ITSEventProcessor
        {
        }

        [Fact]
        public void TheWorkerStartsOnceAndGoesOnWithOnlyActionHandled()
        {
            var queue = (ITSEventQueueService)Internal("EventQueueService");
            queue.Enqueue(new WorkItemChangedEvent(), new TFSIdentity { Url = "http://queue:8080/" });
            var worker = (IWorkerProcess)Internal("WorkerProcess", queue);
            var actions = new List<string>();
            // Only Action has a handler here, so nothing receives Failing's exception, and the run
            // still goes on to Recorder.
            worker.Action += (sender, e) => { lock (actions) actions.Add(e.EventMessage); };
            var recorder = new Recorder();
            worker.RegisterEventProcessor(new Failing());
            worker.RegisterEventProcessor(recorder);
            // The second StartProcess call starts no second run: "Process Started" is reported
            // once, and the recorder sees the single event once.
            worker.StartProcess();
            worker.StartProcess();
            TeamServer.WaitFor(() => !worker.IsRunning && recorder.Seen.Count == 1);
            Assert.Single(recorder.Seen);
            Assert.Single(actions, "Process Started");

            // Points EventServiceAssembles at this test assembly's file, so the loader reads the
            // processor types declared here.
            using (new SettingScope(typeof(IWorkerProcess), "Fendetra.TeamSystem.SubscribedEventHandler.Services.Properties.Settings", "EventServiceAssembles", typeof(EventServiceTests).Assembly.Location))
            {
                // The loader is built with the worker and a null second argument, and it is held
                // only as an object, so LoadPluginAssemblies is called through reflection.
                object loader = Internal("EventProcessorsLoader", worker, null);
                loader.GetType().GetMethod("LoadPluginAssemblies").Invoke(loader, null);
            }
            Assert.Contains("'" + typeof(Recorder).FullName + "' registered", actions);
        }

        [Fact]
        public void CachingRefusesAnItemOfAnotherType()
        {
            var cache = DependencyResolver.GetImplementation<ICachingService>();
            // IsTypeOf with object is true for the stored string, asking for a WorkItemStore
            // throws ApplicationException, and a missing key gives null.
            cache.CacheObject("cache-test", "text");
            Assert.Equal("text", cache.GetCachedItem<string>("cache-test"));
            Assert.True(cache.IsTypeOf("cache-test", typeof(object)));
            Assert.Throws<ApplicationException>(() => cache.GetCachedItem<WorkItemStore>("cache-test"));
            Assert.Null(cache.GetCachedItem<string>("cache-missing"));
        }

        [Fact]
        public void ConnectingChecksTheDetailsAndFailsForAnUnreachableServer()
        {
            var connection = DependencyResolver.GetImplementation<IServerConnectionService>();
            Assert.False(connection.IsValidConnectionDetails("tfs", 0));
            Assert.False(connection.IsValidConnectionDetails("", 8080));
            Assert.True(connection.IsValidConnectionDetails("tfs", 8080));
            Assert.Equal("https://tfs:443", connection.GetServerUrl(true, "tfs", 443));
            // An empty URL returns null, an unreachable host throws WebException, and the
            // repository returns null for an empty URL.
            Assert.Null(connection.ConnectToServer(""));
            Assert.Throws<WebException>(() => connection.ConnectToServer("http://no-such-server:8080"));
            Assert.Null(DependencyResolver.GetImplementation<IWorkItemStoreRepository>().GetWorkItemStore(""));
        }

        [Fact]
        public void GlobalListsRefuseEmptyDetails()
        {
            var lists = DependencyResolver.GetImplementation<IGlobalListService>();
            // A project name of a single space counts as empty. SaveList with an empty url and a
            // null list reports both problems in one exception message.
            var error = Assert.Throws<Exception>(() => lists.GetList("s", "http://tfs:8080", " ", "Priority"));
            Assert.Contains("'Project Name' cannot be an empty string", error.Message);
            error = Assert.Throws<Exception>(() => lists.SaveList("s", "", "Scrum", "Priority", null));
            Assert.Contains("url cannot be an empty string", error.Message);
            Assert.Contains("list array cannot be a null object", error.Message);

            var unreachable = (IGlobalListService)Internal("GlobalListService", new UnreachableRepository());
            unreachable.Action += delegate { };
            var list = new GlobalListDataContainer { ServerUrl = "http://tfs:8080/", SessionId = "s", ProjectName = "Scrum", ListName = "Priority", List = new[] { "High" } };
            // With valid details, SaveLists reaches the repository and its WebException comes
            // through. With an empty project name a plain Exception comes instead, so the details
            // are checked before the repository is called.
            Assert.Throws<WebException>(() => unreachable.SaveLists(new[] { list }));
            list.ProjectName = "";
            error = Assert.Throws<Exception>(() => unreachable.SaveLists(new[] { list }));
            Assert.Contains("'Project Name' cannot be an empty string", error.Message);
        }

        [Fact]
        public void PermissionsComeFromTheServersIdentities()
        {
            string url = StandIn.NewServer("permissions");
            var store = (WorkItemStore)TeamFoundationServerFactory.GetServer(url).GetService(typeof(WorkItemStore));
            Project project = store.Projects["Scrum"];
            var authentication = DependencyResolver.GetImplementation<IUserAuthentication>();
            // Permissions come from the identities in the server state: scrummaster may write;
            // reader may read but not write; nobody may not read; a null project gives false.
            Assert.True(authentication.HasProjectLevelWritePermission(project, @"SCRUM\scrummaster"));
            Assert.False(authentication.HasProjectLevelWritePermission(project, @"SCRUM\reader"));
            Assert.True(authentication.HasProjectLevelReadPermission(project, @"SCRUM\reader"));
            Assert.False(authentication.HasProjectLevelReadPermission(project, @"SCRUM\nobody"));
            Assert.False(authentication.HasProjectLevelWritePermission(null, @"SCRUM\scrummaster"));
        }
    }
}
