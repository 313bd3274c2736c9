namespace Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure
{
    using Fendetra.TeamSystem.SubscribedEventHandler.Infrastructure.Interfaces;

    /// <summary>
    /// One global list of a project as the global list service saves it.
    /// </summary>
    public class GlobalListDataContainer
    {
        public GlobalListDataContainer()
        {
        }

        /// <summary>
        /// Takes the list shown by a view, with the server the view is connected to.
        /// </summary>
        public GlobalListDataContainer(IGlobalListView view)
        {
            ServerUrl = view.ConnectedServer == null ? null : view.ConnectedServer.Uri.AbsoluteUri;
            ProjectName = view.ProjectName;
            ListName = view.GlobalListName;
            List = view.List;
            SessionId = view.SessionId;
        }

        public string ServerUrl { get; set; }

        public string ProjectName { get; set; }

        public string ListName { get; set; }

        public string[] List { get; set; }

        public string SessionId { get; set; }
    }
}
