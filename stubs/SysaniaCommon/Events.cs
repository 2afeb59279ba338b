// Stand-in for the maker's common library (outside code), written from its callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SysaniaCommon.Events
{
    /// <summary>An event with a typed payload. Subscribers are held strongly and called
    /// synchronously on the publisher's thread; one subscriber's exception is logged and does not
    /// stop the others.</summary>
    public class CompositeEvent<TPayload>
    {
        private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            if (action == null) return;
            lock (subscribers) subscribers.Add(action);
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] snapshot;
            lock (subscribers) snapshot = subscribers.ToArray();
            foreach (Action<TPayload> action in snapshot)
            {
                try { action(payload); }
                catch (Exception ex) { Logger.Exception(GetType().Name + " subscriber failed", ex); }
            }
        }
    }

    /// <summary>One shared instance of each event type.</summary>
    public class EventAggregator
    {
        public static EventAggregator Instance { get; } = new EventAggregator();

        private readonly ConcurrentDictionary<Type, object> events = new ConcurrentDictionary<Type, object>();

        public TEvent GetEvent<TEvent>() where TEvent : class, new()
            => (TEvent)events.GetOrAdd(typeof(TEvent), _ => new TEvent());
    }
}
