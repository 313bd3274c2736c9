namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls
{
    public partial class ucProjectList
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlProjects;
    }
}
