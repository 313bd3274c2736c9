// Stand-in for the team server's work item tracking client: the store, its projects and their
// work item types, read from and written to the server's state file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.TeamFoundation.Client;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    public class WorkItemStore
    {
        internal const string WitdNamespace = "http://schemas.microsoft.com/VisualStudio/2005/workitemtracking/typedef";
        internal const string GlobalListsNamespace = "http://schemas.microsoft.com/VisualStudio/2005/workitemtracking/globallists";

        internal WorkItemStore(TeamFoundationServer server)
        {
            TeamFoundationServer = server;
            var root = State.Root;
        }

        public TeamFoundationServer TeamFoundationServer { get; private set; }

        internal ServerState State
        {
            get { return TeamFoundationServer.State; }
        }

        public ProjectCollection Projects
        {
            get { return new ProjectCollection(this, State.Section("Projects").Elements("Project").Select(p => new Project(this, p)).ToList()); }
        }

        internal XElement FindWorkItemElement(int id)
        {
            return State.Section("WorkItems").Elements("WorkItem").FirstOrDefault(w => (int)w.Attribute("id") == id);
        }

        internal WorkItem Load(XElement element)
        {
            Project project = Projects[(string)element.Attribute("project")];
            return new WorkItem(project.WorkItemTypes[(string)element.Attribute("type")], element);
        }

        public WorkItem GetWorkItem(int id)
        {
            XElement element = FindWorkItemElement(id);
            // The real store throws DeniedOrNotExistException for a missing item, while this stub
            // throws ArgumentException.
            if (element == null)
            {
                throw new ArgumentException(string.Format("Work item {0} does not exist, or you do not have permission to access it.", id));
            }
            return Load(element);
        }

        public WorkItem GetWorkItem(Uri uri)
        {
            return GetWorkItem(int.Parse(uri.Segments.Last()));
        }

        public WorkItemCollection Query(string wiql)
        {
            return Query(wiql, null);
        }

        /// <summary>Evaluates the WIQL over every work item; @names are taken from the context.</summary>
        public WorkItemCollection Query(string wiql, IDictionary context)
        {
            var query = new WiqlQuery(wiql, context);
            var items = State.Section("WorkItems").Elements("WorkItem").ToList()
                .Select(Load)
                .Where(query.Matches)
                .ToList();
            return new WorkItemCollection(items);
        }

        public XmlDocument ExportGlobalLists()
        {
            XElement lists = State.Root.Element(XName.Get("GLOBALLISTS", GlobalListsNamespace))
                ?? new XElement(XName.Get("GLOBALLISTS", GlobalListsNamespace), new XAttribute(XNamespace.Xmlns + "gl", GlobalListsNamespace));
            var document = new XmlDocument();
            document.LoadXml(lists.ToString());
            return document;
        }

        /// <summary>Adds the given global lists, replacing those of the same name.</summary>
        public void ImportGlobalLists(XmlElement globalLists)
        {
            XElement imported = XElement.Parse(globalLists.OuterXml);
            XName name = XName.Get("GLOBALLISTS", GlobalListsNamespace);
            XElement lists = State.Root.Element(name);
            if (lists == null)
            {
                lists = new XElement(name, new XAttribute(XNamespace.Xmlns + "gl", GlobalListsNamespace));
                State.Root.Add(lists);
            }
            foreach (XElement list in imported.Elements("GLOBALLIST"))
            {
                lists.Elements("GLOBALLIST").Where(l => (string)l.Attribute("name") == (string)list.Attribute("name")).Remove();
                lists.Add(new XElement(list));
            }
            State.Save();
        }

        internal IEnumerable<string> GlobalListItems(string listName)
        {
            XElement lists = State.Root.Element(XName.Get("GLOBALLISTS", GlobalListsNamespace));
            if (lists == null)
            {
                return Enumerable.Empty<string>();
            }
            return lists.Elements("GLOBALLIST").Where(l => (string)l.Attribute("name") == listName)
                .Elements("LISTITEM").Select(i => (string)i.Attribute("value"));
        }
    }

    public class Project
    {
        private readonly XElement element;

        internal Project(WorkItemStore store, XElement element)
        {
            Store = store;
            this.element = element;
        }

        public WorkItemStore Store { get; private set; }

        public string Name
        {
            get { return (string)element.Attribute("name"); }
        }

        public Uri Uri
        {
            get { return new Uri((string)element.Attribute("uri")); }
        }

        public WorkItemTypeCollection WorkItemTypes
        {
            get { return new WorkItemTypeCollection(this, element); }
        }
    }

    public class ProjectCollection : IEnumerable<Project>
    {
        private readonly WorkItemStore store;
        private readonly List<Project> projects;

        internal ProjectCollection(WorkItemStore store, List<Project> projects)
        {
            this.store = store;
            this.projects = projects;
        }

        public Project this[string projectName]
        {
            get
            {
                Project project = projects.FirstOrDefault(p => string.Equals(p.Name, projectName, StringComparison.OrdinalIgnoreCase));
                if (project == null)
                {
                    throw new ArgumentException("The project does not exist: " + projectName);
                }
                return project;
            }
        }

        public IEnumerator<Project> GetEnumerator()
        {
            return projects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class WorkItemTypeCollection : IEnumerable<WorkItemType>
    {
        private static readonly XName Witd = XName.Get("WITD", WorkItemStore.WitdNamespace);
        private readonly Project project;
        private readonly XElement projectElement;

        internal WorkItemTypeCollection(Project project, XElement projectElement)
        {
            this.project = project;
            this.projectElement = projectElement;
        }

        private List<WorkItemType> Types
        {
            get { return projectElement.Elements(Witd).Select(w => new WorkItemType(project, w)).ToList(); }
        }

        public int Count
        {
            get { return Types.Count; }
        }

        public WorkItemType this[int index]
        {
            get { return Types[index]; }
        }

        public WorkItemType this[string typeName]
        {
            get
            {
                WorkItemType type = Types.FirstOrDefault(t => string.Equals(t.Name, typeName, StringComparison.OrdinalIgnoreCase));
                if (type == null)
                {
                    throw new ArgumentException("The work item type does not exist: " + typeName);
                }
                return type;
            }
        }

        public void Import(string definition)
        {
            ImportDefinition(XElement.Parse(definition));
        }

        public void Import(XmlElement definition)
        {
            ImportDefinition(XElement.Parse(definition.OuterXml));
        }

        /// <summary>Creates the type of the WITD, or replaces the type of the same name.</summary>
        private void ImportDefinition(XElement witd)
        {
            XElement workItemType = witd.Name.LocalName == "WORKITEMTYPE" ? witd : witd.Element("WORKITEMTYPE");
            if (workItemType == null || workItemType.Attribute("name") == null)
            {
                throw new XmlException("The work item type definition has no WORKITEMTYPE element with a name.");
            }
            string typeName = (string)workItemType.Attribute("name");
            projectElement.Elements(Witd).Where(w => string.Equals((string)w.Element("WORKITEMTYPE").Attribute("name"), typeName, StringComparison.OrdinalIgnoreCase)).Remove();
            projectElement.Add(new XElement(Witd,
                new XAttribute(XNamespace.Xmlns + "witd", WorkItemStore.WitdNamespace),
                new XAttribute("application", "Work item type editor"),
                new XAttribute("version", "1.0"),
                new XElement(workItemType)));
            project.Store.State.Save();
        }

        public IEnumerator<WorkItemType> GetEnumerator()
        {
            return Types.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class WorkItemType
    {
        private static readonly string[][] CoreFields =
        {
            new[] { "ID", "System.Id", "Integer" },
            new[] { "Title", "System.Title", "String" },
            new[] { "State", "System.State", "String" },
            new[] { "Assigned To", "System.AssignedTo", "String" },
            new[] { "Work Item Type", "System.WorkItemType", "String" },
            new[] { "Team Project", "System.TeamProject", "String" },
            new[] { "Iteration Path", "System.IterationPath", "TreePath" },
            new[] { "Area Path", "System.AreaPath", "TreePath" },
            new[] { "Description", "System.Description", "HTML" },
            new[] { "Changed Date", "System.ChangedDate", "DateTime" },
        };

        private readonly XElement witd;

        internal WorkItemType(Project project, XElement witd)
        {
            Project = project;
            this.witd = witd;
            XElement fields = witd.Element("WORKITEMTYPE").Element("FIELDS");
            var definitions = (fields == null ? Enumerable.Empty<XElement>() : fields.Elements("FIELD"))
                .Select(f => new FieldDefinition((string)f.Attribute("name"), (string)f.Attribute("refname"), (string)f.Attribute("type"), f))
                .ToList();
            foreach (string[] core in CoreFields.Reverse())
            {
                if (!definitions.Any(d => d.ReferenceName == core[1]))
                {
                    definitions.Insert(0, new FieldDefinition(core[0], core[1], core[2], null));
                }
            }
            FieldDefinitions = new FieldDefinitionCollection(definitions);
        }

        public string Name
        {
            get { return (string)witd.Element("WORKITEMTYPE").Attribute("name"); }
        }

        public Project Project { get; private set; }

        public WorkItemStore Store
        {
            get { return Project.Store; }
        }

        public FieldDefinitionCollection FieldDefinitions { get; private set; }

        /// <summary>The type's definition (WITD) as a document.</summary>
        public XmlDocument Export(bool includeGlobalListsFlag)
        {
            var document = new XmlDocument();
            document.LoadXml(witd.ToString());
            return document;
        }
    }

    /// <summary>
    /// Only some of the real FieldType values are present. A FIELD whose type is another one, such
    /// as History or Boolean, makes Enum.Parse throw when its WorkItemType is built.
    /// </summary>
    public enum FieldType
    {
        String,
        Integer,
        Double,
        DateTime,
        PlainText,
        Html,
        TreePath,
    }

    public class FieldDefinition
    {
        private readonly XElement definition;

        internal FieldDefinition(string name, string referenceName, string type, XElement definition)
        {
            Name = name;
            ReferenceName = referenceName;
            FieldType = (FieldType)Enum.Parse(typeof(FieldType), type ?? "String", true);
            this.definition = definition;
        }

        public string Name { get; private set; }

        public string ReferenceName { get; private set; }

        public FieldType FieldType { get; private set; }

        internal bool IsRequired
        {
            get { return definition != null && definition.Element("REQUIRED") != null; }
        }

        /// <summary>The allowed values (list items and the items of referenced global lists), or null for any value.</summary>
        internal List<string> AllowedValues(WorkItemStore store)
        {
            XElement allowed = definition == null ? null : definition.Element("ALLOWEDVALUES");
            if (allowed == null)
            {
                return null;
            }
            return allowed.Elements("LISTITEM").Select(i => (string)i.Attribute("value"))
                .Concat(allowed.Elements("GLOBALLIST").SelectMany(g => store.GlobalListItems((string)g.Attribute("name"))))
                .ToList();
        }

        /// <summary>Converts a value to the field's type.</summary>
        internal object Convert(object value)
        {
            if (value == null || (value is string && ((string)value).Length == 0 && FieldType != FieldType.String && FieldType != FieldType.PlainText && FieldType != FieldType.Html && FieldType != FieldType.TreePath))
            {
                return null;
            }
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            switch (FieldType)
            {
                case FieldType.Integer:
                    return System.Convert.ToInt32(value, culture);
                case FieldType.Double:
                    return System.Convert.ToDouble(value, culture);
                case FieldType.DateTime:
                    return value is DateTime ? value : DateTime.Parse(System.Convert.ToString(value, culture), culture, System.Globalization.DateTimeStyles.RoundtripKind);
                default:
                    return System.Convert.ToString(value, culture);
            }
        }
    }

    public class FieldDefinitionCollection : IEnumerable<FieldDefinition>
    {
        private readonly List<FieldDefinition> definitions;

        internal FieldDefinitionCollection(List<FieldDefinition> definitions)
        {
            this.definitions = definitions;
        }

        /// <summary>Finds a field by display name or reference name; null when the type has none.</summary>
        internal FieldDefinition Find(string name)
        {
            return definitions.FirstOrDefault(d => string.Equals(d.ReferenceName, name, StringComparison.OrdinalIgnoreCase))
                ?? definitions.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public FieldDefinition this[string name]
        {
            get
            {
                FieldDefinition definition = Find(name);
                if (definition == null)
                {
                    // The real collection throws FieldDefinitionNotExistException for an unknown
                    // field, while this stub throws ArgumentException.
                    throw new ArgumentException("The field does not exist: " + name);
                }
                return definition;
            }
        }

        public bool Contains(string name)
        {
            return Find(name) != null;
        }

        public IEnumerator<FieldDefinition> GetEnumerator()
        {
            return definitions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
