// Stand-in for the team server's client: connection, authentication and services.
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.Client
{
    /// <summary>
    /// Server objects here read a state file named after the host instead of calling a server, and
    /// hand out one cached service object per requested interface, each working on that file.
    /// </summary>
    public interface ICredentialsProvider
    {
    }

    /// <summary>Asks the user for credentials when the server refuses the current ones; the stand-in never refuses them.</summary>
    public class UICredentialsProvider : ICredentialsProvider
    {
    }

    public class TeamFoundationServer
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        private bool hasAuthenticated;

        internal ServerState State { get; private set; }

        public TeamFoundationServer(string name)
            : this(name, CredentialCache.DefaultCredentials)
        {
        }

        public TeamFoundationServer(string name, ICredentials credentials)
        {
            Name = name;
            Credentials = credentials;
            State = new ServerState(name);
            Uri uri;
            Uri = Uri.TryCreate(name, UriKind.Absolute, out uri) && uri.Host.Length > 0 ? uri : new Uri("http://" + name + ":8080/");
        }

        /// <summary>
        /// The provider is ignored and the process's default credentials are used, whereas the real
        /// client can turn to a provider to ask the user for other credentials.
        /// </summary>
        public TeamFoundationServer(string name, ICredentialsProvider credentialsProvider)
            : this(name, CredentialCache.DefaultCredentials)
        {
        }

        public string Name { get; private set; }

        public Uri Uri { get; private set; }

        public ICredentials Credentials { get; private set; }

        public bool HasAuthenticated
        {
            get { return hasAuthenticated; }
        }

        /// <summary>The account the server knows the caller as: the credentials' user, else the process's user.</summary>
        public string AuthenticatedUserName
        {
            get
            {
                NetworkCredential credential = Credentials as NetworkCredential;
                if (credential != null && !string.IsNullOrEmpty(credential.UserName))
                {
                    return string.IsNullOrEmpty(credential.Domain) ? credential.UserName : credential.Domain + "\\" + credential.UserName;
                }
                return Environment.UserDomainName + "\\" + Environment.UserName;
            }
        }

        /// <summary>Reaches the server; fails as an unreachable server does when it has no state.</summary>
        public void EnsureAuthenticated()
        {
            var root = State.Root;
            hasAuthenticated = true;
        }

        public object GetService(Type serviceType)
        {
            object service;
            if (!services.TryGetValue(serviceType, out service))
            {
                if (serviceType == typeof(WorkItemStore)) service = new WorkItemStore(this);
                else if (serviceType == typeof(ICommonStructureService)) service = new CommonStructureService(this);
                else if (serviceType == typeof(IGroupSecurityService) || serviceType == typeof(IAuthorizationService)) service = new SecurityService(this);
                else if (serviceType == typeof(IEventService)) service = new EventService(this);
                else if (serviceType == typeof(IProcessTemplates)) service = new ProcessTemplates(this);
                else return null;
                services[serviceType] = service;
            }
            return service;
        }
    }

    public static class TeamFoundationServerFactory
    {
        private static readonly Dictionary<string, TeamFoundationServer> servers = new Dictionary<string, TeamFoundationServer>(StringComparer.OrdinalIgnoreCase);

        /// <summary>One server object per name in a process, with the process's own credentials.</summary>
        public static TeamFoundationServer GetServer(string name)
        {
            lock (servers)
            {
                TeamFoundationServer server;
                if (!servers.TryGetValue(name, out server))
                {
                    server = new TeamFoundationServer(name);
                    servers[name] = server;
                }
                return server;
            }
        }
    }
}
