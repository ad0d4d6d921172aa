/*
 * Connects OpenTok's Java session listener interfaces to C# in both directions through JNI. Each
 * Invoker class wraps a Java object that implements a listener, finds the Java method by name and
 * signature, and calls it. Invokers also hold static n_ callbacks that turn raw JNI handles back
 * into managed objects and call the matching interface method. Each Implementor class is a
 * Java-visible object built around a sender; when Java calls it, it raises a C# EventHandler with
 * an EventArgs object that carries the call's arguments. The EventArgs classes only store the
 * values passed to their constructors and expose them read-only.
 */
using System;
using Android.Runtime;

namespace OpenTok.Android
{
    // Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='Session']"
    public partial class Session : global::Java.Util.Observable
    {
        // Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='Session']/interface[@name='Session.ConnectionListener']"
        internal partial class IConnectionListenerInvoker : global::Java.Lang.Object,
            global::OpenTok.Android.Session.IConnectionListener
        {
            /// <summary>
            /// Peer metadata for the Java interface
            /// "com/opentok/android/Session$ConnectionListener", tied to this invoker type and
            /// shared by all of its instances.
            /// </summary>
            static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers("com/opentok/android/Session$ConnectionListener", typeof(IConnectionListenerInvoker));

            /// <summary>
            /// Forwards a managed call to the wrapped Java listener's onConnectionDestroyed,
            /// passing both arguments through JNI.
            /// </summary>
            public unsafe void OnConnectionDestroyed(global::OpenTok.Android.Session session, global::OpenTok.Android.Connection connection)
            {
                // The method ID is looked up only on the first call; IntPtr.Zero means not
                // resolved yet. The signature says the method takes a Session and a Connection and
                // returns void (V). It is resolved on class_ref, the wrapped object's own class.
                if (id_onConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_ == IntPtr.Zero)
                    id_onConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_ = JNIEnv.GetMethodID(class_ref, "onConnectionDestroyed", "(Lcom/opentok/android/Session;Lcom/opentok/android/Connection;)V");
                // Two JNI argument slots are allocated on the stack, one per parameter, in the
                // same order as the signature. Each JValue wraps the handle of the managed peer it
                // is given.
                JValue* __args = stackalloc JValue [2];
                __args[0] = new JValue(session);
                __args[1] = new JValue(connection);
                // Calls the method on this wrapper's Java handle, so Java dispatches to the real
                // listener's implementation.
                JNIEnv.CallVoidMethod(((global::Java.Lang.Object)this).Handle, id_onConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_, __args);
            }

        }

        // Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='Session']/interface[@name='Session.ConnectionListener']"
        [global::Android.Runtime.Register ("mono/com/opentok/android/Session_ConnectionListenerImplementor")]
        internal sealed class IConnectionListenerImplementor : global::Java.Lang.Object, IConnectionListener {

            /// <summary>
            /// Object passed as the sender of every event this implementor raises. It is the value
            /// given to the constructor, not the Session argument of the Java callback.
            /// </summary>
            object sender;

            /// <summary>
            /// Builds the managed peer first with no Java handle, then creates and binds the Java
            /// object for the registered "mono/...ConnectionListenerImplementor" type.
            /// </summary>
            public IConnectionListenerImplementor (object sender)
                : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                // If a Java handle is already bound, no second Java instance is created and the
                // constructor returns here.
                if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
                    return;
                // Starts creating the Java instance of this object's runtime type, using the
                // no-argument constructor signature "()V".
                global::Java.Interop.JniObjectReference __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
                // Takes ownership of the new local reference and binds it to this peer. This
                // happens before FinishCreateInstance so the Java object is already tied to this
                // managed object when its constructor runs.
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                // Completes construction of the Java object with the same "()V" signature used to
                // start it.
                JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
                this.sender = sender;
            }


            /// <summary>
            /// Handler fields, one per Java callback. Each can be set or left null on its own; a
            /// null field means that callback is ignored.
            /// </summary>
            public EventHandler<global::OpenTok.Android.Session.ConnectionCreatedEventArgs> OnConnectionCreatedHandler;
            public EventHandler<global::OpenTok.Android.Session.ConnectionDestroyedEventArgs> OnConnectionDestroyedHandler;

