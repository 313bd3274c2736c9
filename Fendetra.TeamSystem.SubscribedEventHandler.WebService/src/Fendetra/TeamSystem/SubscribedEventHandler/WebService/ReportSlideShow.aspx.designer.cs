namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService
{
    public partial class ReportSlideShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm ReportSlideForm;

        protected global::System.Web.UI.WebControls.Label lblErrorMessage;

        protected global::Microsoft.Reporting.WebForms.ReportViewer ReportViewer;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidDisplayIndex;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hidProjectNames;

        protected global::System.Web.UI.Timer ReportPauseTimer;

        protected global::System.Web.UI.ScriptManager ReportScriptManager;
    }
}
