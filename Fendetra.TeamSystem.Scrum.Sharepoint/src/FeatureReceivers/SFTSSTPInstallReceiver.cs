using System.IO;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace Fendetra.TeamSystem.Scrum.Sharepoint.FeatureReceivers
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    public class SFTSSTPInstallReceiver : SPFeatureReceiver
    {
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
            SPGlobalAdmin sharepoint = new SPGlobalAdmin();
            string stp =
                Path.Combine(properties.Definition.RootDirectory, @"ProvisionedFiles\sfts.stp");
            // With no template file nothing is changed, so an existing SCRUM template is left in
            // place.
            if (File.Exists(stp))
            {
                // Adding a template whose name already exists for locale 1033 is avoided by
                // deleting the old one first, which makes reinstalling repeatable.
                if (sharepoint.ListCustomGlobalWebTemplates(1033).Contains("SCRUM"))
                    sharepoint.DeleteCustomGlobalWebTemplate("SCRUM", 1033);

                // Only the 1033 locale is handled, so the template is removed under the same
                // locale it was checked against.
                sharepoint.AddCustomGlobalWebTemplate(stp, "SCRUM", "Scrum for Team System");
            }
        }

        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
            SPGlobalAdmin sharepoint = new SPGlobalAdmin();
            if (sharepoint.ListCustomGlobalWebTemplates(1033).Contains("SCRUM"))
                sharepoint.DeleteCustomGlobalWebTemplate("SCRUM", 1033);
        }

        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            // Deactivation removes the template, so activation adds it back as installing does.
            FeatureInstalled(properties);
        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            // Deactivation removes the template just as uninstall does, until the feature is
            // activated again.
            SPGlobalAdmin sharepoint = new SPGlobalAdmin();
            if (sharepoint.ListCustomGlobalWebTemplates(1033).Contains("SCRUM"))
                sharepoint.DeleteCustomGlobalWebTemplate("SCRUM", 1033);
        }
    }
}