            /// <summary>
            /// Called when Java reports a new connection. It wraps the session and connection in
            /// ConnectionCreatedEventArgs and raises the created handler with the stored sender.
            /// </summary>
            public void OnConnectionCreated (global::OpenTok.Android.Session session, global::OpenTok.Android.Connection connection)
            {
                // Copying the field into a local means the null check and the call use the same
                // delegate, even if the field changes in between.
                var __h = OnConnectionCreatedHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.Session.ConnectionCreatedEventArgs (session, connection));
            }

            /// <summary>
            /// Mirrors OnConnectionCreated for the destroyed callback. If
            /// OnConnectionDestroyedHandler is null, nothing is raised.
            /// </summary>
            public void OnConnectionDestroyed (global::OpenTok.Android.Session session, global::OpenTok.Android.Connection connection)
            {
                var __h = OnConnectionDestroyedHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.Session.ConnectionDestroyedEventArgs (session, connection));
            }

            /// <summary>
            /// True only when both handler fields are null, meaning this implementor would forward
            /// nothing. Setting either handler makes it false.
            /// </summary>
            internal static bool __IsEmpty (IConnectionListenerImplementor value)
            {
                return value.OnConnectionCreatedHandler == null && value.OnConnectionDestroyedHandler == null;
            }
        }


        /// <summary>
        /// Arguments for the connection-created event: the session and connection from the Java
        /// callback, stored as given and readable but not settable.
        /// </summary>
        public class ConnectionCreatedEventArgs : global::System.EventArgs {

            public ConnectionCreatedEventArgs (global::OpenTok.Android.Session session, global::OpenTok.Android.Connection connection)
            {
                this.session = session;
                this.connection = connection;
            }

            global::OpenTok.Android.Session session;
            public global::OpenTok.Android.Session Session {
                get { return session; }
            }

            global::OpenTok.Android.Connection connection;
            public global::OpenTok.Android.Connection Connection {
                get { return connection; }
            }
        }

        /// <summary>
        /// Arguments for the connection-destroyed event, with the same shape as
        /// ConnectionCreatedEventArgs. The two are kept as separate types so handlers for each
        /// event have distinct signatures.
        /// </summary>
        public class ConnectionDestroyedEventArgs : global::System.EventArgs {

            public ConnectionDestroyedEventArgs (global::OpenTok.Android.Session session, global::OpenTok.Android.Connection connection)
            {
                this.session = session;
                this.connection = connection;
            }

            global::OpenTok.Android.Session session;
            public global::OpenTok.Android.Session Session {
                get { return session; }
            }

            global::OpenTok.Android.Connection connection;
            public global::OpenTok.Android.Connection Connection {
                get { return connection; }
            }
        }

        // Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='Session']/interface[@name='Session.MuteListener']"
        [global::Android.Runtime.Register("com/opentok/android/Session$MuteListener", DoNotGenerateAcw = true)]
        internal class IMuteListenerInvoker : global::Java.Lang.Object,
            global::OpenTok.Android.Session.IMuteListener
        {
            /// <summary>
            /// Peer metadata for the Java interface "com/opentok/android/Session$MuteListener". It
            /// supplies both the interface class handle and the managed peer type used below.
            /// </summary>
            static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers("com/opentok/android/Session$MuteListener", typeof(IMuteListenerInvoker));

            /// <summary>
            /// Returns the shared metadata instead of the base class's, so member lookups go
            /// through the MuteListener interface entry.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            /// <summary>
            /// Handle of the interface class itself, as opposed to class_ref, which is the wrapped
            /// object's concrete class. It is used only for the instanceof check in Validate.
            /// </summary>
            static IntPtr java_class_ref => _members.JniPeerType.PeerReference.Handle;

            /// <summary>
            /// The threshold class is the wrapped object's concrete class, held in class_ref.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return class_ref; }
            }

            /// <summary>
            /// Reports the managed peer type from the metadata as the threshold type.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Global reference to the wrapped object's concrete class. It is created in the
            /// constructor and released in Dispose; zero means it has been released.
            /// </summary>
            nint class_ref;

            /// <summary>
            /// Returns the managed IMuteListener for a Java handle, applying the given ownership
            /// transfer. It hides the base GetObject so the result has the interface type.
            /// </summary>
            public static new global::OpenTok.Android.Session.IMuteListener? GetObject(IntPtr handle, JniHandleOwnership transfer)
            {
                return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IMuteListener>(handle, transfer);
            }

            /// <summary>
            /// Rejects any handle whose object does not implement
            /// com.opentok.android.Session.MuteListener. The InvalidCastException names both the
            /// actual Java class and the expected interface.
            /// </summary>
            static IntPtr Validate(IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.",
                            JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.Session.MuteListener"));
                return handle;
            }

            /// <summary>
            /// Releases the global class reference before the base dispose. The field is zeroed
            /// afterward, so a later Dispose call skips the delete.
            /// </summary>
            protected override void Dispose (bool disposing)
            {
                if (this.class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef (this.class_ref);
                this.class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            /// <summary>
            /// Validate runs inside the base constructor call, so a handle of the wrong type throws
            /// before the base class binds it.
            /// </summary>
            public IMuteListenerInvoker(IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                // Gets the runtime class of the wrapped object as a local reference. It may be any
                // class that implements the interface.
                IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
                // The local reference is promoted to a global one so it stays valid beyond this
                // JNI call for later method-ID lookups and ThresholdClass.
                this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				// The local reference is no longer needed once the global copy exists, so it is
				// deleted right away.
				JNIEnv.DeleteLocalRef (local_ref);
            }

            /// <summary>
            /// Cached native-callable delegate for onMuteForced. It is static, so one wrapper
            /// serves every instance.
            /// </summary>
            static Delegate? cb_onMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_;
#pragma warning disable 0169
            /// <summary>
            /// Creates the wrapped delegate on the first request and returns the cached one
            /// afterward. The Action has four IntPtr parameters: JNI environment, this, session and
            /// info.
            /// </summary>
            static Delegate GetOnMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_Handler ()
            {
                if (cb_onMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_ == null)
                    cb_onMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_);
                return cb_onMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_;
            }

            /// <summary>
            /// Entry point for a Java call to onMuteForced on a managed listener. It resolves all
            /// three raw handles to managed objects, then calls the interface method.
            /// </summary>
            static void n_OnMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_info)
            {
                // DoNotTransfer is used because the JNI arguments are references owned by the
                // calling frame, so the resulting managed peers must not take ownership of them.
                global::OpenTok.Android.Session.IMuteListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IMuteListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                global::OpenTok.Android.Session session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer)!;
                global::OpenTok.Android.MuteForcedInfo info = global::Java.Lang.Object.GetObject<global::OpenTok.Android.MuteForcedInfo> (native_info, JniHandleOwnership.DoNotTransfer)!;
                // Dispatches through the interface, so the call reaches whichever managed type
                // implements IMuteListener, such as IMuteListenerImplementor.
                __this.OnMuteForced (session, info);
            }
