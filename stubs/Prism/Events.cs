// Stand-in for Prism (Prism.Forms/DryIoc): event aggregator with payload-free publish/subscribe events.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Events
{
    public enum ThreadOption { PublisherThread, UIThread, BackgroundThread }

    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    public abstract class EventBase { }

    /// <summary>An event without payload; each subscriber is called on the thread it asked for.</summary>
    public class PubSubEvent : EventBase
    {
        private readonly List<KeyValuePair<Action, ThreadOption>> subscribers = new List<KeyValuePair<Action, ThreadOption>>();

        /// <summary>
        /// Holds each action strongly, so a subscriber stays alive until it calls Unsubscribe.
        /// Prism's default Subscribe keeps only a weak reference and returns a SubscriptionToken.
        /// </summary>
        public void Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            lock (subscribers) subscribers.Add(new KeyValuePair<Action, ThreadOption>(action, threadOption));
        }

        public void Unsubscribe(Action action)
        {
            lock (subscribers) subscribers.RemoveAll(s => s.Key == action);
        }

        public void Publish()
        {
            KeyValuePair<Action, ThreadOption>[] targets;
            lock (subscribers) targets = subscribers.ToArray();
            foreach (var target in targets)
            {
                switch (target.Value)
                {
                    case ThreadOption.UIThread: Device.BeginInvokeOnMainThread(target.Key); break;
                    case ThreadOption.BackgroundThread: Task.Run(target.Key); break;
                    default: target.Key(); break;
                }
            }
        }
    }

    /// <summary>Hands out one instance per event type.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEvent), out var found))
                    events[typeof(TEvent)] = found = new TEvent();
                return (TEvent)found;
            }
        }
    }
}
