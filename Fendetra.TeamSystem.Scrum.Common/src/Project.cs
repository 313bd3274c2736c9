using System.Xml.Serialization;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// A team project on a server together with its lazily loaded sprint, product backlog and
    /// sprint task collections.
    /// </summary>
    public sealed class Project
    {
        #region Fields
		
        private TeamFoundationServer tfsServer;
        private ICommonStructureService classificationService;
        private WorkItemStore workItemStore;
        private WorkItemTypeCollection workItemTypes;
        private Microsoft.TeamFoundation.WorkItemTracking.Client.Project tfsProject;

        private Server server;
        private string projectName;

        private SprintCollection sprints;
        private ProductBacklogItemCollection productBacklogItems;
        private SprintBacklogItemCollection sprintBacklogItems;

        #endregion
        #region Properties
		
        /// <summary>
        /// Gets or sets the TFS server.
        /// </summary>
        /// <value>The TFS server.</value>
        [XmlIgnore]
        public TeamFoundationServer TfsServer
        {
            get { return tfsServer; }
            set { tfsServer = value; }
        }

        /// <summary>
        /// Gets the classification service.
        /// </summary>
        /// <value>The classification service.</value>
        [XmlIgnore]
        public ICommonStructureService ClassificationService
        {
            get { return classificationService;}
        }

        /// <summary>
        /// Gets the work item store.
        /// </summary>
        /// <value>The work item store.</value>
        [XmlIgnore]
        public WorkItemStore WorkItemStore
        {
            get { return workItemStore; }
        }

        /// <summary>
        /// Gets the work item types.
        /// </summary>
        /// <value>The work item types.</value>
        [XmlIgnore]
        internal WorkItemTypeCollection WorkItemTypes
        {
            get { return workItemTypes; }
        }

        /// <summary>
        /// Gets the TFS project.
        /// </summary>
        /// <value>The TFS project.</value>
        [XmlIgnore]
        public Microsoft.TeamFoundation.WorkItemTracking.Client.Project TfsProject
        {
            get { return tfsProject; }
        }

        /// <summary>
        /// Gets the server.
        /// </summary>
        /// <value>The server.</value>
        [XmlIgnore]
        public Server Server
        {
            get { return server; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return projectName; }
            set
            {
                StructureLog.DefaultLog.LogWarning("The setter for this property has been used. " +
                    "It should only use for XML serialisation");
                projectName = value;
            }
        }

        /// <summary>
        /// Gets or sets the sprints.
        /// </summary>
        /// <value>The sprints.</value>
        public SprintCollection Sprints
        {
            get
            {
                // Collections are built on first read only when the project came from a Server; a
                // deserialised project returns whatever was deserialised, possibly null.
                if (sprints == null && server != null)
                {
                    StructureLog.DefaultLog.LogVerbose("Creating Sprint collection on first access");
                    sprints = new SprintCollection(this);
                }
                return sprints;
            }
            set 
            {
                StructureLog.DefaultLog.LogWarning("The setter for this property has been used. " +
                    "It should only use for XML serialisation");
                sprints = value;
            }
        }

        /// <summary>
        /// Gets or sets the product backlog items.
        /// </summary>
        /// <value>The product backlog items.</value>
        public ProductBacklogItemCollection ProductBacklogItems
        {
            get
            {
                // Building this collection queries the server and wraps every item, so the first
                // read can be slow.
                if (productBacklogItems == null && server != null)
                {
                    StructureLog.DefaultLog.LogVerbose("Creating Sprint collection on first access");
                    productBacklogItems = new ProductBacklogItemCollection(this);
                }
                return productBacklogItems;
            }
            set
            {
                StructureLog.DefaultLog.LogWarning("The setter for this property has been used. " +
                    "It should only use for XML serialisation");
                productBacklogItems = value;
            }
        }

        /// <summary>
        /// Gets or sets the sprint backlog items.
        /// </summary>
        /// <value>The sprint backlog items.</value>
        public SprintBacklogItemCollection SprintBacklogItems
        {
            get
            {
                if (sprintBacklogItems == null && server != null)
                {
                    StructureLog.DefaultLog.LogVerbose("Creating Sprint collection on first access");
                    sprintBacklogItems = new SprintBacklogItemCollection(this);
                }
                return sprintBacklogItems;
            }
            set 
            {
                StructureLog.DefaultLog.LogWarning("The setter for this property has been used. " +
                    "It should only use for XML serialisation");
                sprintBacklogItems = value; 
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Standard constructor, required for serialization
        /// </summary>
        public Project()
        {
            StructureLog.DefaultLog.LogWarning("Default constructor called. Only use for XML serialisation");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Project"/> class.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="tfsProject">The TFS project.</param>
        internal Project(Server server, Microsoft.TeamFoundation.WorkItemTracking.Client.Project tfsProject)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            this.server = server;
            // All server-side services come from the Server; the project must be created through
            // it for these to be non-null.
            tfsServer = server.TfsServer;
            classificationService = server.ClassificationService;
            workItemStore = server.WorkItemStore;
            this.tfsProject = tfsProject;
            projectName = tfsProject.Name;
            // Looks the project up again by name, which throws if no project of that name exists
            // in the store.
            workItemTypes = workItemStore.Projects[projectName].WorkItemTypes;
            StructureLog.DefaultLog.LogVerboseExit();
        }

        #endregion

    }
}