#pragma warning restore 0169

            /// <summary>
            /// Per-instance cache of the onMuteForced method ID, looked up on class_ref the first
            /// time OnMuteForced runs.
            /// </summary>
            IntPtr id_onMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_;
            /// <summary>
            /// Calls the wrapped Java listener's onMuteForced with the session and MuteForcedInfo,
            /// using the same lazy-lookup, stack-argument and CallVoidMethod steps as the other
            /// invoker methods.
            /// </summary>
            public unsafe void OnMuteForced(global::OpenTok.Android.Session session, global::OpenTok.Android.MuteForcedInfo info)
            {
                if (id_onMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_ == IntPtr.Zero)
                    id_onMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_ = JNIEnv.GetMethodID(class_ref, "onMuteForced", "(Lcom/opentok/android/Session;Lcom/opentok/android/MuteForcedInfo;)V");
                JValue* __args = stackalloc JValue [2];
                __args[0] = new JValue(session);
                __args[1] = new JValue(info);
                JNIEnv.CallVoidMethod(((global::Java.Lang.Object)this).Handle, id_onMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_, __args);
            }

        }

        // Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='Session']/interface[@name='Session.MuteListener']"
        [global::Android.Runtime.Register ("mono/com/opentok/android/Session_MuteListenerImplementor")]
        internal sealed class IMuteListenerImplementor : global::Java.Lang.Object, IMuteListener {

            /// <summary>
            /// Sender reported with each mute event. It is set once in the constructor.
            /// </summary>
            object sender;

            /// <summary>
            /// Creates a Java-visible peer for the registered "mono/...MuteListenerImplementor"
            /// type and binds it before storing the sender, following the same start, bind and
            /// finish order as the connection implementor.
            /// </summary>
            public IMuteListenerImplementor (object sender)
                : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
                    return;
                global::Java.Interop.JniObjectReference __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
                this.sender = sender;
            }


            /// <summary>
            /// Only one handler exists here because the mute listener has only one callback.
            /// </summary>
            public EventHandler<global::OpenTok.Android.Session.MuteEventArgs> Handler;

            /// <summary>
            /// Wraps the session and info in MuteEventArgs and raises Handler with the stored
            /// sender. Nothing happens when Handler is null.
            /// </summary>
            public void OnMuteForced (global::OpenTok.Android.Session session, global::OpenTok.Android.MuteForcedInfo info)
            {
                var __h = Handler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.Session.MuteEventArgs (session, info));
            }

            /// <summary>
            /// True when Handler is null, meaning the implementor forwards nothing.
            /// </summary>
            internal static bool __IsEmpty (IMuteListenerImplementor value)
            {
                return value.Handler == null;
            }
        }


        /// <summary>
        /// Arguments for a forced-mute event: the session and the MuteForcedInfo passed by Java,
        /// stored as given.
        /// </summary>
        public class MuteEventArgs : global::System.EventArgs {

            public MuteEventArgs (global::OpenTok.Android.Session session, global::OpenTok.Android.MuteForcedInfo info)
            {
                this.session = session;
                this.info = info;
            }

            global::OpenTok.Android.Session session;
            public global::OpenTok.Android.Session Session {
                get { return session; }
            }

            global::OpenTok.Android.MuteForcedInfo info;
            public global::OpenTok.Android.MuteForcedInfo Info {
                get { return info; }
            }
        }

        // Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='Session']/interface[@name='Session.ReconnectionListener']"
        [global::Android.Runtime.Register("com/opentok/android/Session$ReconnectionListener", DoNotGenerateAcw = true)]
        internal class IReconnectionListenerInvoker : global::Java.Lang.Object,
            global::OpenTok.Android.Session.IReconnectionListener
        {
            /// <summary>
            /// Peer metadata for "com/opentok/android/Session$ReconnectionListener". This invoker
            /// covers two callbacks, onReconnected and onReconnecting.
            /// </summary>
            static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers("com/opentok/android/Session$ReconnectionListener", typeof(IReconnectionListenerInvoker));

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            static IntPtr java_class_ref => _members.JniPeerType.PeerReference.Handle;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return class_ref; }
            }

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Global reference to the wrapped object's concrete class, with the same lifetime
            /// rules as the mute invoker: set in the constructor, deleted and zeroed in Dispose.
            /// </summary>
            nint class_ref;

            /// <summary>
            /// Resolves a Java handle to a managed IReconnectionListener using the caller's
            /// ownership choice.
            /// </summary>
            public static new global::OpenTok.Android.Session.IReconnectionListener? GetObject(IntPtr handle, JniHandleOwnership transfer)
            {
                return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IReconnectionListener>(handle, transfer);
            }

            /// <summary>
            /// Checks the handle against the ReconnectionListener interface class and throws
            /// InvalidCastException naming both types if the object does not implement it.
            /// </summary>
            static IntPtr Validate(IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.",
                            JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.Session.ReconnectionListener"));
                return handle;
            }

            /// <summary>
            /// Deletes the class reference once and zeroes it, then lets the base class release the
            /// object handle.
            /// </summary>
            protected override void Dispose (bool disposing)
            {
                if (this.class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef (this.class_ref);
                this.class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            /// <summary>
            /// Validates the handle before the base constructor runs, then keeps a global reference
            /// to the object's class and drops the temporary local one.
            /// </summary>
            public IReconnectionListenerInvoker(IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
                this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
            }

            /// <summary>
            /// Cached native delegate for onReconnected. It has three IntPtr parameters because the
            /// Java method takes only a Session.
            /// </summary>
            static Delegate? cb_onReconnected_Lcom_opentok_android_Session_;
#pragma warning disable 0169
            static Delegate GetOnReconnected_Lcom_opentok_android_Session_Handler ()
            {
                if (cb_onReconnected_Lcom_opentok_android_Session_ == null)
                    cb_onReconnected_Lcom_opentok_android_Session_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnReconnected_Lcom_opentok_android_Session_);
                return cb_onReconnected_Lcom_opentok_android_Session_;
            }

            /// <summary>
            /// Java-to-managed entry for onReconnected. It maps the this and session handles to
            /// managed peers without taking ownership, then calls OnReconnected.
            /// </summary>
            static void n_OnReconnected_Lcom_opentok_android_Session_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session)
            {
                global::OpenTok.Android.Session.IReconnectionListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IReconnectionListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                global::OpenTok.Android.Session session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer)!;
                __this.OnReconnected (session);
            }
