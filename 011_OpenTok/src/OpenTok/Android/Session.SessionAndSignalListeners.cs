/*
 * Connects the Java listener, options and signal listener types of the OpenTok Android library to
 * .NET through JNI. Invoker classes wrap a Java object that implements one of these interfaces.
 * They forward each managed call to it through a JNI method ID, which is looked up on first use
 * and then cached. The static n_ methods and their cached delegates work in the other direction:
 * they turn the raw handles of a Java callback into managed objects and call the managed
 * implementation. Implementor classes are Java-visible peers that turn each callback into a .NET
 * EventHandler call, passing an EventArgs object that carries the callback's arguments and
 * reporting a stored sender. Invokers that hold a class_ref take a global reference to the wrapped
 * object's class at construction and release it in Dispose.
 */
using System;
using Android.Runtime;

namespace OpenTok.Android
{
    public partial class Session : global::Java.Util.Observable
    {
        internal partial class ISessionListenerInvoker : global::Java.Lang.Object, ISessionListener
        {
            /// <summary>
            /// Member table tied to the Java interface com/opentok/android/Session$SessionListener
            /// and to this invoker type; the runtime resolves the Java type of this managed peer
            /// through it.
            /// </summary>
            static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers("com/opentok/android/Session$SessionListener", typeof(ISessionListenerInvoker));
            /// <summary>
            /// Forwards the call to the wrapped Java object's onStreamDropped. Each argument is
            /// passed as its JNI handle, and a null argument is passed as a null reference instead
            /// of being dereferenced.
            /// </summary>
            public unsafe void OnSessionStreamDropped(global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream)
            {
                // IntPtr.Zero means the method ID has not been resolved yet. It is looked up by
                // name and JNI signature once, and later calls reuse the cached ID.
                if (id_onStreamDropped_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ == IntPtr.Zero)
                    id_onStreamDropped_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ = JNIEnv.GetMethodID(class_ref, "onStreamDropped", "(Lcom/opentok/android/Session;Lcom/opentok/android/Stream;)V");
                // Exactly two stack-allocated JValue slots, filled in the same order as the
                // (Session, Stream) parameters in the signature string; a different order would
                // hand Java the wrong object for each parameter.
                JValue* __args = stackalloc JValue[2];
                __args[0] = new JValue(session == null ? IntPtr.Zero : ((global::Java.Lang.Object)session).Handle);
                __args[1] = new JValue(stream == null ? IntPtr.Zero : ((global::Java.Lang.Object)stream).Handle);
                // CallVoidMethod dispatches virtually on the wrapped object's handle, so the Java
                // implementation's own method runs.
                JNIEnv.CallVoidMethod(((global::Java.Lang.Object)this).Handle, id_onStreamDropped_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_, __args);
            }

#pragma warning disable 0169
            /// <summary>
            /// Creates, on the first request, the delegate that the runtime binds as the native
            /// implementation of onStreamReceived, and returns that same instance afterwards. The
            /// static field keeps the delegate reachable for as long as native code may call it.
            /// </summary>
            static Delegate GetOnSessionStreamReceived_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Handler()
            {
                if (cb_onStreamReceived_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ == null)
                    cb_onStreamReceived_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ = JNINativeWrapper.CreateDelegate((_JniMarshal_PPLL_V)n_OnSessionStreamReceived_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_);
                return cb_onStreamReceived_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_;
            }

            /// <summary>
            /// Entry point when Java calls onStreamReceived on a managed listener. Each raw handle
            /// is wrapped with DoNotTransfer because the JNI caller owns those references. The
            /// managed OnSessionStreamReceived then receives the wrapped session and stream.
            /// </summary>
            static void n_OnSessionStreamReceived_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_(IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_stream)
            {
                var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISessionListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                var session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session>(native_session, JniHandleOwnership.DoNotTransfer)!;
                var stream = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream>(native_stream, JniHandleOwnership.DoNotTransfer)!;
                __this.OnSessionStreamReceived(session, stream);
            }
#pragma warning restore 0169

