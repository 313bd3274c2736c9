namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService
{
    public partial class GlobalListManagerNoSelector
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls.ucConnector ucConnector1;

        protected global::Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls.ucListBuilderContainer ucListBuilderContainer1;
    }
}
