/*
 * Binds project names into ddlProjects and raises ProjectSelected when the user picks another one;
 * the ProjectListPresenter made in OnInit gets this control as its view and works through
 * Projects, SelectedProjectName and the event.
 */
using System;
using System.Linq;
using Fendetra.TeamSystem.SubscribedEventHandler.WebUI.Helpers;
using Fendetra.TeamSystem.SubscribedEventHandler.Presentation;
using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService.UserControls
{
    /// <summary>
    /// Lists the connected server's projects of the filtered types and lets the user pick one.
    /// </summary>
    public partial class ucProjectList : UserControlSessionObject, IProjectListView
    {
        ProjectListPresenter mPresenter;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Made on every request, after base.OnInit, since the page and this field are built
            // anew for each one.
            mPresenter = new ProjectListPresenter(this);
        }

        public event EventHandler ProjectSelected;

        public Project[] Projects
        {
            set
            {
                // Each name is both the text and the value of its entry; a null array throws here.
                ddlProjects.DataSource = value.Select(p => p.Name).ToArray();
                ddlProjects.DataBind();
            }
        }

        public string SelectedProjectName
        {
            get { return ddlProjects.SelectedValue; }
            set { ddlProjects.SelectedValue = value; }
        }

        protected void ddlProjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ProjectSelected != null)
            {
                ProjectSelected(this, EventArgs.Empty);
            }
        }
    }
}
