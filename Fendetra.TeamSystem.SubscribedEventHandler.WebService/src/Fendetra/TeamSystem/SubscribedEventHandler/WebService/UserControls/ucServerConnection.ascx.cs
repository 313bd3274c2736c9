/*
 * Holds the server name, port and SSL choice; a click on butConnect raises Connect, and the
 * ServerConnectionPresenter made in OnInit gets this control as its view. The getters read the
 * boxes as typed, while Uri and the status setters only write labels. ConnectionState,
 * ConnectionError, HasValidConnectionDetails and SessionExpired all write lblStatus, so the last
 * one set decides its text and colour.
 */
using System;
using System.Drawing;
using Fendetra.TeamSystem.SubscribedEventHandler.WebUI.Helpers;
using Fendetra.TeamSystem.SubscribedEventHandler.Presentation;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Constants.Enums;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls
{
    /// <summary>
    /// Lets the user enter the team server's name, port and SSL use and connect to it.
    /// </summary>
    public partial class ucServerConnection : UserControlSessionObject, IServerConnectionView
    {
        ServerConnectionPresenter mPresenter;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            mPresenter = new ServerConnectionPresenter(this);
        }

        public event EventHandler Connect;

        public string ServerName
        {
            get { return txtServer.Text.Trim(); }
        }

        public int Port
        {
            // Empty or non-numeric text such as "80a" gives -1 instead of an exception; the range
            // is not checked, so "0" passes.
            get { try { return int.Parse(txtPort.Text); } catch (Exception) { return -1; } }
        }

        public bool UseSSL
        {
            get { return chkSSL.Checked; }
        }

        public string Uri
        {
            set { lblUri.Text = value; }
        }

        public ConnectionState ConnectionState
        {
            set
            {
                // Error and NotConnected alike show "Not connected" in red.
                lblStatus.ForeColor = value == ConnectionState.Connected ? Color.Green : Color.Red;
                lblStatus.Text = value == ConnectionState.Connected ? "Connected" : "Not connected";
            }
        }

        public string ConnectionError
        {
            set
            {
                lblStatus.ForeColor = Color.Red;
                lblStatus.Text = value;
            }
        }

        public bool HasValidConnectionDetails
        {
            set
            {
                // False writes the message; true leaves lblStatus as it is.
                if (!value)
                {
                    ConnectionError = "The server connection details are not valid.";
                }
            }
        }

        public bool IsFirstRun
        {
            // The getter is true while nothing is stored, so a new control starts as a first run;
            // setting false keeps false in ViewState across postbacks, and setting true stores
            // null again.
            get { return ViewState["IsFirstRun"] == null; }
            set { ViewState["IsFirstRun"] = value ? null : (object)false; }
        }

        public bool SessionExpired
        {
            set
            {
                if (value)
                {
                    ConnectionError = "The session has expired. Please connect again.";
                }
            }
        }

        protected void butConnect_Click(object sender, EventArgs e)
        {
            if (Connect != null)
            {
                Connect(this, EventArgs.Empty);
            }
        }
    }
}
