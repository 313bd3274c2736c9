using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Presentation;
using Fendetra.TeamSystem.SubscribedEventHandler.WebUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Fendetra.TeamSystem.SubscribedEventHandler.WebUI.UserControls
{
    public partial class ucListBuilder : UserControlSessionObject, IGlobalListView
    {
        #region Private members
        GlobalListPresenter mPresenter;
        #endregion

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.mPresenter = new GlobalListPresenter(this);
        }

        #region IGlobalListView Members

        /// <summary>
        /// Gets or sets the name of the control.
        /// </summary>
        /// <value>The name of the control.</value>
        public string GlobalListName
        {
            get
            {
                return this.lblTitle.Text;
            }
            set
            {
                this.lblTitle.Text = value;
            }
        }

        #region List Box Manipulation

        /// <summary>
        /// Occurs when [remove].
        /// </summary>
        public event EventHandler Remove;

        /// <summary>
        /// Occurs when [move up].
        /// </summary>
        public event EventHandler MoveUp;

        /// <summary>
        /// Occurs when [move down].
        /// </summary>
        public event EventHandler MoveDown;

        /// <summary>
        /// Occurs when [add new].
        /// </summary>
        public event EventHandler AddNew;

        /// <summary>
        /// Gets or sets the list.
        /// </summary>
        /// <value>The list.</value>
        public string[] List
        {
            get
            {
                List<string> items = new List<string>();

                foreach (ListItem item in this.lbItemList.Items)
                {
                    items.Add(item.Text);
                }

                return items.ToArray();
            }
            set
            {
                this.lbItemList.DataSource = value;
                this.lbItemList.DataBind();
                lblMsg.Text = String.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the selected list item.
        /// </summary>
        /// <value>The selected list item.</value>
        public string SelectedListItem
        {
            get
            {
                if (this.lbItemList.SelectedItem != null)
                {
                    return this.lbItemList.SelectedItem.Text;
                }
                else {
                    return null;
                }
            }
            set
            {
                foreach (ListItem item in this.lbItemList.Items)
                {
                    item.Selected = item.Text.Equals(value);
                }
            }
        }

        /// <summary>
        /// Gets the new item.
        /// </summary>
        /// <value>The new item.</value>
        public string NewItem
        {
            get
            {
                return this.txtAddItem.Text;
            }
        }

        #endregion

        #region Query Details
       
        /// <summary>
        /// Gets or sets the name of the project.
        /// </summary>
        /// <value>The name of the project.</value>
        public string ProjectName
        {
            get
            {
                   return this.hdnProjectName.Value;
            }
            set
            {
                this.hdnProjectName.Value = value;
            }
        }
        #endregion

        #region Persistance

        /// <summary>
        /// Gets or sets a value indicating whether [save list].
        /// </summary>
        /// <value><c>true</c> if [save list]; otherwise, <c>false</c>.</value>
        public bool SaveList
        {
            set
            {
                if (value && this.UpdateGlobalLists != null)
                {
                    this.UpdateGlobalLists(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Sets the error message.
        /// </summary>
        /// <value>The error MSG.</value>
        public string ErrorMsg
        {
            set
            {
                this.lblMsg.ForeColor = System.Drawing.Color.Red;
                this.lblMsg.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the save was successful.
        /// </summary>
        /// <value>The save was successful.</value>
        public bool SaveWasSuccessful
        {
            set
            {
                if (value)
                {
                    this.lblMsg.ForeColor = System.Drawing.Color.Green;
                    this.lblMsg.Text = string.Format("Global list '{0}' saved.", this.GlobalListName);
                }
            }
        }

        /// <summary>
        /// Occurs when [update global lists].
        /// </summary>
        public event EventHandler UpdateGlobalLists;

        #endregion

        #endregion

        #region Control Events

        /// <summary>
        /// Handles the Click event of the butAddItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void butAddItem_Click(object sender, System.EventArgs e)
        {
            if (this.AddNew != null)
            {
                this.AddNew(sender, e);
            }
        }

        /// <summary>
        /// Handles the Click event of the butRemove control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void butRemove_Click(object sender, System.EventArgs e)
        {
            if (this.Remove != null)
            {
                this.Remove(sender, e);
            }
        }

        /// <summary>
        /// Handles the Click event of the butMoveUp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void butMoveUp_Click(object sender, System.EventArgs e)
        {
            if (this.MoveUp != null)
            {
                this.MoveUp(sender, e);
            }
        }

        /// <summary>
        /// Handles the Click event of the butMoveDown control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void butMoveDown_Click(object sender, System.EventArgs e)
        {
            if (this.MoveDown != null)
            {
                this.MoveDown(sender, e);
            }
        }
        #endregion     
    }
}
