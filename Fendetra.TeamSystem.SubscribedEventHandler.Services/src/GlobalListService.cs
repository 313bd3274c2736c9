/*
 * Reads and writes TFS global lists, and points work item type fields at them. Global lists are
 * kept per project under the name "<list> - <project>". GetList reads one list's items from the
 * exported global list XML. SaveLists replaces the item sets and imports them back once per server
 * and session. UpdateAllowedValues rewrites the ALLOWEDVALUES of the configured fields in a
 * project's work item types so they reference that project's global list. Every list returned or
 * saved gets "<None>" at the front if it lacks it. Progress is reported through Action; SaveLists
 * also reports failures through ExceptionAction before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.EventArgObjects;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.Services
{
    class GlobalListService : IGlobalListService,IActionProducer
    {
        /// <summary>
        /// Inserted at index 0 by EnsureListHasDefaultItem whenever a list does not already contain
        /// it.
        /// </summary>
        private const string DEFAULT_LIST_ITEM = "<None>";
        private readonly IWorkItemStoreRepository mWorkItemStoreRepository;
        /// <summary>
        /// Filled on the first read of GlobalListNames and reused afterwards.
        /// </summary>
        private string[] mGlobalListNames;

        public event EventHandler<ActionEventArgs> Action;
        public event EventHandler<ExceptionActionEventArgs> ExceptionAction;

        public GlobalListService(IWorkItemStoreRepository workItemStoreRepository)
        {
            mWorkItemStoreRepository = workItemStoreRepository;
        }

        /// <summary>
        /// Action messages are built and raised only when a handler is attached.
        /// </summary>
        private bool IsSubscribed
        {
            get { return this.Action != null; }
        }

        /// <summary>
        /// Fetches the store for the given url and session and returns the server's global lists
        /// exported as XML.
        /// </summary>
        private XmlDocument LoadGlobalList(string tfsUrl,string sessionId)
        {
            WorkItemStore wis = mWorkItemStoreRepository.GetWorkItemStore(tfsUrl, sessionId);
            return wis.ExportGlobalLists();
        }

        private static bool IsGlobalListLoaded(XmlDocument globalListXml)
        {
            return globalListXml != null;
        }

        /// <summary>
        /// For example, list "Release" in project "Alpha" gives "Release - Alpha".
        /// </summary>
        private static string GetGlobalListNodeName(string listName, string projectName)
        {
            return string.Format("{0} - {1}",listName,projectName);
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape character, so the quote style depends on the
        /// content. For example, O'Brien "x" contains both kinds of quote and becomes
        /// concat('O',"'",'Brien "x"').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }

            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }

            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Collects one line per failed check; an empty result means all inputs are usable.
        /// Whitespace-only values count as empty.
        /// </summary>
        private static string GuardTest(string tfsUrl,string projectName,string listName)
        {
            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrEmpty(tfsUrl) || string.IsNullOrEmpty(tfsUrl.Trim()))
            {
                sb.Append("The specified Team Foundation Server url cannot be an empty string\r\n");
            }

            if (string.IsNullOrEmpty(projectName) || string.IsNullOrEmpty(projectName.Trim()))
            {
                sb.Append("The specified 'Project Name' cannot be an empty string\r\n");
            }

            if (string.IsNullOrEmpty(listName) || string.IsNullOrEmpty(listName.Trim()))
            {
                sb.Append("The specified 'Global List Name' cannot be an empty string\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds a null check on the list array; an empty array passes.
        /// </summary>
        private static string GuardTest(string tfsUrl, string projectName, string listName,string[] list)
        {
            StringBuilder sb = new StringBuilder(GuardTest(tfsUrl,projectName,listName));

            if (list == null)
            {
                sb.Append("The specified list array cannot be a null object\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Selects every ALLOWEDVALUES element under any FIELD element, anywhere in the document,
        /// whose name attribute equals fieldName.
        /// </summary>
        private static XmlNodeList GetAllowedValueNodeList(XmlNode xmlDocument, string fieldName)
        {
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }

            string xpath = string.Format("//FIELD[@name=\"{0}\"]/ALLOWEDVALUES", fieldName);

            return xmlDocument.SelectNodes(xpath);
        }

        /// <summary>
        /// Works on a copy, so the input array is untouched, and duplicates are kept. For example,
        /// ["A","B"] becomes ["&lt;None&gt;","A","B"], while ["A","&lt;None&gt;"] is returned in
        /// its original order.
        /// </summary>
        private static string[] EnsureListHasDefaultItem(string[] list)
        {
            List<string> newList = new List<string>(list);
            if (!newList.Contains(DEFAULT_LIST_ITEM))
            {
                newList.Insert(0, DEFAULT_LIST_ITEM);
            }

            return newList.ToArray();
        }

        /// <summary>
        /// Throws one exception listing every validation failure. If the export is null, it returns
        /// an empty array without the default item. Otherwise it returns the value attributes of
        /// the matching list's items in document order.
        /// </summary>
        public string[] GetList(string sessionId,string tfsUrl, string projectName, string listName)
        {
            string guardMsg = GuardTest(tfsUrl, projectName, listName);

            if (!string.IsNullOrEmpty(guardMsg))
            {
                throw new Exception(string.Format("Error: Method '{0}' has failed. ErrorMsg(s): {1}", "GetList", guardMsg));
            }

            string listNodeName = GetGlobalListNodeName(listName,projectName);
            XmlDocument globalList = LoadGlobalList(tfsUrl,sessionId);
            
            if(!IsGlobalListLoaded(globalList))
            {
                return new string[0];
            }

            List<string> list = new List<string>();
            // The [@value] predicate skips LISTITEM elements without a value attribute, so the
            // attribute lookup below always finds one.
            string xpath = string.Format("//GLOBALLIST[@name={0}]//LISTITEM[@value]",ToXPathLiteral(listNodeName));

            foreach (XmlNode node in globalList.SelectNodes(xpath))
            {
                list.Add(node.Attributes["value"].Value);
            }

            if (IsSubscribed)
            {
                Action(this, new ActionEventArgs(string.Format("Global List '{0}' retreived from server '{1}'",listNodeName,tfsUrl)));
            }

            // A list with no items on the server still comes back as ["<None>"].
            return EnsureListHasDefaultItem(list.ToArray());
        }

        /// <summary>
        /// Wraps the arguments in a single container, so validation, events and errors all come
        /// from SaveLists.
        /// </summary>
        public void SaveList(string sessionId, string tfsUrl, string projectName, string listName, string[] list)
        {
            GlobalListDataContainer dataContainer = new GlobalListDataContainer();
            dataContainer.List = list;
            dataContainer.ListName = listName;
            dataContainer.ProjectName = projectName;
            dataContainer.ServerUrl = tfsUrl;
            dataContainer.SessionId = sessionId;

            SaveLists(new GlobalListDataContainer[] {dataContainer});
        }

        /// <summary>
        /// Returns silently, with no event, when the store is null or no project has exactly this
        /// case-sensitive name.
        /// </summary>
        public void UpdateAllowedValues(string sessionId, string tfsUrl, string projectName)
        {
            WorkItemStore wis = mWorkItemStoreRepository.GetWorkItemStore(tfsUrl, sessionId);

            if (wis == null)
            {
                return; 
            }

            Project wisProj = (from Project p in wis.Projects where p.Name.Equals(projectName) select p).FirstOrDefault();

            if (wisProj == null)
            {
                return;
            }

            // The query is deferred, so Export runs as the loop below enumerates it. It keeps only
            // types with at least one field whose name is in GlobalListNames.
            var witsToBeUpdatedXmlDocs = from WorkItemType wit in wisProj.WorkItemTypes
                                         where (from FieldDefinition fd in wit.FieldDefinitions
                                                where GlobalListNames.Contains(fd.Name)
                                                select fd).Any()
                                         select wit.Export(true);

            List<XmlDocument> updatedXmlDocList = new List<XmlDocument>();

            string allowedValueForListPattern;

            foreach (XmlDocument wit in witsToBeUpdatedXmlDocs)
            {
                foreach (string listName in GlobalListNames)
                {
                    XmlNodeList nodeList = GetAllowedValueNodeList(wit, listName);
                    foreach (XmlNode node in nodeList)
                    {
                        allowedValueForListPattern = string.Format("<GLOBALLIST name=\"{0}\" />",GetGlobalListNodeName(listName, wisProj.Name));
                        // The comparison is exact text, so any difference in spacing or attribute
                        // form also counts as a change and is rewritten.
                        if (!node.InnerXml.Equals(allowedValueForListPattern))
                        {
                            node.InnerXml = allowedValueForListPattern;
                            updatedXmlDocList.Add(wit);
                        }
                    }
                }
            }

            // Imports run only after every document has been edited.
            foreach (XmlDocument xmlDocToImport in updatedXmlDocList)
            {
                wisProj.WorkItemTypes.Import(xmlDocToImport.OuterXml);
            }

            if (IsSubscribed)
            {
                Action(this, new ActionEventArgs(string.Format("Allowed Values in project '{0}' in Team Foundation Server '{1}' updated", wisProj.Name, tfsUrl)));
            }
        }

        /// <summary>
        /// The configured names are copied once; changes to the setting after the first read are
        /// not seen.
        /// </summary>
        public string[] GlobalListNames
        {
            get
            {
                if (mGlobalListNames == null)
                {
                    List<string> list = new List<string>();
                    foreach (string name in Properties.Settings.Default.GlobalListNames)
                    {
                        list.Add(name);
                    }

                    mGlobalListNames = list.ToArray();
                }

                return mGlobalListNames;
            }
        }

        /// <summary>
        /// All containers are validated before any server is contacted, so one invalid entry stops
        /// the whole batch. Valid entries are grouped by the key "url__session"; each group is
        /// exported once, all its lists are edited, and it is imported once.
        /// </summary>
        public void SaveLists(GlobalListDataContainer[] listDataContainers)
        {
            string guardMsg;
            Exception ex;

            foreach (GlobalListDataContainer dataCont in listDataContainers)
            {
                guardMsg = GuardTest(dataCont.ServerUrl, dataCont.ProjectName, dataCont.ListName, dataCont.List);

                if (!string.IsNullOrEmpty(guardMsg))
                {
                    ex = new Exception(string.Format("Error: Method '{0}' has failed. ErrorMsg(s): {1}", "SaveList", guardMsg));

                    if (this.ExceptionAction != null)
                    {
                       this.ExceptionAction(this, new ExceptionActionEventArgs(ex));
                    }
                    throw ex;
                }
            }

            var lists = from GlobalListDataContainer d in listDataContainers
                        group d by string.Format("{0}__{1}",d.ServerUrl,d.SessionId)
                        into g
                        select g;



            try
            {
                foreach (var serverList in lists)
                {
                    string tfsUrl = serverList.First().ServerUrl;
                    string sessionId = serverList.First().SessionId;
                    XmlDocument globalList = LoadGlobalList(tfsUrl, sessionId);

                    // This throw is caught below, reported to ExceptionAction, then rethrown.
                    if (!IsGlobalListLoaded(globalList))
                    {
                        ex = new Exception(string.Format("Error: Method '{0}' has failed. ErrorMsg(s): {1}", "SaveList", "Unable to load the global list"));

                        throw ex;
                    }

                    foreach (GlobalListDataContainer dataCont in serverList)
                    {
                        string globalListNodeName = GetGlobalListNodeName(dataCont.ListName, dataCont.ProjectName);
                        string xpath = string.Format("//GLOBALLIST[@name={0}]",ToXPathLiteral(globalListNodeName));
                        // The padded list is written back into the caller's container, so after
                        // the call its List includes "<None>".
                        dataCont.List = EnsureListHasDefaultItem(dataCont.List);
                        string[] list = dataCont.List;

                        XmlNode globalListNode = globalList.SelectSingleNode(xpath);

                        // A list that does not exist yet is created as a new GLOBALLIST under the
                        // document root.
                        if (globalListNode == null)
                        {
                            globalListNode = globalList.CreateElement("GLOBALLIST");
                            XmlAttribute attrib = globalList.CreateAttribute("name");
                            attrib.Value = globalListNodeName;
                            globalListNode.Attributes.Append(attrib);
                            globalList.DocumentElement.AppendChild(globalListNode);
                        }

                        // ChildNodes is live, so children are removed from the end; removing from
                        // the front would shift the indices and skip nodes.
                        for (int i = globalListNode.ChildNodes.Count - 1; i >= 0; i--)
                        {
                            globalListNode.RemoveChild(globalListNode.ChildNodes[i]);
                        }

                        foreach (string itemValue in list)
                        {
                            XmlNode newListItemNode = globalList.CreateElement("LISTITEM");

                            XmlAttribute attrib = globalList.CreateAttribute("value");
                            attrib.Value = itemValue;
                            newListItemNode.Attributes.Append(attrib);

                            globalListNode.AppendChild(newListItemNode);
                        }

                        if (IsSubscribed)
                        {
                            Action(this, new ActionEventArgs(string.Format("Global List '{0}' updated", globalListNodeName)));
                        }
                    }
                    // Groups processed earlier stay imported if a later group fails.
                    WorkItemStore wis = mWorkItemStoreRepository.GetWorkItemStore(tfsUrl, sessionId);
                    wis.ImportGlobalLists(globalList.DocumentElement);

                    if (IsSubscribed)
                    {
                        Action(this, new ActionEventArgs(string.Format("Team Foundation Server '{0}' global lists imported", tfsUrl)));
                    }
                }

            }
            catch (Exception caughtException)
            {
                // Any failure in the loop, including the load failure above, is reported here; the
                // bare throw keeps the original stack.
                if (this.ExceptionAction != null)
                {
                    this.ExceptionAction(this, new ExceptionActionEventArgs(caughtException));
                }
                throw;
            }
        }
    }
}
