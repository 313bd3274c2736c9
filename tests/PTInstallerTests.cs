using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    public class PTInstallerTests : IDisposable
    {
        const string Failure = "The template failed to install. Please see the Event Log for more information.";
        /// <summary>
        /// The random name keeps each test instance's files apart; Dispose deletes the whole
        /// folder.
        /// </summary>
        readonly string folder = Path.Combine(StandIn.Directory, "template-" + Path.GetRandomFileName());
        readonly string eventLog;

        public PTInstallerTests()
        {
            Directory.CreateDirectory(folder);
            eventLog = Path.Combine(folder, "eventlog");
            StandIn.NewServer(Environment.MachineName);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        string Template(string description, params string[] leaveOut)
        {
            var metadata = new XElement("metadata",
                new XElement("name", "Scrum for Team System"),
                new XElement("description", description),
                new XElement("plugins", new XElement("plugin", new XAttribute("name", "WorkItemTracking"))));
            // Removing "metadata" here finds nothing, because Descendants excludes the element
            // itself; that case is handled by leaving the whole element out when saving.
            foreach (string element in leaveOut)
            {
                metadata.Descendants(element).Remove();
            }
            // The left-out names become part of the file name, so each variant is written to its
            // own file.
            string path = Path.Combine(folder, "ProcessTemplate" + string.Join("", leaveOut) + ".xml");
            new XElement("ProcessTemplate", leaveOut.Contains("metadata") ? null : metadata).Save(path);
            return path;
        }

        string Zip()
        {
            string path = Path.Combine(folder, "template.zip");
            using (var zip = new FileStream(path, FileMode.Create))
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create))
            {
                archive.CreateEntry("ProcessTemplate.xml");
            }
            return path;
        }

        string Run(params string[] args)
        {
            // Each argument is quoted so that paths containing spaces reach the program as one
            // argument.
            return ProgramRunner.Run("PTInstaller.exe", string.Join(" ", args.Select(a => "\"" + a + "\"")), "MONO_EVENTLOG_TYPE", "local:" + eventLog);
        }

        XElement[] Templates()
        {
            var section = StandIn.State(Environment.MachineName).Element("ProcessTemplates");
            // A state without a ProcessTemplates section means nothing is installed and gives an
            // empty array.
            return section == null ? new XElement[0] : section.Elements("Template").ToArray();
        }

        string LoggedText()
        {
            string application = Path.Combine(eventLog, "Application");
            // A missing Application folder means nothing was logged; otherwise the text of every
            // log file is joined for substring checks.
            return Directory.Exists(application) ? string.Concat(Directory.GetFiles(application).Select(File.ReadAllText)) : "";
        }

        [Fact]
        public void InstallsUpdatesAndUninstallsTheTemplate()
        {
            Assert.Contains("Template installed sucessfully.", Run("/i", Template("First"), Zip()));
            // A second install under the same name replaces the first: one entry remains, and it
            // holds the second description.
            Assert.Contains("Template installed sucessfully.", Run("/i", Template("Second"), Zip()));
            XElement template = Assert.Single(Templates());
            Assert.Equal("Second", (string)template.Attribute("description"));
            Assert.Contains("<plugins>", template.Element("Metadata").Value);

            Assert.Contains("Template uninstalled sucessfully.", Run("/u", Template("Second")));
            Assert.Empty(Templates());

            // Uninstalling a template that is already removed prints only the generic failure; the
            // reason appears in the event log.
            Assert.Contains(Failure, Run("/u", Template("Second")));
            Assert.Contains("Process Template Scrum for Team System cannot be found and therefore cannot be uninstalled", LoggedText());
        }

        [Fact]
        public void EachMissingMetadataElementIsRefusedAndLogged()
        {
            foreach (string element in new[] { "metadata", "name", "description", "plugins" })
            {
                Assert.Contains(Failure, Run("/i", Template("Any", element), Zip()));
                // Missing child elements are reported with their path under metadata.
                string expected = element == "metadata" ? "metadata" : "metadata/" + element;
                Assert.Contains(string.Format("XML Node {0} does not exist in file", expected), LoggedText());
            }
            Assert.Empty(Templates());
        }

        [Fact]
        public void ArgumentFormsPrintTheirMessages()
        {
            Assert.Contains("Installs and uninstalls a Process Template.", Run("/?"));
            Assert.Contains("Incorrect number of parameters supplied.", Run());
            // Three arguments after the switch are one too many.
            Assert.Contains("Incorrect number of parameters supplied.", Run("/i", "a", "b", "c"));
            Assert.Contains("Unknown command options supplied.", Run("/x", "a"));
            string missing = Path.Combine(folder, "missing.xml");
            Assert.Contains("File not found: " + missing, Run("/u", missing));
            Assert.Contains("File not found: " + missing, Run("/i", Template("Any"), missing));
            Assert.Empty(Templates());
        }
    }
}
