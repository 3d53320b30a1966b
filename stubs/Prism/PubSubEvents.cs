// Stand-in for Prism's Microsoft.Practices.Prism.PubSubEvents (not served on NuGet): one shared event per type,
// whose subscribers receive each published payload.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> _events = new Dictionary<Type, object>();

        public TEvent GetEvent<TEvent>() where TEvent : new()
        {
            lock (_events)
            {
                object e;
                if (!_events.TryGetValue(typeof(TEvent), out e))
                    _events[typeof(TEvent)] = e = new TEvent();
                return (TEvent)e;
            }
        }
    }

    public class PubSubEvent<TPayload>
    {
        private readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscribers) _subscribers.Add(action);
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            lock (_subscribers) _subscribers.Remove(action);
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] subscribers;
            lock (_subscribers) subscribers = _subscribers.ToArray();
            foreach (var action in subscribers)
                action(payload);
        }
    }
}
