namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls
{
    public partial class ucServerConnection
    {
        protected global::System.Web.UI.WebControls.TextBox txtServer;

        protected global::System.Web.UI.WebControls.TextBox txtPort;

        protected global::System.Web.UI.WebControls.CheckBox chkSSL;

        protected global::System.Web.UI.WebControls.Button butConnect;

        protected global::System.Web.UI.WebControls.Label lblUri;

        protected global::System.Web.UI.WebControls.Label lblStatus;
    }
}