#pragma warning restore 0169

            IntPtr id_onReconnected_Lcom_opentok_android_Session_;
            /// <summary>
            /// Calls the Java listener's onReconnected. One stack slot is enough because the
            /// signature "(Lcom/opentok/android/Session;)V" has a single object parameter.
            /// </summary>
            public unsafe void OnReconnected(global::OpenTok.Android.Session session)
            {
                if (id_onReconnected_Lcom_opentok_android_Session_ == IntPtr.Zero)
                    id_onReconnected_Lcom_opentok_android_Session_ = JNIEnv.GetMethodID(class_ref, "onReconnected", "(Lcom/opentok/android/Session;)V");
                JValue* __args = stackalloc JValue [1];
                __args[0] = new JValue(session);
                JNIEnv.CallVoidMethod(((global::Java.Lang.Object)this).Handle, id_onReconnected_Lcom_opentok_android_Session_, __args);
            }

            /// <summary>
            /// Cached native delegate for onReconnecting, kept separate from the onReconnected one
            /// so each Java method has its own entry point.
            /// </summary>
            static Delegate? cb_onReconnecting_Lcom_opentok_android_Session_;
#pragma warning disable 0169
            static Delegate GetOnReconnecting_Lcom_opentok_android_Session_Handler ()
            {
                if (cb_onReconnecting_Lcom_opentok_android_Session_ == null)
                    cb_onReconnecting_Lcom_opentok_android_Session_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnReconnecting_Lcom_opentok_android_Session_);
                return cb_onReconnecting_Lcom_opentok_android_Session_;
            }

            /// <summary>
            /// Java-to-managed entry for onReconnecting. It works like the onReconnected entry but
            /// calls OnReconnecting.
            /// </summary>
            static void n_OnReconnecting_Lcom_opentok_android_Session_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session)
            {
                global::OpenTok.Android.Session.IReconnectionListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IReconnectionListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                global::OpenTok.Android.Session session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer)!;
                __this.OnReconnecting (session);
            }
