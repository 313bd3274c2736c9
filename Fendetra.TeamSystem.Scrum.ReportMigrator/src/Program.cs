/*
 * Upgrades an existing team project to a newer process template from the command line. Main parses
 * the arguments into static fields, then connects to Team Foundation Server and to its Reporting
 * Services endpoint. It extracts the template zip to a temporary folder. Existing reports under
 * the project folder are moved into a backup folder, and the template's folders and reports are
 * published only when that backup is made. The Bug and Sprint Backlog Item work item types are
 * then imported again, with old Bug replication values copied into a new field. Steps that fail
 * set the shared upgradeFailed flag, which Main turns into exit code 1.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Fendetra.TeamSystem.Scrum.ReportMigrator.ReportingServices;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using File = System.IO.File;
using Project = Microsoft.TeamFoundation.WorkItemTracking.Client.Project;

#endregion

namespace Fendetra.TeamSystem.Scrum.ReportMigrator
{
    /// <summary>
    /// All state is static and shared by the steps, so later methods depend on ParseArguments
    /// having set teamProject and on ConnectToTfs having set tfs and reportingService.
    /// </summary>
    internal class Program
    {
        #region Fields (7) 

        /// <summary>
        /// Executable name without extension, taken from the first command-line element and shown
        /// in the banner and usage text.
        /// </summary>
        private static string assemblyName = Path.GetFileNameWithoutExtension(Environment.GetCommandLineArgs()[0]);
        private static string backupFolderName = "ReportBackups";
        /// <summary>
        /// Read from the registry when the type is first used, and replaced by /processtemplate.
        /// Registry.GetValue gives null when the key is absent and an empty string when only the
        /// value is absent. Either one makes ExtractProcessTemplate report the template as missing.
        /// </summary>
        private static string processTemplatePath = GetProcessTemplate();
        private static System.Uri tfsServerUri;
        private static string teamProject;
        private static ReportingService reportingService;
        private static TeamFoundationServer tfs;
        /// <summary>
        /// Set by the two work item update steps on any failure; Main reads it after all steps to
        /// choose exit code 1 or 0.
        /// </summary>
        private static bool upgradeFailed;
        private const string PROCESSTEMPLATE_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Fendetra\Agile Software Development with Scrum\";
        private const string PROCESSTEMPLATE_VALUE = @"ProcessTemplatePath";

        #endregion Fields 

        #region Properties (4) 

        public static string TeamProject
        {
            get { return teamProject; }
            set { teamProject = value; }
        }

        public static string TfsServerUri
        {
            get { return tfsServerUri.ToString(); }
            // The string is parsed here, so a malformed server argument throws UriFormatException
            // while the arguments are being parsed.
            set { tfsServerUri = new Uri(value); }
        }

        public static string BackupFolderName
        {
            get { return backupFolderName; }
            set { backupFolderName = value; }
        }

        public static string ProcessTemplatePath
        {
            get { return processTemplatePath; }
            set { processTemplatePath = value; }
        }

        #endregion Properties 

        #region Methods (16) 

        /// <summary>
        /// Returns false on any exception, including failed authentication, and Main then exits
        /// with code 1. On success both tfs and reportingService are set, which every later step
        /// relies on.
        /// </summary>
        private static bool ConnectToTfs(System.Uri teamFoundationServerUrl)
        {
            try
            {
                tfs = new TeamFoundationServer(teamFoundationServerUrl.AbsoluteUri, new UICredentialsProvider());
                if (tfs != null)
                {
                    // EnsureAuthenticated forces sign-in now, so a credential failure is caught by
                    // this try block rather than at a later call.
                    tfs.EnsureAuthenticated();
                    Console.WriteLine("Connected to Team Foundation Server\n\t{0}", teamFoundationServerUrl.ToString());

                    reportingService = new ReportingService();

                    // The Reporting Services proxy address is looked up from the server's
                    // registration under the Reports tool, not taken from settings.
                    reportingService.Url = Microsoft.TeamFoundation.Server.RegistrationUtilities.GetServiceUrlForTool(tfs, "Reports", "ReportsService");

                    // Reporting Services calls use the current Windows identity, separately from
                    // the credentials used for the TFS connection.
                    reportingService.UseDefaultCredentials = true;

                    Console.WriteLine("Connected to Reporting Services\n\t{0}", reportingService.Url);

                    return true;
                }
                else
                {
                    Console.WriteLine("Could not connect to TFS at {0}", teamFoundationServerUrl.ToString());
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Could not connect to TFS at {0}. {1}", teamFoundationServerUrl.ToString(), ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs at most once per project: when the Bug type already defines the detail field, the
        /// whole upgrade is skipped. Otherwise the old ReplicationAction values are read first, the
        /// new Bug definition is imported, and each value is then written into the detail field of
        /// the same bug.
        /// </summary>
        private static void UpdateBugWorkItems(DirectoryInfo processTemplatePath)
        {
            if (tfs != null)
            {
                try
                {
                    WorkItemStore wiStore = (WorkItemStore)tfs.GetService(typeof(WorkItemStore));
                    Project objProject = wiStore.Projects[TeamProject];

                    if (objProject.WorkItemTypes["Bug"].FieldDefinitions.Contains("Fendetra.TeamSystem.Scrum.ReplicationActionDetail"))
                    {
                        Console.WriteLine("Project {0} already is upto date. Skipping Bug WorkItem Type upgrade", objProject.Name);
                        return;
                    }

                    // Collected before Import, so the values are read from the type as it stands
                    // before the new definition replaces it.
                    Hashtable bugs = GetExistingBugWorkItems(wiStore);

                    XmlDocument wiTypeDoc = new XmlDocument();

                    string bugWITypePath = System.IO.Path.Combine(processTemplatePath.FullName, @"WorkItemTracking\TypeDefinitions\Bug.xml");

                    // A missing Bug.xml is only printed; upgradeFailed is left unchanged.
                    if (File.Exists(bugWITypePath))
                    {
                        wiTypeDoc.Load(bugWITypePath);

                        Console.WriteLine("Importing new Bug WI type");

                        // Import the work item type definition into the Microsoft Visual Studio Team Foundation Server.
                        objProject.WorkItemTypes.Import(wiTypeDoc.DocumentElement);

                        if (bugs.Count > 0)
                        {
                            Console.WriteLine("{0} Bug workitems need upgrading", bugs.Count);

                            // Each bug is loaded again by id after the import. An item that fails
                            // IsValid is left unsaved and marks the run as failed, and the loop
                            // carries on with the next one.
                            foreach (int key in bugs.Keys)
                            {
                                WorkItem wi = wiStore.GetWorkItem(key);

                                Console.WriteLine("Upgrading WI ID {0}", wi.Id);

                                //Because its a string object we should never get a null ref
                                //as guaranteed to be a minimum of empty string
// ReSharper disable PossibleNullReferenceException
                                wi.Fields["Fendetra.TeamSystem.Scrum.ReplicationActionDetail"].Value = bugs[key].ToString();
// ReSharper restore PossibleNullReferenceException

                                if (wi.IsValid())
                                    wi.Save();
                                else
                                {
                                    Console.WriteLine("Could not validate WI {0}", wi.Id);
                                    upgradeFailed = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine("Could not find Bug WI definition. Check SFTS install");

                    }
                }
                catch (Exception ex)
                {
                    // Any failure stops the loop, so bugs after the failing one keep an empty
                    // detail field. A rerun then skips them, because the field definition already
                    // exists, so the run is reported as failed.
                    Console.WriteLine("Failed to import new Bug workitem type.{0}\t{1}", Environment.NewLine,
                                      ex.Message);
                    upgradeFailed = true;
                }
            }
        }

        private static Hashtable GetExistingBugWorkItems(WorkItemStore wiStore)
        {
            Hashtable bugs = new Hashtable();

            // fetch the work items from the Microsoft Visual Studio Team Foundation Server
            string queryStr;

            Hashtable context = new Hashtable();
            context.Add("teamProject", TeamProject);

            queryStr =
                "SELECT [System.Id], " +
                     "[Fendetra.TeamSystem.Scrum.ReplicationAction]" +
                "FROM WorkItems " +
                "WHERE [System.TeamProject] = @teamProject " +
                " AND  [System.WorkItemType] = 'Bug'   " +
                " AND  [Fendetra.TeamSystem.Scrum.ReplicationAction] <> '' ";
            WorkItemCollection workitems = wiStore.Query(queryStr, context);

// ReSharper disable LoopCanBeConvertedToQuery
            foreach (WorkItem wi in workitems)
// ReSharper restore LoopCanBeConvertedToQuery
            {
                // Keyed by work item id, which the caller uses to fetch each bug again after the
                // import.
                bugs.Add(wi.Id, wi.Fields["Fendetra.TeamSystem.Scrum.ReplicationAction"].Value);
            }

            return bugs;
        }

        /// <summary>
        /// Imports SprintBacklogItem.xml on every run, with no check for an earlier upgrade; any
        /// error is printed and sets upgradeFailed.
        /// </summary>
        private static void UpdateSBIWorkItems(FileSystemInfo templateDirectory)
        {
            if (tfs != null)
            {
                try
                {
                    WorkItemStore wiStore = (WorkItemStore)tfs.GetService(typeof(WorkItemStore));
                    Project objProject = wiStore.Projects[TeamProject];

                    string sbiWITypePath = System.IO.Path.Combine(templateDirectory.FullName, @"WorkItemTracking\TypeDefinitions\SprintBacklogItem.xml");

                    XmlDocument wiTypeDoc = new XmlDocument();
                    // A missing file throws here and is reported by the message below.
                    wiTypeDoc.Load(sbiWITypePath);
                    Console.WriteLine("Updating \"Sprint Backlog Item\" work item template definition.");
                    objProject.WorkItemTypes.Import(wiTypeDoc.DocumentElement);

                }
                catch (Exception ex)
                {
                    Console.WriteLine("En error occured while updating the \"Sprint Backlog Item\" work item template.{0}\t{1}", Environment.NewLine, ex.Message);
                    upgradeFailed = true;
                }
            }

        }

        /// <summary>
        /// Unzips the template into a fixed folder under the user's temp path and returns that
        /// folder, or null when the template file does not exist. Directory.CreateDirectory also
        /// succeeds when the folder is already there, so Main deletes it recursively after the
        /// upgrade steps.
        /// </summary>
        public static DirectoryInfo ExtractProcessTemplate()
        {
            Console.WriteLine("Extracting Process template from: {0}", ProcessTemplatePath);

            DirectoryInfo tempDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), @"SFTSProcesstemplate"));

            FastZip zip = new FastZip();
            if (File.Exists(ProcessTemplatePath))
                zip.ExtractZip(ProcessTemplatePath, tempDirectory.FullName, null);
            else
            {
                Console.WriteLine("Cannot find the process template.");
                return null;
            }
            return tempDirectory;
        }

        /// <summary>
        /// Makes the backup only when no item under the project folder has a name containing
        /// BackupFolderName. Because the test is Contains, a name such as ReportBackupsOld also
        /// blocks it. A false result makes Main skip the report import, so new reports are
        /// published only after the existing ones have been moved aside.
        /// </summary>
        private static bool BackupReports()
        {
            SearchCondition condition = new SearchCondition();
            condition.Condition = ConditionEnum.Contains;
            condition.ConditionSpecified = true;
            condition.Name = "Name";
            condition.Value = BackupFolderName;

            if (reportingService.FindItems(string.Format("/{0}", teamProject), BooleanOperatorEnum.And, new[] { condition }).Length == 0)
            {
               Console.WriteLine("Backing up existing items");
               // The backup folder has to exist before BackupFolder moves items into it.
               CreateRSFolder(reportingService, BackupFolderName, string.Format("/{0}", teamProject), null);
               BackupFolder(string.Format("/{0}", teamProject));
               return true; 
            }
            else
            {
                Console.WriteLine("{0} already exists. Either delete this folder or choose a different name", BackupFolderName);
                return false;
            }
        }

        /// <summary>
        /// Reads the task list file name of the Reporting group from ProcessTemplate.xml and
        /// resolves it against the extracted template root. The root is passed on as well, so
        /// report file names inside that list resolve against the same place.
        /// </summary>
        private static void ImportReports(DirectoryInfo tempPath)
        {
            Console.WriteLine("Importing new reports from Process Template");
            XmlDocument doc = new XmlDocument();
            doc.Load(System.IO.Path.Combine(tempPath.FullName, @"ProcessTemplate.xml"));
            string rsPath =
                System.IO.Path.Combine(tempPath.FullName,
// ReSharper disable PossibleNullReferenceException
                                       doc.DocumentElement.SelectSingleNode(
                                           @"groups/group[@id='Reporting']/taskList").Attributes[
                                           "filename"].Value);
// ReSharper restore PossibleNullReferenceException

            CreateReports(rsPath, tempPath.FullName);
        }

        /// <summary>
        /// Empties currentFolder into the matching place under the backup folder, depth first. A
        /// folder whose name equals the backup folder name, compared case-insensitively, is skipped
        /// so the backup is not moved into itself.
        /// </summary>
        private static void BackupFolder(string currentFolder)
        {
            foreach (CatalogItem catItem in reportingService.ListChildren(currentFolder, false))
            {
                if (reportingService.GetItemType(catItem.Path) == ItemTypeEnum.Folder)
                {
                    if (string.Compare(catItem.Name, BackupFolderName, true, System.Threading.Thread.CurrentThread.CurrentCulture) != 0)
                    {
                        // The folder is made again at the same place under the backup folder.
                        CreateRSFolder(reportingService, catItem.Name, GetBackupPath(GetItemParent(catItem)), null);
                        // The mirror folder is created before recursing so moved children have a
                        // destination, and the original is deleted only after its children have
                        // been moved. Example: folder /Proj/Sub has parent /Proj, whose backup
                        // path is /Proj/ReportBackups, so the mirror is /Proj/ReportBackups/Sub.
                        BackupFolder(catItem.Path);
                        reportingService.DeleteItem(catItem.Path);
                    }
                }
                else
                {
                    // Prints the path without its project segment: /Proj/Sub/R with project Proj
                    // prints /Sub/R.
                    Console.WriteLine("\t{0}", catItem.Path.Substring(TeamProject.Length + 1));
                    string path = GetBackupPath(catItem.Path);
                    // Every non-folder item is moved, not copied, to the same relative place under
                    // the backup folder.
                    reportingService.MoveItem(catItem.Path, path);
                }
            }
        }

        private static string GetItemParent(CatalogItem item)
        {
            // Only the last segment, the item's own name, is cut off: /a/Reports/Reports gives
            // "/a/Reports".
            return item.Path.Substring(0, item.Path.Length - item.Name.Length).TrimEnd(new[] { '/' });
        }

        /// <summary>
        /// The path must begin with a slash and the project name; the bare project path /Proj maps
        /// to /Proj/ReportBackups, the backup folder itself.
        /// </summary>
        private static string GetBackupPath(string path)
        {
            // The project segment that starts every path is followed by the backup folder, case
            // kept: /Proj/Sub/R becomes /Proj/ReportBackups/Sub/R.
            return string.Format("/{0}/{1}{2}", TeamProject, BackupFolderName, path.Substring(TeamProject.Length + 1));
        }

        /// <summary>
        /// Makes two passes over the Populate Reports task. The first creates every listed folder
        /// under the project folder, and the second uploads each report and gives it data sources
        /// and properties. Folders come first because each report needs its destination folder to
        /// exist.
        /// </summary>
        private static void CreateReports(string rsPath, string processTemplatePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(rsPath);

            string folder;
            foreach (XmlNode folderNode in doc.DocumentElement.SelectNodes(@"task[@id='Populate Reports']/taskXml/ReportingServices/folders/folder"))
            {
                folder = folderNode.Attributes["path"].Value;
                CreateRSFolder(reportingService, folder, RSHelper.FormatFolderPath(teamProject), null);
            }

            string reportPath, reportDestinationFolder, reportName;
            foreach (XmlNode reportNode in doc.DocumentElement.SelectNodes(@"task[@id='Populate Reports']/taskXml/ReportingServices/reports/report"))
            {
                reportPath = reportNode.Attributes["filename"].Value;
                reportDestinationFolder = reportNode.Attributes["folder"].Value;
                reportName = reportNode.Attributes["name"].Value;
                reportPath = System.IO.Path.Combine(processTemplatePath, reportPath);
                // CreateReport turns reportDestinationFolder into the full path through ref, so
                // the next two calls address the new report. Example: project Proj, folder Bugs
                // and name Bug Rates give /Proj/Bugs/Bug Rates; an empty folder gives /Proj/Bug
                // Rates.
                CreateReport(reportingService, reportPath, ref reportDestinationFolder, reportName);
                SetReportDataSource(reportingService, reportDestinationFolder + "/" + reportName, reportNode);
                SetReportProperties(reportingService, reportDestinationFolder + "/" + reportName, reportNode);
            }
        }

        /// <summary>
        /// Uploads the whole file as the report definition with overwrite set to true, so a report
        /// of the same name in that folder is replaced.
        /// </summary>
        private static void CreateReport(ReportingService rsService, string reportPath, ref string reportDestinationFolder, string reportName)
        {
            if (String.IsNullOrEmpty(reportDestinationFolder))
            {
                reportDestinationFolder = RSHelper.FormatFolderPath(teamProject);
            }
            else
            {
                reportDestinationFolder = RSHelper.FormatFolderPath(teamProject) + "/" + reportDestinationFolder;
            }
            // Read the contents of the report
            FileStream stream = new FileStream(reportPath, FileMode.Open);
            byte[] definition = new byte[stream.Length];
            stream.Read(definition, 0, (int)stream.Length);
            stream.Close();

            Console.WriteLine("\t{0}/{1}", reportDestinationFolder, reportName);
            rsService.CreateReport(reportName, reportDestinationFolder, true, definition, null);
        }

        /// <summary>
        /// Collects every properties/property name and value pair of the report node and sends them
        /// in one SetProperties call; when there are none, the service is not called.
        /// </summary>
        private static void SetReportProperties(ReportingService rsService, string reportName, XmlNode node)
        {
            List<Property> properties = new List<Property>();

            string propertyName, propertyValue;
            Property reportProperty;
            foreach (XmlNode propertyNode in node.SelectNodes("properties/property"))
            {
                propertyName = propertyNode.Attributes["name"].Value;
                propertyValue = propertyNode.Attributes["value"].Value;
                reportProperty = new Property();
                reportProperty.Name = propertyName;
                reportProperty.Value = propertyValue;

                properties.Add(reportProperty);
            }
            if (properties.Count > 0)
            {
                rsService.SetProperties(reportName, properties.ToArray());
            }
        }

        /// <summary>
        /// Each datasources/reference binds the report's own data source name (dsname) to the
        /// shared data source given in name. All references are set in one call, and a report with
        /// none is left as uploaded.
        /// </summary>
        private static void SetReportDataSource(ReportingService rsService, string reportName, XmlNode node)
        {
            string dataSourceName, dataSourceFile;
            DataSourceReference reference;

            List<DataSource> dataSources = new List<DataSource>();
            DataSource dataSource;

            foreach (XmlNode datasourceNode in node.SelectNodes("datasources/reference"))
            {
                dataSourceName = datasourceNode.Attributes["dsname"].Value;
                dataSourceFile = datasourceNode.Attributes["name"].Value;

                dataSource = new DataSource();
                reference = new DataSourceReference();
                reference.Reference = dataSourceFile;
                dataSource.Item = reference;
                dataSource.Name = dataSourceName;

                dataSources.Add(dataSource);
            }
            if (dataSources.Count > 0)
            {
                rsService.SetReportDataSources(reportName, dataSources.ToArray());
            }
        }

        /// <summary>
        /// Creates a folder path under parent one segment at a time and skips segments that already
        /// exist, so calling it again with the same path changes nothing. Example: A/B/C under
        /// /Proj creates A under /Proj, then B under /Proj/A, then C under /Proj/A/B.
        /// </summary>
        private static void CreateRSFolder(ReportingService rsService, string folderName, string parent, Property[] properties)
        {
            if (properties == null)
            {
                properties = new Property[0];
            }
            // Greater than zero means a slash follows at least one character; a name with a
            // leading slash is not split and goes to the single-folder branch as a whole.
            if (folderName.IndexOf(@"/") > 0)
            {
                int split = folderName.IndexOf(@"/");
                string firstFolder = folderName.Substring(0, split);
                string remainingPath = folderName.Substring(split + 1);
                CreateRSFolder(rsService, firstFolder, parent, properties);
                CreateRSFolder(rsService, remainingPath, parent + "/" + firstFolder, properties);
            }
            else
            {
                SearchCondition termSearch = new SearchCondition();
                termSearch.Name = "Name";
                termSearch.Value = folderName;
                termSearch.Condition = ConditionEnum.Equals;
                termSearch.ConditionSpecified = true;

                // FindItems matches on Name; FindFolder then accepts only a folder with exactly
                // that name, so a report of the same name does not stop the folder from being
                // created.
                if (!RSHelper.FindFolder(rsService.FindItems(RSHelper.FormatFolderPath(parent), BooleanOperatorEnum.And, new[] { termSearch }), folderName))
                {
                    rsService.CreateFolder(folderName, parent, properties);
                }
            }
        }

        /// <summary>
        /// Returns 0 when the arguments set both a server and a project, and 1 otherwise, after
        /// printing usage or an error. Fewer than two arguments fail at once.
        /// </summary>
        private static int ParseArguments(string[] args)
        {
            if (args.Length >= 2)
            {
                Hashtable arguments = new Hashtable();
                for (int i = 0; i < args.Length; i++)
                {
                    string[] parameter = args[i].Split(":".ToCharArray(), 2);
                    if (parameter.Length == 2)
                        arguments.Add(parameter[0], parameter[1]);
                    else
                        arguments.Add(parameter[0], null);
                }

                string argumentValue = string.Empty;
                foreach (String key in arguments.Keys)
                {
                    argumentValue = arguments[key] == null ? null : arguments[key].ToString();
                    // Keys are compared lower-cased and accept either a / or a - prefix. An
                    // unknown key with such a prefix is an error, and a key without one is
                    // ignored.
                    switch (key.ToLower())
                    {
                        case "/server":
                        case "-server":
                            TfsServerUri = argumentValue;
                            break;
                        case "/project":
                        case "-project":
                            TeamProject = argumentValue;
                            break;
                        case "/backupfolder":
                        case "-backupfolder":
                            BackupFolderName = argumentValue;
                            break;
                        case "/processtemplate":
                        case "-processtemplate":
                            // A null value, from /processtemplate written without a colon, fails
                            // File.Exists and is rejected here.
                            if (File.Exists(argumentValue))
                                ProcessTemplatePath = argumentValue;
                            else
                            {
                                Console.WriteLine("Invalid process template path: {0}", argumentValue);
                                return 1;
                            }
                            break;
                        case "/?":
                        case "-?":
                            DisplayUsage();
                            return 1;
                        default:
                            if (key.StartsWith("/") || key.StartsWith("-"))
                            {
                                Console.WriteLine("\nERROR: Unrecognised command-line parameter '{0}'", key);
                                DisplayUsage();
                                return 1;
                            }
                            break;
                    }
                }

                // Checks the field rather than the TfsServerUri property, whose getter would throw
                // while no server has been given.
                if (TeamProject == null || tfsServerUri == null)
                {
                    DisplayUsage();
                    return 1;
                }
            }
            else
            {
                DisplayUsage();
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Runs the steps in order, and each branch ends in Environment.Exit. Code 1 is returned
        /// for bad arguments, a failed connection, a missing template or a flagged work item step.
        /// A declined backup only skips the report import and can still end with code 0.
        /// </summary>
        private static void Main(string[] args)
        {
            ShowBanner();

            if (ParseArguments(args) == 0)
            {
                if (ConnectToTfs(tfsServerUri))
                {
                    //Extract ProcessTemplate
                    DirectoryInfo templatePath = ExtractProcessTemplate();

                    if (templatePath != null)
                    {
                        if (BackupReports())
                        {
                            ImportReports(templatePath);
                        }
                        // The work item updates run whether or not the reports were backed up and
                        // imported.
                        UpdateBugWorkItems(templatePath);
                        UpdateSBIWorkItems(templatePath);

                        //cleanup
                        templatePath.Delete(true);
                        // The extracted template is already deleted at this point, so cleanup
                        // happens on both outcomes.
                        if (upgradeFailed)
                        {
                            Console.WriteLine("Upgrade failed");
                            Environment.Exit(1);
                        }
                        Console.WriteLine("Upgrade complete");
                        Environment.Exit(0);
                    }
                    else
                    {
                        Console.WriteLine("Could not extract the process template");
                        Environment.Exit(1);
                    }
                }
                else
                {
                    Environment.Exit(1);
                }
            }
            else
            {
                Environment.Exit(1);
            }
        }

        private static void ShowBanner()
        {
            // Get description strings
            FileVersionInfo verInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string copyright = verInfo.LegalCopyright;
            string version = verInfo.ProductVersion;

            // show banner
            Console.WriteLine(assemblyName + " version " + version);
            Console.WriteLine(copyright);
            Console.WriteLine();
        }

        private static void DisplayUsage()
        {
            Console.WriteLine("\nUsage: {0} /server:ServerUrl /project:TeamProject [/backupFolder:folder] [/processtemplate:path]", assemblyName);
            Console.WriteLine("\nExample: {0} /server:\"http://mytfs01:8080\" /project:\"MyTeamProject\"", assemblyName);
            Console.WriteLine("\nExample: {0} /server:\"http://mytfs01:8080\" /project:\"MyTeamProject\" /backupFolder:AlternativeReportBackup /processtemplate:\"c:\\SFTS\\AgileSoftwareDevelopmentwithScrum.zip\" ", assemblyName);
            Console.WriteLine();
            Console.WriteLine(" Server\t\t - The URI of the Team Foundation server.");
            Console.WriteLine(" Project\t - The name of the Team Project.");
            Console.WriteLine(" BackupFolder\t - The name reporting service folder to use for backup");
            Console.WriteLine(" ProcessTemplate\t - The path to the process template zip file");
            Console.WriteLine();
        }

        /// <summary>
        /// Reads the default template location under HKLM; the empty-string default is returned
        /// only when the key exists but lacks the value.
        /// </summary>
        private static string GetProcessTemplate()
        {
            return(string)
                   Microsoft.Win32.Registry.GetValue(PROCESSTEMPLATE_KEY,
                                              PROCESSTEMPLATE_VALUE,
                                              string.Empty);
        }

        #endregion Methods 
    }
}
