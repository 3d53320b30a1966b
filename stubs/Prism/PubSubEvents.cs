// Stand-in for Prism's Microsoft.Practices.Prism.PubSubEvents (not served on NuGet): one shared event per type,
// whose subscribers receive each published payload; subscribers are held weakly, as Prism does.
using System;
using System.Collections.Generic;
using System.Reflection;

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
        // As in Prism, Subscribe(action) holds the subscriber weakly: once its object is collected, Publish skips
        // and forgets it. A static method is held as it is.
        private readonly List<Subscriber> _subscribers = new List<Subscriber>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscribers) _subscribers.Add(new Subscriber(action));
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            lock (_subscribers) _subscribers.RemoveAll(s => action.Equals(s.GetAction()));
        }

        public void Publish(TPayload payload)
        {
            var actions = new List<Action<TPayload>>();
            lock (_subscribers)
                for (int i = _subscribers.Count - 1; i >= 0; i--)
                {
                    var action = _subscribers[i].GetAction();
                    if (action == null) _subscribers.RemoveAt(i);
                    else actions.Insert(0, action);
                }
            foreach (var action in actions)
                action(payload);
        }

        private class Subscriber
        {
            private readonly Action<TPayload> _staticAction;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;

            public Subscriber(Action<TPayload> action)
            {
                if (action.Target == null)
                    _staticAction = action;
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                }
            }

            // null once the subscriber's object has been collected
            public Action<TPayload> GetAction()
            {
                if (_staticAction != null) return _staticAction;
                var target = _target.Target;
                return target == null
                    ? null
                    : (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), target, _method);
            }
        }
    }
}
