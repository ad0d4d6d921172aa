/*
 * Implements the Java-callable RTC stats listener: each onRtcStatsReport call from Java becomes a
 * call to the managed Handler delegate. The constructor creates the Java peer through its
 * no-argument constructor unless a handle already exists. It also stores sender, which is reported
 * as the source of every event. __IsEmpty lets owning code tell when no handler is attached.
 */
using System;

using Android.Runtime;

namespace OpenTok.Android {
    partial class SubscriberKit {
        [global::Android.Runtime.RegisterAttribute ("mono/com/opentok/android/SubscriberKit_SubscriberRtcStatsReportListenerImplementor")]
        internal sealed partial class ISubscriberRtcStatsReportListenerImplementor : global::Java.Lang.Object, global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListener {
            object sender;

            public unsafe ISubscriberRtcStatsReportListenerImplementor (object sender)
                : base ((IntPtr) 0, JniHandleOwnership.DoNotTransfer)
            {
                // A non-zero handle means a Java object is already bound to this peer, so no
                // second Java instance is created.
                if (Handle != IntPtr.Zero)
                    return;

                var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
                // SetHandle takes over the local reference returned by StartCreateInstance, as
                // TransferLocalRef states, before FinishCreateInstance completes the no-argument
                // construction.
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
                this.sender = sender;
            }

            public System.EventHandler<global::OpenTok.Android.SubscriberKit.SubscriberRtcStatsReportEventArgs> Handler;

            public void OnRtcStatsReport (global::OpenTok.Android.SubscriberKit subscriber, string jsonArrayOfReports) {
                // The delegate is read into a local once. If another thread removes the handler
                // between the null check and the call, the call still does not fail.
                var __h = Handler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.SubscriberKit.SubscriberRtcStatsReportEventArgs (subscriber, jsonArrayOfReports));
            }

            /// <summary>
            /// True when Handler is null, meaning this listener has nothing left to forward to.
            /// </summary>
            internal static bool __IsEmpty (ISubscriberRtcStatsReportListenerImplementor value) {
                return value.Handler == null;
            }
        }
    }
}
