using System;
using Fendetra.TeamSystem.Scrum.Sharepoint.FeatureReceivers;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace SharePointFeatureExample
{
    /// <summary>
    /// Does SharePoint's part for the site template feature: calls its receiver as SharePoint does
    /// when the feature in FEATUREFOLDER is installed, activated, deactivated or uninstalled (handing it the
    /// folder's full path, as SharePoint does), then says whether the SCRUM template is in the store
    /// ($SHAREPOINT_STANDIN_DIR).
    /// Usage: SharePointFeatureExample install|activate|deactivate|uninstall FEATUREFOLDER
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: SharePointFeatureExample install|activate|deactivate|uninstall FEATUREFOLDER");
                return 1;
            }
            var properties = new SPFeatureReceiverProperties { Definition = new SPFeatureDefinition { RootDirectory = System.IO.Path.GetFullPath(args[1]) } };
            var receiver = new SFTSSTPInstallReceiver();
            switch (args[0])
            {
                case "install":
                    receiver.FeatureInstalled(properties);
                    break;
                case "activate":
                    receiver.FeatureActivated(properties);
                    break;
                case "deactivate":
                    receiver.FeatureDeactivating(properties);
                    break;
                case "uninstall":
                    receiver.FeatureUninstalling(properties);
                    break;
                default:
                    Console.WriteLine("Unknown action: " + args[0]);
                    return 1;
            }
            bool installed = new SPGlobalAdmin().ListCustomGlobalWebTemplates(1033).Contains("SCRUM");
            Console.WriteLine("Feature {0}: SCRUM template {1}", args[0], installed ? "installed" : "not installed");
            return 0;
        }
    }
}