            /// <summary>
            /// Same forwarding pattern as OnSessionStreamDropped, aimed at onStreamReceived: the
            /// method ID is resolved once, and null arguments become null references.
            /// </summary>
            public unsafe void OnSessionStreamReceived(global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream)
            {
                if (id_onStreamReceived_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ == IntPtr.Zero)
                    id_onStreamReceived_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ = JNIEnv.GetMethodID(class_ref, "onStreamReceived", "(Lcom/opentok/android/Session;Lcom/opentok/android/Stream;)V");
                JValue* __args = stackalloc JValue[2];
                __args[0] = new JValue(session == null ? IntPtr.Zero : ((global::Java.Lang.Object)session).Handle);
                __args[1] = new JValue(stream == null ? IntPtr.Zero : ((global::Java.Lang.Object)stream).Handle);
                JNIEnv.CallVoidMethod(((global::Java.Lang.Object)this).Handle, id_onStreamReceived_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_, __args);
            }

        }

        /// <summary>
        /// Carries the session given to OnSessionConnected to the subscribers of that event. The
        /// value is fixed at construction and exposed read-only.
        /// </summary>
        public class SessionConnectedEventArgs : global::System.EventArgs {
            Session session;
            public SessionConnectedEventArgs (Session session)
            {
                this.session = session;
            }
            public Session Session {
                get { return session; }
            }
        }
        /// <summary>
        /// Carries the session given to OnSessionDisconnected; it is read-only after construction.
        /// </summary>
        public class SessionDisconnectedEventArgs : global::System.EventArgs {
            Session session;
            public SessionDisconnectedEventArgs (Session session)
            {
                this.session = session;
            }
            public Session Session {
                get { return session; }
            }
        }
        /// <summary>
        /// Pairs the session with the OpentokError given to OnSessionError, so a handler receives
        /// both in one argument.
        /// </summary>
        public class SessionErrorEventArgs : global::System.EventArgs {
            Session session;
            OpentokError error;
            public SessionErrorEventArgs (Session session, OpentokError error)
            {
                this.session = session;
                this.error = error;
            }
            public Session Session {
                get { return session; }
            }
            public OpentokError Error {
                get { return error; }
            }
        }
        /// <summary>
        /// Pairs the session with the dropped Stream given to OnSessionStreamDropped.
        /// </summary>
        public class SessionStreamDroppedEventArgs : global::System.EventArgs {
            Session session;
            Stream stream;
            public SessionStreamDroppedEventArgs (Session session, Stream stream)
            {
                this.session = session;
                this.stream = stream;
            }
            public Session Session {
                get { return session; }
            }
            public Stream Stream {
                get { return stream; }
            }
        }
        /// <summary>
        /// Pairs the session with the Stream given to OnSessionStreamReceived.
        /// </summary>
        public class SessionStreamReceivedEventArgs : global::System.EventArgs {
            Session session;
            Stream stream;
            public SessionStreamReceivedEventArgs (Session session, Stream stream)
            {
                this.session = session;
                this.stream = stream;
            }
            public Session Session {
                get { return session; }
            }
            public Stream Stream {
                get { return stream; }
            }
        }

        /// <summary>
        /// Registered under a Java class name, so that an instance can be handed to Java as a
        /// SessionListener; each Java callback then arrives in the matching method of this class.
        /// </summary>
        [global::Android.Runtime.Register("mono/com/opentok/android/Session_SessionListenerImplementor")]
        internal sealed class ISessionListenerImplementor : global::Java.Lang.Object, ISessionListener
        {
            /// <summary>
            /// Reported as the sender argument on every handler call; it is assigned in the
            /// constructor.
            /// </summary>
            object sender;

            /// <summary>
            /// Starts from a null handle and then creates the Java peer with the no-argument
            /// constructor. If the base constructor has already attached a Java instance, the early
            /// return skips creating a second one.
            /// </summary>
            public ISessionListenerImplementor (object sender)
                : base (global::System.IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero)
                    return;

