/*
 * Connects to a team server and prints each project's sprints and product backlog items; given a
 * project name and item id as well, it prints that item's sprint backlog items, refreshes and
 * saves its work remaining and adds a sprint to the project. Main returns 1 when the Server
 * constructor throws and 0 after either path completes.
 */
using System;
using Fendetra.TeamSystem.Scrum.Common;

namespace ScrumExample
{
    /// <summary>
    /// Lists the Scrum projects of a team server with their sprints and product backlog items,
    /// refreshes one item's work remaining from its sprint backlog items and adds the next sprint.
    /// Usage: ScrumExample [serverUrl] [project] [pbiId]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://localhost:8080";
            Server server;
            try
            {
                // Only this constructor is inside the try; exceptions from later calls end the
                // program uncaught.
                server = new Server(url);
            }
            catch (Exception e)
            {
                Console.WriteLine("Could not connect to {0}: {1}", url, e.Message);
                return 1;
            }
            foreach (Project project in server.Projects)
            {
                Console.WriteLine("Project {0}", project.Name);
                foreach (Sprint sprint in project.Sprints)
                {
                    Console.WriteLine("  Sprint {0}: {1} ({2})", sprint.Number, sprint.Title, sprint.State);
                }
                foreach (ProductBacklogItem pbi in project.ProductBacklogItems)
                {
                    Console.WriteLine("  PBI {0}: {1}, work remaining {2}", pbi.Id, pbi.Title, pbi.WorkRemaining);
                }
            }
            // With fewer than three arguments the run ends after the listing, even when a project
            // name alone is given.
            if (args.Length < 3)
            {
                return 0;
            }

            Project chosen = server.Projects[args[1]];
            // The id is parsed inside the predicate for each item compared, so a non-numeric id
            // throws FormatException.
            ProductBacklogItem item = (ProductBacklogItem)chosen.ProductBacklogItems.Find(p => p.Id == int.Parse(args[2]));
            foreach (SprintBacklogItem child in item.Children)
            {
                Console.WriteLine("  SBI {0}: {1} ({2}), work remaining {3}", child.Id, child.Title, child.State, child.WorkRemaining);
            }
            item.RefreshWorkRemaining();
            item.Save();
            Console.WriteLine("PBI {0} work remaining refreshed and saved: {1}", item.Id, item.WorkRemaining);

            Sprint added = chosen.Sprints.Add();
            Console.WriteLine("Added sprint {0}: {1}, iteration {2}", added.Number, added.Title, added.IterationPath);
            return 0;
        }
    }
}
