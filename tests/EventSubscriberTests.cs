/*
 * Calls the event subscriber's Program.Main with install and uninstall switches against StandIn
 * servers. Each test checks two results together: the Subscription elements in that server's
 * state, and the number stored under the registry key Key. Every test runs inside a RegistryScope
 * and in the Machine collection, because they write to the local machine's registry.
 */
using System;
using System.IO;
using System.Linq;
using Fendetra.TeamSystem.Scrum.EventSubscriber;
using Microsoft.Win32;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    [Collection("Machine")]
    public class EventSubscriberTests
    {
        const string Key = @"SOFTWARE\Fendetra\Agile Software Development with Scrum\EventSubscriptions";
        const string Endpoint = "http://127.0.0.1:8081/WorkItemChangedEndpoint.asmx";

        static string StoredNumber()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Key))
            {
                // Returns null when the key is missing, and otherwise the WorkItemChangedEvent
                // value as a string.
                return key == null ? null : (string)key.GetValue("WorkItemChangedEvent");
            }
        }

        static int Subscriptions(string host)
        {
            var section = StandIn.State(host).Element("Subscriptions");
            // A state with no Subscriptions section counts as zero subscriptions.
            return section == null ? 0 : section.Elements("Subscription").Count();
        }

        static string[] Install(string server, string filterFile)
        {
            // Twelve tokens, made of switches each followed by its value; the tests below cut or
            // blank parts of this array to build invalid command lines.
            return new[] { "/i", "/s", server, "/u", @"DOMAIN\tfsservice", "/e", "WorkItemChangedEvent", "/a", Endpoint, "/f", filterFile };
        }

        static string FilterFile()
        {
            string path = Path.Combine(StandIn.Directory, "filter.txt");
            // Writes the filter text that the subscription must carry, unchanged, as its element
            // value.
            File.WriteAllText(path, "\"PortfolioProject\" = 'Scrum'");
            return path;
        }

        [Fact]
        public void InstallSubscribesAndStoresTheNumberThenUninstallRemovesBoth()
        {
            string server = StandIn.NewServer("subscriber-job");
            using (new RegistryScope(@"SOFTWARE\Fendetra"))
            {
                Program.Main(Install(server, FilterFile()));
                var subscription = StandIn.State("subscriber-job").Element("Subscriptions").Element("Subscription");
                Assert.Equal(Endpoint, (string)subscription.Attribute("address"));
                Assert.Equal("\"PortfolioProject\" = 'Scrum'", subscription.Value);
                // The registry holds the same number as the subscription's id attribute. Uninstall
                // then leaves neither a subscription nor a stored number.
                Assert.Equal((string)subscription.Attribute("id"), StoredNumber());

                Program.Main(new[] { "/u", "/s", server });
                Assert.Equal(0, Subscriptions("subscriber-job"));
                Assert.Null(StoredNumber());
            }
        }

        [Fact]
        public void UninstallBesideARecordedSiteLeavesTheSiteAndEndsAsDone()
        {
            const string Site = @"SOFTWARE\Fendetra\Agile Software Development with Scrum\Servers\81\scrum";
            string server = StandIn.NewServer("subscriber-site");
            using (new RegistryScope(@"SOFTWARE\Fendetra"))
            {
                // A recorded site under Servers points at the same server URL, with a trailing
                // slash added.
                using (RegistryKey site = Registry.LocalMachine.CreateSubKey(Site))
                {
                    site.SetValue("TfsServerUri", server + "/");
                    site.SetValue("EventServerUri", "http://127.0.0.1/");
                }
                Program.Main(Install(server, FilterFile()));
                // ExitCode is reset after install, so the check below sees only what uninstall
                // set.
                Environment.ExitCode = 0;

                Program.Main(new[] { "/u", "/s", server });
                Assert.Equal(0, Environment.ExitCode);
                Assert.Equal(0, Subscriptions("subscriber-site"));
                Assert.Null(StoredNumber());
                // After uninstall, the site key and both of its values are still present.
                using (RegistryKey site = Registry.LocalMachine.OpenSubKey(Site))
                {
                    Assert.Equal(server + "/", site.GetValue("TfsServerUri"));
                    Assert.Equal("http://127.0.0.1/", site.GetValue("EventServerUri"));
                }
            }
        }

        [Fact]
        public void WrongArgumentsOrMissingFilterChangeNothing()
        {
            string server = StandIn.NewServer("subscriber-args");
            using (new RegistryScope(@"SOFTWARE\Fendetra"))
            {
                // Take(9) drops "/f" and the filter path, and emptyToken blanks "/s". The loop
                // also tries no arguments, an unknown "/x" switch and a filter file that does not
                // exist.
                string[] tooFew = Install(server, FilterFile()).Take(9).ToArray();
                string[] emptyToken = Install(server, FilterFile());
                emptyToken[1] = "";
                foreach (string[] args in new[] { new string[0], tooFew, emptyToken, new[] { "/x", "/s", server }, Install(server, Path.Combine(StandIn.Directory, "missing.txt")) })
                {
                    Program.Main(args);
                    Assert.Equal(0, Subscriptions("subscriber-args"));
                    Assert.Null(StoredNumber());
                }
            }
        }

        [Fact]
        public void UnreachableServerLeavesNoNumberAndUninstallWithNothingStoredDoesNothing()
        {
            using (new RegistryScope(@"SOFTWARE\Fendetra"))
            {
                // A host that cannot be reached leaves no stored number.
                Program.Main(Install("http://no-such-server:8080", FilterFile()));
                Assert.Null(StoredNumber());

                string server = StandIn.NewServer("subscriber-none");
                Program.Main(Install(server, FilterFile()));
                // Deleting the stored number before uninstall leaves uninstall nothing to act on,
                // so the one subscription made by install remains.
                Registry.LocalMachine.DeleteSubKeyTree(Key);
                Program.Main(new[] { "/u", "/s", server });
                Assert.Equal(1, Subscriptions("subscriber-none"));
            }
        }
    }
}
