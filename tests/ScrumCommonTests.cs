/*
 * Runs the Scrum.Common object model against a separate server state for each test, seeded by
 * StandIn.NewServer under a host name of its own so that tests never share data. Server lists
 * projects; each Project exposes sprint, product backlog and sprint backlog collections. The tests
 * check what those collections find or create, and after Save they read the stored XML through
 * StandIn.Field and StandIn.State to confirm the change was written.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using Fendetra.TeamSystem.Scrum.Common;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    public class ScrumCommonTests
    {
        [Fact]
        public void ServerHoldsOnlyTheScrumProjects()
        {
            // Only the project named Scrum is listed. The name indexer returns the same instance
            // as the positional one, and an unknown name gives null.
            var server = new Server(StandIn.NewServer("common-projects"));
            Assert.Equal(new[] { "Scrum" }, server.Projects.Select(p => p.Name).ToArray());
            Assert.Same(server.Projects[0], server.Projects["Scrum"]);
            Assert.Null(server.Projects["Legacy"]);
            // A host with no seeded state cannot be reached, and the constructor lets the
            // WebException through.
            Assert.Throws<WebException>(() => new Server("http://common-nowhere:8080"));
        }

        [Fact]
        public void SprintsAreSortedFoundAndAdded()
        {
            string url = StandIn.NewServer("common-sprints");
            Project project = new Server(url).Projects["Scrum"];
            // Sprints come back ordered by Number.
            Assert.Equal(new[] { 1, 2 }, project.Sprints.Cast<Sprint>().Select(s => s.Number).ToArray());
            Assert.Equal("Sprint 2", project.Sprints.GetByNumber(2).Title);
            Assert.Equal(1, project.Sprints.FindById(1).Number);
            Assert.Null(project.Sprints.GetByNumber(7));
            Assert.Equal("In Progress", project.Sprints.GetByNumber(2).CurrentStatus);

            // Add takes the number after the highest one, 2 giving 3. It stores that number on the
            // work item and adds the matching iteration node.
            Sprint added = project.Sprints.Add();
            Assert.Equal(3, added.Number);
            Assert.Equal(new[] { 1, 2, 3 }, project.Sprints.Cast<Sprint>().Select(s => s.Number).ToArray());
            Assert.Equal("3", StandIn.Field("common-sprints", added.Id, "Fendetra.VSTS.Scrum.SprintNumber"));
            Assert.Contains(StandIn.State("common-sprints").Element("Nodes").Elements("Node"), n => (string)n.Attribute("path") == "\\Scrum\\Iteration\\Sprint 3");

            Sprint first = project.Sprints.GetByNumber(1);
            // The path created for sprint 1 is Sprint 4, the next number after the three existing
            // sprints, not the sprint's own number. The stored field has no leading backslash,
            // unlike the node path.
            project.Sprints.CreateIterationPath(first);
            Assert.Equal("Scrum\\Iteration\\Sprint 4", StandIn.Field("common-sprints", first.Id, "System.IterationPath"));
        }

        [Fact]
        public void RefreshWorkRemainingSumsChildrenThatAreNotDeleted()
        {
            string url = StandIn.NewServer("common-pbis");
            Project project = new Server(url).Projects["Scrum"];
            // Of the product backlog items, the first is the one with children 4, 5 and 6.
            Assert.Equal(new[] { "Login page", "Reports" }, project.ProductBacklogItems.Select(p => p.Title).ToArray());
            var pbi = (ProductBacklogItem)project.ProductBacklogItems[0];
            Assert.Equal(new[] { 4, 5, 6 }, pbi.Children.Select(c => c.Id).ToArray());

            // Only non-deleted children count toward the total of 8, and the stored field changes
            // only after Save.
            pbi.RefreshWorkRemaining();
            pbi.Save();
            Assert.Equal(8, pbi.WorkRemaining);
            Assert.Equal("8", StandIn.Field("common-pbis", 3, "Fendetra.VSTS.Scrum.WorkRemaining"));
        }

        [Fact]
        public void SprintBacklogItemsKnowTheirParentAndSettersSave()
        {
            string url = StandIn.NewServer("common-sbis");
            Project project = new Server(url).Projects["Scrum"];
            // Parent resolves the linked product backlog item, here the one titled Login page.
            var item = project.SprintBacklogItems.FindById(5);
            Assert.Equal("Login page", item.Parent.Title);

            // The setters change the object in memory; Save writes both fields together.
            item.WorkRemaining = 1;
            item.State = "In Progress";
            item.Save();
            Assert.Equal("1", StandIn.Field("common-sbis", 5, "Fendetra.VSTS.Scrum.WorkRemaining"));
            Assert.Equal("In Progress", StandIn.Field("common-sbis", 5, "System.State"));
        }

        [Fact]
        public void SprintBacklogItemsAreFoundBySprintAndCreated()
        {
            Project project = new Server(StandIn.NewServer("common-sbi-add")).Projects["Scrum"];
            // GetByNumber looks sprint backlog items up by sprint number, and a number with no
            // item gives null.
            Assert.Equal(2, project.SprintBacklogItems.GetByNumber(2).SprintNumber);
            Assert.Null(project.SprintBacklogItems.GetByNumber(5));
            // Add creates an item titled after the next sprint. FindById then returns that same
            // instance, not a new wrapper.
            SprintBacklogItem added = project.SprintBacklogItems.Add();
            Assert.Equal("Sprint 3", added.Title);
            Assert.Same(added, project.SprintBacklogItems.FindById(added.Id));

            // An item built with an object initializer has no work item until Save creates one of
            // the Sprint Backlog Item type in its project.
            var task = new SprintBacklogItem { Project = project, Title = "Write the help" };
            task.Save();
            var saved = StandIn.State("common-sbi-add").Element("WorkItems").Elements("WorkItem").Single(w => (int)w.Attribute("id") == task.WorkItem.Id);
            Assert.Equal("Sprint Backlog Item", (string)saved.Attribute("type"));
            Assert.Equal("Scrum", (string)saved.Attribute("project"));
            Assert.Equal("Write the help", StandIn.Field("common-sbi-add", task.WorkItem.Id, "System.Title"));
        }

        [Fact]
        public void WorkItemOfTheWrongTypeIsRejected()
        {
            Project project = new Server(StandIn.NewServer("common-type")).Projects["Scrum"];
            var pbi = project.ProductBacklogItems[0].WorkItem;
            // Sprint's non-public constructor rejects a work item of another type with
            // ArgumentException, and reflection wraps it in TargetInvocationException.
            var error = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(typeof(Sprint), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { project, pbi }, null));
            Assert.IsType<ArgumentException>(error.InnerException);
        }
    }
}
