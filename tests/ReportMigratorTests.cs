using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    /// <summary>ReportMigrator started as its user starts it, against the stand-ins' sample state.</summary>
    [Collection("Machine")]
    public class ReportMigratorTests : IDisposable
    {
        /// <summary>
        /// The random folder name gives each test instance its own catalog; Dispose deletes it.
        /// </summary>
        readonly string reportServer = Path.Combine(StandIn.Directory, "reports-" + Path.GetRandomFileName());
        readonly string template;

        public ReportMigratorTests()
        {
            Directory.CreateDirectory(reportServer);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "reportserver.xml"), Path.Combine(reportServer, "localhost.xml"));
            template = Path.Combine(reportServer, "ProcessTemplate.zip");
            ZipFile.CreateFromDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "ProcessTemplate"), template);
        }

        public void Dispose()
        {
            Directory.Delete(reportServer, true);
        }

        string Run(params string[] args)
        {
            return ProgramRunner.Run("ReportMigrator.exe", string.Join(" ", args.Select(a => "\"" + a + "\"")), "REPORTSERVER_STANDIN_DIR", reportServer);
        }

        XElement[] Catalog()
        {
            return XDocument.Load(Path.Combine(reportServer, "localhost.xml")).Root.Elements("Item").ToArray();
        }

        XElement Item(string path)
        {
            // Paths are matched without regard to case; a missing item gives null, and two
            // matching items make SingleOrDefault throw.
            return Catalog().SingleOrDefault(i => string.Equals((string)i.Attribute("path"), path, StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void UpgradesTheReportsAndTypesOnceAndSkipsTheDoneStepsTheSecondTime()
        {
            string server = StandIn.NewServer("migrate");
            XDocument old = XDocument.Load(Path.Combine(reportServer, "localhost.xml"));
            // A nested /Scrum/Scrum folder and report are added before the run, so moving a folder
            // that repeats the project's name into the backups is covered too.
            old.Root.Add(new XElement("Item", new XAttribute("path", "/Scrum/Scrum"), new XAttribute("type", "Folder")),
                new XElement("Item", new XAttribute("path", "/Scrum/Scrum/Scrum Velocity"), new XAttribute("type", "Report")));
            old.Save(Path.Combine(reportServer, "localhost.xml"));
            string output = Run("/server:" + server, "/project:Scrum", "/processtemplate:" + template);
            Assert.Contains("Upgrade complete", output);

            // Existing reports and folders end up under ReportBackups with their relative paths
            // kept, and their old locations are gone.
            Assert.NotNull(Item("/Scrum/ReportBackups/Sprint Burndown"));
            Assert.NotNull(Item("/Scrum/ReportBackups/Archive/Velocity"));
            Assert.Null(Item("/Scrum/Archive"));
            Assert.Equal("/Scrum/ReportBackups/Scrum/Scrum Velocity", (string)Item("/Scrum/ReportBackups/Scrum/Scrum Velocity").Attribute("path"));
            Assert.Null(Item("/Scrum/Scrum"));
            // The redeployed reports are checked for their folder type, data source reference and
            // name, and description property.
            Assert.Equal("Folder", (string)Item("/Scrum/Product Reports").Attribute("type"));
            XElement velocity = Item("/Scrum/Product Reports/Trends/Velocity");
            Assert.Equal("/TfsReportDS", (string)velocity.Element("DataSource").Attribute("reference"));
            XElement burndown = Item("/Scrum/Sprint Reports/Sprint Burndown");
            Assert.Equal("Work remaining in the sprint", (string)burndown.Element("Property").Attribute("value"));
            Assert.Equal("TfsOlapReportDS", (string)burndown.Element("DataSource").Attribute("name"));

            Assert.Equal("Open a project and press Save twice", StandIn.Field("migrate", 8, "Fendetra.TeamSystem.Scrum.ReplicationActionDetail"));
            Assert.Contains("Fendetra.VSTS.Scrum.Blocked", File.ReadAllText(StandIn.StatePath("migrate")));
            Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "SFTSProcesstemplate")));

            XDocument catalog = XDocument.Load(Path.Combine(reportServer, "localhost.xml"));
            // The sprint reports are deleted before the second run; the null at the end shows that
            // the second run does not deploy them again.
            catalog.Root.Elements("Item").Where(i => ((string)i.Attribute("path")).StartsWith("/Scrum/Sprint Reports/")).Remove();
            catalog.Save(Path.Combine(reportServer, "localhost.xml"));
            output = Run("/server:" + server, "/project:Scrum", "/processtemplate:" + template);
            Assert.Contains("ReportBackups already exists", output);
            Assert.Contains("Project Scrum already is upto date. Skipping Bug WorkItem Type upgrade", output);
            Assert.Contains("Upgrade complete", output);
            Assert.Null(Item("/Scrum/Sprint Reports/Sprint Burndown"));
        }

        [Fact]
        public void AFailedBugUpgradeIsReportedAsFailed()
        {
            using (ZipArchive zip = ZipFile.Open(template, ZipArchiveMode.Update))
            {
                // The Bug definition is found by file name wherever it sits in the archive,
                // deleted, and rewritten under WorkItemTracking/TypeDefinitions with only a title
                // field and a notes field.
                zip.Entries.Single(e => e.Name == "Bug.xml").Delete();
                using (var writer = new StreamWriter(zip.CreateEntry("WorkItemTracking/TypeDefinitions/Bug.xml").Open()))
                {
                    writer.Write("<witd:WITD xmlns:witd='http://schemas.microsoft.com/VisualStudio/2005/workitemtracking/typedef'><WORKITEMTYPE name='Bug'><FIELDS>" +
                        "<FIELD name='Title' refname='System.Title' type='String' /><FIELD name='Notes' refname='Fendetra.TeamSystem.Scrum.Notes' type='String' /></FIELDS></WORKITEMTYPE></witd:WITD>");
                }
            }
            string output = Run("/server:" + StandIn.NewServer("migrate-failed"), "/project:Scrum", "/processtemplate:" + template);
            Assert.Contains("Failed to import new Bug workitem type", output);
            Assert.Contains("Upgrade failed", output);
            // A failed Bug import must end the run as failed, without the completion message.
            Assert.DoesNotContain("Upgrade complete", output);
        }

        [Fact]
        public void WrongArgumentsPrintTheUsageAndAnUnreachableServerStops()
        {
            const string usage = "Usage: ReportMigrator /server:ServerUrl /project:TeamProject";
            Assert.Contains(usage, Run());
            // A server without a project is not enough to run, so the usage is printed.
            Assert.Contains(usage, Run("/server:http://migrate-args:8080", "/backupFolder:Old"));
            string unknown = Run("/server:http://migrate-args:8080", "/project:Scrum", "/bogus:1");
            // An unknown option prints both an error naming it and the usage.
            Assert.Contains("ERROR: Unrecognised command-line parameter '/bogus'", unknown);
            Assert.Contains(usage, unknown);
            Assert.Contains("Invalid process template path: missing.zip", Run("/server:http://migrate-args:8080", "/project:Scrum", "/processtemplate:missing.zip"));

            string unreachable = Run("/server:http://migrate-nowhere:8080", "/project:Scrum", "/processtemplate:" + template);
            Assert.Contains("Could not connect to TFS at http://migrate-nowhere:8080/", unreachable);
            Assert.DoesNotContain("Upgrade complete", unreachable);
        }
    }
}
