// Stand-in for the report server and the web-service proxy that ReportMigrator has for it: the catalog of
// the server named by the proxy's Url is kept in $REPORTSERVER_STANDIN_DIR/<host>.xml. Paths are
// compared without regard to case, as the report server compares them.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Fendetra.TeamSystem.Scrum.ReportMigrator.ReportingServices
{
    public enum ItemTypeEnum
    {
        Unknown,
        Folder,
        Report,
    }

    public enum ConditionEnum
    {
        Contains,
        Equals,
    }

    public enum BooleanOperatorEnum
    {
        And,
    }

    public class SearchCondition
    {
        public ConditionEnum Condition { get; set; }
        public bool ConditionSpecified { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class CatalogItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public ItemTypeEnum Type { get; set; }
    }

    public class Property
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public abstract class DataSourceDefinitionOrReference
    {
    }

    public class DataSourceReference : DataSourceDefinitionOrReference
    {
        public string Reference { get; set; }
    }

    public class DataSource
    {
        public string Name { get; set; }
        public DataSourceDefinitionOrReference Item { get; set; }
    }

    /// <summary>
    /// The catalog: Item elements with path and type; a report holds its Definition (base64),
    /// Property (name, value) and DataSource (name, reference) elements. No file means the
    /// report server can't be reached.
    /// </summary>
    public class ReportingService
    {
        public string Url { get; set; }

        /// <summary>
        /// Ignored here; the real proxy sends the current user's credentials when it is true.
        /// </summary>
        public bool UseDefaultCredentials { get; set; }

        private string CatalogPath
        {
            get
            {
                string directory = Environment.GetEnvironmentVariable("REPORTSERVER_STANDIN_DIR") ?? ".";
                // Only the host picks the catalog file, so the port and path of Url make no
                // difference, unlike the real proxy, which posts to the full Url.
                return System.IO.Path.Combine(directory, new Uri(Url).Host.ToLowerInvariant() + ".xml");
            }
        }

        private XDocument Load()
        {
            if (Url == null || !File.Exists(CatalogPath))
            {
                throw new WebException("Unable to connect to the report server " + Url, WebExceptionStatus.ConnectFailure);
            }
            return XDocument.Load(CatalogPath);
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a.TrimEnd('/'), b.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsBelow(string path, string folder)
        {
            string prefix = folder.TrimEnd('/') + "/";
            return path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        private static string Join(string parent, string name)
        {
            return parent.TrimEnd('/') + "/" + name;
        }

        private static XElement Find(XDocument catalog, string path)
        {
            return catalog.Root.Elements("Item").FirstOrDefault(i => Same((string)i.Attribute("path"), path));
        }

        private static XElement Get(XDocument catalog, string path)
        {
            XElement item = Find(catalog, path);
            if (item == null)
            {
                throw new InvalidOperationException("The item '" + path + "' cannot be found.");
            }
            return item;
        }

        private static void RequireFolder(XDocument catalog, string path)
        {
            if (path != "/" && (string)Get(catalog, path).Attribute("type") != "Folder")
            {
                throw new InvalidOperationException("The item '" + path + "' is not a folder.");
            }
        }

        private static CatalogItem ToCatalogItem(XElement item)
        {
            string path = (string)item.Attribute("path");
            return new CatalogItem
            {
                Path = path,
                Name = path.Substring(path.LastIndexOf('/') + 1),
                Type = (ItemTypeEnum)Enum.Parse(typeof(ItemTypeEnum), (string)item.Attribute("type")),
            };
        }

        private static void Add(XDocument catalog, string parent, string name, string type)
        {
            RequireFolder(catalog, parent);
            string path = Join(parent, name);
            if (Find(catalog, path) != null)
            {
                // This and the other catalog errors here are InvalidOperationException, whereas
                // the real proxy reports server errors such as an existing item as SoapException.
                throw new InvalidOperationException("The item '" + path + "' already exists.");
            }
            catalog.Root.Add(new XElement("Item", new XAttribute("path", path), new XAttribute("type", type)));
        }

        /// <summary>The items at any depth below the folder that meet every condition on their Name.</summary>
        public CatalogItem[] FindItems(string folder, BooleanOperatorEnum booleanOperator, SearchCondition[] conditions)
        {
            XDocument catalog = Load();
            Func<CatalogItem, SearchCondition, bool> meets = (item, condition) => condition.Condition == ConditionEnum.Equals
                ? string.Equals(item.Name, condition.Value, StringComparison.OrdinalIgnoreCase)
                : item.Name.IndexOf(condition.Value, StringComparison.OrdinalIgnoreCase) >= 0;
            // Each condition is matched against the item's name only; the condition's Name,
            // ConditionSpecified and the boolean operator are ignored, while the real service
            // searches the property each condition names.
            return catalog.Root.Elements("Item").Select(ToCatalogItem)
                .Where(item => IsBelow(item.Path, folder))
                .Where(item => conditions.All(c => meets(item, c)))
                .ToArray();
        }

        public void CreateFolder(string folder, string parent, Property[] properties)
        {
            XDocument catalog = Load();
            // The properties argument is dropped here; the real service sets them on the new
            // folder.
            Add(catalog, parent, folder, "Folder");
            catalog.Save(CatalogPath);
        }

        public CatalogItem[] ListChildren(string item, bool recursive)
        {
            XDocument catalog = Load();
            RequireFolder(catalog, item);
            return catalog.Root.Elements("Item").Select(ToCatalogItem)
                .Where(child => IsBelow(child.Path, item) && (recursive || child.Path.IndexOf('/', item.TrimEnd('/').Length + 1) < 0))
                .ToArray();
        }

        public ItemTypeEnum GetItemType(string item)
        {
            XElement found = Find(Load(), item);
            return found == null ? ItemTypeEnum.Unknown : ToCatalogItem(found).Type;
        }

        /// <summary>Deletes the item, and a folder's contents with it.</summary>
        public void DeleteItem(string item)
        {
            XDocument catalog = Load();
            Get(catalog, item);
            catalog.Root.Elements("Item").Where(i => Same((string)i.Attribute("path"), item) || IsBelow((string)i.Attribute("path"), item)).Remove();
            catalog.Save(CatalogPath);
        }

        /// <summary>Moves the item, and a folder's contents with it, to the target path.</summary>
        public void MoveItem(string item, string target)
        {
            XDocument catalog = Load();
            Get(catalog, item);
            RequireFolder(catalog, target.Substring(0, Math.Max(1, target.LastIndexOf('/'))));
            if (Find(catalog, target) != null)
            {
                throw new InvalidOperationException("The item '" + target + "' already exists.");
            }
            foreach (XElement moved in catalog.Root.Elements("Item").Where(i => Same((string)i.Attribute("path"), item) || IsBelow((string)i.Attribute("path"), item)).ToList())
            {
                moved.SetAttributeValue("path", target.TrimEnd('/') + ((string)moved.Attribute("path")).Substring(item.TrimEnd('/').Length));
            }
            catalog.Save(CatalogPath);
        }

        public void CreateReport(string report, string parent, bool overwrite, byte[] definition, Property[] properties)
        {
            XDocument catalog = Load();
            XElement existing = Find(catalog, Join(parent, report));
            if (existing != null && overwrite && (string)existing.Attribute("type") == "Report")
            {
                existing.Remove();
            }
            Add(catalog, parent, report, "Report");
            // The definition is stored as given without being checked, unlike the real server,
            // which rejects an invalid report definition.
            Find(catalog, Join(parent, report)).Add(new XElement("Definition", Convert.ToBase64String(definition)));
            catalog.Save(CatalogPath);
            SetProperties(Join(parent, report), properties ?? new Property[0]);
        }

        public void SetProperties(string item, Property[] properties)
        {
            XDocument catalog = Load();
            XElement target = Get(catalog, item);
            foreach (Property property in properties)
            {
                target.Elements("Property").Where(p => (string)p.Attribute("name") == property.Name).Remove();
                target.Add(new XElement("Property", new XAttribute("name", property.Name), new XAttribute("value", property.Value ?? "")));
            }
            catalog.Save(CatalogPath);
        }

        public void SetReportDataSources(string report, DataSource[] dataSources)
        {
            XDocument catalog = Load();
            XElement target = Get(catalog, report);
            foreach (DataSource dataSource in dataSources)
            {
                target.Elements("DataSource").Where(d => (string)d.Attribute("name") == dataSource.Name).Remove();
                // Only a DataSourceReference is accepted; any other item, such as an embedded
                // definition, fails the cast, while the real service accepts either.
                target.Add(new XElement("DataSource", new XAttribute("name", dataSource.Name), new XAttribute("reference", ((DataSourceReference)dataSource.Item).Reference)));
            }
            catalog.Save(CatalogPath);
        }
    }
}
