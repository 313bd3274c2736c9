/*
 * Runs CreateEventSource.exe as its own process with MONO_EVENTLOG_TYPE aimed at a new temporary
 * directory. A first run creates the ScrumTest source and writes one entry. A second run prints
 * nothing and adds no entry. A run with an empty argument prints the usage.
 */
using System.IO;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    public class CreateEventSourceTests
    {
        [Fact]
        public void CreatesTheSourceOnceAndWritesOneEntry()
        {
            string logDir = Path.Combine(Path.GetTempPath(), "eventlog-" + Path.GetRandomFileName());
            try
            {
                string env = "local:" + logDir;
                Assert.Equal("EventSource created: ScrumTest", ProgramRunner.Run("CreateEventSource.exe", "ScrumTest", "MONO_EVENTLOG_TYPE", env));
                Assert.True(Directory.Exists(Path.Combine(logDir, "Application", "ScrumTest")));
                Assert.Contains("EventSource created: ScrumTest", File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(logDir, "Application")))));
                // The source already exists now, so the second run must print nothing, and the
                // Application directory must still hold exactly one file.
                Assert.Equal("", ProgramRunner.Run("CreateEventSource.exe", "ScrumTest", "MONO_EVENTLOG_TYPE", env));
                Assert.Single(Directory.GetFiles(Path.Combine(logDir, "Application")));
            }
            finally
            {
                // Deletes the directory whether or not the assertions passed, so no random
                // directory is left behind.
                if (Directory.Exists(logDir)) Directory.Delete(logDir, true);
            }
        }

        [Fact]
        public void WithoutArgumentsPrintsTheUsage()
        {
            Assert.Equal("Usage: CreateEventSource [EventSourceName]\n", ProgramRunner.Run("CreateEventSource.exe", ""));
        }
    }
}
