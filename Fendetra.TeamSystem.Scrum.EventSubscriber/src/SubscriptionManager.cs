/*
 * Wraps the server's event service. Each public method first resolves an IEventService for the
 * named server and then either subscribes or unsubscribes. New subscriptions are set up for
 * immediate SOAP delivery to the given endpoint address.
 */
using System;

using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Server;
using System.Net;

namespace Fendetra.TeamSystem.Scrum.EventSubscriber
{
    public class SubscriptionManager
    {
        public SubscriptionManager()
        {
        }

        public int CreateNotificationSubscription(string tfsName, string userCredentials, string eventType, string filter, string soapEndPoint)
        {
            int subscriptionId = 0;
            // Only a WebException is caught, and it leaves the result at 0, which the caller
            // treats as no subscription. Any other exception reaches the caller.
            try
            {
                IEventService subscriptionService = this.GetEventService(tfsName);

                DeliveryPreference dp = new DeliveryPreference();
                dp.Type = DeliveryType.Soap;
                dp.Schedule = DeliverySchedule.Immediate;
                dp.Address = soapEndPoint;

                subscriptionId = subscriptionService.SubscribeEvent(userCredentials, eventType, filter, dp);
            }
            catch (WebException)
            {
            }

            return subscriptionId;
        }

        public int RemoveNotificationSubscription(string tfsName, int subscriptionId)
        {
            IEventService subscriptionService = this.GetEventService(tfsName);
            subscriptionService.UnsubscribeEvent(subscriptionId);

            // The method returns the number it was given, not a value obtained from the server.
            return subscriptionId;                
        }

        private IEventService GetEventService(string tfsName)
        {
            // The service is looked up again on every call, so no connection is held between
            // creating and removing a subscription.
            TeamFoundationServer tfs = TeamFoundationServerFactory.GetServer(tfsName);
            IEventService subscriptionService = (IEventService)tfs.GetService(typeof(Microsoft.TeamFoundation.Server.IEventService));

            return subscriptionService;
        }    
    }
}
