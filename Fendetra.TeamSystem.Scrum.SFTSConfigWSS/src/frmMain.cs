/*
 * Collects a SharePoint site URI, a Team Foundation Server URI and an eventing service URI, then
 * stores the last two as string values under a per-site subkey of a fixed HKEY_LOCAL_MACHINE key.
 * Edits to the text boxes and the checkbox both run txtbox_TextChanged, which decides whether
 * Apply is enabled. Apply clears old errors, parses the URIs with ValidateUris, builds the subkey
 * name with GetWSSRegistrySubKey, asks before overwriting an existing subkey, and writes both
 * values with SetRegistryValues. After success, invalid input or a declined overwrite, Apply is
 * disabled until the user edits a field again.
 */
using System;
using System.Windows.Forms;
using System.Configuration;
using Microsoft.Win32;

namespace Fendetra.TeamSystem.Scrum.SFTSConfigWSS
{
    /// <summary>
    /// Main form for the SharePoint configuration tool
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// Root key under HKEY_LOCAL_MACHINE; each configured site gets its own subkey below it,
        /// named from the site's port and path.
        /// </summary>
        private const string TFSURI_REGISTRYKEY = @"SOFTWARE\Fendetra\Agile Software Development with Scrum\Servers";
        private const string TFSURI_REGISTRYVALUE = "TfsServerUri";
        private const string EVENTSERVICE_REGISTRYVALUE = "EventServerUri";

