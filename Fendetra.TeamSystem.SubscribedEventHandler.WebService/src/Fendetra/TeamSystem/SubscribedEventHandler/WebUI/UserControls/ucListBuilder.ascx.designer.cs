namespace Fendetra.TeamSystem.SubscribedEventHandler.WebUI.UserControls
{
    public partial class ucListBuilder
    {
        protected global::System.Web.UI.WebControls.Label lblMsg;

        protected global::System.Web.UI.WebControls.Label lblTitle;

        protected global::System.Web.UI.WebControls.TextBox txtAddItem;

        protected global::System.Web.UI.WebControls.Button butAddItem;

        protected global::System.Web.UI.WebControls.ListBox lbItemList;

        protected global::System.Web.UI.WebControls.Button butRemove;

        protected global::System.Web.UI.WebControls.Button butMoveUp;

        protected global::System.Web.UI.WebControls.Button butMoveDown;

        protected global::System.Web.UI.WebControls.HiddenField hdnProjectName;
    }
}