                // StartCreateInstance allocates the Java object and SetHandle takes ownership of
                // its local reference before FinishCreateInstance runs the Java constructor. As a
                // result, the peer already has its handle when any Java code can call back.
                var h = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
                SetHandle (h.Handle, JniHandleOwnership.TransferLocalRef);
                JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
                this.sender = sender;
            }

            /// <summary>
            /// Each callback has its own public delegate field. A null field means the callback has
            /// no subscriber, and the call then does nothing.
            /// </summary>
            public global::System.EventHandler<global::OpenTok.Android.Session.SessionConnectedEventArgs> OnSessionConnectedHandler;
            public void OnSessionConnected (global::OpenTok.Android.Session session)
            {
                // The delegate is copied into a local before the null check. A handler removed
                // between the check and the call therefore cannot cause a NullReferenceException.
                EventHandler<global::OpenTok.Android.Session.SessionConnectedEventArgs> __h = OnSessionConnectedHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.Session.SessionConnectedEventArgs (session));
            }

            public global::System.EventHandler<global::OpenTok.Android.Session.SessionDisconnectedEventArgs> OnSessionDisconnectedHandler;
            public void OnSessionDisconnected (global::OpenTok.Android.Session session)
            {
                // Same local-copy pattern as OnSessionConnected; a new
                // SessionDisconnectedEventArgs is built only when a handler is present.
                EventHandler<global::OpenTok.Android.Session.SessionDisconnectedEventArgs> __h = OnSessionDisconnectedHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.Session.SessionDisconnectedEventArgs (session));
            }

            public global::System.EventHandler<global::OpenTok.Android.Session.SessionErrorEventArgs> OnSessionErrorHandler;
            public void OnSessionError (global::OpenTok.Android.Session session, global::OpenTok.Android.OpentokError error)
            {
                // The error argument is passed through as it is; both values reach the handler
                // through SessionErrorEventArgs.
                EventHandler<global::OpenTok.Android.Session.SessionErrorEventArgs> __h = OnSessionErrorHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.Session.SessionErrorEventArgs (session, error));
            }

            public global::System.EventHandler<global::OpenTok.Android.Session.SessionStreamDroppedEventArgs> OnSessionStreamDroppedHandler;
            public void OnSessionStreamDropped (global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream)
            {
                // Builds a SessionStreamDroppedEventArgs from the session and stream only when a
                // subscriber exists.
                EventHandler<global::OpenTok.Android.Session.SessionStreamDroppedEventArgs> __h = OnSessionStreamDroppedHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.Session.SessionStreamDroppedEventArgs (session, stream));
            }

            public global::System.EventHandler<global::OpenTok.Android.Session.SessionStreamReceivedEventArgs> OnSessionStreamReceivedHandler;
            public void OnSessionStreamReceived (global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream)
            {
                // Builds a SessionStreamReceivedEventArgs from the session and stream only when a
                // subscriber exists.
                EventHandler<global::OpenTok.Android.Session.SessionStreamReceivedEventArgs> __h = OnSessionStreamReceivedHandler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.Session.SessionStreamReceivedEventArgs (session, stream));
            }

            /// <summary>
            /// True only when all five handler fields are null. For example, if only
            /// OnSessionErrorHandler is set, the first three null checks pass, the third one fails,
            /// and the result is false.
            /// </summary>
            internal static bool __IsEmpty (global::OpenTok.Android.Session.ISessionListenerImplementor value)
            {
                return value.OnSessionConnectedHandler == null && 
				       value.OnSessionDisconnectedHandler == null && 
				       value.OnSessionErrorHandler == null && 
				       value.OnSessionStreamDroppedHandler == null && 
				       value.OnSessionStreamReceivedHandler == null;
            }
        }


        // Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='Session']/class[@name='SessionOptions']"
        [global::Android.Runtime.Register ("com/opentok/android/Session$SessionOptions", DoNotGenerateAcw=true)]
        public abstract class SessionOptions : global::Java.Lang.Object
        {
            /// <summary>
            /// Handle of the Java class Session$SessionOptions, read through the member table on
            /// each access instead of being stored.
            /// </summary>
            internal static IntPtr class_ref {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            /// <summary>
            /// Exposes the shared member table, so instance calls made through this type look up
            /// methods on Session$SessionOptions.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers => _members;

            /// <summary>
            /// Reports Session$SessionOptions as the Java class this type binds. The runtime uses
            /// it together with ThresholdType when it dispatches calls on objects of this type or
            /// its subclasses.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            /// <summary>
            /// Managed type that matches ThresholdClass, taken from the member table.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Wraps an existing Java instance; the transfer flag decides whether this wrapper
            /// takes over the given reference or leaves it with the caller.
            /// </summary>
            protected SessionOptions (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

            /// <summary>
            /// Creating a managed instance also creates its Java counterpart. GetType supplies the
            /// actual runtime type, so a managed subclass's Java-visible class is the one
            /// instantiated and its overrides are reachable from Java.
            /// </summary>
            [global::Android.Runtime.Register (".ctor", "()V", "")]
            public SessionOptions () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                // A non-zero handle means a Java object is already attached, and creating another
                // one would orphan it.
                if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
                    return;

                var __r = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
            }

            
            /// <summary>
            /// Static cache for the isCamera2Capable marshalling delegate. It is created on first
            /// use by the handler getter and stays referenced for as long as the type is loaded.
            /// </summary>
            static Delegate cb_isCamera2Capable;
#pragma warning disable 0169
            static Delegate GetIsCamera2CapableHandler ()
            {
                if (cb_isCamera2Capable == null)
                    cb_isCamera2Capable = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsCamera2Capable);
                return cb_isCamera2Capable;
            }
            
            /// <summary>
            /// Called from Java when isCamera2Capable runs on an object with a managed subclass. It
            /// finds the managed peer for the handle and returns its IsCamera2Capable, so a C#
            /// override supplies the Java result.
            /// </summary>
            static bool n_IsCamera2Capable (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.SessionOptions> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                bool __ret = __this.IsCamera2Capable;
                return __ret;
            }
#pragma warning restore 0169

            /// <summary>
            /// Calls isCamera2Capable virtually on the Java object; the method name plus the ()Z
            /// signature is the lookup key. The Register attribute names
            /// GetIsCamera2CapableHandler, which links Java overrides back to n_IsCamera2Capable.
            /// </summary>
            public virtual bool IsCamera2Capable {
                [global::Android.Runtime.Register ("isCamera2Capable", "()Z", "GetIsCamera2CapableHandler")]
                get {
                    var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("isCamera2Capable.()Z", this, null);
                    return __rm;
                }
            }

            /// <summary>
            /// Static cache for the isHwDecodingSupported delegate, built the first time
            /// GetIsHwDecodingSupportedHandler runs.
            /// </summary>
            static Delegate cb_isHwDecodingSupported;
#pragma warning disable 0169
            static Delegate GetIsHwDecodingSupportedHandler ()
            {
                if (cb_isHwDecodingSupported == null)
                    cb_isHwDecodingSupported = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsHwDecodingSupported);
                return cb_isHwDecodingSupported;
            }
            
            /// <summary>
            /// Returns the managed peer's IsHwDecodingSupported to Java, so an override in a C#
            /// subclass answers the Java call.
            /// </summary>
            static bool n_IsHwDecodingSupported (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.SessionOptions> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                bool __ret = __this.IsHwDecodingSupported;
                return __ret;
            }
