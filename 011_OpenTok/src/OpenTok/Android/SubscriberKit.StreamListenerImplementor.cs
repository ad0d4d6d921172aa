/*
 * Implements the Java-callable stream listener. Its four Java callbacks (audio disabled, audio
 * enabled, stream disconnected and reconnected) each become a call to a matching managed handler
 * with its own event args type. Every event is raised with the sender recorded at construction,
 * and a callback with no handler attached does nothing. The constructor creates the Java peer only
 * when no handle is bound yet. __IsEmpty is true only when all four handlers are null.
 */
using System;

using Android.Runtime;

namespace OpenTok.Android {
    partial class SubscriberKit {
        internal sealed partial class IStreamListenerImplementor : global::Java.Lang.Object, global::OpenTok.Android.SubscriberKit.IStreamListener {

            public unsafe IStreamListenerImplementor (object sender)
                : base ((IntPtr) 0, JniHandleOwnership.DoNotTransfer)
            {
                // This early return happens when the Java side already owns a peer for this
                // object, so only one Java instance ever backs it.
                if (Handle != IntPtr.Zero)
                    return;

                var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
                // sender is stored only after the Java object exists. It is passed unchanged as
                // the first argument of each handler.
                this.sender = sender;
            }

            public void OnAudioDisabled (global::OpenTok.Android.SubscriberKit subscriber) {
                // Each callback copies its handler into a local first. A handler removed on
                // another thread between the check and the call then cannot be invoked as null.
                var __h = OnAudioDisabledHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.SubscriberKit.AudioDisabledEventArgs (subscriber));
            }

            public void OnAudioEnabled (global::OpenTok.Android.SubscriberKit subscriber) {
                var __h = OnAudioEnabledHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.SubscriberKit.AudioEnabledEventArgs (subscriber));
            }

            /// <summary>
            /// The disconnected callback uses StreamListenerDisconnectedEventArgs. It is a separate
            /// type from the subscriber listener's disconnected args, so handlers for the two
            /// listeners are not interchangeable.
            /// </summary>
            public void StreamDisconnected (global::OpenTok.Android.SubscriberKit subscriber) {
                var __h = StreamDisconnectedHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.SubscriberKit.StreamListenerDisconnectedEventArgs (subscriber));
            }

            public void OnReconnected (global::OpenTok.Android.SubscriberKit subscriber) {
                var __h = OnReconnectedHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.SubscriberKit.ReconnectedEventArgs (subscriber));
            }

            /// <summary>
            /// All four handlers must be null. A single attached handler keeps the listener counted
            /// as in use.
            /// </summary>
            internal static bool __IsEmpty (IStreamListenerImplementor value) {
                return value.OnAudioDisabledHandler == null && value.OnAudioEnabledHandler == null && value.StreamDisconnectedHandler == null && value.OnReconnectedHandler == null;
            }
        }
    }
}
