/*
 * Static helpers for Reporting Services paths: a folder lookup in FindItems results, leading-slash
 * normalising, and building the ReportService2005 endpoint URL.
 */
#region Using Directives

using Fendetra.TeamSystem.Scrum.ReportMigrator.ReportingServices;

#endregion

namespace Fendetra.TeamSystem.Scrum.ReportMigrator
{
	internal class RSHelper
	{

		/// <summary>
		/// Stops at the first folder whose name matches exactly, case-sensitively.
		/// </summary>
		public static bool FindFolder(CatalogItem[] items, string folderName)
		{
			bool found = false;
			for(int i = 0; i < items.Length && ! found; i++)
			{
				if(items[i].Type == ItemTypeEnum.Folder && items[i].Name == folderName)
				{
					found = true;
				}
			}
			return found;
		}

		public static string FormatFolderPath(string folderPath)
		{
			return FormatItemPath(folderPath);
		}

		/// <summary>
		/// Example: Proj gives /Proj, while /Proj is returned unchanged.
		/// </summary>
		public static string FormatItemPath(string itemPath)
		{
			// all paths start with '/'
			if(! itemPath.StartsWith("/"))
				return string.Format("/{0}", itemPath);

			return itemPath;
		}

		private RSHelper()
		{
		}

		public static string SetAddWebServiceToUrl(string reportServerURL)
		{
			if (reportServerURL.EndsWith("/"))
			{
				return string.Format("{0}ReportService2005.asmx", reportServerURL);
			}
			else
			{
				return string.Format("{0}/ReportService2005.asmx", reportServerURL);
			}
		}

	}
}
