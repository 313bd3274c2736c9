/*
 * Checks two SharePoint pieces. ListManagerRedirectTests writes registry settings, requests the
 * list manager redirect page from the web host at its SharePoint port, and reads either the
 * redirect Location or the error text in the page. SiteTemplateFeatureTests calls the template
 * feature receiver directly, with feature folders built under a temporary store. It then checks
 * the installed template file and the global template list after each install, activate, uninstall
 * and deactivate call.
 */
using System.IO;
using System.Net;
using Fendetra.TeamSystem.Scrum.Sharepoint.FeatureReceivers;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.Win32;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    /// <summary>The list manager redirect page, served at a project site's path.</summary>
    [Collection("Machine")]
    public class ListManagerRedirectTests
    {
        /// <summary>
        /// Settings live under this key, then the port, then the site name, which is the layout
        /// Configure writes.
        /// </summary>
        const string ToolKey = @"SOFTWARE\Fendetra\Agile Software Development with Scrum\Servers";
        /// <summary>
        /// When the tool key is absent, the server list under this client key is the only source
        /// left.
        /// </summary>
        const string ClientKey = @"SOFTWARE\Microsoft\VisualStudio\9.0\TeamFoundation\Servers";
        readonly WebHost host;

        /// <summary>
        /// xUnit supplies this constructor argument from a fixture, so one running web host serves
        /// every test in the Machine collection.
        /// </summary>
        public ListManagerRedirectTests(WebHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// site must be empty or end with a slash, since the page path is appended to it. Browser
        /// does not follow redirects, so a 302 leaves its target in Location.
        /// </summary>
        string Request(string site, out string location)
        {
            var browser = new Browser("http://127.0.0.1:" + host.SharePointPort + "/");
            string page = browser.Get(site + "_layouts/listmanagerredirect.aspx");
            location = browser.LastResponse.StatusCode == HttpStatusCode.Found ? browser.LastResponse.Headers["Location"] : null;
            return page;
        }

        void Configure(string site, string tfs, string events)
        {
            // The port part is SharePointPort, the port Request sends to, so the page finds
            // settings for its own port.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ToolKey + "\\" + host.SharePointPort + "\\" + site))
            {
                key.SetValue("TfsServerUri", tfs);
                key.SetValue("EventServerUri", events);
            }
        }

        [Fact]
        public void AConfiguredProjectSiteRedirectsToTheListManager()
        {
            using (new RegistryScope(@"SOFTWARE\Fendetra"))
            {
                Configure("Scrum", "http://localhost:8080/", "http://127.0.0.1:8081/");
                string location;
                Request("Scrum/", out location);
                // The TFS URI gives server, port 8080 and ssl=False. The target uses the eventing
                // host from EventServerUri but drops its port 8081.
                Assert.Equal("http://127.0.0.1/ScrumForTeamSystem/GlobalListManagerNoSelector.aspx?server=localhost&port=8080&project=Scrum&ssl=False", location);

                // No key exists for the site Other, so the page shows an error instead of
                // redirecting.
                string page = Request("Other/", out location);
                Assert.Null(location);
                Assert.Contains("Could not determine Eventing Service URI", page);
            }
        }

        [Fact]
        public void WithoutTheToolsKeyTheClientsFirstServerIsUsed()
        {
            using (new RegistryScope(@"SOFTWARE\Fendetra"))
            using (new RegistryScope(@"SOFTWARE\Microsoft"))
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ClientKey))
                {
                    // With only the client key present, its first server is used. The https scheme
                    // and port 8443 give ssl=True, and the target goes to that host over https
                    // with no port.
                    key.SetValue("tfs", "https://tfs.example:8443/");
                }
                string location;
                Request("Scrum/", out location);
                Assert.Equal("https://tfs.example/ScrumForTeamSystem/GlobalListManagerNoSelector.aspx?server=tfs.example&port=8443&project=Scrum&ssl=True", location);
            }
        }

        [Fact]
        public void AnUnparsableUriOrARootSiteShowTheError()
        {
            using (new RegistryScope(@"SOFTWARE\Fendetra"))
            {
                Configure("Scrum", "not a uri", "http://127.0.0.1:8081/");
                string location;
                Assert.Contains("Could not parse the TFS Server Uri", Request("Scrum/", out location));
                Assert.Null(location);
                // An empty site asks for the root, which has no project name in its path.
                Assert.Contains("Could not determine project name from WSS Url", Request("", out location));
                Assert.Null(location);
            }
        }
    }

    /// <summary>The site template feature receiver, called as SharePoint calls it.</summary>
    public class SiteTemplateFeatureTests
    {
        /// <summary>
        /// Installed expects templates under this folder, so the static constructor exports it
        /// before any receiver call.
        /// </summary>
        static readonly string Store = Path.Combine(Path.GetTempPath(), "sharepoint-" + Path.GetRandomFileName());

        static SiteTemplateFeatureTests()
        {
            System.Environment.SetEnvironmentVariable("SHAREPOINT_STANDIN_DIR", Store);
        }

        /// <summary>
        /// Each call makes a new folder, so features never share files. A null template leaves
        /// ProvisionedFiles empty, with no sfts.stp.
        /// </summary>
        static SPFeatureReceiverProperties Feature(string template)
        {
            string folder = Path.Combine(Store, "feature-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "ProvisionedFiles"));
            if (template != null)
            {
                File.WriteAllText(Path.Combine(folder, "ProvisionedFiles", "sfts.stp"), template);
            }
            return new SPFeatureReceiverProperties { Definition = new SPFeatureDefinition { RootDirectory = folder } };
        }

        static string Installed()
        {
            // Templates are looked for in the 1033 locale folder, under the name SCRUM.stp.
            string file = Path.Combine(Store, "1033", "SCRUM.stp");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        [Fact]
        public void InstallingOrActivatingAddsTheTemplateAndUninstallingOrDeactivatingRemovesIt()
        {
            var receiver = new SFTSSTPInstallReceiver();
            receiver.FeatureInstalled(Feature("old"));
            // A second install replaces the first template, and the template is listed among the
            // global templates for locale 1033.
            receiver.FeatureInstalled(Feature("new"));
            Assert.Equal("new", Installed());
            Assert.True(new SPGlobalAdmin().ListCustomGlobalWebTemplates(1033).Contains("SCRUM"));

            // A feature with no template file leaves the installed one in place.
            receiver.FeatureInstalled(Feature(null));
            Assert.Equal("new", Installed());

            receiver.FeatureUninstalling(Feature(null));
            Assert.Null(Installed());
            // Uninstalling when nothing is installed is expected not to throw.
            receiver.FeatureUninstalling(Feature(null));

            var feature = Feature("again");
            receiver.FeatureInstalled(feature);
            // Activating a feature that has no file keeps the template already there. Deactivating
            // removes it, and activating the feature that has the file installs it again.
            receiver.FeatureActivated(Feature(null));
            Assert.Equal("again", Installed());
            receiver.FeatureDeactivating(feature);
            Assert.Null(Installed());
            receiver.FeatureActivated(feature);
            Assert.Equal("again", Installed());
        }
    }
}
