/*
 * Receives a change notification as two XML strings: the event and the identity. It deserializes
 * each one through the base class and enqueues the pair.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using Fendetra.TeamSystem.SubscribedEventHandler.Services.Interfaces;
using Fendetra.TeamSystem.SubscribedEventHandler.Services;


[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
[System.Web.Services.WebServiceAttribute(Namespace = "http://schemas.fendetra.example/TeamFoundation/2005/06/Services/Notification/Extensibility", Description = "")]
public class WorkItemChangedEndpoint : EndpointBase
{
    /// <summary>
    /// The SOAP action and request namespace must match what the notification sender uses, or the
    /// request is not bound to this method.
    /// </summary>
    [WebMethod,
    SoapDocumentMethod("http://schemas.microsoft.com/TeamFoundation/2005/06/Services/Notification/03/Notify", 
                RequestNamespace="http://schemas.microsoft.com/TeamFoundation/2005/06/Services/Notification/03")]
    public void Notify(string eventXml, string tfsIdentityXml)
    {
        // If either string is malformed, the exception stops the call before anything is enqueued.
        WorkItemChangedEvent workItemChangedEvent = this.CreateInstance<WorkItemChangedEvent>(eventXml);
        TFSIdentity tfsIdentity = this.CreateInstance<TFSIdentity>(tfsIdentityXml);

        this.TFSEventQueueService.Enqueue(workItemChangedEvent, tfsIdentity);
    }
}
