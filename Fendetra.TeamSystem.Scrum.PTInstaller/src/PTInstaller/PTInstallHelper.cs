using System;
using System.Xml;
using System.Diagnostics;

namespace Fendetra.TeamSystem.Scrum.PTInstaller
{
	/// <summary>
	/// Both install and uninstall connect to the server on the local machine using the current
	/// user's credentials.
	/// </summary>
	class PTInstallHelper
	{
		/// <summary>
		/// Loads a methodology template by calling the method on a TFS Server.
		/// </summary>
		/// <param name="methodologyTemplateFile">XML methodology file</param>
		/// <param name="methodologyZIPFile">Zip file</param>
		public static void LoadTemplate(string methodologyTemplateFile, string methodologyZIPFile)
		{
			MetaData metaData = TemplateMetaData(methodologyTemplateFile);
			Microsoft.TeamFoundation.Client.TeamFoundationServer tfs = new Microsoft.TeamFoundation.Client.TeamFoundationServer(System.Environment.MachineName, System.Net.CredentialCache.DefaultCredentials);
			Microsoft.TeamFoundation.Server.IProcessTemplates pt = (Microsoft.TeamFoundation.Server.IProcessTemplates) tfs.GetService(typeof(Microsoft.TeamFoundation.Server.IProcessTemplates));
			// The template is registered under the name and description read from the XML, with
			// the whole metadata element passed as its metadata.
			pt.AddUpdateTemplate(metaData.Name, metaData.Description, metaData.OuterXML, "1", methodologyZIPFile);
		}

		/// <summary>
		/// Uninstalls a process template from a TFS Server.
		/// </summary>
		/// <param name="methodologyTemplateFile">XML methodology file naming the process template</param>
		public static void UnloadTemplate(string methodologyTemplateFile)
		{
			MetaData metaData = TemplateMetaData(methodologyTemplateFile);
			Microsoft.TeamFoundation.Client.TeamFoundationServer tfs = new Microsoft.TeamFoundation.Client.TeamFoundationServer(System.Environment.MachineName, System.Net.CredentialCache.DefaultCredentials);
			Microsoft.TeamFoundation.Server.IProcessTemplates pt = (Microsoft.TeamFoundation.Server.IProcessTemplates) tfs.GetService(typeof(Microsoft.TeamFoundation.Server.IProcessTemplates));
			// The template is found by the name in the XML file, so uninstalling needs the same
			// file, or one with the same name, as was used to install.
			int templateIndex = pt.GetTemplateIndex(metaData.Name);
			// A negative index means no template with that name exists; this is reported as an
			// error instead of deleting anything.
			if (templateIndex < 0)
			{
				string error = String.Format("Process Template {0} cannot be found and therefore cannot be uninstalled", metaData.Name);
				throw new Exception(error);	
			}
			else
			{
				pt.DeleteTemplate(templateIndex);
			}
		}
		/// <summary>
		/// Loads a methodology template from a XML file and returns its metadata.
		/// </summary>
		/// <param name="methodologyTemplateFile">XML methodology file</param>
		/// <returns>struct MetaData</returns>
		private static MetaData TemplateMetaData(string methodologyTemplateFile)
		{
			// Load the Metadata into variables.
			if (System.IO.File.Exists(methodologyTemplateFile))
			{
				XmlDocument xmlTemplate = new XmlDocument();
				// With no resolver, loading does not fetch external DTDs or entities referenced by
				// the file.
				xmlTemplate.XmlResolver = null;
				xmlTemplate.Load(methodologyTemplateFile);
				MetaData metaData;
				try
				{
					// A missing node makes SelectSingleNode return null, so the
					// NullReferenceException is turned into a message naming the missing element
					// and file.
					metaData.OuterXML = xmlTemplate.SelectSingleNode(".//metadata").OuterXml;
				}
				catch (NullReferenceException)
				{
					string error = String.Format("XML Node {0} does not exist in file {1}", "metadata", methodologyTemplateFile);
					throw new Exception(error);
				}
				try
				{
					metaData.Name = xmlTemplate.SelectSingleNode( ".//metadata/name" ).InnerText;
				}
				catch (NullReferenceException)
				{
					string error = String.Format("XML Node {0} does not exist in file {1}", "metadata/name", methodologyTemplateFile);
					throw new Exception(error);
				}
				try
				{
					metaData.Description = xmlTemplate.SelectSingleNode( ".//metadata/description" ).InnerText;
				}
				catch (NullReferenceException)
				{
					string error = String.Format("XML Node {0} does not exist in file {1}", "metadata/description", methodologyTemplateFile);
					throw new Exception(error);
				}
				try
				{
					// The plugins element must exist even though only ToString uses it; without it
					// the file is rejected.
					metaData.Plugins = xmlTemplate.SelectSingleNode(".//metadata/plugins").OuterXml;
				}
				catch (NullReferenceException)
				{
					string error = String.Format("XML Node {0} does not exist in file {1}", "metadata/plugins", methodologyTemplateFile);
					throw new Exception(error);
				}
				return metaData;				
			}
			else
			{
				throw new System.IO.FileNotFoundException("Methodology Template File not found",
						methodologyTemplateFile);
			}
			
		}

		/// <summary>
		/// Logs an error into the event log
		/// </summary>
		/// <param name="errorText">Error Text</param>
		public static void LogError(string errorText)
		{
			// Creating an event source needs administrative rights, so logging can itself throw
			// when the source is missing and the user is not an administrator.
			if (!EventLog.SourceExists("PTInstaller")) 
			{
				EventLog.CreateEventSource("PTInstaller", null);
			}
			EventLog log = new EventLog();
			log.Source = "PTInstaller";
			log.WriteEntry(errorText, EventLogEntryType.Error); 
		}
		/// <summary>
		/// Holds the metadata of a process template.
		/// </summary>
		struct MetaData
		{
			public string OuterXML;
			public string Name;
			public string Description;
			public string Plugins;

			// The ToString() method is overriden for debugging.
			public override string ToString()
			{
				return this.Name + this.Description + this.Plugins;
			}
		}

	}
}
