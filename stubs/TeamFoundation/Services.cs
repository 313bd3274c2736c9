// Stand-in for the team server's services: classification, security, eventing, process templates
// and registration, each working on the server's state file.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.TeamFoundation.Client;

namespace Microsoft.TeamFoundation.Server
{
    /// <summary>
    /// Each service reads and writes sections of the host's state file through ServerState and
    /// saves after every change, where the real services call the team server's web services. The
    /// types carry only the members the callers use, so NodeInfo holds just a Uri and Identity just
    /// a Sid.
    /// </summary>
    public class NodeInfo
    {
        public string Uri { get; internal set; }
    }

    public interface ICommonStructureService
    {
        NodeInfo GetNodeFromPath(string nodePath);
        string CreateNode(string nodeName, string parentNodeUri);
    }

    public enum SearchFactor
    {
        Sid,
        AccountName,
    }

    public class Identity
    {
        public string Sid { get; internal set; }
    }

    public interface IGroupSecurityService
    {
        Identity ReadIdentityFromSource(SearchFactor factor, string factorValue);
    }

    public interface IAuthorizationService
    {
        bool[] IsPermitted(string objectId, string actionId, string[] sids);
    }

    public enum DeliveryType
    {
        EmailHtml,
        EmailPlaintext,
        Soap,
    }

    public enum DeliverySchedule
    {
        Immediate,
        Daily,
        Weekly,
    }

    public class DeliveryPreference
    {
        public DeliveryType Type { get; set; }
        public DeliverySchedule Schedule { get; set; }
        public string Address { get; set; }
    }

    public interface IEventService
    {
        int SubscribeEvent(string userId, string eventType, string filterExpression, DeliveryPreference preferences);
        void UnsubscribeEvent(int subscriptionId);
    }

    public interface IProcessTemplates
    {
        void AddUpdateTemplate(string name, string description, string metadata, string state, string zipFileName);
        int GetTemplateIndex(string name);
        void DeleteTemplate(int templateId);
    }

    public static class RegistrationUtilities
    {
        /// <summary>The URL registered on the server for a tool's service (Services/Service[@tool][@name]).</summary>
        public static string GetServiceUrlForTool(TeamFoundationServer server, string toolId, string serviceName)
        {
            return server.State.Section("Services").Elements("Service")
                .Where(s => (string)s.Attribute("tool") == toolId && (string)s.Attribute("name") == serviceName)
                .Select(s => (string)s.Attribute("url")).FirstOrDefault();
        }
    }

    /// <summary>Classification nodes: Nodes/Node with path (\Project\Iteration\...) and uri.</summary>
    internal sealed class CommonStructureService : ICommonStructureService
    {
        private readonly TeamFoundationServer server;

        internal CommonStructureService(TeamFoundationServer server)
        {
            this.server = server;
        }

        private static string Normalise(string path)
        {
            return "\\" + path.Trim('\\');
        }

        public NodeInfo GetNodeFromPath(string nodePath)
        {
            XElement node = server.State.Section("Nodes").Elements("Node")
                .FirstOrDefault(n => string.Equals((string)n.Attribute("path"), Normalise(nodePath), StringComparison.OrdinalIgnoreCase));
            if (node == null)
            {
                throw new ArgumentException("The classification node does not exist: " + nodePath);
            }
            return new NodeInfo { Uri = (string)node.Attribute("uri") };
        }

