using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.Win32;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Fendetra.TeamSystem.Scrum.Sharepoint.Pages
{
	public class listmanagerredirect : Page
	{

		private const string TFSURI_REGISTRYKEY = @"SOFTWARE\Fendetra\Agile Software Development with Scrum\Servers";
        		// VS2008 code:
        private const string TFS_SERVER_KEY_PATH = @"SOFTWARE\Microsoft\VisualStudio\9.0\TeamFoundation\Servers";

		private const string TFSURI_REGISTRYVALUE = "TfsServerUri";

		private const string EVENTSERVICE_REGISTRYVALUE = "EventServerUri";

		private const string LISTMANAGER_WEBAPPLICATIONNAME = "ScrumForTeamSystem";

		private const string SSL_SCHEME = "https";

		protected HtmlForm form1;

		protected HtmlGenericControl errorDiv;

		protected void Page_Load(object sender, EventArgs e)
		{
            //This is the only way we know what project we are in context of , so is unlikely to change
            //without this page being refactored
		

			try
			{
				Uri tfsServerUri = null;
				Uri eventServiceUri = null;
                
				//Resolve the url of assigned project in the side-by-side architecture model.
				//The context web belongs to the request, so it is not disposed here.
				SPWeb web = SPControl.GetContextWeb(Context);
				{
					// The server-relative URL of a project site ends in the project name, so the
					// last path segment is used; a root site ("/") has no segment after its slash and
					// falls to the error branch.
					string projectUrl = web.ServerRelativeUrl;
					int lastSlash = projectUrl.LastIndexOf('/');
					if(lastSlash >= 0 && lastSlash < projectUrl.Length - 1)
					{
						projectUrl = projectUrl.Substring(lastSlash + 1); //Grab the project name only.


						bool DetailSuccess = false;
						// The key only decides which lookup runs; the SFTS lookup reopens its own
						// subkey below it.
						using(RegistryKey key = Registry.LocalMachine.OpenSubKey(TFSURI_REGISTRYKEY))
						{
							if(key != null)
							{
								//Search the registry from the root
								//
								DetailSuccess = GetTFSDetailsFromSFTSRegistry(ref tfsServerUri, ref eventServiceUri);
							}
							else
							{
								//Search for the values in the same locations as the TFS client libraries
								DetailSuccess = GetTFSDetailsFromAppTierRegistry(ref tfsServerUri, ref eventServiceUri);
							}
						}

						if(DetailSuccess)
						{
							//Redirect to the List Manager app and include all the necessarry info.
							bool usingSslScheme = tfsServerUri.Scheme.Equals(SSL_SCHEME, System.StringComparison.CurrentCultureIgnoreCase);
							string redirectUri = string.Format("{0}://{1}/{2}/GlobalListManagerNoSelector.aspx?server={3}&port={4}&project={5}&ssl={6}",
								eventServiceUri.Scheme,
								eventServiceUri.Host,
								LISTMANAGER_WEBAPPLICATIONNAME,
								HttpUtility.UrlEncode(tfsServerUri.Host),
								HttpUtility.UrlEncode(tfsServerUri.Port.ToString()),
								HttpUtility.UrlEncode(projectUrl),
								HttpUtility.UrlEncode(usingSslScheme.ToString()));

							// Passing false lets the page finish instead of aborting the thread,
							// which would otherwise land in the catch below as a
							// ThreadAbortException.
							Response.Redirect(redirectUri, false);
						}
						else if(errorDiv.InnerHtml.Length == 0)
						{
							// A parse error that the lookup reported is kept.
							errorDiv.InnerHtml =
								"Could not determine Eventing Service URI. If you are not running WSS on the TFS Appliation Tier please ensure you have run the SFTSConfigWss tool";
						}

					}
					else
					{
						errorDiv.InnerHtml = "Could not determine project name from WSS Url";
					}
				}
			}
			catch(Exception ex)
			{
				// Any failure, including SharePoint or registry access errors, is shown as raw
				// message text instead of the error div.
				Response.Write("Exception: " + ex.Message);
			}
		}

        /// <summary>
        /// Reads local machine the registry values for data tier machine
        /// setup though the SFTS using SFTSConfigWss tool. These are setup may be setup on the hosting
        /// machine
        /// </summary>
		private bool GetTFSDetailsFromSFTSRegistry(ref Uri tfsServerUri, ref Uri eventServiceUri)
		{
			string serverRelativeUrl;
			string projectUrl;
			string fullKeyPath;
			RegistryKey key;
			string connStr;
			string eventStr;
			SPWeb web = SPControl.GetContextWeb(Context);
			{
				serverRelativeUrl = web.ServerRelativeUrl;
			
				projectUrl = serverRelativeUrl;
				// This takes the first path segment, while Page_Load takes the last; the two agree
				// only for sites one level below the root.
				projectUrl = projectUrl.Split(new[] { '/' }, 2, System.StringSplitOptions.RemoveEmptyEntries)[0];

				// Example: port 80 and project "Alpha" open ...\Servers\80\Alpha, so settings are
				// kept per web application port and per project.
				fullKeyPath = string.Format(@"{0}\{1}\{2}", TFSURI_REGISTRYKEY, Request.Url.Port, projectUrl);
				key = Registry.LocalMachine.OpenSubKey(fullKeyPath);
				try
				{
					if(key != null)
					{
						connStr = key.GetValue(TFSURI_REGISTRYVALUE, null) as string;
						if(!string.IsNullOrEmpty(connStr))
						{
							if(!Uri.TryCreate(connStr, UriKind.Absolute, out tfsServerUri))
							{
								errorDiv.InnerText = "Could not parse the TFS Server Uri";
								return false;
							}

							eventStr = key.GetValue(EVENTSERVICE_REGISTRYVALUE, null) as string;
							// A missing event value leaves eventServiceUri null, which fails the
							// lookup below.
							if(!string.IsNullOrEmpty(eventStr))
							{
								if(!Uri.TryCreate(eventStr, UriKind.Absolute, out eventServiceUri))
								{
									errorDiv.InnerText = "Could not parse the Eventing Service Uri";
									return false;
								}
							}
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				finally
				{
					if(key != null)
					{
						key.Dispose();
					}
				}
			}

			return eventServiceUri != null;
		}

        /// <summary>
        /// Reads the registry on this server for a possible TFS server on a
        /// shared machine.
        /// </summary>
		private static bool GetTFSDetailsFromAppTierRegistry(ref Uri tfsServerUri, ref Uri eventServiceUri)
		{
			using(RegistryKey registry = Registry.LocalMachine.OpenSubKey(TFS_SERVER_KEY_PATH))
			{
				if(registry != null)
				{
					foreach(string name in registry.GetValueNames())
					{
						// The first named string value that parses wins, and a relative URI is
						// accepted too; the event service is assumed to be the same host on port
						// 80.
						if(!string.IsNullOrEmpty(name) &&
						    registry.GetValueKind(name) == RegistryValueKind.String &&
						    Uri.TryCreate(registry.GetValue(name, string.Empty).ToString(), UriKind.RelativeOrAbsolute, out tfsServerUri))
						{
							UriBuilder builder;
							builder = new UriBuilder(tfsServerUri);
							builder.Port = 80;
							eventServiceUri = builder.Uri;
							break;
						}
					}
					
					// Stays false when no value matched, so Page_Load shows the configuration
					// error.
					return eventServiceUri != null;
				}
			}

			return false;
		}
	}
}
