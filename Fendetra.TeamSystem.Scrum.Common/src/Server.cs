using System;

using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// Holds one connection to a team server with its classification service, work item store and
    /// the Scrum projects found there.
    /// </summary>
    public sealed class Server
    {
        private TeamFoundationServer tfsServer;
        private ICommonStructureService classificationService;
        private WorkItemStore workItemStore;
        private ProjectCollection projects;
        private String name;

        /// <summary>
        /// Gets the tfs server.
        /// </summary>
        /// <value>The tfs server.</value>
        [System.Xml.Serialization.XmlIgnore]
        public TeamFoundationServer TfsServer
        {
            get { return tfsServer; }
        }
        
        /// <summary>
        /// Gets the classification service.
        /// </summary>
        /// <value>The classification service.</value>
        [System.Xml.Serialization.XmlIgnore]
        public ICommonStructureService ClassificationService
        {
            get { return classificationService; }
        }
        
        /// <summary>
        /// Gets the work item store.
        /// </summary>
        /// <value>The work item store.</value>
        [System.Xml.Serialization.XmlIgnore]
        public WorkItemStore WorkItemStore
        {
            get { return workItemStore; }
        }
        
        /// <summary>
        /// Gets the projects.
        /// </summary>
        /// <value>The projects.</value>
        public ProjectCollection Projects
        {
            get { return projects; }
        }
        
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Server"/> class.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        public Server(string serverName)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            try
            {
                // The connection must be made before the projects are loaded, because
                // ProjectCollection reads the work item store from this instance.
                this.MakeTfsConnection(serverName);
                // set the path property
                this.name = serverName;
                // load the projects
                this.projects = new ProjectCollection(this);
            }
            catch (Exception e)
            {
                // Any failure is logged and passed on, so no Server without its projects and
                // services reaches the caller.
                StructureLog.DefaultLog.ForceError("Error in Server constructor", "Message = " + e.Message + ", Stack Trace = " + e.StackTrace);
                throw;
            }
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// Connects and fetches the services in order; the store comes from the connected server,
        /// so a failed connection stops everything after it.
        /// </summary>
        void MakeTfsConnection(string serverName)
        {
            StructureLog.DefaultLog.LogError("MakeTfsConnection", "point 1");
            StructureLog.DefaultLog.LogVerboseEnter();
            try
            {
                StructureLog.DefaultLog.LogError("MakeTfsConnection", "point 2");
                // make the connection to the server
                StructureLog.DefaultLog.LogVerbose("Connecting to server...");
                this.tfsServer = Microsoft.TeamFoundation.Client.TeamFoundationServerFactory.GetServer(serverName);
                StructureLog.DefaultLog.LogError("MakeTfsConnection", "point 3");
                StructureLog.DefaultLog.LogVerbose("Server connected - ", this.tfsServer.Name);
                // display if the server has been authenticated
                StructureLog.DefaultLog.LogVerbose(
                    "Authenticated to server - (",
                    this.tfsServer.HasAuthenticated.ToString(),
                    ") ",
                    this.tfsServer.AuthenticatedUserName);
                // create a classification service
                StructureLog.DefaultLog.LogVerbose("Creating Classification service...");
                this.classificationService = (ICommonStructureService)this.tfsServer.GetService(typeof(ICommonStructureService));
                StructureLog.DefaultLog.LogError("MakeTfsConnection", "point 4");
                StructureLog.DefaultLog.LogVerbose("Classification service created");
                // create initial work items store
                StructureLog.DefaultLog.LogVerbose("Creating Work Item Store...");
                this.workItemStore = (WorkItemStore)this.tfsServer.GetService(typeof(WorkItemStore));
                StructureLog.DefaultLog.LogError("MakeTfsConnection", "point 5");
                StructureLog.DefaultLog.LogVerbose("Work Item Store created");
                StructureLog.DefaultLog.LogVerboseExit();
            }
            catch (Exception e)
            {
                StructureLog.DefaultLog.LogError("MakeTfsConnection", "point 6, Exception");
                StructureLog.DefaultLog.LogError("Server.MakeTfsConnection", e.Message);
                // Rethrows with the original stack so the Server constructor can log the failure.
                throw;
            }
            StructureLog.DefaultLog.LogError("MakeTfsConnection", "point 7");
        }
    }
}
