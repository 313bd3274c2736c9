// Stand-in for the report viewer control (Microsoft.Reporting.WebForms): it renders no report,
// it shows which report of which report server it would render.
using System;
using System.Net;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.Reporting.WebForms
{
    public interface IReportServerCredentials
    {
        WindowsIdentity ImpersonationUser { get; }

        ICredentials NetworkCredentials { get; }

        bool GetFormsCredentials(out Cookie authCookie, out string userName, out string password, out string authority);
    }

    /// <summary>A report on a report server, named by the server's URL and the report's path.</summary>
    public class ServerReport
    {
        public IReportServerCredentials ReportServerCredentials { get; set; }

        public Uri ReportServerUrl { get; set; }

        public string ReportPath { get; set; }

        /// <summary>Would fetch the report again; the stand-in renders none, so there is nothing to fetch.</summary>
        public void Refresh()
        {
        }
    }

    public class ReportViewer : WebControl
    {
        public ReportViewer()
            : base(HtmlTextWriterTag.Div)
        {
            ServerReport = new ServerReport();
        }

        public ServerReport ServerReport { get; private set; }

        public void Reset()
        {
            ServerReport = new ServerReport();
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(ServerReport.ReportPath))
            {
                return;
            }
            writer.Write("Report <span class=\"report-path\">{0}</span> of report server <span class=\"report-server\">{1}</span>",
                HttpUtility.HtmlEncode(ServerReport.ReportPath), HttpUtility.HtmlEncode(Convert.ToString(ServerReport.ReportServerUrl)));
        }
    }
}
