/*
 * A Prism pub/sub event with no payload, published and subscribed through the event aggregator.
 */
using Prism.Events;

namespace PrinoTra.PubSubEvents
{
    public class RefreshRequestedEvent : PubSubEvent
    {
    }
}
