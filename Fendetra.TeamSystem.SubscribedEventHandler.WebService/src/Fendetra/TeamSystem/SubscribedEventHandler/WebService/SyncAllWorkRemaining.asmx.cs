/*
 * Exposes one web method that queues a request to synchronise remaining work for a project. The
 * queue service is resolved on every call. The identity carries only the server URL.
 */
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ComponentModel;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;

namespace Fendetra.TeamSystem.SubscribedEventHandler.WebService
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class SyncAllWorkRemaining : System.Web.Services.WebService
    {
        [WebMethod]
        public void Start(string teamFoundationServerURL,string projectName)
        {
            ITSEventQueueService eventQueueService = DependencyResolver.GetImplementation<ITSEventQueueService>();

            TFSIdentity tfsIdentity = new TFSIdentity();
            tfsIdentity.Url = teamFoundationServerURL;

            SynchroniseWorkRemainingEvent syncEvent = new SynchroniseWorkRemainingEvent();

            syncEvent.ProjectName = projectName;

            // The event and the identity travel together, so whatever processes the queue knows
            // which server the project belongs to.
            eventQueueService.Enqueue(syncEvent, tfsIdentity);

        }
    }
}
