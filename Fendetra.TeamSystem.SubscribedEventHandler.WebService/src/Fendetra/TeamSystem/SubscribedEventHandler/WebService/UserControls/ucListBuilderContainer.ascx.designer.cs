namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls
{
    public partial class ucListBuilderContainer
    {
        protected global::System.Web.UI.WebControls.Label lblMessage;

        protected global::System.Web.UI.WebControls.PlaceHolder phGlobalListControls;

        protected global::System.Web.UI.WebControls.Button butSaveLists;

        protected global::System.Web.UI.WebControls.Button butRefresh;
    }
}
