using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Presentation;
using Fendetra.TeamSystem.SubscribedEventHandler.WebUI.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls
{
    public partial class ucListBuilderContainer : UserControl, IGlobalListContainerView
    {
        GlobalListViewCollectionPresenter mPresenter;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Created in OnInit so anything the presenter attaches to Load is in place before
            // OnLoad raises it.
            this.mPresenter = new GlobalListViewCollectionPresenter(this);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // If the user cancels the confirm, no postback occurs and butRefresh_Click does not
            // run.
            this.butRefresh.Attributes.Add("onclick","JavaScript: return confirm('Refresh page and lose all unsaved changes?');");
            // The label keeps its text in ViewState, so clearing it here stops an earlier Message
            // or Error from showing again.
            this.lblMessage.Text = string.Empty;
        }

        #region IGlobalListContainerView Members

        /// <summary>
        /// Occurs when [save lists].
        /// </summary>
        public event EventHandler SaveLists;

        /// <summary>
        /// Gets the global lists.
        /// </summary>
        /// <value>The global lists.</value>
        public IGlobalListView[] GlobalLists
        {
            get { 
                // Only children implementing IGlobalListView are returned, in placeholder order.
                // The result is an empty array when there are none.
                List<IGlobalListView> controls = new List<IGlobalListView>();

                foreach (System.Web.UI.Control c in this.phGlobalListControls.Controls)
                {
                    if ( typeof(IGlobalListView)
                            .IsAssignableFrom(c.GetType()))
                        controls.Add(c as  IGlobalListView);
                }

                return controls.ToArray();
            }
        }



        /// <summary>
        /// Sets the name of the global list.
        /// </summary>
        /// <value>The name of the global list.</value>
        public string[] GlobalListNames
        {
            // Each set replaces every list control. An empty array leaves none, and null fails in
            // the foreach.
            set
            {
                //clear the current list of controls
                this.phGlobalListControls.Controls.Clear();

                ucListBuilder control;

                foreach (string s in value)
                {
                    //create a new control and add it to the page
                    control = (this.Page.LoadControl("~/UserControls/ucListBuilder.ascx") as ucListBuilder);
                    // Added before its properties are set, so the child has already caught up with
                    // this control's lifecycle when they are assigned.
                    this.phGlobalListControls.Controls.Add(control);
                    //assign the list name and project to the child control
                    control.GlobalListName = s;
                    control.ProjectName = this.ProjectName;
                }
            }
        }

        /// <summary>
        /// Gets the name of the project.
        /// </summary>
        /// <value>The name of the project.</value>
        public string ProjectName
        {
            get
            {
                // Null when the query string has no "project" key.
                return this.Request.QueryString["project"];
            }
        }

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            set {
                this.lblMessage.Text = value;
                this.lblMessage.ForeColor = System.Drawing.Color.Green;
            }
        }

        /// <summary>
        /// Sets the error.
        /// </summary>
        /// <value>The error.</value>
        public string Error
        {
            set
            {
                this.lblMessage.Text = value;
                this.lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }


        /// <summary>
        /// Handles the Click event of the Save Lists button
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public void butSaveLists_OnClick(object sender, EventArgs e)
        {
            // Does nothing when no handler is attached.
            if (this.SaveLists != null)
            {
                this.SaveLists(sender, e);
            }

        }

        /// <summary>
        /// Handles the Click event of the butRefresh control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void butRefresh_Click(object sender, EventArgs e)
        {
            // Redirecting to the same URL turns the postback into a fresh GET, so posted edits are
            // discarded.
            Response.Redirect(Request.Url.AbsoluteUri);
        }
        #endregion
        #region IUserControl Members

        /// <summary>
        /// Occurs when [load].
        /// </summary>
        event EventHandler IGlobalListContainerView.Load
        {
            // Forwards the interface event to the control's own Load event.
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        #endregion
    }
}