        /// <summary>
        /// Main Form constructor
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checks every box even after one fails, so all bad fields get an error icon at once. A
        /// URI that fails to parse stays null and the method returns false, so the caller never
        /// uses it.
        /// </summary>
        private bool ValidateUris(ref Uri wssUri, ref Uri tfsUri, ref Uri eventingServiceUri)
        {
            bool result = true;

            if (!Uri.TryCreate(txtWSSUri.Text, UriKind.Absolute, out wssUri))
            {
                this.errorProvider.SetError(this.txtWSSUri, "Invalid Uri");
                result = false;
            }

            if (!Uri.TryCreate(txtTfsUri.Text, UriKind.Absolute, out tfsUri))
            {
                this.errorProvider.SetError(this.txtTfsUri, "Invalid Uri");
                result = false;
            }

            if (chkUseDefaultEventService.Checked)
            {
                //The default uri is the same domain as the TFS uri, but uses port 80
                if (tfsUri != null)
                {
                    UriBuilder builder = new UriBuilder(tfsUri);
                    builder.Port = 80;
                    eventingServiceUri = builder.Uri;
                }
            }
            else if (!Uri.TryCreate(txtEventingService.Text, UriKind.Absolute, out eventingServiceUri))
            {
                this.errorProvider.SetError(this.txtEventingService, "Invalid Uri");
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Builds the subkey name as the port, a backslash, and the first element of the path split
        /// on either slash kind, limited to two elements. An empty return tells btnApply_Click that
        /// the error has already been shown and nothing should be written.
        /// </summary>
        private string GetWSSRegistrySubKey(Uri wssUri)
        {
            string[] uriParts;
            try
            {
                uriParts = wssUri.AbsolutePath.Split(new char[] { '\\', '/' }, 2, StringSplitOptions.RemoveEmptyEntries);
                // A site URI whose path is only "/" leaves no elements after empty entries are
                // removed, so it is rejected here.
                if (uriParts.Length < 1)
                {
                    MessageBox.Show("Invalid WSS path. Please ensure it is in the format http://server:port/path", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.errorProvider.SetError(this.txtWSSUri, "Invalid Uri");
                    return string.Empty;
                }
                else
                {
                    return string.Format("{0}\\{1}", wssUri.Port, uriParts[0]);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Coould not parse WSS Uri", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.errorProvider.SetError(this.txtWSSUri, "Invalid Uri");
                return string.Empty;
            }
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            Uri wssUri = null, tfsUri = null, eventingServiceUri = null;
            // Removes error icons from the previous attempt so only this attempt's problems are
            // marked.
            this.errorProvider.Clear();

            if (ValidateUris(ref wssUri, ref tfsUri, ref eventingServiceUri))
            {
                try
                {
                    // Opens the key writable, which needs permission to change HKEY_LOCAL_MACHINE.
                    // A SecurityException from this block is caught below and ends the program.
                    RegistryKey cgoRootKey = Registry.LocalMachine.OpenSubKey(TFSURI_REGISTRYKEY, true);
                    //Root key not in registry
                    if (cgoRootKey == null)
                    {
                        cgoRootKey = Registry.LocalMachine.CreateSubKey(TFSURI_REGISTRYKEY);
                    }
                    // The using block disposes the root key, whether it was opened or created.
                    using (RegistryKey openedRootKey = cgoRootKey)
                    {
                        // An empty name means GetWSSRegistrySubKey has already reported the
                        // problem, so Apply is just disabled.
                        string wssSubKeyName = GetWSSRegistrySubKey(wssUri);
                        if (!string.IsNullOrEmpty(wssSubKeyName))
                        {
                            RegistryKey wssConfigKey = cgoRootKey.OpenSubKey(wssSubKeyName, true);
                            using (RegistryKey openedConfigKey = wssConfigKey)
                            {

                                // An existing subkey means this site is already configured, so its
                                // current values are shown and the user must confirm the
                                // overwrite.
                                if (wssConfigKey != null)
                                {
                                    string currentTfsUriRegistryValue = wssConfigKey.GetValue(TFSURI_REGISTRYVALUE, null) as string;
                                    string currentEventServiceRegistryValue = wssConfigKey.GetValue(EVENTSERVICE_REGISTRYVALUE, null) as string;

                                    if (MessageBox.Show(string.Format("The following SharePoint site {0} is already configured to use Fendetra Scrum for Team System. \n\n Current Configuration:\n\n\tTFS Server: {1}\n\tEventing Service: {2}\n\nDo you wish to overwrite the current values?", wssUri.ToString(), currentTfsUriRegistryValue, currentEventServiceRegistryValue), "SFTSConfigWss", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                    {
                                        // Declining keeps the old values and disables Apply until
                                        // the user edits a field.
                                        this.errorProvider.SetError(this.txtWSSUri, "Already configured");
                                        this.btnApply.Enabled = false;
                                        return;
                                    }
                                }
                                else
                                {
                                    wssConfigKey = cgoRootKey.CreateSubKey(wssSubKeyName);
                                }
                                // Both URIs are non-null here because ValidateUris returned true;
                                // with the default checkbox set, the eventing value is the port-80
                                // form of the TFS URI.
                                bool applied = this.SetRegistryValues(wssConfigKey, tfsUri.ToString(), eventingServiceUri.ToString());
                                // A subkey created above is not covered by the using block.
                                wssConfigKey.Close();

                                // On failure SetRegistryValues has already shown the error, and
                                // Apply stays enabled.
                                if (applied)
                                {
                                    MessageBox.Show("The Fendetra Scrum for Team System WSS Configuration has successfully been applied", "Configuration Applied", MessageBoxButtons.OK);
                                    this.btnApply.Enabled = false;
                                }
                            }
                        }
                        else
                        {
                            this.btnApply.Enabled = false;
                        }
                    }
                }
                catch (System.Security.SecurityException securityException)
                {
                    MessageBox.Show(securityException.Message, "Permission Denied", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // A SecurityException ends the process with exit code 1 instead of leaving the
                    // form open.
                    Environment.Exit(1);
                }
                catch (Exception exception)
                {
                    // Any other exception is shown, and the form stays open for another try.
                    MessageBox.Show(exception.Message, "Permission Denied", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                this.btnApply.Enabled = false;
            }
        }

        /// <summary>
        /// Writes both values as REG_SZ strings. If the second write throws, the first value has
        /// already been written.
        /// </summary>
        private bool SetRegistryValues(RegistryKey cgoKey, string tfsUriRegistryValue, string eventServiceRegistryValue)
        {
            try
            {            
                cgoKey.SetValue(TFSURI_REGISTRYVALUE, tfsUriRegistryValue, RegistryValueKind.String);
                cgoKey.SetValue(EVENTSERVICE_REGISTRYVALUE, eventServiceRegistryValue, RegistryValueKind.String);
                return true;
            }
            catch (Exception e)
            {
                // The caller then reports no success and leaves Apply enabled for a retry.
                MessageBox.Show(string.Format("Could not set the registry values. Error: {0}", e.Message), "Error setting registry values", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Using the default eventing URI disables the manual field and its label. Apply is then
        /// re-evaluated, because the required fields have changed.
        /// </summary>
        private void chkUseDefaultEventService_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox chk = (CheckBox)sender;
            this.lblEventingServiceUri.Enabled = !chk.Checked;
            this.txtEventingService.Enabled = !chk.Checked;
            this.checkApplyStatus();
        }

        /// <summary>
        /// Enables Apply only when the site and TFS boxes are non-empty and either the default
        /// checkbox is checked or the eventing box is non-empty. This checks only that the text is
        /// present; parsing waits until Apply is clicked.
        /// </summary>
        private void txtbox_TextChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtWSSUri.Text) && !string.IsNullOrEmpty(txtTfsUri.Text))
            {

                if (!chkUseDefaultEventService.Checked && !string.IsNullOrEmpty(txtEventingService.Text))
                {
                    this.btnApply.Enabled = true;
                }
                else if (chkUseDefaultEventService.Checked)
                {
                    this.btnApply.Enabled = true;
                }
                else
                {
                    this.btnApply.Enabled = false;
                }
            }
            else
            {
                this.btnApply.Enabled = false;
            }
        }

        /// <summary>
        /// Reuses the text-change rules so the checkbox handler and the text boxes apply the same
        /// Apply condition.
        /// </summary>
        private void checkApplyStatus()
        {
            this.txtbox_TextChanged(this, EventArgs.Empty);
        }
    }
}
