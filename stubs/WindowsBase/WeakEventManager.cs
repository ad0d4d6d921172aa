// Stand-in for WPF's System.Windows.WeakEventManager<TEventSource, TEventArgs> (WindowsBase): only the members the project calls.
using System.Collections.Generic;
using System.Reflection;

namespace System.Windows
{
    /// <summary>
    /// Subscribes a handler to an event by name (a static event of <typeparamref name="TEventSource"/> when the source is null)
    /// without the event's source keeping the handler's target alive.
    /// </summary>
    public class WeakEventManager<TEventSource, TEventArgs> where TEventArgs : EventArgs
    {
        private static readonly List<Listener> Listeners = new List<Listener>();

        /// <summary>
        /// A null handler fails below with a NullReferenceException when its target is read (after
        /// the event lookup), whereas WPF's manager throws ArgumentNullException for a null
        /// handler.
        /// </summary>
        public static void AddHandler(TEventSource source, string eventName, EventHandler<TEventArgs> handler)
        {
            var eventInfo = FindEvent(eventName);
            var listener = new Listener(source, eventInfo, handler);
            eventInfo.AddEventHandler(source, listener.Forwarder);
            lock (Listeners)
            {
                Listeners.Add(listener);
            }
        }

        public static void RemoveHandler(TEventSource source, string eventName, EventHandler<TEventArgs> handler)
        {
            Listener listener;
            lock (Listeners)
            {
                listener = Listeners.Find(l => l.Matches(source, eventName, handler));
                if (listener == null)
                {
                    return;
                }

                Listeners.Remove(listener);
            }

            listener.Event.RemoveEventHandler(source, listener.Forwarder);
        }

        private static EventInfo FindEvent(string eventName) =>
            typeof(TEventSource).GetEvent(eventName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
            ?? throw new ArgumentException($"{typeof(TEventSource)} has no event {eventName}.", nameof(eventName));

        private sealed class Listener
        {
            private readonly object source;
            private readonly WeakReference target;
            private readonly MethodInfo method;

            public Listener(object source, EventInfo eventInfo, EventHandler<TEventArgs> handler)
            {
                this.source = source;
                Event = eventInfo;
                target = handler.Target == null ? null : new WeakReference(handler.Target);
                method = handler.Method;
                Forwarder = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, nameof(OnEvent));
            }

            public EventInfo Event { get; }

            public Delegate Forwarder { get; }

            public bool Matches(object eventSource, string eventName, EventHandler<TEventArgs> handler) =>
                ReferenceEquals(source, eventSource) && Event.Name == eventName && method == handler.Method && ReferenceEquals(target?.Target, handler.Target);

            private void OnEvent(object sender, TEventArgs e)
            {
                var handlerTarget = target?.Target;
                if (target != null && handlerTarget == null)
                {
                    return;
                }

                method.Invoke(handlerTarget, new object[] { sender, e });
            }
        }
    }
}
