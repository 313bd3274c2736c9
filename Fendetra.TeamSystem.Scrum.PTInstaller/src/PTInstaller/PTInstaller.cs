/*
 * Parses the command line and hands the work to PTInstallHelper: one argument ending in /? prints
 * usage, two arguments ending in /u uninstall the template named in the XML file, and three
 * arguments ending in /i install from the XML file plus a zip. Both paths are checked for
 * existence first, so a missing file gives a console message instead of an event log entry. Any
 * exception from the helper is written to the event log with its stack trace, and the console
 * shows only a short failure line.
 */
using System;

namespace Fendetra.TeamSystem.Scrum.PTInstaller
{
	// This is a simple application that will install or remove a process template from a TFS server.
	class PTInstaller
	{
		const string titleMessage = "PTInstall - Team Foundation Server Template Install Tool";
		const string copyrightMessage = "(c) Fendetra plc 2005.";
		const string usagedescriptionMessage = "Installs and uninstalls a Process Template.";
		const string usageexampleMessage = "USAGE: \n\tHelp : PROCESSTEMPLATEINSTALL /?\n\tInstall: PROCESSTEMPLATEINSTALL /i template_file_path Zip_file_path\n\tUninstall : PROCESSTEMPLATEINSTALL /u template_file_path";
		const string incorrectparamsMessage = "Incorrect number of parameters supplied.";
		const string unknownparamsMessage = "Unknown command options supplied.";
		/// <summary>
		/// The {0} is filled by the Console.WriteLine format overload with the missing path.
		/// </summary>
		const string filenotfoundMessage = "File not found: {0}";
		const string installsuccessMessage = "Template installed sucessfully.";
		const string uninstallsuccessMessage = "Template uninstalled sucessfully.";
		const string failureMessage = "The template failed to install. Please see the Event Log for more information.";
	
		static void Main(string[] args)
		{
			Console.WriteLine(titleMessage);
			Console.WriteLine(copyrightMessage);
			Console.WriteLine();
			// Check if the correct parameters have been added.
			if (args.Length == 1 && args[0].EndsWith("/?"))
			{
				// Options are matched with EndsWith, so any prefix before the slash is accepted;
				// /u and /i are lowercased first, so /U and /I match too.
				Console.WriteLine(usagedescriptionMessage);
				Console.WriteLine();
				Console.WriteLine(usageexampleMessage);
				Console.WriteLine();
			}
			else if (args.Length == 2 && args[0].ToLower().EndsWith("/u")) // we're uninstalling the template
			{
				// make sure the file exists!
				string filename = args[1];
				if (System.IO.File.Exists(filename))
				{
					try
					{
						// UnloadTemplate also throws when the metadata name has no template on the
						// server, which lands in the catch below.
						PTInstallHelper.UnloadTemplate(filename);
					}
					catch (Exception e)
					{
						// An error has occurred.
						PTInstallHelper.LogError(e.Message + "\n" + e.StackTrace);
						Console.WriteLine(failureMessage);
						return;
					}
					Console.WriteLine(uninstallsuccessMessage);
					Console.WriteLine();
				}
				else
				{
					Console.WriteLine(filenotfoundMessage, filename);
					return;
				}
			}			
			else if (args.Length == 3 && args[0].ToLower().EndsWith("/i")) // We're installing the template
			{
				// make sure the file exists!
				string methodologyTemplateFile = args[1];
				string methodologyZIPFile = args[2];
				if (System.IO.File.Exists(methodologyTemplateFile))
				{
					if (System.IO.File.Exists(methodologyZIPFile))
					{
						try
						{
							PTInstallHelper.LoadTemplate(methodologyTemplateFile, methodologyZIPFile);
						}
						catch (Exception e)
						{
							// An error has occurred.
							PTInstallHelper.LogError(e.Message + "\n" + e.StackTrace);
							Console.WriteLine(failureMessage);
							return;
						}
						Console.WriteLine(installsuccessMessage);
						Console.WriteLine();
					}
					else
					{
						Console.WriteLine(filenotfoundMessage, methodologyZIPFile);
						return;
					}
				}
				else
				{
					Console.WriteLine(filenotfoundMessage, methodologyTemplateFile);
					return;
				}
			}
			else
			{
				// The correct paramaters have not been added.
				if (args.Length < 1 || args.Length > 3)
				{
					// Reached for zero arguments or more than three.
					Console.WriteLine(incorrectparamsMessage);
					Console.WriteLine();
					Console.WriteLine(usageexampleMessage);
					Console.WriteLine();
				}
				else
				{
					// Reached when there are one to three arguments but option and count disagree,
					// e.g. /i with only two arguments.
					Console.WriteLine(unknownparamsMessage);
					Console.WriteLine();
					Console.WriteLine(usageexampleMessage);
					Console.WriteLine();
				}				
			}
		}
	}
}