        public string CreateNode(string nodeName, string parentNodeUri)
        {
            ServerState state = server.State;
            XElement nodes = state.Section("Nodes");
            XElement parent = nodes.Elements("Node").FirstOrDefault(n => (string)n.Attribute("uri") == parentNodeUri);
            if (parent == null)
            {
                throw new ArgumentException("The parent classification node does not exist: " + parentNodeUri);
            }
            string path = (string)parent.Attribute("path") + "\\" + nodeName;
            if (nodes.Elements("Node").Any(n => string.Equals((string)n.Attribute("path"), path, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException("The classification node already exists: " + path);
            }
            string uri = "vstfs:///Classification/Node/" + Guid.NewGuid();
            nodes.Add(new XElement("Node", new XAttribute("path", path), new XAttribute("uri", uri)));
            state.Save();
            return uri;
        }
    }

    /// <summary>Identities/Identity (account, sid, displayName) with Permission (token, action) children.</summary>
    internal sealed class SecurityService : IGroupSecurityService, IAuthorizationService
    {
        private readonly TeamFoundationServer server;

        internal SecurityService(TeamFoundationServer server)
        {
            this.server = server;
        }

        public Identity ReadIdentityFromSource(SearchFactor factor, string factorValue)
        {
            string attribute = factor == SearchFactor.Sid ? "sid" : "account";
            XElement identity = server.State.Section("Identities").Elements("Identity")
                .FirstOrDefault(i => string.Equals((string)i.Attribute(attribute), factorValue, StringComparison.OrdinalIgnoreCase));
            if (identity == null)
            {
                return null;
            }
            return new Identity { Sid = (string)identity.Attribute("sid") };
        }

        public bool[] IsPermitted(string objectId, string actionId, string[] sids)
        {
            XElement identities = server.State.Section("Identities");
            // Only Permission elements listed directly under an identity with that sid count, with
            // the token compared without case and the action exactly. No group membership or
            // inherited permission is consulted, unlike the real authorization service, which
            // resolves both.
            return sids.Select(sid => identities.Elements("Identity")
                .Where(i => (string)i.Attribute("sid") == sid)
                .Elements("Permission")
                .Any(p => string.Equals((string)p.Attribute("token"), objectId, StringComparison.OrdinalIgnoreCase) && (string)p.Attribute("action") == actionId))
                .ToArray();
        }
    }

    /// <summary>Subscriptions/Subscription (id, user, eventType, type, schedule, address; the filter as text).</summary>
    internal sealed class EventService : IEventService
    {
        private readonly TeamFoundationServer server;

        internal EventService(TeamFoundationServer server)
        {
            this.server = server;
        }

        public int SubscribeEvent(string userId, string eventType, string filterExpression, DeliveryPreference preferences)
        {
            ServerState state = server.State;
            XElement subscriptions = state.Section("Subscriptions");
            int id = state.NextNumber(subscriptions);
            subscriptions.Add(new XElement("Subscription",
                new XAttribute("id", id),
                new XAttribute("user", userId ?? ""),
                new XAttribute("eventType", eventType),
                new XAttribute("type", preferences.Type),
                new XAttribute("schedule", preferences.Schedule),
                new XAttribute("address", preferences.Address ?? ""),
                filterExpression ?? ""));
            state.Save();
            return id;
        }

        public void UnsubscribeEvent(int subscriptionId)
        {
            ServerState state = server.State;
            XElement subscription = state.Section("Subscriptions").Elements("Subscription").FirstOrDefault(s => (int)s.Attribute("id") == subscriptionId);
            if (subscription == null)
            {
                throw new ArgumentException("No subscription with id " + subscriptionId);
            }
            subscription.Remove();
            state.Save();
        }
    }

    /// <summary>ProcessTemplates/Template (id, name, description, state, zip) holding Metadata (its XML as text) and Zip (the file in base64).</summary>
    internal sealed class ProcessTemplates : IProcessTemplates
    {
        private readonly TeamFoundationServer server;

        internal ProcessTemplates(TeamFoundationServer server)
        {
            this.server = server;
        }

        public void AddUpdateTemplate(string name, string description, string metadata, string state, string zipFileName)
        {
            ServerState serverState = server.State;
            XElement templates = serverState.Section("ProcessTemplates");
            XElement template = templates.Elements("Template").FirstOrDefault(t => string.Equals((string)t.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
            if (template == null)
            {
                template = new XElement("Template", new XAttribute("id", serverState.NextNumber(templates)));
                templates.Add(template);
            }
            template.SetAttributeValue("name", name);
            template.SetAttributeValue("description", description);
            template.SetAttributeValue("state", state);
            template.SetAttributeValue("zip", System.IO.Path.GetFileName(zipFileName));
            template.ReplaceNodes(
                new XElement("Metadata", metadata),
                new XElement("Zip", Convert.ToBase64String(System.IO.File.ReadAllBytes(zipFileName))));
            serverState.Save();
        }

        public int GetTemplateIndex(string name)
        {
            XElement template = server.State.Section("ProcessTemplates").Elements("Template")
                .FirstOrDefault(t => string.Equals((string)t.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
            return template == null ? -1 : (int)template.Attribute("id");
        }

        public void DeleteTemplate(int templateId)
        {
            ServerState state = server.State;
            XElement template = state.Section("ProcessTemplates").Elements("Template").FirstOrDefault(t => (int)t.Attribute("id") == templateId);
            if (template == null)
            {
                throw new ArgumentException("No process template with id " + templateId);
            }
            template.Remove();
            state.Save();
        }
    }
}
