using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.Linq;
using System;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure;
using Fendetra.TeamSystem.SubscribedEventHandler.StateTransitions.DataStructure;

namespace Fendetra.TeamSystem.SubscribedEventHandler.StateTransitions
{
    /// <summary>
    /// Caches the deserialized rules and reloads them when the file's last write time changes.
    /// </summary>
    internal class TransitionRulesRepository
    {
        private DateTime mFileModDate;
        private TransitionRulesCollection mRulesCollection;

        /// <summary>
        /// A missing file reports no change, so the cached rules stay in use. The first call always
        /// counts as modified, since the stored date starts at DateTime.MinValue.
        /// </summary>
        private bool FileModified(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }

            bool modded = false;

            // Is this the first time into the property from the class constructor?
            if (this.mFileModDate.Equals(DateTime.MinValue))
            {
                // Always sets the collections the first time a property is accessed if the file is valid.
                modded = true;
            }
            else
            {
                // Determine if a different last modit date has been found.
                modded = !this.mFileModDate.Equals(File.GetLastWriteTime(filePath));
            }

            // Update modified date if the modded var is set.
            if (modded)
            {
                this.mFileModDate = File.GetLastWriteTime(filePath);
            }

            return modded;
        }

        private TransitionRulesCollection RulesCollection
        {
            get
            {
                // The path is resolved on every access, so a file that cannot be found throws even
                // when rules are already cached.
                var path = GetFilePath(Properties.Settings.Default.RulesSourceFilePath);

                // Re-populate the collection if the file has been modified.
                if (this.mRulesCollection == null || this.FileModified(path))
                {
                    /*
                     * Search for file in the following order:
                     * 1. AppDomain.CurrentDomain.RelativeSearchPath property
                     * 2. AppDomain.CurrentDomain.BaseDirectory property
                     * 3. This dlls current running directory stored by Assembly.Location property.
                     */

                    StreamReader sr = null;
                    try
                    {
                        sr = new StreamReader(path);
                        Serializer serializer = new Serializer();
                        // Any read or parse failure is wrapped, and the earlier collection stays
                        // cached; but the stored date is already updated, so an unchanged bad file
                        // is not retried.
                        this.mRulesCollection = serializer.Deserialize(sr.ReadToEnd());
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Unable to load transition rules configuration file", ex);
                    }
                    finally
                    {
                        if (sr != null)
                        {
                            sr.Close();
                        }
                    }
                }

                return mRulesCollection;
            }
        }

        /// <summary>
        /// Returns the configured path if it exists; otherwise tries the file name in three
        /// directories in order, then throws.
        /// </summary>
        private string GetFilePath(string filePath)
        {
            if (File.Exists(filePath))
            {
                return filePath;
            }

            // File not found so extract the file name
            string fileName = string.Empty;
            string newPath = string.Empty;

            // Find the last backslash in the path
            if (filePath.Contains("\\"))
            {
                // The substring keeps the leading backslash, so the joined paths contain a double
                // backslash, which Windows accepts.
                fileName = filePath.Substring(filePath.LastIndexOf(@"\"));
            }
            else
            {
                fileName = filePath;
            }

            // Check search paths
            int attempt = 0;
            // Each pass sets a candidate and loops back to test it; the fourth pass throws once
            // all three candidates are missing.
            while (!File.Exists(newPath))
            {
                switch (++attempt)
                {
                    case 1:
                        // Check the relative search path.
                        newPath = string.Format("{0}\\{1}", AppDomain.CurrentDomain.RelativeSearchPath, fileName);
                        continue;
                    case 2:
                        // Check base directory.
                        newPath = String.Format("{0}\\{1}", AppDomain.CurrentDomain.BaseDirectory, fileName);
                        continue;
                    case 3:
                        // Check code base directory.
                        var location = Assembly.GetExecutingAssembly().Location;
                        newPath = String.Format("{0}\\{1}", location.Substring(0, location.LastIndexOf(@"\")), fileName);
                        continue;
                    default:
                        throw new Exception(string.Format("Resource file '{0}' not found. The required resource file is either missing or not accessable.", filePath));
                }
            }

            return newPath;
        }

        /// <summary>
        /// Returns rules whose source type equals the event's work item type and whose transition
        /// wildcard-matches any changed string field; returns an empty array when nothing matches.
        /// </summary>
        public TransitionRule[] GetTransitionRules(WorkItemChangedEvent wicEvent)
        {
            if (this.RulesCollection == null)
            {
                return new TransitionRule[0];
            }

            // Get Work Item Type.
            string wiTypeName = Helpers.GetCoreFieldString("System.WorkItemType", wicEvent);

            // Get change field information from event and create list of Transition DataStructs.
            var transitions = from f in wicEvent.ChangedFields.StringFields.Cast<StringField>()
                              select new Transition(f.ReferenceName, f.OldValue, f.NewValue);

            // Get list of rules.
            var rules = from r in this.RulesCollection.TransitionRules
                        where r.SourceWorkItemName.Equals(wiTypeName)
                        && transitions.Contains(r.Transition)
                        select r;

            // Return the list of lules.
            return rules.ToArray();
        }
    }
}
