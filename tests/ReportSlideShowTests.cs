using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    [Collection("Machine")]
    public class ReportSlideShowTests
    {
        readonly WebHost host;

        public ReportSlideShowTests(WebHost host)
        {
            this.host = host;
        }

        static string Shown(string page)
        {
            Match report = Regex.Match(page, "report-path\">([^<]*)<");
            Match interval = Regex.Match(page, "\"interval\":(\\d+)");
            // Without a report path the page shows no report and null is returned; a missing
            // interval leaves an empty number after the space.
            return report.Success ? report.Groups[1].Value + " " + interval.Groups[1].Value : null;
        }

        [Fact]
        public void EachReportOfEachProjectShowsInTurnForItsTimeAndTheShowWraps()
        {
            var browser = new Browser(host.BaseUrl);
            const string page = "ReportSlideShow.aspx?Projects=Scrum,Legacy";
            Assert.Equal("/Scrum/Sprint Burndown 10000", Shown(browser.Get(page)));
            // Each post-back moves to the next report, through both reports of Scrum and then of
            // Legacy; the fourth post returns to the first report.
            string[] next = { "/Scrum/Product Burndown 30000", "/Legacy/Sprint Burndown 10000", "/Legacy/Product Burndown 30000", "/Scrum/Sprint Burndown 10000" };
            foreach (string expected in next)
            {
                Assert.Equal(expected, Shown(browser.Post(page, "__EVENTTARGET", "ReportPauseTimer")));
            }
        }

        [Fact]
        public void WithoutProjectsOrReportsNothingIsShown()
        {
            string withoutProjects = new Browser(host.BaseUrl).Get("ReportSlideShow.aspx");
            Assert.Contains("No projects to show", withoutProjects);
            Assert.Null(Shown(withoutProjects));

            // The report list lives in the host's run directory and is shared by every test, so it
            // is emptied only inside the try and written back in the finally.
            string list = Path.Combine(host.RunDirectory, "web", "ReportSlideShowList.xml");
            string original = File.ReadAllText(list);
            try
            {
                File.WriteAllText(list, "<Reports />");
                string empty = new Browser(host.BaseUrl).Get("ReportSlideShow.aspx?Projects=Scrum");
                // With a project but no listed reports, the page leaves out the no-projects
                // message and still shows no report.
                Assert.DoesNotContain("No projects to show", empty);
                Assert.Null(Shown(empty));
            }
            finally
            {
                File.WriteAllText(list, original);
            }
        }
    }
}

namespace Fendetra.TeamSystem.Tests
{
    using System.Linq;
    using System.Net;
    using System.Xml.Linq;

    /// <summary>The event service as the host serves it: resolver, loader and plug-ins in the web application.</summary>
    [Collection("Machine")]
    public class HostedEventServiceTests
    {
        readonly WebHost host;

        public HostedEventServiceTests(WebHost host)
        {
            this.host = host;
        }

        [Fact]
        public void SyncAllWorkRemainingPostedAsSoapFixesTheProject()
        {
            const string soap = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<Start xmlns=\"http://tempuri.org/\"><teamFoundationServerURL>http://localhost:8080/</teamFoundationServerURL><projectName>Scrum</projectName></Start>" +
                "</soap:Body></soap:Envelope>";
            var client = new WebClient();
            client.Headers["Content-Type"] = "text/xml; charset=utf-8";
            client.Headers["SOAPAction"] = "\"http://tempuri.org/Start\"";
            Assert.Contains("StartResponse", client.UploadString(host.BaseUrl + "SyncAllWorkRemaining.asmx", soap));
            // Work item 3's WorkRemaining field is read again from the state file on every call.
            System.Func<string> workRemaining = () => (string)XDocument.Load(host.StatePath).Root.Element("WorkItems").Elements("WorkItem")
                .Single(w => (int)w.Attribute("id") == 3).Elements("Field").Single(f => (string)f.Attribute("name") == "Fendetra.VSTS.Scrum.WorkRemaining");
            // The check is polled before it is asserted, so the test does not depend on the field
            // having changed by the time the SOAP response returns.
            TeamServer.WaitFor(() => workRemaining() == "8");
            Assert.Equal("8", workRemaining());
        }
    }
}
