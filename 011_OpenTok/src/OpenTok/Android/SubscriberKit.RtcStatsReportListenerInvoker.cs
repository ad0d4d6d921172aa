/*
 * Wraps a Java object that implements SubscriberRtcStatsReportListener so managed code can call
 * it, and also carries the entry point through which Java reaches a managed implementation. The
 * constructor first validates the handle against the interface class. It then keeps a global
 * reference to the object's runtime class. OnRtcStatsReport resolves and caches its method id on
 * that class, and Dispose releases it. The static n_ callback, bound through a lazily built
 * delegate, converts raw JNI handles to managed objects and forwards the call to the interface
 * method.
 */
using System;

using Android.Runtime;


namespace OpenTok.Android {
    partial class SubscriberKit {
        [global::Android.Runtime.Register ("com/opentok/android/SubscriberKit$SubscriberRtcStatsReportListener", DoNotGenerateAcw=true)]
        internal class ISubscriberRtcStatsReportListenerInvoker : global::Java.Lang.Object, global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListener {
            /// <summary>
            /// Global reference to the wrapped object's runtime class, not the interface class. It
            /// is owned by this instance and set to zero in Dispose.
            /// </summary>
            IntPtr class_ref;

            /// <summary>
            /// Interface class handle, used by Validate for the instance-of test.
            /// </summary>
            static IntPtr java_class_ref {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.IntPtr ThresholdClass {
                // Points at the concrete runtime class, so base-class lookups resolve on the
                // implementing type.
                get { return class_ref; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Maps a JNI handle to its managed interface peer through the runtime's object lookup.
            /// transfer is passed through and decides reference ownership.
            /// </summary>
            public static global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListener GetObject (IntPtr handle, JniHandleOwnership transfer)
            {
                return global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListener> (handle, transfer);
            }

            static IntPtr Validate (IntPtr handle)
            {
                // Runs inside the base constructor call, before any wrapper state is set up. A
                // handle to an object that does not implement the interface throws
                // InvalidCastException naming the object's actual Java class.
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
                            JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.SubscriberKit.SubscriberRtcStatsReportListener"));
                return handle;
            }

            protected override void Dispose (bool disposing)
            {
                // Clearing the field after the delete makes a second Dispose skip the release
                // instead of deleting the same global reference twice.
                if (this.class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef (this.class_ref);
                this.class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            public ISubscriberRtcStatsReportListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                // GetObjectClass returns a local reference, which is only valid within the current
                // JNI frame. It is promoted to a global reference for the life of this wrapper and
                // the local one is deleted at once.
                IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
                this.class_ref = JNIEnv.NewGlobalRef (local_ref);
                JNIEnv.DeleteLocalRef (local_ref);
            }

            /// <summary>
            /// Shared by all instances and built at most once by the getter below. The same
            /// delegate is handed out each time it is requested.
            /// </summary>
            static Delegate cb_onRtcStatsReport_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_;
#pragma warning disable 0169
            /// <summary>
            /// Returns the delegate bound to the Java method. The cast fixes the delegate's native
            /// signature before JNINativeWrapper wraps n_OnRtcStatsReport.
            /// </summary>
            static Delegate GetOnRtcStatsReport_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_Handler ()
            {
                if (cb_onRtcStatsReport_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_ == null)
                    cb_onRtcStatsReport_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnRtcStatsReport_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_);
                return cb_onRtcStatsReport_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_;
            }

            static void n_OnRtcStatsReport_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_subscriber, IntPtr native_jsonArrayOfReports)
            {
                // All three conversions use DoNotTransfer, because the incoming handles belong to
                // the Java caller and must not be released here.
                global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                global::OpenTok.Android.SubscriberKit subscriber = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_subscriber, JniHandleOwnership.DoNotTransfer);
                string jsonArrayOfReports = JNIEnv.GetString (native_jsonArrayOfReports, JniHandleOwnership.DoNotTransfer);
                // The call goes to whichever managed object is registered for native__this,
                // through the interface.
                __this.OnRtcStatsReport (subscriber, jsonArrayOfReports);
            }
#pragma warning restore 0169

            /// <summary>
            /// Cached per instance rather than statically, because it is resolved against this
            /// instance's class_ref.
            /// </summary>
            IntPtr id_onRtcStatsReport_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_;
            public unsafe void OnRtcStatsReport (global::OpenTok.Android.SubscriberKit subscriber, string jsonArrayOfReports)
            {
                // The id is looked up on the first call only. The descriptor must match the Java
                // method exactly: a SubscriberKit and a String in, void out.
                if (id_onRtcStatsReport_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_ == IntPtr.Zero)
                    id_onRtcStatsReport_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onRtcStatsReport", "(Lcom/opentok/android/SubscriberKit;Ljava/lang/String;)V");
                // The managed string is copied into a new Java string. Its local reference is
                // deleted after the call, so repeated reports do not pile up local references.
                IntPtr native_jsonArrayOfReports = JNIEnv.NewString (jsonArrayOfReports);
                JValue* __args = stackalloc JValue [2];
                // A null subscriber is sent to Java as a null reference instead of reading a
                // handle from a missing object.
                __args [0] = new JValue (subscriber == null ? IntPtr.Zero : ((global::Java.Lang.Object) subscriber).Handle);
                __args [1] = new JValue (native_jsonArrayOfReports);
                JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onRtcStatsReport_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_, __args);
                JNIEnv.DeleteLocalRef (native_jsonArrayOfReports);
            }

            static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/SubscriberKit$SubscriberRtcStatsReportListener", typeof (ISubscriberRtcStatsReportListenerInvoker));
        }
    }
}