#pragma warning restore 0169

            /// <summary>
            /// Virtual Java call to isHwDecodingSupported; a subclass that overrides this property
            /// replaces the Java answer seen from both sides.
            /// </summary>
            public virtual bool IsHwDecodingSupported {
                [global::Android.Runtime.Register ("isHwDecodingSupported", "()Z", "GetIsHwDecodingSupportedHandler")]
                get {
                    var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("isHwDecodingSupported.()Z", this, null);
                    return __rm;
                }
            }

            /// <summary>
            /// Static cache for the useTextureViews delegate, created once on first request.
            /// </summary>
            static Delegate cb_useTextureViews;
#pragma warning disable 0169
            static Delegate GetUseTextureViewsHandler ()
            {
                if (cb_useTextureViews == null)
                    cb_useTextureViews = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_UseTextureViews);
                return cb_useTextureViews;
            }
            
            /// <summary>
            /// Unlike the two properties above, useTextureViews is bound as a method, so the peer's
            /// UseTextureViews() is called here.
            /// </summary>
            static bool n_UseTextureViews (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.SessionOptions> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                bool __ret = __this.UseTextureViews ();
                return __ret;
            }
#pragma warning restore 0169

            /// <summary>
            /// Calls useTextureViews on the Java object and returns its result. The Register
            /// attribute connects Java calls on managed subclasses to n_UseTextureViews.
            /// </summary>
            [global::Android.Runtime.Register ("useTextureViews", "()Z", "GetUseTextureViewsHandler")]
            public virtual bool UseTextureViews ()
            {
                var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("useTextureViews.()Z", this, null);
                return __rm;
            }

            /// <summary>
            /// Member table for Session$SessionOptions. class_ref, ThresholdClass, ThresholdType
            /// and every Invoke call in SessionOptions go through it.
            /// </summary>
            static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/Session$SessionOptions", typeof (SessionOptions));
        }

        /// <summary>
        /// Concrete wrapper for Java SessionOptions objects, needed because the abstract
        /// SessionOptions cannot itself be instantiated to wrap a handle. It adds only its own
        /// member table and threshold type.
        /// </summary>
        [global::Android.Runtime.Register ("com/opentok/android/Session$SessionOptions", DoNotGenerateAcw=true)]
        internal class SessionOptionsInvoker : SessionOptions
        {
            /// <summary>
            /// A separate member table tied to SessionOptionsInvoker, so lookups made for this
            /// wrapper report this type as the managed peer type.
            /// </summary>
            public override global::Java.Interop.JniPeerMembers JniPeerMembers => _members;

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/Session$SessionOptions", typeof (SessionOptionsInvoker));

            /// <summary>
            /// Only wraps an existing handle; the transfer flag is passed unchanged to the base
            /// constructor.
            /// </summary>
            public SessionOptionsInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

        }

        /// <summary>
        /// Wraps a Java object that implements Session$SessionOptionsProvider, so it can be used
        /// through the ISessionOptionsProvider interface.
        /// </summary>
        [global::Android.Runtime.Register ("com/opentok/android/Session$SessionOptionsProvider", DoNotGenerateAcw=true)]
        internal class ISessionOptionsProviderInvoker : global::Java.Lang.Object, ISessionOptionsProvider
        {
            static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/Session$SessionOptionsProvider", typeof (ISessionOptionsProviderInvoker));

            /// <summary>
            /// Handle of the interface type, used by Validate. The instance field class_ref instead
            /// holds the concrete class of the wrapped object.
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
            protected override IntPtr ThresholdClass {
                // Returns the wrapped object's concrete class, captured in the constructor, rather
                // than the interface.
                get { return class_ref; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Global reference to the runtime class of the wrapped object. It is created in the
            /// constructor, deleted in Dispose, and used to resolve method IDs against the object's
            /// actual class.
            /// </summary>
            IntPtr class_ref;

            /// <summary>
            /// Returns the managed wrapper for a handle, letting the runtime reuse an existing
            /// peer; transfer decides who owns the reference afterwards.
            /// </summary>
            public static global::OpenTok.Android.Session.ISessionOptionsProvider GetObject (IntPtr handle, JniHandleOwnership transfer)
            {
                return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISessionOptionsProvider> (handle, transfer)!;
            }

            /// <summary>
            /// Runs before the base constructor receives the handle. An object that does not
            /// implement the interface is therefore rejected with an InvalidCastException that
            /// names its class, before any wrapper exists.
            /// </summary>
            static IntPtr Validate (IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
                                                JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.Session.SessionOptionsProvider"));
                return handle;
            }

            /// <summary>
            /// Deletes the global class reference and zeroes the field before base disposal, so a
            /// repeated Dispose finds IntPtr.Zero and skips a second delete.
            /// </summary>
            protected override void Dispose (bool disposing)
            {
                if (this.class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef (this.class_ref);
                this.class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            /// <summary>
            /// GetObjectClass returns a local reference. It is promoted to a global one so that it
            /// outlives the current native frame, and the local reference is deleted so it does not
            /// stay in the frame.
            /// </summary>
            public ISessionOptionsProviderInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                IntPtr __jobject = JNIEnv.GetObjectClass (Handle);
                this.class_ref = JNIEnv.NewGlobalRef (__jobject);
                JNIEnv.DeleteLocalRef (__jobject);
            }

            static Delegate cb_isHwDecodingSupported;
#pragma warning disable 0169
            static Delegate GetIsHwDecodingSupportedHandler ()
            {
                if (cb_isHwDecodingSupported == null)
                    cb_isHwDecodingSupported = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsHwDecodingSupported);
                return cb_isHwDecodingSupported;
            }
            
            /// <summary>
            /// Reverse path: a Java call arriving on a managed implementation returns that
            /// implementation's IsHwDecodingSupported.
            /// </summary>
            static bool n_IsHwDecodingSupported (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISessionOptionsProvider> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                bool __ret = __this.IsHwDecodingSupported;
                return __ret;
            }
#pragma warning restore 0169

            /// <summary>
            /// Per-instance method ID cache, resolved against this object's class_ref on the first
            /// read; zero means not yet resolved.
            /// </summary>
            IntPtr id_isHwDecodingSupported;
            public bool IsHwDecodingSupported {
                get {
                    if (id_isHwDecodingSupported == IntPtr.Zero)
                        id_isHwDecodingSupported = JNIEnv.GetMethodID (class_ref, "isHwDecodingSupported", "()Z");
                    // Virtual call on the wrapped object that returns its boolean result directly.
                    return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_isHwDecodingSupported);
                }
            }

        }

        /// <summary>
        /// Same wrapping pattern as the options provider invoker, applied to Session$SignalListener
        /// objects from Java.
        /// </summary>
        [global::Android.Runtime.Register ("com/opentok/android/Session$SignalListener", DoNotGenerateAcw=true)]
        internal class ISignalListenerInvoker : global::Java.Lang.Object, ISignalListener
        {
            static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/Session$SignalListener", typeof (ISignalListenerInvoker));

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
            protected override IntPtr ThresholdClass {
                get { return class_ref; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            IntPtr class_ref;

            public static global::OpenTok.Android.Session.ISignalListener GetObject (IntPtr handle, JniHandleOwnership transfer)
            {
                return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISignalListener> (handle, transfer)!;
            }

            static IntPtr Validate (IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
                                                JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.Session.SignalListener"));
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
            /// Captures a global reference to the object's class for method lookups, and deletes
            /// the temporary local reference right after promoting it.
            /// </summary>
            public ISignalListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                IntPtr __jobject = JNIEnv.GetObjectClass (Handle);
                this.class_ref = JNIEnv.NewGlobalRef (__jobject);
                JNIEnv.DeleteLocalRef (__jobject);
            }

            
            /// <summary>
            /// Static cache for the onSignalReceived marshalling delegate, created once by the
            /// handler getter below.
            /// </summary>
            static Delegate cb_onSignalReceived_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_;
#pragma warning disable 0169
            static Delegate GetOnSignalReceived_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_Handler ()
            {
                if (cb_onSignalReceived_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_ == null)
                    cb_onSignalReceived_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLL_V) n_OnSignalReceived_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_);
                return cb_onSignalReceived_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_;
            }
            
            /// <summary>
            /// Converts type and data from Java strings into .NET strings and wraps session and
            /// connection. It then calls the managed OnSignalReceived with the four values in the
            /// Java parameter order.
            /// </summary>
            static void n_OnSignalReceived_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_type, IntPtr native_data, IntPtr native_connection)
            {
                var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.ISignalListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                var session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer)!;
                var type = global::Android.Runtime.JNIEnv.GetString (native_type, JniHandleOwnership.DoNotTransfer)!;
                var data = global::Android.Runtime.JNIEnv.GetString (native_data, JniHandleOwnership.DoNotTransfer)!;
                var connection = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Connection> (native_connection, JniHandleOwnership.DoNotTransfer)!;
                __this.OnSignalReceived (session, type, data, connection);
            }
