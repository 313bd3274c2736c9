/*
 * Builds the inputs the event handler tests share. TestEvent wraps a source object and a server
 * URL in the shape of an ITSEvent. Events builds work item change messages and turns them into
 * XML. TeamServer edits work items through the work item store and polls for results that arrive
 * later. SettingScope swaps a plug-in's StringCollection setting and puts the old value back when
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.Tests
{
    /// <summary>An event as the queue hands it to the processors.</summary>
    sealed class TestEvent : ITSEvent
    {
        /// <summary>
        /// The source is stored as given; EventSourceType calls GetType on it, so reading that
        /// property throws when the source is null.
        /// </summary>
        public TestEvent(object source, string url)
        {
            EventSource = source;
            ServerIdentity = new TFSIdentity { Url = url };
        }

        public event EventHandler<TSEventArgs> StateChanged;
        public TFSIdentity ServerIdentity { get; private set; }
        public object EventSource { get; private set; }
        public Type EventSourceType { get { return EventSource.GetType(); } }
        public TFSEventState State { get; set; }
    }

    static class Events
    {
        /// <summary>The event the team server sends when a work item changed.</summary>
        public static WorkItemChangedEvent Changed(int id, string type, string stateFrom, string stateTo, IntegerField[] integers, StringField[] strings)
        {
            // The core fields carry the item's ID and type, plus the state going from stateFrom to
            // stateTo. ChangedFields lists only the arrays passed in, and ToList throws on null,
            // so callers pass empty arrays instead.
            return new WorkItemChangedEvent
            {
                PortfolioProject = "Scrum",
                ChangeType = ChangeTypes.Change,
                CoreFields = new CoreFieldsType
                {
                    IntegerFields = new List<IntegerField> { new IntegerField { Name = "ID", ReferenceName = "System.Id", OldValue = id, NewValue = id } },
                    StringFields = new List<StringField>
                    {
                        new StringField { Name = "Work Item Type", ReferenceName = "System.WorkItemType", OldValue = type, NewValue = type },
                        new StringField { Name = "State", ReferenceName = "System.State", OldValue = stateFrom, NewValue = stateTo },
                    },
                },
                ChangedFields = new ChangedFieldsType { IntegerFields = integers.ToList(), StringFields = strings.ToList() },
            };
        }

        /// <summary>
        /// The state stays In Progress on both sides, so work remaining is the only changed field,
        /// for example going from 3 to 6.
        /// </summary>
        public static WorkItemChangedEvent WorkRemaining(int id, int from, int to)
        {
            return Changed(id, "Sprint Backlog Item", "In Progress", "In Progress",
                new[] { new IntegerField { Name = "Work Remaining", ReferenceName = "Fendetra.VSTS.Scrum.WorkRemaining", OldValue = from, NewValue = to } },
                new StringField[0]);
        }

        public static WorkItemChangedEvent State(int id, string from, string to)
        {
            // The state appears twice: once in the core fields and once as the only changed string
            // field.
            return Changed(id, "Sprint Backlog Item", from, to, new IntegerField[0],
                new[] { new StringField { Name = "State", ReferenceName = "System.State", OldValue = from, NewValue = to } });
        }

        public static string Xml<T>(T value)
        {
            // The endpoint takes the event and the identity as XML strings, so this writes value
            // with XmlSerializer for type T.
            var writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, value);
            return writer.ToString();
        }
    }

    static class TeamServer
    {
        /// <summary>Changes a work item on the stand-in server, as a user of the team server does.</summary>
        public static void Change(string url, int id, string field, object value)
        {
            var store = (WorkItemStore)TeamFoundationServerFactory.GetServer(url).GetService(typeof(WorkItemStore));
            WorkItem item = store.GetWorkItem(id);
            // Open comes before the field is set, and Save then writes the change to the server.
            item.Open();
            item.Fields[field].Value = value;
            item.Save();
        }

        /// <summary>Adds a related link between two work items on the stand-in server.</summary>
        public static void Link(string url, int from, int to)
        {
            var store = (WorkItemStore)TeamFoundationServerFactory.GetServer(url).GetService(typeof(WorkItemStore));
            WorkItem item = store.GetWorkItem(from);
            item.Links.Add(new RelatedLink(to));
            item.Save();
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Checks the condition at most 200 times, with 50 ms between checks, which is about
            // ten seconds in all. On timeout it returns without error, so the caller's next
            // assertion reports the failure.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
        }
    }

    /// <summary>Sets a StringCollection setting of a plug-in for the life of the scope.</summary>
    sealed class SettingScope : IDisposable
    {
        private readonly ApplicationSettingsBase settings;
        private readonly string name;
        private readonly object old;

        public SettingScope(Type typeInAssembly, string settingsClass, string name, params string[] values)
        {
            // Uses reflection to read the static Default instance of the named settings class from
            // typeInAssembly's assembly. A wrong class name makes GetType return null, and this
            // line then throws.
            settings = (ApplicationSettingsBase)typeInAssembly.Assembly.GetType(settingsClass).GetProperty("Default").GetValue(null, null);
            this.name = name;
            // Keeps the old value so Dispose can restore it. Default is shared by the whole
            // process, so use the scope in a using block, which restores the value even when an
            // assertion throws.
            old = settings[name];
            var collection = new StringCollection();
            collection.AddRange(values);
            settings[name] = collection;
        }

        public void Dispose()
        {
            settings[name] = old;
        }
    }
}
