/*
 * Implements the Java-callable subscriber listener, forwarding the connected, disconnected and
 * error callbacks from Java to three managed handler fields. Each is invoked with the stored
 * sender and a new event args object built from the callback's arguments. A callback with no
 * handler attached does nothing. The constructor creates the Java peer unless a handle is already
 * present.
 */
using System;

using Android.Runtime;

namespace OpenTok.Android {
    partial class SubscriberKit {
        [global::Android.Runtime.RegisterAttribute ("mono/com/opentok/android/SubscriberKit_SubscriberListenerImplementor")]
        internal sealed partial class ISubscriberListenerImplementor : global::Java.Lang.Object, global::OpenTok.Android.SubscriberKit.ISubscriberListener {
            /// <summary>
            /// The source object passed to every handler, assigned in the constructor after the
            /// Java peer is created.
            /// </summary>
            object sender;

            public unsafe ISubscriberListenerImplementor (object sender)
                : base ((IntPtr) 0, JniHandleOwnership.DoNotTransfer)
            {
                // Only a fresh managed object with no bound handle gets a new Java instance
                // created for it.
                if (Handle != IntPtr.Zero)
                    return;

                var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
                this.sender = sender;
            }

            /// <summary>
            /// This is a public delegate field rather than an event, so owning code can combine or
            /// clear handlers directly, and __IsEmpty can inspect it.
            /// </summary>
            public System.EventHandler<global::OpenTok.Android.SubscriberKit.ConnectedEventArgs> OnConnectedHandler;

            public void OnConnected (global::OpenTok.Android.SubscriberKit subscriber) {
                var __h = OnConnectedHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.SubscriberKit.ConnectedEventArgs (subscriber));
            }

            /// <summary>
            /// The disconnected handler receives SubscriberListenerDisconnectedEventArgs, not the
            /// stream listener's args type.
            /// </summary>
            public System.EventHandler<global::OpenTok.Android.SubscriberKit.SubscriberListenerDisconnectedEventArgs> OnDisconnectedHandler;

            public void OnDisconnected (global::OpenTok.Android.SubscriberKit subscriber) {
                var __h = OnDisconnectedHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.SubscriberKit.SubscriberListenerDisconnectedEventArgs (subscriber));
            }

            public System.EventHandler<global::OpenTok.Android.SubscriberKit.ErrorEventArgs> OnErrorHandler;

            /// <summary>
            /// The error object from Java is passed through unchanged into ErrorEventArgs,
            /// alongside the subscriber.
            /// </summary>
            public void OnError (global::OpenTok.Android.SubscriberKit subscriber, global::OpenTok.Android.OpentokError error) {
                var __h = OnErrorHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.SubscriberKit.ErrorEventArgs (subscriber, error));
            }

            /// <summary>
            /// True only when none of the three handlers is set.
            /// </summary>
            internal static bool __IsEmpty (ISubscriberListenerImplementor value) {
                return value.OnConnectedHandler == null && value.OnDisconnectedHandler == null && value.OnErrorHandler == null;
            }
        }
    }
}
