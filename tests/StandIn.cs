using System;
using System.IO;
using System.Xml.Linq;

namespace Fendetra.TeamSystem.Tests
{
    /// <summary>Seeds team server stand-in state for a test: a copy of the sample state under a host name of its own.</summary>
    static class StandIn
    {
        public static readonly string Directory = Path.Combine(Path.GetTempPath(), "tfs-standin-" + Path.GetRandomFileName());

        static StandIn()
        {
            System.IO.Directory.CreateDirectory(Directory);
            Environment.SetEnvironmentVariable("TFS_STANDIN_DIR", Directory);
        }

        /// <summary>Copies the sample state as host's state and returns the server's URL.</summary>
        public static string NewServer(string host)
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "localhost.xml"), StatePath(host), true);
            return "http://" + host + ":8080";
        }

        public static string StatePath(string host)
        {
            return Path.Combine(Directory, host.ToLowerInvariant() + ".xml");
        }

        public static XElement State(string host)
        {
            return XDocument.Load(StatePath(host)).Root;
        }

        public static string Field(string host, int workItemId, string field)
        {
            foreach (XElement item in State(host).Element("WorkItems").Elements("WorkItem"))
            {
                if ((int)item.Attribute("id") != workItemId) continue;
                foreach (XElement value in item.Elements("Field"))
                {
                    if ((string)value.Attribute("name") == field) return value.Value;
                }
            }
            return null;
        }
    }
}
