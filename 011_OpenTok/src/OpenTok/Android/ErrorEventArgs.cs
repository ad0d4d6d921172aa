/*
 * Event data for a subscriber error. ISubscriberListenerImplementor.OnError builds one from the
 * subscriber and the error object it received and passes it to OnErrorHandler. Neither value is
 * checked for null, and neither can be changed after construction.
 */
using System;

using Android.Runtime;

namespace OpenTok.Android {
    partial class SubscriberKit {

        public class ErrorEventArgs : global::System.EventArgs {

            public ErrorEventArgs (global::OpenTok.Android.SubscriberKit subscriber, global::OpenTok.Android.OpentokError error) { this.subscriber = subscriber;this.error = error; }

            global::OpenTok.Android.SubscriberKit subscriber;
            public global::OpenTok.Android.SubscriberKit Subscriber {
                get { return subscriber; }
            }
            global::OpenTok.Android.OpentokError error;
            public global::OpenTok.Android.OpentokError Error {
                get { return error; }
            }
        }
    }
}
