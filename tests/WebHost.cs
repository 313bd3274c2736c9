/*
 * WebHost chooses a free port, starts the web application's start script in a session of its own,
 * and waits until a service page answers. Dispose then kills the script's whole process group.
 * Browser sends requests to one base URL without following redirects. After each reply it keeps
 * the cookies and the page's hidden inputs, so a later Post sends those hidden fields back along
 * with the fields passed in.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace Fendetra.TeamSystem.Tests
{
    /// <summary>The web application started as the README starts it, on a port of its own.</summary>
    public sealed class WebHost : IDisposable
    {
        public readonly string RunDirectory = Path.Combine(Path.GetTempPath(), "web-" + Path.GetRandomFileName());
        public readonly string BaseUrl;
        public readonly int SharePointPort;
        private readonly Process process;

        public WebHost()
        {
            // Listening on port 0 makes the system pick a free port. The listener is stopped at
            // once so the script can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            // The tests send SharePoint page requests one port above the base URL.
            SharePointPort = port + 1;
            string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Fendetra.TeamSystem.SubscribedEventHandler.WebService/start-web.sh"));
            // setsid makes the script a session leader, so its process id is also its process
            // group id, which Dispose relies on.
            var start = new ProcessStartInfo("setsid", "bash \"" + script + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["RUN_DIR"] = RunDirectory;
            // StandIn sets this variable in the test process, and removing it keeps the child from
            // inheriting it. The web application's state is found through StatePath under
            // RunDirectory.
            start.EnvironmentVariables.Remove("TFS_STANDIN_DIR");
            process = Process.Start(start);
            // Empty handlers with asynchronous reads keep the redirected pipes drained, so a full
            // pipe cannot stall the child.
            process.OutputDataReceived += delegate { };
            process.ErrorDataReceived += delegate { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The loop tries up to 240 times, 500 ms apart, about two minutes. If the page never
            // answers, the constructor still returns without an error.
            for (int i = 0; i < 240; i++)
            {
                try
                {
                    new WebClient().DownloadString(BaseUrl + "SyncAllWorkRemaining.asmx");
                    return;
                }
                catch (WebException)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public string StatePath
        {
            get { return Path.Combine(RunDirectory, "tfs", "localhost.xml"); }
        }

        public void Dispose()
        {
            // kill with a negative id signals the whole process group, including children of the
            // script, and not just the script itself.
            Process.Start("kill", "-- -" + process.Id).WaitForExit();
            process.WaitForExit(10000);
        }
    }

    /// <summary>A browser's part: cookies, and posting a form back with its hidden fields.</summary>
    public sealed class Browser
    {
        private readonly CookieContainer cookies = new CookieContainer();
        private readonly string baseUrl;
        private readonly Dictionary<string, string> hidden = new Dictionary<string, string>();

        public Browser(string baseUrl)
        {
            this.baseUrl = baseUrl;
        }

        /// <summary>
        /// Send sets this for every reply, including error statuses.
        /// </summary>
        public HttpWebResponse LastResponse { get; private set; }

        public string Get(string path)
        {
            return Send((HttpWebRequest)WebRequest.Create(baseUrl + path), null);
        }

        public string Post(string path, params string[] fields)
        {
            var form = new NameValueCollection();
            foreach (var pair in hidden) form[pair.Key] = pair.Value;
            // fields alternate name and value, so an odd count throws. Passed fields overwrite
            // hidden fields of the same name.
            for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
            var body = new StringBuilder();
            // For example, a=1 and b="x y" give the body a=1&b=x+y&.
            foreach (string key in form) body.Append(HttpUtility.UrlEncode(key)).Append('=').Append(HttpUtility.UrlEncode(form[key])).Append('&');
            var request = (HttpWebRequest)WebRequest.Create(baseUrl + path);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            return Send(request, Encoding.UTF8.GetBytes(body.ToString()));
        }

        private string Send(HttpWebRequest request, byte[] body)
        {
            request.CookieContainer = cookies;
            // Redirects are not followed, so a 302 and its Location header stay visible to the
            // caller.
            request.AllowAutoRedirect = false;
            if (body != null)
            {
                using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            try
            {
                LastResponse = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                LastResponse = (HttpWebResponse)e.Response;
            }
            string page;
            using (LastResponse)
            using (var reader = new StreamReader(LastResponse.GetResponseStream()))
            {
                page = reader.ReadToEnd();
            }
            // Hidden fields are replaced on every reply, so Post only sends back those from the
            // latest page.
            hidden.Clear();
            foreach (Match input in Regex.Matches(page, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                Match name = Regex.Match(input.Value, "name=\"([^\"]+)\"");
                Match value = Regex.Match(input.Value, "value=\"([^\"]*)\"");
                // Only double-quoted attributes are matched. A missing value becomes empty, and
                // values are HTML-decoded because the page encodes them.
                if (name.Success) hidden[name.Groups[1].Value] = value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : "";
            }
            return page;
        }
    }
}
