namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls
{
    public partial class ucConnector
    {
        protected global::System.Web.UI.WebControls.Label lblMsg;
    }
}
