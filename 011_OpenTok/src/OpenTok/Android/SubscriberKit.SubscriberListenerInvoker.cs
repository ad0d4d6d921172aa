/*
 * Lets managed code call a Java SubscriberListener, and lets Java call into a managed
 * implementation of the same interface, for the connected, disconnected and error callbacks.
 * Construction validates the handle against the interface class and keeps a global reference to
 * the object's runtime class. Each managed-to-Java method looks up its method id on that class on
 * first use, packs its arguments into a stack array of JValue, and calls the void Java method. In
 * the other direction, each callback has a lazily built static delegate whose n_ method converts
 * raw handles to managed objects and calls the interface method. Dispose releases the class
 * reference.
 */
using System;

using Android.Runtime;


namespace OpenTok.Android {
    partial class SubscriberKit {
        [global::Android.Runtime.Register ("com/opentok/android/SubscriberKit$SubscriberListener", DoNotGenerateAcw=true)]
        internal class ISubscriberListenerInvoker : global::Java.Lang.Object, global::OpenTok.Android.SubscriberKit.ISubscriberListener {
            /// <summary>
            /// An owned global reference to the runtime class of the wrapped object. ThresholdClass
            /// and all three method id lookups depend on it being valid, so it must not be used
            /// after Dispose.
            /// </summary>
            IntPtr class_ref;

            /// <summary>
            /// Handle of the interface class, used only by Validate.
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
                get { return class_ref; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Returns the managed peer for a handle through the runtime's lookup, without this
            /// class deciding ownership itself.
            /// </summary>
            public static global::OpenTok.Android.SubscriberKit.ISubscriberListener GetObject (IntPtr handle, JniHandleOwnership transfer)
            {
                return global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.ISubscriberListener> (handle, transfer);
            }

            /// <summary>
            /// Runs as the base constructor argument, so a wrong handle is rejected before the
            /// object is initialised. The InvalidCastException message names the actual Java class
            /// and the expected interface.
            /// </summary>
            static IntPtr Validate (IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
                            JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.SubscriberKit.SubscriberListener"));
                return handle;
            }

            /// <summary>
            /// Releases the class reference before the base class disposes the object handle.
            /// Setting the field to zero afterward makes a repeat Dispose skip the delete.
            /// </summary>
            protected override void Dispose (bool disposing)
            {
                if (this.class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef (this.class_ref);
                this.class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            public ISubscriberListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                // The class reference from GetObjectClass is local to the current JNI frame. It is
                // promoted to a global reference so the method id lookups keep working later, and
                // the local one is freed immediately.
                IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
                this.class_ref = JNIEnv.NewGlobalRef (local_ref);
                JNIEnv.DeleteLocalRef (local_ref);
            }

            /// <summary>
            /// Each of the three callbacks has its own cached delegate field. All are shared by
            /// every instance and filled on first request.
            /// </summary>
            static Delegate cb_onConnected_Lcom_opentok_android_SubscriberKit_;
#pragma warning disable 0169
            /// <summary>
            /// Builds the delegate for onConnected once and returns the same one afterwards.
            /// JNINativeWrapper wraps the static n_ method.
            /// </summary>
            static Delegate GetOnConnected_Lcom_opentok_android_SubscriberKit_Handler ()
            {
                if (cb_onConnected_Lcom_opentok_android_SubscriberKit_ == null)
                    cb_onConnected_Lcom_opentok_android_SubscriberKit_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnConnected_Lcom_opentok_android_SubscriberKit_);
                return cb_onConnected_Lcom_opentok_android_SubscriberKit_;
            }

            /// <summary>
            /// Entry point for Java's onConnected. native__this resolves to whichever managed
            /// object implements the interface, and neither handle is taken over, because both
            /// belong to the caller.
            /// </summary>
            static void n_OnConnected_Lcom_opentok_android_SubscriberKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_subscriber)
            {
                global::OpenTok.Android.SubscriberKit.ISubscriberListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.ISubscriberListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                global::OpenTok.Android.SubscriberKit subscriber = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_subscriber, JniHandleOwnership.DoNotTransfer);
                __this.OnConnected (subscriber);
            }
#pragma warning restore 0169

            IntPtr id_onConnected_Lcom_opentok_android_SubscriberKit_;
            /// <summary>
            /// Sends onConnected to the wrapped Java object, passing the subscriber's JNI handle.
            /// </summary>
            public unsafe void OnConnected (global::OpenTok.Android.SubscriberKit subscriber)
            {
                if (id_onConnected_Lcom_opentok_android_SubscriberKit_ == IntPtr.Zero)
                    id_onConnected_Lcom_opentok_android_SubscriberKit_ = JNIEnv.GetMethodID (class_ref, "onConnected", "(Lcom/opentok/android/SubscriberKit;)V");
                // stackalloc keeps the one-slot argument array on the stack, so nothing has to be
                // freed after the call.
                JValue* __args = stackalloc JValue [1];
                // A null subscriber becomes a Java null instead of a read of a missing handle.
                __args [0] = new JValue (subscriber == null ? IntPtr.Zero : ((global::Java.Lang.Object) subscriber).Handle);
                JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onConnected_Lcom_opentok_android_SubscriberKit_, __args);
            }

