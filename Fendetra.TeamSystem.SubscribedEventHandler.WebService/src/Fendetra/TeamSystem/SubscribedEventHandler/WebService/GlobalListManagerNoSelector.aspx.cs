using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService
{
    public partial class GlobalListManagerNoSelector : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //if the session is new there is no point in trying to load any grid / chart data because no server object
            if (!this.IsPostBack ||
                (this.IsPostBack && this.Session.IsNewSession))
            {
                // Also reconnects when a postback arrives in a new session, since no earlier
                // session state exists then.
                ucConnector1.ConnectToServer = true;
            }
        }
    }
}
