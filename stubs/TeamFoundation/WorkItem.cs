// Stand-in for the team server's work item tracking client: work items, their fields and
// related links, kept as WorkItems/WorkItem elements of the server's state file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message)
        {
        }
    }

    public class WorkItem
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<int> relatedIds = new List<int>();

        /// <summary>
        /// The definition's DEFAULT and COPY rules are not applied to a new item here, unlike in
        /// the real client. Only the type, project and path fields are preset.
        /// </summary>
        public WorkItem(WorkItemType type)
        {
            Type = type;
            Fields = new FieldCollection(this);
            values["System.WorkItemType"] = type.Name;
            values["System.TeamProject"] = type.Project.Name;
            values["System.IterationPath"] = type.Project.Name;
            values["System.AreaPath"] = type.Project.Name;
            IsOpen = true;
        }

        internal WorkItem(WorkItemType type, XElement element) : this(type)
        {
            Id = (int)element.Attribute("id");
            values["System.Id"] = Id;
            foreach (XElement field in element.Elements("Field"))
            {
                FieldDefinition definition = type.FieldDefinitions.Find((string)field.Attribute("name"));
                if (definition != null)
                {
                    values[definition.ReferenceName] = definition.Convert(field.Value);
                }
            }
            relatedIds.AddRange(element.Elements("Link").Select(l => (int)l.Attribute("to")));
            relatedIds.AddRange(type.Store.State.Section("WorkItems").Elements("WorkItem")
                .Where(w => w.Elements("Link").Any(l => (int)l.Attribute("to") == Id))
                .Select(w => (int)w.Attribute("id"))
                .Where(id => !relatedIds.Contains(id)));
            Links = new LinkCollection(relatedIds.Select(id => (Link)new RelatedLink(id)));
            IsOpen = false;
        }

        public int Id { get; private set; }

        public Uri Uri
        {
            get { return new Uri("vstfs:///WorkItemTracking/WorkItem/" + Id); }
        }

        public WorkItemType Type { get; private set; }

        public WorkItemStore Store
        {
            get { return Type.Store; }
        }

        public FieldCollection Fields { get; private set; }

        public LinkCollection Links { get; private set; } = new LinkCollection(Enumerable.Empty<Link>());

        public bool IsOpen { get; private set; }

        public string Title
        {
            get { return (string)this["System.Title"]; }
            set { this["System.Title"] = value; }
        }

        public string State
        {
            get { return (string)this["System.State"]; }
            set { this["System.State"] = value; }
        }

        public string IterationPath
        {
            get { return (string)this["System.IterationPath"]; }
            set { this["System.IterationPath"] = value; }
        }

        public DateTime ChangedDate
        {
            get { return (DateTime?)this["System.ChangedDate"] ?? Store.State.LastWriteTime; }
        }

        /// <summary>A field's value by display name or reference name.</summary>
        public object this[string name]
        {
            get
            {
                object value;
                values.TryGetValue(Type.FieldDefinitions[name].ReferenceName, out value);
                return value;
            }
            set
            {
                FieldDefinition definition = Type.FieldDefinitions[name];
                values[definition.ReferenceName] = definition.Convert(value);
            }
        }

        public void Open()
        {
            IsOpen = true;
        }

        /// <summary>Checks the REQUIRED fields and the ALLOWEDVALUES (global lists included).</summary>
        public bool IsValid()
        {
            return Validate().Count == 0;
        }

        /// <summary>
        /// Only REQUIRED and ALLOWEDVALUES are checked here. Other field rules and the state
        /// workflow, which the real client also enforces, are not.
        /// </summary>
        internal List<string> Validate()
        {
            var invalid = new List<string>();
            foreach (FieldDefinition definition in Type.FieldDefinitions)
            {
                object value;
                values.TryGetValue(definition.ReferenceName, out value);
                string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                if (string.IsNullOrEmpty(text))
                {
                    if (definition.IsRequired) invalid.Add(definition.Name);
                    continue;
                }
                List<string> allowed = definition.AllowedValues(Store);
                if (allowed != null && !allowed.Contains(text, StringComparer.OrdinalIgnoreCase))
                {
                    invalid.Add(definition.Name);
                }
            }
            return invalid;
        }

        /// <summary>Writes the item to the server; a new item gets its Id here.</summary>
        public void Save()
        {
            List<string> invalid = Validate();
            if (invalid.Count > 0)
            {
                throw new ValidationException("The work item is not valid: " + string.Join(", ", invalid.ToArray()));
            }
            var state = Store.State;
            XElement workItems = state.Section("WorkItems");
            XElement element = Id == 0 ? null : Store.FindWorkItemElement(Id);
            if (element == null)
            {
                Id = state.NextNumber(workItems);
                element = new XElement("WorkItem", new XAttribute("id", Id), new XAttribute("type", Type.Name), new XAttribute("project", Type.Project.Name));
                workItems.Add(element);
            }
            values["System.Id"] = Id;
            values["System.ChangedDate"] = DateTime.Now;
            element.Elements("Field").Remove();
            foreach (var pair in values.Where(v => v.Value != null && v.Key != "System.Id" && v.Key != "System.WorkItemType" && v.Key != "System.TeamProject"))
            {
                string text = pair.Value is DateTime ? ((DateTime)pair.Value).ToString("o") : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                element.Add(new XElement("Field", new XAttribute("name", pair.Key), text));
            }
            foreach (RelatedLink link in Links.OfType<RelatedLink>().Where(l => !relatedIds.Contains(l.RelatedWorkItemId)))
            {
                element.Add(new XElement("Link", new XAttribute("to", link.RelatedWorkItemId)));
                relatedIds.Add(link.RelatedWorkItemId);
            }
            state.Save();
        }
    }

    public class Field
    {
        private readonly WorkItem workItem;
        private readonly FieldDefinition definition;

        internal Field(WorkItem workItem, FieldDefinition definition)
        {
            this.workItem = workItem;
            this.definition = definition;
        }

        public string Name
        {
            get { return definition.Name; }
        }

        public string ReferenceName
        {
            get { return definition.ReferenceName; }
        }

        public object Value
        {
            get { return workItem[ReferenceName]; }
            set { workItem[ReferenceName] = value; }
        }
    }

    public class FieldCollection : IEnumerable<Field>
    {
        private readonly WorkItem workItem;

        internal FieldCollection(WorkItem workItem)
        {
            this.workItem = workItem;
        }

        /// <summary>A field by display name or reference name; a name the type lacks throws.</summary>
        public Field this[string name]
        {
            get { return new Field(workItem, workItem.Type.FieldDefinitions[name]); }
        }

        public bool Contains(string name)
        {
            return workItem.Type.FieldDefinitions.Contains(name);
        }

        public IEnumerator<Field> GetEnumerator()
        {
            return workItem.Type.FieldDefinitions.Select(d => new Field(workItem, d)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class Link
    {
    }

    public class RelatedLink : Link
    {
        public RelatedLink(int relatedWorkItemId)
        {
            RelatedWorkItemId = relatedWorkItemId;
        }

        public int RelatedWorkItemId { get; private set; }
    }

    public class LinkCollection : IEnumerable<Link>
    {
        private readonly List<Link> links;

        internal LinkCollection(IEnumerable<Link> links)
        {
            this.links = links.ToList();
        }

        public int Count
        {
            get { return links.Count; }
        }

        public void Add(Link link)
        {
            links.Add(link);
        }

        public IEnumerator<Link> GetEnumerator()
        {
            return links.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class WorkItemCollection : IEnumerable<WorkItem>
    {
        private readonly List<WorkItem> items;

        internal WorkItemCollection(List<WorkItem> items)
        {
            this.items = items;
        }

        public IEnumerator<WorkItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
