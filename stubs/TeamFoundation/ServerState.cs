// Stand-in for the team server: the state of one server, kept in $TFS_STANDIN_DIR/<host>.xml.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Microsoft.TeamFoundation.Client
{
    /// <summary>
    /// The XML file that holds everything one server holds. It is read again whenever the file has
    /// changed and written back on every change, so every process naming the server shares it.
    /// </summary>
    internal sealed class ServerState
    {
        private readonly string path;
        private XDocument document;
        private DateTime readTime;

        internal ServerState(string serverNameOrUrl)
        {
            Uri uri;
            string host = Uri.TryCreate(serverNameOrUrl, UriKind.Absolute, out uri) && uri.Host.Length > 0 ? uri.Host : serverNameOrUrl;
            string directory = Environment.GetEnvironmentVariable("TFS_STANDIN_DIR") ?? ".";
            path = Path.Combine(directory, host.ToLowerInvariant() + ".xml");
        }

        internal bool Exists
        {
            get { return File.Exists(path); }
        }

        /// <summary>The state's root element, read again when the file has changed.</summary>
        internal XElement Root
        {
            get
            {
                if (!Exists)
                {
                    throw new WebException("Unable to connect to the remote server: no team server state at " + path, WebExceptionStatus.ConnectFailure);
                }
                DateTime written = File.GetLastWriteTimeUtc(path);
                if (document == null || written != readTime)
                {
                    document = XDocument.Load(path);
                    readTime = written;
                }
                return document.Root;
            }
        }

        /// <summary>The child element of the root with this name, made when it is missing.</summary>
        internal XElement Section(string name)
        {
            XElement section = Root.Element(name);
            if (section == null)
            {
                section = new XElement(name);
                Root.Add(section);
            }
            return section;
        }

        /// <summary>Takes the next number from a counter attribute of a section.</summary>
        internal int NextNumber(XElement section)
        {
            int next = (int?)section.Attribute("next") ?? 1;
            int used = section.Elements().Select(e => (int?)e.Attribute("id") ?? 0).DefaultIfEmpty(0).Max();
            next = Math.Max(next, used + 1);
            section.SetAttributeValue("next", next + 1);
            return next;
        }

        /// <summary>When the state was last written: the change date of items that have none of their own.</summary>
        internal DateTime LastWriteTime
        {
            get { return File.GetLastWriteTime(path); }
        }

        /// <summary>Writes the state to a file beside it, then puts that in its place, so readers never see half a file.</summary>
        internal void Save()
        {
            string written = path + "." + Guid.NewGuid().ToString("N");
            document.Save(written);
            File.Replace(written, path, null);
            readTime = File.GetLastWriteTimeUtc(path);
        }
    }
}