#pragma warning restore 0169

            IntPtr id_onReconnecting_Lcom_opentok_android_Session_;
            /// <summary>
            /// Calls the Java listener's onReconnecting. Its method ID is cached in its own field,
            /// so resolving one reconnection method never stands in for the other.
            /// </summary>
            public unsafe void OnReconnecting(global::OpenTok.Android.Session session)
            {
                if (id_onReconnecting_Lcom_opentok_android_Session_ == IntPtr.Zero)
                    id_onReconnecting_Lcom_opentok_android_Session_ = JNIEnv.GetMethodID(class_ref, "onReconnecting", "(Lcom/opentok/android/Session;)V");
                JValue* __args = stackalloc JValue [1];
                __args[0] = new JValue(session);
                JNIEnv.CallVoidMethod(((global::Java.Lang.Object)this).Handle, id_onReconnecting_Lcom_opentok_android_Session_, __args);
            }

        }

        // Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='Session']/interface[@name='Session.ReconnectionListener']"
        [global::Android.Runtime.Register ("mono/com/opentok/android/Session_ReconnectionListenerImplementor")]
        internal sealed class IReconnectionListenerImplementor : global::Java.Lang.Object, IReconnectionListener {

            /// <summary>
            /// Sender reported with both reconnection events.
            /// </summary>
            object sender;

            /// <summary>
            /// Creates and binds the Java peer for the registered
            /// "mono/...ReconnectionListenerImplementor" type, then records the sender. It returns
            /// early if a handle is already bound.
            /// </summary>
            public IReconnectionListenerImplementor (object sender)
                : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
                    return;
                global::Java.Interop.JniObjectReference __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
                this.sender = sender;
            }


            /// <summary>
            /// Separate handlers for the two reconnection callbacks. Each can be null on its own,
            /// and a null handler makes its callback do nothing.
            /// </summary>
            public EventHandler<global::OpenTok.Android.Session.ReconnectedEventArgs> OnReconnectedHandler;
            public EventHandler<global::OpenTok.Android.Session.ReconnectingEventArgs> OnReconnectingHandler;

            /// <summary>
            /// Raises OnReconnectedHandler with the stored sender and a ReconnectedEventArgs
            /// holding the session.
            /// </summary>
            public void OnReconnected (global::OpenTok.Android.Session session)
            {
                var __h = OnReconnectedHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.Session.ReconnectedEventArgs (session));
            }

            /// <summary>
            /// Raises OnReconnectingHandler with the stored sender and a ReconnectingEventArgs
            /// holding the session.
            /// </summary>
            public void OnReconnecting (global::OpenTok.Android.Session session)
            {
                var __h = OnReconnectingHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.Session.ReconnectingEventArgs (session));
            }

            /// <summary>
            /// True only when neither reconnection handler is set; one non-null handler is enough
            /// to make it false.
            /// </summary>
            internal static bool __IsEmpty (IReconnectionListenerImplementor value)
            {
                return value.OnReconnectedHandler == null && value.OnReconnectingHandler == null;
            }
        }


        /// <summary>
        /// Event arguments that carry only the session passed to onReconnected.
        /// </summary>
        public class ReconnectedEventArgs : global::System.EventArgs {

            public ReconnectedEventArgs (global::OpenTok.Android.Session session)
            {
                this.session = session;
            }

            global::OpenTok.Android.Session session;
            public global::OpenTok.Android.Session Session {
                get { return session; }
            }
        }

        /// <summary>
        /// Event arguments that carry only the session passed to onReconnecting. They have the same
        /// shape as ReconnectedEventArgs but are a distinct type.
        /// </summary>
        public class ReconnectingEventArgs : global::System.EventArgs {

            public ReconnectingEventArgs (global::OpenTok.Android.Session session)
            {
                this.session = session;
            }

            global::OpenTok.Android.Session session;
            public global::OpenTok.Android.Session Session {
                get { return session; }
            }
        }

        // Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='Session']/interface[@name='Session.SessionListener']"
        [global::Android.Runtime.Register("com/opentok/android/Session$SessionListener", DoNotGenerateAcw = true)]
        internal partial class ISessionListenerInvoker : global::Java.Lang.Object,
            global::OpenTok.Android.Session.ISessionListener
        {
            /// <summary>
            /// Exposes the shared peer metadata in place of the base class's, as the other invokers
            /// do for their interfaces.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            /// <summary>
            /// Handle of the SessionListener interface class, used by Validate to check that a
            /// wrapped object implements it.
            /// </summary>
            static IntPtr java_class_ref => _members.JniPeerType.PeerReference.Handle;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return class_ref; }
            }

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            nint class_ref;

            public static new global::OpenTok.Android.Session.ISessionListener? GetObject(IntPtr handle, JniHandleOwnership transfer)
            {
                return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISessionListener>(handle, transfer);
            }

            /// <summary>
            /// Throws InvalidCastException, naming both classes, when the handle's object does not
            /// implement com.opentok.android.Session.SessionListener.
            /// </summary>
            static IntPtr Validate(IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.",
                            JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.Session.SessionListener"));
                return handle;
            }

            protected override void Dispose (bool disposing)
            {
                if (this.class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef (this.class_ref);
                this.class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            /// <summary>
            /// Validates the handle in the base constructor call, then stores a global reference to
            /// the object's concrete class for method lookups.
            /// </summary>
            public ISessionListenerInvoker(IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
                this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
            }

            /// <summary>
            /// Cached native delegate behind OnSessionConnected. The field and Java method use the
            /// name onConnected, while the C# method is OnSessionConnected.
            /// </summary>
            static Delegate? cb_onConnected_Lcom_opentok_android_Session_;
#pragma warning disable 0169
            static Delegate GetOnSessionConnected_Lcom_opentok_android_Session_Handler ()
            {
                if (cb_onConnected_Lcom_opentok_android_Session_ == null)
                    cb_onConnected_Lcom_opentok_android_Session_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnSessionConnected_Lcom_opentok_android_Session_);
                return cb_onConnected_Lcom_opentok_android_Session_;
            }

            /// <summary>
            /// Java-to-managed entry for onConnected. It resolves this and the session without
            /// taking ownership, then calls OnSessionConnected.
            /// </summary>
            static void n_OnSessionConnected_Lcom_opentok_android_Session_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session)
            {
                global::OpenTok.Android.Session.ISessionListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISessionListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                global::OpenTok.Android.Session session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer)!;
                __this.OnSessionConnected (session);
            }