#pragma warning restore 0169

            IntPtr id_onSignalReceived_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_;
            /// <summary>
            /// Forwards a signal to the wrapped Java listener. The method ID is resolved on the
            /// first call against class_ref and cached in the instance field.
            /// </summary>
            public unsafe void OnSignalReceived (global::OpenTok.Android.Session session, string type, string data, global::OpenTok.Android.Connection connection)
            {
                if (id_onSignalReceived_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_ == IntPtr.Zero)
                    id_onSignalReceived_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_ = JNIEnv.GetMethodID (class_ref, "onSignalReceived", "(Lcom/opentok/android/Session;Ljava/lang/String;Ljava/lang/String;Lcom/opentok/android/Connection;)V");
                // JNI cannot pass .NET strings, so a new Java string is created for each one.
                // These are local references that this method deletes itself.
                IntPtr native_type = JNIEnv.NewString (type);
                IntPtr native_data = JNIEnv.NewString (data);
                // Four slots in the signature's order: session, type, data, connection. As in the
                // other forwarders, a null session or connection is passed as a null reference.
                JValue* __args = stackalloc JValue [4];
                __args [0] = new JValue (session == null ? IntPtr.Zero : ((global::Java.Lang.Object) session).Handle);
                __args [1] = new JValue (native_type);
                __args [2] = new JValue (native_data);
                __args [3] = new JValue (connection == null ? IntPtr.Zero : ((global::Java.Lang.Object) connection).Handle);
                JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onSignalReceived_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Lcom_opentok_android_Connection_, __args);
                // The strings are deleted only after CallVoidMethod returns, because the Java
                // method may read them throughout the call. Deleting them keeps repeated signals
                // from piling up local references in the same frame.
                JNIEnv.DeleteLocalRef (native_type);
                JNIEnv.DeleteLocalRef (native_data);
            }

        }

        /// <summary>
        /// Carries the four onSignalReceived arguments: the session, the type and data strings, and
        /// the Connection passed with the signal.
        /// </summary>
        public class SignalEventArgs : global::System.EventArgs {
            Session session;
            string type;
            string data;
            Connection connection;
            public SignalEventArgs (Session session, string type, string data, Connection connection)
            {
                this.session = session;
                this.type = type;
                this.data = data;
                this.connection = connection;
            }
            public Session Session {
                get { return session; }
            }
            public string Type {
                get { return type; }
            }
            public string Data {
                get { return data; }
            }
            public Connection Connection {
                get { return connection; }
            }
        }

        /// <summary>
        /// Java-visible peer for SignalListener that has a single Handler field; OnSignalReceived
        /// raises it with a SignalEventArgs.
        /// </summary>
        [global::Android.Runtime.Register ("mono/com/opentok/android/Session_SignalListenerImplementor")]
        internal sealed class ISignalListenerImplementor : global::Java.Lang.Object, ISignalListener
        {
            /// <summary>
            /// Passed as the sender of each SignalEventArgs call; it is assigned in the
            /// constructor.
            /// </summary>
            object sender;

            /// <summary>
            /// Creates the Java peer with the no-argument constructor unless a handle is already
            /// attached, following the same order as the session listener implementor.
            /// </summary>
            public ISignalListenerImplementor (object sender)
                : base (global::System.IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero)
                    return;

                var h = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
                SetHandle (h.Handle, JniHandleOwnership.TransferLocalRef);
                JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
                this.sender = sender;
            }

            /// <summary>
            /// The one subscriber delegate for signals; null means that received signals are not
            /// forwarded.
            /// </summary>
            public global::System.EventHandler<global::OpenTok.Android.Session.SignalEventArgs> Handler;
            public void OnSignalReceived (global::OpenTok.Android.Session session, string type, string data, global::OpenTok.Android.Connection connection)
            {
                // A local copy makes the null check and the call use the same delegate even if
                // Handler changes in between.
                EventHandler<global::OpenTok.Android.Session.SignalEventArgs> __h = Handler;
                if (__h != null)
                    __h (sender, new global::OpenTok.Android.Session.SignalEventArgs (session, type, data, connection));
            }

            /// <summary>
            /// True exactly when Handler is null, that is, when nothing is subscribed.
            /// </summary>
            internal static bool __IsEmpty (global::OpenTok.Android.Session.ISignalListenerImplementor value)
            {
                return value.Handler == null;
            }
        }


        [global::Android.Runtime.Register ("com/opentok/android/Session$StreamCaptionsPropertiesListener", DoNotGenerateAcw=true)]
        internal partial class IStreamCaptionsPropertiesListenerInvoker : global::Java.Lang.Object, IStreamCaptionsPropertiesListener
        {
            /// <summary>
            /// Same invoker pattern for Session$StreamCaptionsPropertiesListener: java_class_ref
            /// identifies the interface for Validate, and class_ref holds the wrapped object's
            /// concrete class.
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
            protected override IntPtr ThresholdClass {
                get { return class_ref; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            IntPtr class_ref;

            /// <summary>
            /// Returns the managed wrapper for a StreamCaptionsPropertiesListener handle, reusing
            /// an existing peer where the runtime has one.
            /// </summary>
            public static global::OpenTok.Android.Session.IStreamCaptionsPropertiesListener GetObject (IntPtr handle, JniHandleOwnership transfer)
            {
                return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IStreamCaptionsPropertiesListener> (handle, transfer)!;
            }

            /// <summary>
            /// Rejects a handle whose object does not implement StreamCaptionsPropertiesListener,
            /// before the base constructor runs.
            /// </summary>
            static IntPtr Validate (IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
                                                JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.Session.StreamCaptionsPropertiesListener"));
                return handle;
            }

            /// <summary>
            /// Releases the global class reference once and zeroes it, so a repeated Dispose does
            /// nothing further here.
            /// </summary>
            protected override void Dispose (bool disposing)
            {
                if (this.class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef (this.class_ref);
                this.class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            /// <summary>
            /// Stores a global reference to the wrapped object's class and frees the temporary
            /// local reference from GetObjectClass.
            /// </summary>
            public IStreamCaptionsPropertiesListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                IntPtr __jobject = JNIEnv.GetObjectClass (Handle);
                this.class_ref = JNIEnv.NewGlobalRef (__jobject);
                JNIEnv.DeleteLocalRef (__jobject);
            }


            /// <summary>
            /// Static slot for the onStreamHasCaptionsChanged callback delegate; it is null until a
            /// delegate is stored in it.
            /// </summary>
            static Delegate cb_onStreamHasCaptionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z;

            /// <summary>
            /// Per-instance slot for the onStreamHasCaptionsChanged method ID, using the same
            /// zero-means-unresolved convention as the other invokers.
            /// </summary>
            IntPtr id_onStreamHasCaptionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z;

        }
    }
}