            static Delegate cb_onDisconnected_Lcom_opentok_android_SubscriberKit_;
#pragma warning disable 0169
            static Delegate GetOnDisconnected_Lcom_opentok_android_SubscriberKit_Handler ()
            {
                // Same lazy pattern as onConnected, with the same one-object native signature,
                // bound to n_OnDisconnected.
                if (cb_onDisconnected_Lcom_opentok_android_SubscriberKit_ == null)
                    cb_onDisconnected_Lcom_opentok_android_SubscriberKit_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnDisconnected_Lcom_opentok_android_SubscriberKit_);
                return cb_onDisconnected_Lcom_opentok_android_SubscriberKit_;
            }

            /// <summary>
            /// Entry point for Java's onDisconnected. It borrows both handles with DoNotTransfer
            /// and forwards the call through the interface.
            /// </summary>
            static void n_OnDisconnected_Lcom_opentok_android_SubscriberKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_subscriber)
            {
                global::OpenTok.Android.SubscriberKit.ISubscriberListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.ISubscriberListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                global::OpenTok.Android.SubscriberKit subscriber = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_subscriber, JniHandleOwnership.DoNotTransfer);
                __this.OnDisconnected (subscriber);
            }
#pragma warning restore 0169

            IntPtr id_onDisconnected_Lcom_opentok_android_SubscriberKit_;
            public unsafe void OnDisconnected (global::OpenTok.Android.SubscriberKit subscriber)
            {
                // The method id is cached after the first lookup. Its descriptor takes one
                // SubscriberKit and returns void.
                if (id_onDisconnected_Lcom_opentok_android_SubscriberKit_ == IntPtr.Zero)
                    id_onDisconnected_Lcom_opentok_android_SubscriberKit_ = JNIEnv.GetMethodID (class_ref, "onDisconnected", "(Lcom/opentok/android/SubscriberKit;)V");
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (subscriber == null ? IntPtr.Zero : ((global::Java.Lang.Object) subscriber).Handle);
                // No local references are created here, so unlike the RTC stats invoker nothing is
                // deleted after the call.
                JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onDisconnected_Lcom_opentok_android_SubscriberKit_, __args);
            }

            static Delegate cb_onError_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_OpentokError_;
#pragma warning disable 0169
            static Delegate GetOnError_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_OpentokError_Handler ()
            {
                // The error callback carries two object arguments, so it uses a different marshal
                // cast from the one-argument callbacks.
                if (cb_onError_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_OpentokError_ == null)
                    cb_onError_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_OpentokError_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnError_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_OpentokError_);
                return cb_onError_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_OpentokError_;
            }

            /// <summary>
            /// Entry point for Java's onError. Both the subscriber and the error are borrowed
            /// rather than owned, then passed to the managed OnError.
            /// </summary>
            static void n_OnError_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_OpentokError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_subscriber, IntPtr native_error)
            {
                global::OpenTok.Android.SubscriberKit.ISubscriberListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.ISubscriberListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                global::OpenTok.Android.SubscriberKit subscriber = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_subscriber, JniHandleOwnership.DoNotTransfer);
                global::OpenTok.Android.OpentokError error = global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError> (native_error, JniHandleOwnership.DoNotTransfer);
                __this.OnError (subscriber, error);
            }
#pragma warning restore 0169

            IntPtr id_onError_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_OpentokError_;
            /// <summary>
            /// Sends onError to the Java object with two arguments in descriptor order: subscriber
            /// first, then error.
            /// </summary>
            public unsafe void OnError (global::OpenTok.Android.SubscriberKit subscriber, global::OpenTok.Android.OpentokError error)
            {
                // The descriptor must list SubscriberKit then OpentokError. Swapping them would
                // make the method lookup fail.
                if (id_onError_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_OpentokError_ == IntPtr.Zero)
                    id_onError_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_OpentokError_ = JNIEnv.GetMethodID (class_ref, "onError", "(Lcom/opentok/android/SubscriberKit;Lcom/opentok/android/OpentokError;)V");
                JValue* __args = stackalloc JValue [2];
                __args [0] = new JValue (subscriber == null ? IntPtr.Zero : ((global::Java.Lang.Object) subscriber).Handle);
                // Like the subscriber, a null error is passed to Java as a null reference.
                __args [1] = new JValue (error == null ? IntPtr.Zero : ((global::Java.Lang.Object) error).Handle);
                JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onError_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_OpentokError_, __args);
            }

            /// <summary>
            /// The Java interface name uses $ for the nested type. It must match exactly for both
            /// Validate and the lookups to work.
            /// </summary>
            static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/SubscriberKit$SubscriberListener", typeof (ISubscriberListenerInvoker));
        }
    }
}