#pragma warning restore 0169

            IntPtr id_onConnected_Lcom_opentok_android_Session_;
            /// <summary>
            /// Calls the Java method "onConnected", not "onSessionConnected": the C# name adds
            /// "Session", but the JNI lookup uses the Java name.
            /// </summary>
            public unsafe void OnSessionConnected(global::OpenTok.Android.Session session)
            {
                if (id_onConnected_Lcom_opentok_android_Session_ == IntPtr.Zero)
                    id_onConnected_Lcom_opentok_android_Session_ = JNIEnv.GetMethodID(class_ref, "onConnected", "(Lcom/opentok/android/Session;)V");
                JValue* __args = stackalloc JValue [1];
                __args[0] = new JValue(session);
                JNIEnv.CallVoidMethod(((global::Java.Lang.Object)this).Handle, id_onConnected_Lcom_opentok_android_Session_, __args);
            }

            /// <summary>
            /// Cached native delegate behind OnSessionDisconnected, which maps to the Java method
            /// onDisconnected.
            /// </summary>
            static Delegate? cb_onDisconnected_Lcom_opentok_android_Session_;
#pragma warning disable 0169
            static Delegate GetOnSessionDisconnected_Lcom_opentok_android_Session_Handler ()
            {
                if (cb_onDisconnected_Lcom_opentok_android_Session_ == null)
                    cb_onDisconnected_Lcom_opentok_android_Session_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnSessionDisconnected_Lcom_opentok_android_Session_);
                return cb_onDisconnected_Lcom_opentok_android_Session_;
            }

            /// <summary>
            /// Java-to-managed entry for onDisconnected. It maps the session handle and calls
            /// OnSessionDisconnected on the managed listener.
            /// </summary>
            static void n_OnSessionDisconnected_Lcom_opentok_android_Session_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session)
            {
                global::OpenTok.Android.Session.ISessionListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISessionListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                global::OpenTok.Android.Session session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer)!;
                __this.OnSessionDisconnected (session);
            }
