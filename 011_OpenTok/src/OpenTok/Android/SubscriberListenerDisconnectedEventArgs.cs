/*
 * Event data for the subscriber listener's disconnected callback. It holds the subscriber,
 * possibly null, that ISubscriberListenerImplementor.OnDisconnected passes to
 * OnDisconnectedHandler, and exposes it read-only.
 */
using System;

using Android.Runtime;

namespace OpenTok.Android {
    partial class SubscriberKit {

        public class SubscriberListenerDisconnectedEventArgs : global::System.EventArgs {

            public SubscriberListenerDisconnectedEventArgs (global::OpenTok.Android.SubscriberKit subscriber) { this.subscriber = subscriber; }

            global::OpenTok.Android.SubscriberKit subscriber;
            public global::OpenTok.Android.SubscriberKit Subscriber {
                get { return subscriber; }
            }
        }
    }
}
