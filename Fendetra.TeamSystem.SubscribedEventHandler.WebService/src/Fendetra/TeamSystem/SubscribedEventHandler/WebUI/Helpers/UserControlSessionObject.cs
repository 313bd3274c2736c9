/*
 * Stores per-session state for derived user controls in the ASP.NET session under fixed keys. The
 * state is a GUID string created on first read and a connected Team Foundation server object.
 * Every accessor first checks that a current context and session exist, and throws when either is
 * missing. SessionHasExpired is true only on the first request of a session, which includes the
 * request that follows a timeout.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.TeamFoundation.Client;
using System.Web.SessionState;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;

namespace Fendetra.TeamSystem.SubscribedEventHandler.WebUI.Helpers
{
    public abstract class UserControlSessionObject : UserControl, ISessionObject, IRequiresSessionState
    {
        private bool SessionExists
        {
            get
            {
                // The check is false outside a request and on pages where session state is off.
                return (HttpContext.Current != null && HttpContext.Current.Session != null);
            }
        }

        public bool SessionHasExpired
        {
            get
            {
                return SessionExists && HttpContext.Current.Session.IsNewSession;
            }
        }

        #region Private Members

        /// <summary>
        /// These keys are shared by all derived controls in one session, so each instance reads and
        /// writes the same values.
        /// </summary>
        private const string SESSION_ID_STRING = "TFS_SessionId";
        private const string CONNECTED_SERVER = "TFS_ConnectedServer";
        /// <summary>
        /// The {0} is filled with a description of the operation that failed.
        /// </summary>
        private const string CONNECT_ERROR_MSG = "An error occured while {0}. Cannot access the current session object";
        
        #endregion
        
        #region Public Methods

        /// <summary>
        /// Gets the unique Session Id.
        /// </summary>
        /// <value>The session id.</value>
        public string SessionId
        {
            get
            {
                if (SessionExists)
                {
                    if (HttpContext.Current.Session[SESSION_ID_STRING] == null)
                    {
                        // The first read stores a new GUID string, and later reads in the same
                        // session return that same string.
                        HttpContext.Current.Session[SESSION_ID_STRING] = Guid.NewGuid().ToString();
                    }

                    return (string)HttpContext.Current.Session[SESSION_ID_STRING];
                }
                else
                {
                    throw new Exception(string.Format(CONNECT_ERROR_MSG, "accessing the session Id value"));
                }
            }
        }

        /// <summary>
        /// Gets the connected server.
        /// </summary>
        /// <value>The connected server.</value>
        public TeamFoundationServer ConnectedServer
        {
            get
            {
                if (SessionExists)
                {
                    // This returns null when nothing has been stored yet. The cast throws if a
                    // different type sits under the key.
                    return (TeamFoundationServer)HttpContext.Current.Session[CONNECTED_SERVER];
                }
                else
                {
                    throw new Exception(string.Format(CONNECT_ERROR_MSG, "retreiving the TFS instance"));
                }
            }
            
            set
            {
                if (SessionExists)
                {
                    // Assigning null stores null, so the next read returns null.
                    HttpContext.Current.Session[CONNECTED_SERVER] = value;
                }
                else
                {
                    throw new Exception(string.Format(CONNECT_ERROR_MSG, "writting the TFS instance"));
                }
            }
        }

        #endregion
    }
}