#pragma warning restore 0169

            IntPtr id_onDisconnected_Lcom_opentok_android_Session_;
            /// <summary>
            /// Calls the Java listener's onDisconnected with the session as its only argument. The
            /// method ID is resolved on the first call.
            /// </summary>
            public unsafe void OnSessionDisconnected(global::OpenTok.Android.Session session)
            {
                if (id_onDisconnected_Lcom_opentok_android_Session_ == IntPtr.Zero)
                    id_onDisconnected_Lcom_opentok_android_Session_ = JNIEnv.GetMethodID(class_ref, "onDisconnected", "(Lcom/opentok/android/Session;)V");
                JValue* __args = stackalloc JValue [1];
                __args[0] = new JValue(session);
                JNIEnv.CallVoidMethod(((global::Java.Lang.Object)this).Handle, id_onDisconnected_Lcom_opentok_android_Session_, __args);
            }

            /// <summary>
            /// Cached native delegate behind OnSessionError. It takes four IntPtr parameters
            /// because the Java onError passes a Session and an OpentokError.
            /// </summary>
            static Delegate? cb_onError_Lcom_opentok_android_Session_Lcom_opentok_android_OpentokError_;
#pragma warning disable 0169
            static Delegate GetOnSessionError_Lcom_opentok_android_Session_Lcom_opentok_android_OpentokError_Handler ()
            {
                if (cb_onError_Lcom_opentok_android_Session_Lcom_opentok_android_OpentokError_ == null)
                    cb_onError_Lcom_opentok_android_Session_Lcom_opentok_android_OpentokError_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnSessionError_Lcom_opentok_android_Session_Lcom_opentok_android_OpentokError_);
                return cb_onError_Lcom_opentok_android_Session_Lcom_opentok_android_OpentokError_;
            }

            /// <summary>
            /// Java-to-managed entry for onError. It resolves the session and the OpentokError to
            /// managed peers without taking ownership, then calls OnSessionError.
            /// </summary>
            static void n_OnSessionError_Lcom_opentok_android_Session_Lcom_opentok_android_OpentokError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_error)
            {
                global::OpenTok.Android.Session.ISessionListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISessionListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                global::OpenTok.Android.Session session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer)!;
                global::OpenTok.Android.OpentokError error = global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError> (native_error, JniHandleOwnership.DoNotTransfer)!;
                __this.OnSessionError (session, error);
            }
