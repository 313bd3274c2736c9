/*
 * Drives the list manager's pages through view classes. Each view implements a presenter's view
 * interface, builds its presenter in its constructor and raises the presenter's events from plain
 * method calls. Session holds what the pages keep for each user, shared by every view built on it.
 * ListManagerTests runs the connection, project listing, list editing and error checks this way.
 * ListManagerPageTests requests the real page through WebHost and Browser, then reads the saved
 * global list back from the server state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Presentation;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    /// <summary>What the pages keep in the user's session.</summary>
    class Session
    {
        /// <summary>
        /// Each Session gets a new GUID as its id; ConnectedServer stays null until a view's setter
        /// is given a server.
        /// </summary>
        public string SessionId = Guid.NewGuid().ToString();
        public TeamFoundationServer ConnectedServer;
    }

    class SessionView : ISessionObject
    {
        /// <summary>
        /// Views built on the same Session read and write its fields, so a connection made through
        /// one view is seen by the others.
        /// </summary>
        protected readonly Session session;
        public SessionView(Session session) { this.session = session; }
        public string SessionId { get { return session.SessionId; } }
        public TeamFoundationServer ConnectedServer { get { return session.ConnectedServer; } set { session.ConnectedServer = value; } }
    }

    /// <summary>ucConnector: the query string's details, and the message or error it shows.</summary>
    class ConnectorView : SessionView, IConnectorView
    {
        public ConnectorView(Session session, string server, int port, string project) : base(session)
        {
            TfsServerName = server; TfsPort = port; TfsProject = project;
            // The presenter is not stored. The events are raised without null checks, so they work
            // only because the presenter subscribes to them when it is built.
            new ConnectorPresenter(this);
        }
        public event EventHandler Connect;
        public bool ConnectToServer { set { if (value) Connect(this, EventArgs.Empty); } }
        public string Message { get; set; }
        public string Error { get; set; }
        public string TfsServerName { get; private set; }
        public int TfsPort { get; private set; }
        public string TfsProject { get; private set; }
        public bool UseSSL { get { return false; } }
    }

    /// <summary>ucListBuilder: one list with its buttons.</summary>
    class ListView : SessionView, IGlobalListView
    {
        public ListView(Session session) : base(session) { new GlobalListPresenter(this); }
        public event EventHandler Remove, MoveUp, MoveDown, AddNew;
        public string GlobalListName { get; set; }
        public string ProjectName { get; set; }
        public string[] List { get; set; }
        public string SelectedListItem { get; set; }
        public string NewItem { get; set; }
        /// <summary>
        /// Each action first sets the field the presenter reads, then raises the matching event.
        /// </summary>
        public void Add(string item) { NewItem = item; AddNew(this, EventArgs.Empty); }
        public void Delete(string item) { SelectedListItem = item; Remove(this, EventArgs.Empty); }
        public void Up(string item) { SelectedListItem = item; MoveUp(this, EventArgs.Empty); }
        public void Down(string item) { SelectedListItem = item; MoveDown(this, EventArgs.Empty); }
    }

    /// <summary>ucListBuilderContainer: one list view per configured global list.</summary>
    class ContainerView : IGlobalListContainerView
    {
        readonly Session session;
        public List<ListView> Lists = new List<ListView>();
        public ContainerView(Session session, string project) { this.session = session; ProjectName = project; new GlobalListViewCollectionPresenter(this); }
        public event EventHandler SaveLists, Load;
        public IGlobalListView[] GlobalLists { get { return Lists.ToArray(); } }
        /// <summary>
        /// Setting the names replaces Lists with one new ListView per name, and each takes the
        /// container's ProjectName as it is at that moment.
        /// </summary>
        public string[] GlobalListNames { set { Lists = value.Select(n => new ListView(session) { GlobalListName = n, ProjectName = ProjectName }).ToList(); } }
        public string ProjectName { get; private set; }
        public string Message { get; set; }
        public string Error { get; set; }
        public void Loaded() { Load(this, EventArgs.Empty); }
    }

    /// <summary>ucServerConnection and ucProjectList of the page with a selector.</summary>
    class ServerView : SessionView, IServerConnectionView
    {
        public ServerView(Session session, bool firstRun) : base(session) { IsFirstRun = firstRun; new ServerConnectionPresenter(this); }
        public event EventHandler Connect, Load;
        public string ServerName { get; set; }
        public int Port { get; set; }
        public bool UseSSL { get { return false; } }
        public string Uri { get; set; }
        public ConnectionState ConnectionState { get; set; }
        public string ConnectionError { get; set; }
        public bool HasValidConnectionDetails { get; set; }
        public bool IsFirstRun { get; set; }
        public bool SessionExpired { get; set; }
        public void Loaded() { Load(this, EventArgs.Empty); }
        public void Connecting() { Connect(this, EventArgs.Empty); }
    }

    class ProjectView : SessionView, IProjectListView
    {
        public ProjectView(Session session) : base(session) { new ProjectListPresenter(this); }
        public event EventHandler ProjectSelected, Load;
        /// <summary>
        /// Keeps only the project names, in the order they are given.
        /// </summary>
        public Project[] Projects { set { Names = value.Select(p => p.Name).ToArray(); } }
        public string[] Names;
        public string SelectedProjectName { get; set; }
    }

    [Collection("EventHandler")]
    public class ListManagerTests
    {
        const string ListNames = "GlobalListNames";
        const string ServicesSettings = "Fendetra.TeamSystem.SubscribedEventHandler.Services.Properties.Settings";
        static readonly string CurrentUser = Environment.UserDomainName + "\\" + Environment.UserName;

        /// <summary>A sample server where the current user may write to the Scrum project.</summary>
        static void NewServer(string host)
        {
            StandIn.NewServer(host);
            XDocument state = XDocument.Load(StandIn.StatePath(host));
            // The token is "$PROJECT:" followed by the uri of the first project in the state.
            // GENERIC_WRITE on that token is what lets the current user write to Scrum.
            string token = "$PROJECT:" + (string)state.Root.Element("Projects").Element("Project").Attribute("uri");
            state.Root.Element("Identities").Add(new XElement("Identity", new XAttribute("account", CurrentUser), new XAttribute("sid", "S-1-5-21-1000"),
                new XElement("Permission", new XAttribute("token", token), new XAttribute("action", "GENERIC_WRITE"))));
            state.Save(StandIn.StatePath(host));
        }

        [Fact]
        public void ThePageWithASelectorListsTheProjectsAndTheirLists()
        {
            NewServer("lists-selector");
            // Only one list name, Backlog Item Type, is configured, so the container builds
            // exactly one list view.
            using (new SettingScope(typeof(IGlobalListService), ServicesSettings, ListNames, "Backlog Item Type"))
            {
                var session = new Session();
                var server = new ServerView(session, true) { ServerName = "lists-selector", Port = 8080 };
                var projects = new ProjectView(session);
                var container = new ContainerView(session, null);
                // The container loads before the server connects and has no project yet. After
                // Connecting, the project view lists Scrum and the first list shows Scrum's four
                // items.
                container.Loaded();
                server.Connecting();
                Assert.Equal(ConnectionState.Connected, server.ConnectionState);
                Assert.Equal(new[] { "Scrum" }, projects.Names);
                Assert.Equal("Scrum", container.Lists[0].ProjectName);
                Assert.Equal(new[] { "<None>", "Development", "Testing", "Documentation" }, container.Lists[0].List);
            }
        }

        [Fact]
        public void MovingAndAddingFollowTheListsRules()
        {
            var list = new ListView(new Session()) { List = new[] { "a", "B", "b", "c" } };
            // Up on the first item and Down on the last change nothing. Adding "C" is refused
            // because "c" is already there when case is ignored.
            list.Up("a");
            Assert.Equal(new[] { "a", "B", "b", "c" }, list.List);
            list.Down("c");
            Assert.Equal(new[] { "a", "B", "b", "c" }, list.List);
            list.Add("C");
            Assert.Equal(new[] { "a", "B", "b", "c" }, list.List);
            // Delete also ignores case and removes every match: deleting "b" takes both "B" and
            // "b", leaving a and c.
            list.Delete("b");
            Assert.Equal(new[] { "a", "c" }, list.List);

            list.List = new[] { "a", "B", "b", "C", "c" };
            // Up on "b" swaps it with the "B" above it; Down on the final "c" again changes
            // nothing.
            list.Up("b");
            Assert.Equal(new[] { "a", "b", "B", "C", "c" }, list.List);
            list.Down("c");
            Assert.Equal(new[] { "a", "b", "B", "C", "c" }, list.List);
        }

        [Fact]
        public void AnExpiredSessionIsShown()
        {
            // Both sessions are new, so neither has a connected server. A load that is not the
            // first run reports the session as expired, while a first-run load does not.
            var view = new ServerView(new Session(), false);
            view.Loaded();
            Assert.True(view.SessionExpired);
            var first = new ServerView(new Session(), true);
            first.Loaded();
            Assert.False(first.SessionExpired);
        }

        [Fact]
        public void TheConnectorChecksInTurn()
        {
            NewServer("lists-checks");
            // The checks run in this order, and each case fails at its own step: port -1, empty
            // project name, unreachable host, unknown project, then a project the user may not
            // write to.
            var checks = new[]
            {
                new { Server = "lists-checks", Port = -1, Project = "", Error = "The server connection details are not valid." },
                new { Server = "lists-checks", Port = 8080, Project = "", Error = "The project name is not valid." },
                new { Server = "no-such-server", Port = 8080, Project = "Nope", Error = "An error occured during the server connection." },
                new { Server = "lists-checks", Port = 8080, Project = "Nope", Error = "Project: 'Nope' not found." },
                new { Server = "lists-checks", Port = 8080, Project = "Legacy", Error = "does not have Project Level Write permission on project 'Legacy'" },
            };
            foreach (var check in checks)
            {
                var view = new ConnectorView(new Session(), check.Server, check.Port, check.Project);
                view.ConnectToServer = true;
                // TrimEnd drops the final period, so the check holds whether or not the view's
                // error ends in one. No Message is set on any failure.
                Assert.Contains(check.Error.TrimEnd('.'), view.Error);
                Assert.Null(view.Message);
            }
        }
    }

    /// <summary>The list manager page as the web host serves it, at the address the list manager redirect builds.</summary>
    [Collection("Machine")]
    public class ListManagerPageTests
    {
        readonly WebHost host;

        /// <summary>
        /// xUnit hands in the WebHost for the Machine collection; it gives the page's base URL and
        /// the path of the server state.
        /// </summary>
        public ListManagerPageTests(WebHost host)
        {
            this.host = host;
        }

        [Fact]
        public void AListIsEditedAndSavedThroughThePage()
        {
            const string page = "ScrumForTeamSystem/GlobalListManagerNoSelector.aspx?server=localhost&port=8080&project=Scrum&ssl=False";
            // The prefix ASP.NET gives the posted form fields of the first list inside
            // ucListBuilderContainer1.
            const string list = "ucListBuilderContainer1$ctl00$";
            var browser = new Browser(host.BaseUrl);
            Assert.Contains("Connected: 'http://localhost:8080' - 'Scrum'", browser.Get(page));
            // Adds Review at the end of the list, then moves it up one place to sit before
            // Documentation, before saving.
            browser.Post(page, list + "txtAddItem", "Review", list + "butAddItem", "Add");
            browser.Post(page, list + "lbItemList", "Review", list + "butMoveUp", "Move up");
            Assert.Contains("Global lists saved to server", browser.Post(page, "ucListBuilderContainer1$butSaveLists", "Save lists"));

            XDocument state = XDocument.Load(host.StatePath);
            // The list is saved under its name joined to the project name, and the allowed values
            // of the Backlog Item Type field point at that same global list.
            var saved = state.Descendants("GLOBALLIST").Where(g => (string)g.Attribute("name") == "Backlog Item Type - Scrum").Elements("LISTITEM").Select(i => (string)i.Attribute("value"));
            Assert.Equal(new[] { "<None>", "Development", "Testing", "Review", "Documentation" }, saved);
            XElement field = state.Descendants("FIELD").Single(f => (string)f.Attribute("name") == "Backlog Item Type");
            Assert.Equal("Backlog Item Type - Scrum", (string)field.Element("ALLOWEDVALUES").Element("GLOBALLIST").Attribute("name"));
        }
    }
}
