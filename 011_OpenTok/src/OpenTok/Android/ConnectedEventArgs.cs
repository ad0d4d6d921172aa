/*
 * Event data for a subscriber's connected callback. It holds the subscriber passed to the
 * constructor, which may be null, and exposes it read-only.
 */
using System;

using Android.Runtime;

namespace OpenTok.Android {
    partial class SubscriberKit {

        public class ConnectedEventArgs : global::System.EventArgs {

            public ConnectedEventArgs (global::OpenTok.Android.SubscriberKit subscriber) { this.subscriber = subscriber; }

            global::OpenTok.Android.SubscriberKit subscriber;
            public global::OpenTok.Android.SubscriberKit Subscriber {
                get { return subscriber; }
            }
        }
    }
}