#pragma warning restore 0169

            IntPtr id_onError_Lcom_opentok_android_Session_Lcom_opentok_android_OpentokError_;
            /// <summary>
            /// Calls the Java listener's onError with two stack-allocated arguments, in signature
            /// order: session, then error.
            /// </summary>
            public unsafe void OnSessionError(global::OpenTok.Android.Session session, global::OpenTok.Android.OpentokError error)
            {
                if (id_onError_Lcom_opentok_android_Session_Lcom_opentok_android_OpentokError_ == IntPtr.Zero)
                    id_onError_Lcom_opentok_android_Session_Lcom_opentok_android_OpentokError_ = JNIEnv.GetMethodID(class_ref, "onError", "(Lcom/opentok/android/Session;Lcom/opentok/android/OpentokError;)V");
                JValue* __args = stackalloc JValue [2];
                __args[0] = new JValue(session);
                __args[1] = new JValue(error);
                JNIEnv.CallVoidMethod(((global::Java.Lang.Object)this).Handle, id_onError_Lcom_opentok_android_Session_Lcom_opentok_android_OpentokError_, __args);
            }

            /// <summary>
            /// Cached native delegate for the Java onStreamDropped callback, created on first
            /// request like the others.
            /// </summary>
            static Delegate? cb_onStreamDropped_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_;
#pragma warning disable 0169
            static Delegate GetOnSessionStreamDropped_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Handler ()
            {
                if (cb_onStreamDropped_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ == null)
                    cb_onStreamDropped_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnSessionStreamDropped_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_);
                return cb_onStreamDropped_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_;
            }

            /// <summary>
            /// Java-to-managed entry for onStreamDropped. It resolves the session and the Stream to
            /// managed peers and calls OnSessionStreamDropped on the managed listener.
            /// </summary>
            static void n_OnSessionStreamDropped_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_stream)
            {
                global::OpenTok.Android.Session.ISessionListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISessionListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                global::OpenTok.Android.Session session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer)!;
                global::OpenTok.Android.Stream stream = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_stream, JniHandleOwnership.DoNotTransfer)!;
                __this.OnSessionStreamDropped (session, stream);
            }
#pragma warning restore 0169

            IntPtr id_onStreamDropped_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_;

            static Delegate? cb_onStreamReceived_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_;
            IntPtr id_onStreamReceived_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_;
        }
    }
}
