/*
 * Gives a presenter its connection settings, which are read from the query string on every access,
 * and shows its messages in a label. Setting ConnectToServer to true raises Connect for whatever
 * handlers are attached. A page does this from Page_Load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Drawing;
using Fendetra.TeamSystem.SubscribedEventHandler.WebUI.Helpers;
using Fendetra.TeamSystem.SubscribedEventHandler.Presentation;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Microsoft.TeamFoundation.Client;

namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls
{
    public partial class ucConnector : UserControlSessionObject, IConnectorView
    {
        ConnectorPresenter mPresenter;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The presenter is built in OnInit, which runs before the page's Page_Load sets
            // ConnectToServer.
            mPresenter = new ConnectorPresenter(this);
        }

        public string TfsServerName
        {
            get { return Request.QueryString["Server"]; }
        }

        public int TfsPort
        {
            // A missing or non-numeric Port makes int.Parse throw, and the property returns -1
            // instead.
            get { try { return int.Parse(Request.QueryString["Port"]); } catch (Exception) { return -1; } }
        }

        public string TfsProject
        {
            get { return Request.QueryString["Project"]; }
        }

        public string Message
        {
            set
            {
                // Color.Empty clears any red left behind by Error. Both setters turn CRLF into <br
                // /> so multi-line text shows on separate lines.
                lblMsg.ForeColor = Color.Empty;
                lblMsg.Text = value.Replace("\r\n", "<br />");
            }
        }

        public event EventHandler Connect;

        public bool ConnectToServer
        {
            set
            {
                // Setting the property to false, or setting it when no handler is attached, does
                // nothing.
                if (value && Connect != null)
                {
                    Connect(this, EventArgs.Empty);
                }
            }
        }

        public string Error
        {
            set
            {
                lblMsg.ForeColor = Color.Red;
                lblMsg.Text = value.Replace("\r\n", "<br />");
            }
        }

        public bool UseSSL
        {
            get
            {
                string s = Request.QueryString["SSL"];
                // Only "true", in any letter case, enables SSL. Any other value, or no value,
                // means false.
                return !string.IsNullOrEmpty(s) && s.Equals("true", StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }
}
