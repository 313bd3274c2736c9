// Stand-in for SharePoint, the host program of the SharePoint pages (Fendetra.TeamSystem.Scrum.Sharepoint): the site of a request, feature receivers
// and the store of custom web templates, with only the members that those pages call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace Microsoft.SharePoint
{
    /// <summary>A site; its server-relative URL is the request path in front of /_layouts.</summary>
    public class SPWeb : IDisposable
    {
        public SPWeb(string serverRelativeUrl)
        {
            ServerRelativeUrl = serverRelativeUrl;
        }

        public string ServerRelativeUrl { get; private set; }

        public void Dispose()
        {
        }
    }

    public class SPFeatureDefinition
    {
        /// <summary>The feature's folder, holding feature.xml and its files.</summary>
        public string RootDirectory { get; set; }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeatureDefinition Definition { get; set; }
    }

    /// <summary>What SharePoint calls as a feature is installed, activated, deactivated and uninstalled.</summary>
    public abstract class SPFeatureReceiver
    {
        public abstract void FeatureInstalled(SPFeatureReceiverProperties properties);

        public abstract void FeatureUninstalling(SPFeatureReceiverProperties properties);

        public abstract void FeatureActivated(SPFeatureReceiverProperties properties);

        public abstract void FeatureDeactivating(SPFeatureReceiverProperties properties);
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public static class SPControl
    {
        /// <summary>The site of the request: the path the client asked for, in front of /_layouts.</summary>
        public static SPWeb GetContextWeb(HttpContext context)
        {
            string path = context.Request.RawUrl.Split('?')[0];
            int layouts = path.IndexOf("/_layouts", StringComparison.OrdinalIgnoreCase);
            string site = layouts < 0 ? path : path.Substring(0, layouts);
            return new SPWeb(site.Length == 0 ? "/" : site);
        }
    }
}

namespace Microsoft.SharePoint.Administration
{
    public class SPWebTemplateCollection
    {
        private readonly List<string> names;

        internal SPWebTemplateCollection(IEnumerable<string> names)
        {
            this.names = names.ToList();
        }

        public bool Contains(string name)
        {
            return names.Contains(name, StringComparer.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The farm's custom web templates, kept as $SHAREPOINT_STANDIN_DIR/&lt;locale&gt;/&lt;name&gt;.stp
    /// with the title in &lt;name&gt;.txt beside it. Templates are added under locale 1033.
    /// </summary>
    public class SPGlobalAdmin
    {
        private const uint Locale = 1033;

        private static string Folder(uint lcid)
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("SHAREPOINT_STANDIN_DIR") ?? ".", lcid.ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public SPWebTemplateCollection ListCustomGlobalWebTemplates(uint lcid)
        {
            return new SPWebTemplateCollection(Directory.GetFiles(Folder(lcid), "*.stp").Select(Path.GetFileNameWithoutExtension));
        }

        public void AddCustomGlobalWebTemplate(string fileName, string name, string description)
        {
            string target = Path.Combine(Folder(Locale), name + ".stp");
            if (File.Exists(target))
            {
                throw new InvalidOperationException("A template named " + name + " exists already.");
            }
            File.Copy(fileName, target);
            File.WriteAllText(Path.Combine(Folder(Locale), name + ".txt"), description);
        }

        public void DeleteCustomGlobalWebTemplate(string name, uint lcid)
        {
            string template = Path.Combine(Folder(lcid), name + ".stp");
            if (!File.Exists(template))
            {
                throw new ArgumentException("No template named " + name + " for locale " + lcid);
            }
            File.Delete(template);
            File.Delete(Path.Combine(Folder(lcid), name + ".txt"));
        }
    }
}
