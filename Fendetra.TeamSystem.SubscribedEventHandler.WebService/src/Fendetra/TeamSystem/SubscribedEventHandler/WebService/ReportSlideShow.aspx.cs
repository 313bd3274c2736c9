/*
 * Shows one server report per request and steps through a list of reports. The timer sets the pace
 * and a hidden field holds the position between postbacks. Each project name is paired with every
 * report listed in an XML file, and the file's path comes from app settings. Each pass moves the
 * stored index forward by one and wraps it back to zero. The timer interval is then set from the
 * chosen report's DisplaySeconds.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Net;
using System.Security.Principal;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Configuration;

using Microsoft.Reporting.WebForms;

namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService
{
    public partial class ReportSlideShow : System.Web.UI.Page
    {
        private const string PROJECT_QUERY_STRING_PARAM = "Projects";
        private const string ATTRIB_DISPLAY_SECONDS = "DisplaySeconds";
        private const string REPORT_SLIDESHOW_LIST = "ReportSlideShowList";
        private const string REPORT_SERVER_URL = "TFSReportServer";
        private const int DEFAULT_PAUSE_DURATION = 30;

        protected void Page_Load(object sender, EventArgs e)
        {
            string sProjectNames = hidProjectNames.Value;

            // The hidden field takes priority, and the query string is read only when the field is
            // empty.
            if (sProjectNames == null || string.IsNullOrEmpty(sProjectNames))
            {
                sProjectNames = Request.QueryString[PROJECT_QUERY_STRING_PARAM];
            }

            if (string.IsNullOrEmpty(sProjectNames))
            {
                lblErrorMessage.Visible = true;
                return;
            }
            else
            {
                lblErrorMessage.Visible = false;
            }

            // The names are split on commas without trimming, so "A, B" yields "A" and " B", and
            // the space ends up in the report path.
            string[] sProjectsArray = sProjectNames.Split(new char[] { ',' });
            
            string sProjectDefinitionFile = HttpContext.Current.Request.MapPath(ConfigurationManager.AppSettings[REPORT_SLIDESHOW_LIST]);

            XDocument reportsList = XDocument.Load(sProjectDefinitionFile);

            ReportViewer.Reset();
            this.ReportViewer.ServerReport.ReportServerCredentials = new ScrumReportServerCredentials();
            this.ReportViewer.ServerReport.ReportServerUrl = new Uri(ConfigurationManager.AppSettings[REPORT_SERVER_URL]);
            
            // XDocument.Elements().First() is the root element, and Descendants() returns every
            // element at any depth below it. Example: with projects "A,B" and reports R1
            // (DisplaySeconds=10) and R2 (no attribute), the array is A/R1 10000, A/R2 30000, B/R1
            // 10000, B/R2 30000. The order is project-major and the durations are in milliseconds
            // for the timer. A non-numeric attribute makes int.Parse throw.
            var Reports = sProjectsArray.SelectMany(p => reportsList.Elements().First().Descendants().Select(d => new { ProjectName = p, ReportName = d.Value, Duration = (d.Attribute(ATTRIB_DISPLAY_SECONDS) == null ? DEFAULT_PAUSE_DURATION : int.Parse(d.Attribute(ATTRIB_DISPLAY_SECONDS).Value)) * 1000 })).ToArray();
            
            if (Reports.Length == 0)
            {
                return;
            }

            int nDisplaySubscript;
            var ReportToDisplay = Reports[0];
            
            if (hidDisplayIndex.Value != String.Empty)
            {
                int nMaxIndex = Reports.Length;
                nDisplaySubscript = Convert.ToInt32(hidDisplayIndex.Value);
                // With four reports, a stored 1 becomes 2 and a stored 3 becomes 0. Any stored
                // value at or past the last index restarts at 0.
                nDisplaySubscript = (nDisplaySubscript >= (nMaxIndex - 1)) ? 0 : nDisplaySubscript + 1;            
                ReportToDisplay = Reports[nDisplaySubscript];
            }
            else
            {
                nDisplaySubscript = 0;
            }

            // The index written back here is the value the next postback starts from.
            hidDisplayIndex.Value = nDisplaySubscript.ToString();
            
            ReportPauseTimer.Interval = ReportToDisplay.Duration;
        
            // A project "A" and report "R1" give the path "/A/R1".
            ReportViewer.ServerReport.ReportPath = String.Format("/{0}/{1}", ReportToDisplay.ProjectName, ReportToDisplay.ReportName);
            ReportViewer.ServerReport.Refresh();
            
        }

        /// <summary>
        /// Sets no impersonation and sends the process's default network credentials. Returning
        /// false turns off forms authentication.
        /// </summary>
        internal class ScrumReportServerCredentials : IReportServerCredentials
        {
            #region IReportServerCredentials Members

            WindowsIdentity IReportServerCredentials.ImpersonationUser
            {
                get { return null; }
            }

            ICredentials IReportServerCredentials.NetworkCredentials
            {
                get { return CredentialCache.DefaultNetworkCredentials; }
            }

            bool IReportServerCredentials.GetFormsCredentials(out Cookie authCookie, out string userName, out string password, out string authority)
            {
                authCookie = null;
                userName = string.Empty;
                password = string.Empty;
                authority = string.Empty;
                return false;
            }

            #endregion

        }
    }
}
