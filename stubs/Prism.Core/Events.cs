// Stand-in for Prism.Core's Prism.Events (the Prism.Core package is not served here).
// Subscribers are held strongly and called on the publisher's thread.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var ev))
                {
                    _events[typeof(TEventType)] = ev = new TEventType();
                }
                return (TEventType)ev;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<Delegate> _subscriptions = new List<Delegate>();

        protected void Add(Delegate action)
        {
            lock (_subscriptions) _subscriptions.Add(action);
        }

        protected void Remove(Delegate action)
        {
            // This removes every equal subscription, while Prism's Unsubscribe removes only the
            // first match.
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Equals(action));
        }

        protected IList<Delegate> Subscribers()
        {
            lock (_subscriptions) return _subscriptions.ToList();
        }
    }

    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action) => Add(action);

        public void Unsubscribe(Action action) => Remove(action);

        public void Publish()
        {
            foreach (Action action in Subscribers()) action();
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Prism's Subscribe returns a SubscriptionToken and takes thread, reference and filter
        /// options; this stub takes none.
        /// </summary>
        public void Subscribe(Action<TPayload> action) => Add(action);

        public void Unsubscribe(Action<TPayload> action) => Remove(action);

        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> action in Subscribers()) action(payload);
        }
    }
}
