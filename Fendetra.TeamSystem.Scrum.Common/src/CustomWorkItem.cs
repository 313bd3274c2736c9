using System;
using System.Globalization;
using System.Xml.Serialization;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.Scrum.Common
{
    /// <summary>
    /// Base for typed wrappers around a work item; the constructor rejects any work item whose type
    /// name differs from the expected one. Instances compare by Title.
    /// </summary>
    public abstract class CustomWorkItem : IComparable<CustomWorkItem>
    {
        #region Fields

        private WorkItem workItem;
        private Project project;
        private int id;
        private string title;
        protected bool isDirty;
        private string type;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the underlying work item.
        /// </summary>
        /// <value>The work item.</value>
        [XmlIgnore]
        public WorkItem WorkItem { get { return workItem; } }
        /// <summary>
        /// Gets the URI.
        /// </summary>
        /// <value>The URI.</value>
        public Uri Uri { get { return workItem.Uri; } }
        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>The project.</value>
        [XmlIgnore]
        public Project Project
        {
            get { return project; }
            set { project = value; }
        }
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        /// <remarks>
        /// For XML serialisation only
        /// </remarks>
        public int Id
        {
            get { return id; }
            set 
            {
                // Logs a warning on every set, so each XML deserialisation of an item writes one
                // warning.
                StructureLog.DefaultLog.LogWarning("The setter for this property has been used. " +
                    "It should only use for XML serialisation");
                id = value;
            }
        }
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public virtual string Title
        {
            get { return title; }
            set 
            {
                // Caches the title and also writes it to the work item, which marks the item dirty
                // whenever it is bound.
                title = value;
                SetField(Constants.SystemFieldTitle, value);
            }
        }
        /// <summary>
        /// Returns wether the properties of a custom work item are dirty
        /// </summary>
        /// <value><c>true</c> if this work item is dirty; otherwise, <c>false</c>.</value>
        [CLSCompliant(false)]
        [XmlIgnore]
        public bool IsDirty
        {
            get { return isDirty; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Standard constructor, required for serialization
        /// </summary>
        public CustomWorkItem()
        {
            StructureLog.DefaultLog.LogWarning( "Default constructor called. Only use for XML serialisation");
        }

        /// <summary>
        /// Standard constructor of a wrapper for the given work item type, required for serialization
        /// </summary>
        /// <param name="type">The type.</param>
        protected CustomWorkItem(string type) : this()
        {
            this.type = type;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomWorkItem"/> class.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="workItem">The work item.</param>
        /// <param name="type">The type.</param>
        protected CustomWorkItem(Project project, WorkItem workItem, string type)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            // The check is on the type name, so a same-named type from another project would also
            // pass.
            if (workItem.Type.Name == type)
            {
                this.type = type;
                this.project = project;
                this.workItem = workItem;
                id = workItem.Id;
                title = workItem.Title;
            }
            else
            {
                // GetType() names the concrete class, not CustomWorkItem, in the message.
                throw StructureLog.DefaultLog.LogError(new ArgumentException(string.Format(
                        CultureInfo.InvariantCulture, Constants.ExceptionBadType, GetType().FullName, type)));
            }
            StructureLog.DefaultLog.LogVerboseExit();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <remarks>
        /// Wraps the WorkItem save method.
        /// </remarks>
        public void Save(WorkItemStore workItemStore)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            // Only when there is no bound work item and a store is given is a new work item of
            // this item's type created in its project, with its title.
            if (workItem == null && workItemStore != null)
            {
                WorkItemTypeCollection wit = workItemStore.Projects[project.Name].WorkItemTypes;
                WorkItemType itemWIT = wit[type];
                workItem = new WorkItem(itemWIT);
                workItem.Title = title;
            }

            // Save needs the work item open for editing; Open is called only when it is not open
            // already.
            if (!workItem.IsOpen)
            {
                workItem.Open();
            }
            WorkItem.Save();
            // Reset only after a Save that did not throw, so a failed save leaves the item dirty.
            isDirty = false;
            StructureLog.DefaultLog.LogVerboseExit();
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <remarks>
        /// Wraps the WorkItem save method.
        /// </remarks>
        public void Save()
        {
            Save(project != null ? project.WorkItemStore : null);
        }

        /// <summary>
        /// Sets the specified field on the underlying work item.
        /// </summary>
        /// <param name="fieldName">The field name.</param>
        /// <param name="value">The value.</param>
        public void SetField(string fieldName, object value)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            // If no work item is bound the value is silently dropped and isDirty stays unchanged.
            if (WorkItem != null)
            {
                // Opens the work item for editing before each write; Fields[fieldName] throws for
                // a name the type does not define.
                WorkItem.Open();
                WorkItem.Fields[fieldName].Value = value;
                isDirty = true;
            }
            StructureLog.DefaultLog.LogVerboseExit();
        }
		
        /// <summary>
        /// Gets the specified field on the underlying work item.
        /// </summary>
        /// <param name="fieldName">The field name.</param>
        public object GetField(string fieldName)
        {
            StructureLog.DefaultLog.LogVerboseEnter();
            if (WorkItem != null)
            {
                StructureLog.DefaultLog.LogVerboseExit();
                return WorkItem.Fields[fieldName].Value;
            }
            // Reached only when no work item is bound; the message speaks of a missing field even
            // though the field itself was never looked up.
            throw StructureLog.DefaultLog.LogError(new ArgumentException(string.Format(CultureInfo.InvariantCulture, Constants.ExceptionNoCustomField, fieldName)));
        }
        /// <summary>
        /// Gets the field as string.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        public string GetFieldAsString(string fieldName)
        {
            StructureLog.DefaultLog.LogVerboseEnterExit();
            return (string)GetField(fieldName);
        }
        /// <summary>
        /// Gets the field as int.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        public int GetFieldAsInt(string fieldName)
        {
            StructureLog.DefaultLog.LogVerboseEnterExit();
            // A null field value reads as 0; a value that is not a boxed int throws
            // InvalidCastException.
            return (int?)GetField(fieldName) ?? 0;
        }
        /// <summary>
        /// Gets the field as date time.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        public DateTime? GetFieldAsDateTime(string fieldName)
        {
            StructureLog.DefaultLog.LogVerboseEnterExit();
            // A null field value gives null; any other non-DateTime value throws on the cast.
            return (DateTime?)GetField(fieldName);
        }
		
        #region IComparable<CustomWorkItem> Members

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">Other.</param>
        public int CompareTo(CustomWorkItem other)
        {
            // Throws NullReferenceException when this Title is null or other is null; ordering is
            // by culture-sensitive string comparison.
            return Title.CompareTo(other.Title);
        }

        #endregion
        #endregion
    }
}
