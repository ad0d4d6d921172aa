/*
 * Lets managed code drive a Java EglThread object over JNI, and lets Java call back into managed
 * overrides of the same members. Each outgoing member looks up a Java method by its
 * "name.signature" id in the shared _members table, packs arguments into a stack-allocated
 * JniArgumentValue array and invokes it; object results are wrapped with GetObject, which takes
 * over the returned local reference. For incoming calls, the Register attribute on each virtual
 * member names a connector that lazily builds a delegate to a static n_ method; that method finds
 * the managed peer from the Java this pointer and calls the virtual member, so a managed subclass
 * override runs. The nested invoker classes do the same for the ReleaseMonitor and RenderUpdate
 * Java interfaces.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Vonage.WebRtc
{
    /// <summary>
    /// Java type: com.vonage.webrtc.EglThread
    /// </summary>
    [global::Android.Runtime.Register("com/vonage/webrtc/EglThread", DoNotGenerateAcw=true)]
    public class EglThread : global::Java.Lang.Object, RenderSynchronizer.IListener
    {
        /// <summary>
        /// Raw JNI class reference for the Java EglThread type, read from _members each time rather
        /// than stored in a field.
        /// </summary>
        internal static nint class_ref => _members.JniPeerType.PeerReference.Handle;

        /// <summary>
        /// Gives the base Java.Lang.Object machinery the same member table this class uses, so
        /// method ids resolve against the Java EglThread class and not against a subclass.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers => _members;

        /// <summary>
        /// The runtime compares the instance's type with ThresholdClass and ThresholdType when
        /// choosing between virtual and nonvirtual JNI dispatch for an object whose managed type is
        /// a subclass.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.IntPtr ThresholdClass => _members.JniPeerType.PeerReference.Handle;

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType => _members.ManagedPeerType;

        /// <summary>
        /// No public constructor exists, so instances come only from Create or from Java handing an
        /// object over; transfer tells the base class whether it now owns javaReference
        /// (TransferLocalRef) or must leave it alone (DoNotTransfer).
        /// </summary>
        protected EglThread(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Cached marshal delegate for getHandler; it stays null until the runtime first asks for
        /// the connector.
        /// </summary>
        static Delegate? cb_getHandler_GetHandler_Landroid_os_Handler_;
        /// <summary>
        /// Connector named in the Handler property's Register attribute. The null check has no
        /// lock, so two threads arriving together can each build a delegate, and the later
        /// assignment is the one kept.
        /// </summary>
        static Delegate GetGetHandlerHandler()
        {
            if (cb_getHandler_GetHandler_Landroid_os_Handler_ == null)
                cb_getHandler_GetHandler_Landroid_os_Handler_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetHandler));
            return cb_getHandler_GetHandler_Landroid_os_Handler_;
        }

        /// <summary>
        /// Entry point when Java calls getHandler on an object with a managed peer. The this
        /// reference belongs to the JNI caller, hence DoNotTransfer; ToLocalJniHandle returns a
        /// fresh local reference for Java to own, or IntPtr.Zero when the property yields null.
        /// </summary>
        static nint n_GetHandler(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            return JNIEnv.ToLocalJniHandle(__this.Handler);
        }

        /// <summary>
        /// Calls into Java on every read; nothing is cached on the managed side, so two reads can
        /// return different wrappers if the Java side changes its handler.
        /// </summary>
        public virtual unsafe global::Android.OS.Handler? Handler
        {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread']/method[@name='getHandler' and count(parameter)=0]"
            [global::Android.Runtime.RegisterAttribute("getHandler", "()Landroid/os/Handler;", "GetGetHandlerHandler")]
            get
            {
                // The id string is the cache key in _members: the Java method name, a dot, then
                // the JNI signature, here no arguments returning android.os.Handler.
                const string __id = "getHandler.()Landroid/os/Handler;";
                // Passes null for the argument pointer because getHandler takes no parameters; for
                // a managed subclass this call is made nonvirtually so it reaches the Java
                // implementation instead of looping back into the override.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
                // TransferLocalRef makes the wrapper responsible for the local reference Java
                // returned; a null Java result gives a null Handler.
                return global::Java.Lang.Object.GetObject<global::Android.OS.Handler>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Cached delegate for the addExceptionCallback connector, built on first request like the
        /// others.
        /// </summary>
        static Delegate? cb_addExceptionCallback_AddExceptionCallback_Ljava_lang_Runnable__V;
        static Delegate GetAddExceptionCallback_Ljava_lang_Runnable_Handler()
        {
            if (cb_addExceptionCallback_AddExceptionCallback_Ljava_lang_Runnable__V == null)
                cb_addExceptionCallback_AddExceptionCallback_Ljava_lang_Runnable__V = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_AddExceptionCallback_Ljava_lang_Runnable_));
            return cb_addExceptionCallback_AddExceptionCallback_Ljava_lang_Runnable__V;
        }

        /// <summary>
        /// Both references belong to the JNI caller, so neither wrapper takes ownership; the
        /// null-forgiving operator only silences the compiler, and a null Java callback still
        /// arrives as null.
        /// </summary>
        static void n_AddExceptionCallback_Ljava_lang_Runnable_(IntPtr jnienv, IntPtr native__this, IntPtr native__callback)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            var __callback = global::Java.Lang.Object.GetObject<global::Java.Lang.IRunnable>(native__callback, JniHandleOwnership.DoNotTransfer)!;
            __this.AddExceptionCallback(__callback);
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread']/method[@name='addExceptionCallback' and count(parameter)=1 and parameter[1][@type='java.lang.Runnable']]"
        [global::Android.Runtime.Register("addExceptionCallback", "(Ljava/lang/Runnable;)V", "GetAddExceptionCallback_Ljava_lang_Runnable_Handler")]
        public virtual unsafe void AddExceptionCallback(global::Java.Lang.IRunnable? callback)
        {
            // Key of addExceptionCallback taking one java.lang.Runnable and returning void.
            const string __id = "addExceptionCallback.(Ljava/lang/Runnable;)V";
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                // A null callback becomes a null Java reference. The cast requires the IRunnable
                // to be a Java.Lang.Object; an implementation that is not one makes this line
                // throw InvalidCastException before any Java call.
                __args [0] = new JniArgumentValue ((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object) callback).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                // Only the raw handle went into the argument array, so the wrapper must stay
                // reachable until the Java call returns, or collection could release that handle
                // mid-call.
                GC.KeepAlive (callback);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread']/method[@name='create' and count(parameter)=3 and parameter[1][@type='com.vonage.webrtc.EglThread.ReleaseMonitor'] and parameter[2][@type='com.vonage.webrtc.EglBase.Context'] and parameter[3][@type='int[]']]"
        [global::Android.Runtime.Register("create", "(Lcom/vonage/webrtc/EglThread$ReleaseMonitor;Lcom/vonage/webrtc/EglBase$Context;[I)Lcom/vonage/webrtc/EglThread;", "")]
        public static unsafe global::Vonage.WebRtc.EglThread? Create(global::Vonage.WebRtc.EglThread.IReleaseMonitor? releaseMonitor, global::Vonage.WebRtc.IEglBase.IContext? sharedContext, int[]? configAttributes)
        {
            // Copies the managed ints into a new Java int array and returns its local reference; a
            // null configAttributes gives IntPtr.Zero, so Java receives null.
            IntPtr native_configAttributes = JNIEnv.NewArray(configAttributes);
            try {
                const string __id = "create.(Lcom/vonage/webrtc/EglThread$ReleaseMonitor;Lcom/vonage/webrtc/EglBase$Context;[I)Lcom/vonage/webrtc/EglThread;";
                JniArgumentValue* __args = stackalloc JniArgumentValue [3];
                // Null releaseMonitor or sharedContext is sent as a null Java reference; non-null
                // values must derive from Java.Lang.Object for the cast to succeed.
                __args [0] = new JniArgumentValue ((releaseMonitor == null) ? IntPtr.Zero : ((global::Java.Lang.Object) releaseMonitor).Handle);
                __args [1] = new JniArgumentValue ((sharedContext == null) ? IntPtr.Zero : ((global::Java.Lang.Object) sharedContext).Handle);
                __args [2] = new JniArgumentValue (native_configAttributes);
                // Static invocation: there is no instance, so only the method id and arguments are
                // passed.
                var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                // The null-forgiving operator hides that a null Java result still comes back as
                // null, which matches the nullable return type.
                return global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
            } finally {
                // The array is copied back before its local reference is deleted, so any element
                // Java wrote is visible to the caller; for example {8, 8} becomes {5, 8} if Java
                // set index 0 to 5. With a null input no Java array was made, so both steps are
                // skipped.
                if (configAttributes != null) {
                    JNIEnv.CopyArray (native_configAttributes, configAttributes);
                    JNIEnv.DeleteLocalRef (native_configAttributes);
                }
                // Keeps every wrapper whose handle was placed in __args alive until this point,
                // after the static call has finished.
                GC.KeepAlive (releaseMonitor);
                GC.KeepAlive (sharedContext);
                GC.KeepAlive (configAttributes);
            }
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread']/method[@name='create' and count(parameter)=4 and parameter[1][@type='com.vonage.webrtc.EglThread.ReleaseMonitor'] and parameter[2][@type='com.vonage.webrtc.EglBase.Context'] and parameter[3][@type='int[]'] and parameter[4][@type='com.vonage.webrtc.RenderSynchronizer']]"
        [global::Android.Runtime.Register("create", "(Lcom/vonage/webrtc/EglThread$ReleaseMonitor;Lcom/vonage/webrtc/EglBase$Context;[ILcom/vonage/webrtc/RenderSynchronizer;)Lcom/vonage/webrtc/EglThread;", "")]
        public static unsafe global::Vonage.WebRtc.EglThread? Create(global::Vonage.WebRtc.EglThread.IReleaseMonitor? releaseMonitor, global::Vonage.WebRtc.IEglBase.IContext? sharedContext, int[]? configAttributes, global::Vonage.WebRtc.RenderSynchronizer? renderSynchronizer)
        {
            // Same steps as the three-argument overload, with renderSynchronizer added as the
            // fourth JNI argument.
            IntPtr native_configAttributes = JNIEnv.NewArray(configAttributes);
            try {
                const string __id = "create.(Lcom/vonage/webrtc/EglThread$ReleaseMonitor;Lcom/vonage/webrtc/EglBase$Context;[ILcom/vonage/webrtc/RenderSynchronizer;)Lcom/vonage/webrtc/EglThread;";
                JniArgumentValue* __args = stackalloc JniArgumentValue [4];
                __args [0] = new JniArgumentValue ((releaseMonitor == null) ? IntPtr.Zero : ((global::Java.Lang.Object) releaseMonitor).Handle);
                __args [1] = new JniArgumentValue ((sharedContext == null) ? IntPtr.Zero : ((global::Java.Lang.Object) sharedContext).Handle);
                __args [2] = new JniArgumentValue (native_configAttributes);
                // A null renderSynchronizer is sent as a null reference, leaving Java to decide
                // what that means.
                __args [3] = new JniArgumentValue ((renderSynchronizer == null) ? IntPtr.Zero : ((global::Java.Lang.Object) renderSynchronizer).Handle);
                var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                return global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
            } finally {
                if (configAttributes != null) {
                    JNIEnv.CopyArray (native_configAttributes, configAttributes);
                    JNIEnv.DeleteLocalRef (native_configAttributes);
                }
                GC.KeepAlive (releaseMonitor);
                GC.KeepAlive (sharedContext);
                GC.KeepAlive (configAttributes);
                // renderSynchronizer is kept alive too, since only its raw handle was passed.
                GC.KeepAlive (renderSynchronizer);
            }
        }

        /// <summary>
        /// Cached delegate for the createEglBaseWithSharedConnection connector.
        /// </summary>
        static Delegate? cb_createEglBaseWithSharedConnection_CreateEglBaseWithSharedConnection_Lcom_vonage_webrtc_EglBase_;
        static Delegate GetCreateEglBaseWithSharedConnectionHandler()
        {
            if (cb_createEglBaseWithSharedConnection_CreateEglBaseWithSharedConnection_Lcom_vonage_webrtc_EglBase_ == null)
                cb_createEglBaseWithSharedConnection_CreateEglBaseWithSharedConnection_Lcom_vonage_webrtc_EglBase_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_CreateEglBaseWithSharedConnection));
            return cb_createEglBaseWithSharedConnection_CreateEglBaseWithSharedConnection_Lcom_vonage_webrtc_EglBase_;
        }

        /// <summary>
        /// Java-side entry for createEglBaseWithSharedConnection; the managed result, possibly an
        /// override's, is handed back as a new local reference.
        /// </summary>
        static nint n_CreateEglBaseWithSharedConnection(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            return JNIEnv.ToLocalJniHandle(__this.CreateEglBaseWithSharedConnection());
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread']/method[@name='createEglBaseWithSharedConnection' and count(parameter)=0]"
        [global::Android.Runtime.RegisterAttribute("createEglBaseWithSharedConnection", "()Lcom/vonage/webrtc/EglBase;", "GetCreateEglBaseWithSharedConnectionHandler")]
        public virtual unsafe global::Vonage.WebRtc.IEglBase CreateEglBaseWithSharedConnection()
        {
            // Key of createEglBaseWithSharedConnection, no arguments, returning an EglBase.
            const string __id = "createEglBaseWithSharedConnection.()Lcom/vonage/webrtc/EglBase;";
            var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
            // The local reference is transferred to the wrapper; the declared return type is
            // non-nullable but nothing here checks for a null Java result.
            return global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.IEglBase>(__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
        }

        /// <summary>
        /// Cached delegate for onRenderWindowClose, one of the two RenderSynchronizer.IListener
        /// callbacks this class implements.
        /// </summary>
        static Delegate? cb_onRenderWindowClose_OnRenderWindowClose_V;
        static Delegate GetOnRenderWindowCloseHandler()
        {
            if (cb_onRenderWindowClose_OnRenderWindowClose_V == null)
                cb_onRenderWindowClose_OnRenderWindowClose_V = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_OnRenderWindowClose));
            return cb_onRenderWindowClose_OnRenderWindowClose_V;
        }

        /// <summary>
        /// Lets Java deliver onRenderWindowClose to a managed override through the peer found for
        /// native__this.
        /// </summary>
        static void n_OnRenderWindowClose(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            __this.OnRenderWindowClose();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread']/method[@name='onRenderWindowClose' and count(parameter)=0]"
        [global::Android.Runtime.RegisterAttribute("onRenderWindowClose", "()V", "GetOnRenderWindowCloseHandler")]
        public virtual unsafe void OnRenderWindowClose()
        {
            // No arguments, so only the id and the instance are passed; the call is nonvirtual
            // when the instance is a managed subclass.
            const string __id = "onRenderWindowClose.()V";
            _members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
        }

        /// <summary>
        /// Cached delegate for the onRenderWindowOpen listener callback.
        /// </summary>
        static Delegate? cb_onRenderWindowOpen_OnRenderWindowOpen_V;
        static Delegate GetOnRenderWindowOpenHandler()
        {
            if (cb_onRenderWindowOpen_OnRenderWindowOpen_V == null)
                cb_onRenderWindowOpen_OnRenderWindowOpen_V = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_OnRenderWindowOpen));
            return cb_onRenderWindowOpen_OnRenderWindowOpen_V;
        }

        /// <summary>
        /// Routes Java's onRenderWindowOpen into the virtual member so overrides see it.
        /// </summary>
        static void n_OnRenderWindowOpen(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            __this.OnRenderWindowOpen();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread']/method[@name='onRenderWindowOpen' and count(parameter)=0]"
        [global::Android.Runtime.RegisterAttribute("onRenderWindowOpen", "()V", "GetOnRenderWindowOpenHandler")]
        public virtual unsafe void OnRenderWindowOpen()
        {
            // Key of onRenderWindowOpen taking nothing and returning void.
            const string __id = "onRenderWindowOpen.()V";
            _members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
        }

        /// <summary>
        /// Cached delegate for the release connector.
        /// </summary>
        static Delegate? cb_release_Release_V;
        static Delegate GetReleaseHandler()
        {
            if (cb_release_Release_V == null)
                cb_release_Release_V = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_Release));
            return cb_release_Release_V;
        }

        /// <summary>
        /// Java-side entry for release; it reaches whatever Release override the managed peer has.
        /// </summary>
        static void n_Release(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            __this.Release();
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread']/method[@name='release' and count(parameter)=0]"
        [global::Android.Runtime.RegisterAttribute("release", "()V", "GetReleaseHandler")]
        public virtual unsafe void Release()
        {
            // Invokes release on the Java object; this does not dispose the managed wrapper, which
            // keeps its own reference until it is disposed or collected.
            const string __id = "release.()V";
            _members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, null);
        }

        /// <summary>
        /// Cached delegate for the removeExceptionCallback connector.
        /// </summary>
        static Delegate? cb_removeExceptionCallback_RemoveExceptionCallback_Ljava_lang_Runnable__V;
        static Delegate GetRemoveExceptionCallback_Ljava_lang_Runnable_Handler()
        {
            if (cb_removeExceptionCallback_RemoveExceptionCallback_Ljava_lang_Runnable__V == null)
                cb_removeExceptionCallback_RemoveExceptionCallback_Ljava_lang_Runnable__V = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_RemoveExceptionCallback_Ljava_lang_Runnable_));
            return cb_removeExceptionCallback_RemoveExceptionCallback_Ljava_lang_Runnable__V;
        }

        /// <summary>
        /// Both references stay owned by the JNI caller; a null callback arrives as null.
        /// </summary>
        static void n_RemoveExceptionCallback_Ljava_lang_Runnable_(IntPtr jnienv, IntPtr native__this, IntPtr native__callback)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            var __callback = global::Java.Lang.Object.GetObject<global::Java.Lang.IRunnable>(native__callback, JniHandleOwnership.DoNotTransfer)!;
            __this.RemoveExceptionCallback(__callback);
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread']/method[@name='removeExceptionCallback' and count(parameter)=1 and parameter[1][@type='java.lang.Runnable']]"
        [global::Android.Runtime.Register("removeExceptionCallback", "(Ljava/lang/Runnable;)V", "GetRemoveExceptionCallback_Ljava_lang_Runnable_Handler")]
        public virtual unsafe void RemoveExceptionCallback(global::Java.Lang.IRunnable? callback)
        {
            // Mirror of AddExceptionCallback: the same cast, null handling and keep-alive rules
            // apply, and Java receives the handle of the given callback.
            const string __id = "removeExceptionCallback.(Ljava/lang/Runnable;)V";
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue ((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object) callback).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                // Keeps the callback wrapper alive until Java has finished with its handle.
                GC.KeepAlive (callback);
            }
        }

        /// <summary>
        /// Cached delegate for the scheduleRenderUpdate connector.
        /// </summary>
        static Delegate? cb_scheduleRenderUpdate_ScheduleRenderUpdate_Lcom_vonage_webrtc_EglThread_RenderUpdate__V;
        static Delegate GetScheduleRenderUpdate_Lcom_vonage_webrtc_EglThread_RenderUpdate_Handler()
        {
            if (cb_scheduleRenderUpdate_ScheduleRenderUpdate_Lcom_vonage_webrtc_EglThread_RenderUpdate__V == null)
                cb_scheduleRenderUpdate_ScheduleRenderUpdate_Lcom_vonage_webrtc_EglThread_RenderUpdate__V = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_ScheduleRenderUpdate_Lcom_vonage_webrtc_EglThread_RenderUpdate_));
            return cb_scheduleRenderUpdate_ScheduleRenderUpdate_Lcom_vonage_webrtc_EglThread_RenderUpdate__V;
        }

        /// <summary>
        /// Wraps the incoming RenderUpdate without taking ownership; if it has no managed peer the
        /// runtime builds an IRenderUpdateInvoker for it.
        /// </summary>
        static void n_ScheduleRenderUpdate_Lcom_vonage_webrtc_EglThread_RenderUpdate_(IntPtr jnienv, IntPtr native__this, IntPtr native_update)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            var __update = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread.IRenderUpdate>(native_update, JniHandleOwnership.DoNotTransfer)!;
            __this.ScheduleRenderUpdate(__update);
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread']/method[@name='scheduleRenderUpdate' and count(parameter)=1 and parameter[1][@type='com.vonage.webrtc.EglThread.RenderUpdate']]"
        [global::Android.Runtime.Register("scheduleRenderUpdate", "(Lcom/vonage/webrtc/EglThread$RenderUpdate;)V", "GetScheduleRenderUpdate_Lcom_vonage_webrtc_EglThread_RenderUpdate_Handler")]
        public virtual unsafe void ScheduleRenderUpdate(global::Vonage.WebRtc.EglThread.IRenderUpdate? update)
        {
            // Key of scheduleRenderUpdate taking one EglThread$RenderUpdate and returning void.
            const string __id = "scheduleRenderUpdate.(Lcom/vonage/webrtc/EglThread$RenderUpdate;)V";
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                // A null update is sent as a null reference; a non-null one must be a
                // Java.Lang.Object for the cast to work.
                __args [0] = new JniArgumentValue ((update == null) ? IntPtr.Zero : ((global::Java.Lang.Object) update).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                // Holds the update wrapper until the Java call returns, since only its raw handle
                // was passed.
                GC.KeepAlive (update);
            }
        }

        /// <summary>
        /// Shared lookup table for the Java EglThread class; it caches method ids by their id
        /// strings and is set up during type initialization, before any member here can use it.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/vonage/webrtc/EglThread", typeof(EglThread));

        /// <java-name>
        /// com/vonage/webrtc/EglThread$ReleaseMonitor
        /// </java-name>
        [global::Android.Runtime.Register("com/vonage/webrtc/EglThread$ReleaseMonitor", DoNotGenerateAcw=true)]
        internal class IReleaseMonitorInvoker : global::Java.Lang.Object, global::Vonage.WebRtc.EglThread.IReleaseMonitor {
            /// <summary>
            /// Cached delegate for onRelease, shared by every invoker instance.
            /// </summary>
            static Delegate? cb_onRelease_OnRelease_Lcom_vonage_webrtc_EglThread__Z;

            /// <summary>
            /// Raw JNI class reference of the Java ReleaseMonitor interface, taken from this
            /// invoker's own member table.
            /// </summary>
            static IntPtr java_class_ref => _members_com_vonage_webrtc_EglThread_ReleaseMonitor.JniPeerType.PeerReference.Handle;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            				get { return _members_com_vonage_webrtc_EglThread_ReleaseMonitor; }
            }

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return _members_com_vonage_webrtc_EglThread_ReleaseMonitor.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members_com_vonage_webrtc_EglThread_ReleaseMonitor.ManagedPeerType; }
            }

            /// <summary>
            /// The runtime calls this when a Java ReleaseMonitor with no managed peer must be shown
            /// as IReleaseMonitor; transfer decides who owns handle.
            /// </summary>
            public IReleaseMonitorInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}


            /// <summary>
            /// Connector named in the IReleaseMonitor Register attribute, so managed
            /// implementations of the interface receive Java's onRelease calls through this
            /// delegate.
            /// </summary>
            static Delegate GetOnRelease_Lcom_vonage_webrtc_EglThread_Handler ()
            {
                if (cb_onRelease_OnRelease_Lcom_vonage_webrtc_EglThread__Z == null)
                    cb_onRelease_OnRelease_Lcom_vonage_webrtc_EglThread__Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_Z (n_OnRelease_Lcom_vonage_webrtc_EglThread_));
                return cb_onRelease_OnRelease_Lcom_vonage_webrtc_EglThread__Z;
            }

            /// <summary>
            /// The bool result goes straight back to Java as the method's boolean return; p0 is
            /// wrapped without ownership, and a null Java argument gives null despite the
            /// null-forgiving operator.
            /// </summary>
            static bool n_OnRelease_Lcom_vonage_webrtc_EglThread_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
            {
                global::Vonage.WebRtc.EglThread.IReleaseMonitor __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread.IReleaseMonitor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                global::Vonage.WebRtc.EglThread? p0 = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread> (native_p0, JniHandleOwnership.DoNotTransfer)!;
                bool __ret = __this.OnRelease (p0);
                return __ret;
            }

        	// Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread.ReleaseMonitor']/method[@name='onRelease' and count(parameter)=1 and parameter[1][@type='com.vonage.webrtc.EglThread']]"
        		public unsafe bool OnRelease (global::Vonage.WebRtc.EglThread? p0)
        		{
        			// Key of onRelease taking an EglThread and returning a boolean.
        			const string __id = "onRelease.(Lcom/vonage/webrtc/EglThread;)Z";

        			try {
        				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
        				__args [0] = new global::Java.Interop.JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
        				// Abstract invocation always dispatches virtually, because an interface
        				// method has no base implementation to call nonvirtually.
        				bool __ret = _members_com_vonage_webrtc_EglThread_ReleaseMonitor.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, __args);
        				return __ret;
        			} finally {
        				// p0's handle was used only as a raw value, so it is kept alive until Java
        				// returns.
        				global::System.GC.KeepAlive (p0);
        			}
        		}
        		/// <summary>
        		/// Member table for the Java ReleaseMonitor interface, kept apart from _members so
        		/// its method ids resolve against the interface.
        		/// </summary>
        		static readonly JniPeerMembers _members_com_vonage_webrtc_EglThread_ReleaseMonitor = new XAPeerMembers ("com/vonage/webrtc/EglThread$ReleaseMonitor", typeof (global::Vonage.WebRtc.EglThread.IReleaseMonitorInvoker));
        }

        /// <java-name>
        /// com/vonage/webrtc/EglThread$RenderUpdate
        /// </java-name>
        [global::Android.Runtime.Register("com/vonage/webrtc/EglThread$RenderUpdate", DoNotGenerateAcw=true)]
        internal class IRenderUpdateInvoker : global::Java.Lang.Object, global::Vonage.WebRtc.EglThread.IRenderUpdate {
            /// <summary>
            /// Cached delegate for update, shared by every IRenderUpdateInvoker.
            /// </summary>
            static Delegate? cb_update_Update_Z_V;

            /// <summary>
            /// Raw JNI class reference of the Java RenderUpdate interface.
            /// </summary>
            static IntPtr java_class_ref => _members_com_vonage_webrtc_EglThread_RenderUpdate.JniPeerType.PeerReference.Handle;

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            				get { return _members_com_vonage_webrtc_EglThread_RenderUpdate; }
            }

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return _members_com_vonage_webrtc_EglThread_RenderUpdate.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members_com_vonage_webrtc_EglThread_RenderUpdate.ManagedPeerType; }
            }

            /// <summary>
            /// Constructed by the runtime to stand in for a Java RenderUpdate that has no managed
            /// peer.
            /// </summary>
            public IRenderUpdateInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}


            /// <summary>
            /// Connector named by the IRenderUpdate Register attribute; builds the update delegate
            /// once and reuses it.
            /// </summary>
            static Delegate GetUpdate_ZHandler ()
            {
                if (cb_update_Update_Z_V == null)
                    cb_update_Update_Z_V = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_V (n_Update_Z));
                return cb_update_Update_Z_V;
            }

            /// <summary>
            /// The boolean arrives as a plain value, so only this needs to be looked up before
            /// calling Update.
            /// </summary>
            static void n_Update_Z (IntPtr jnienv, IntPtr native__this, bool p0)
            {
                global::Vonage.WebRtc.EglThread.IRenderUpdate __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.EglThread.IRenderUpdate> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                __this.Update (p0);
            }

        	// Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='EglThread.RenderUpdate']/method[@name='update' and count(parameter)=1 and parameter[1][@type='boolean']]"
        		public unsafe void Update (bool p0)
        		{
        			// Key of update taking a boolean and returning void.
        			const string __id = "update.(Z)V";

        			global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
        			// A bool is passed by value as a JNI boolean, so no object reference and no
        			// GC.KeepAlive are needed here.
        			__args [0] = new global::Java.Interop.JniArgumentValue (p0);
        			// Virtual dispatch on the Java object, as with every interface method.
        			_members_com_vonage_webrtc_EglThread_RenderUpdate.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
        		}
        		/// <summary>
        		/// Member table for the Java RenderUpdate interface, used only by this invoker.
        		/// </summary>
        		static readonly JniPeerMembers _members_com_vonage_webrtc_EglThread_RenderUpdate = new XAPeerMembers ("com/vonage/webrtc/EglThread$RenderUpdate", typeof (global::Vonage.WebRtc.EglThread.IRenderUpdateInvoker));
        }

        /// <java-name>
        /// com/vonage/webrtc/EglThread$ReleaseMonitor
        /// </java-name>
        [global::Android.Runtime.Register("com/vonage/webrtc/EglThread$ReleaseMonitor", "", "Vonage.WebRtc.EglThread/IReleaseMonitorInvoker")]
        public interface IReleaseMonitor : IJavaObject, IDisposable, IJavaPeerable {
            /// <summary>
            /// The connector string points at the invoker type and its assembly, so a managed class
            /// implementing this interface gets Java's onRelease calls through
            /// GetOnRelease_Lcom_vonage_webrtc_EglThread_Handler.
            /// </summary>
            [global::Android.Runtime.Register("onRelease", "(Lcom/vonage/webrtc/EglThread;)Z", "GetOnRelease_Lcom_vonage_webrtc_EglThread_Handler:Vonage.WebRtc.EglThread/IReleaseMonitorInvoker, Syrora.Maui.Vonage.Android")]
            bool OnRelease (global::Vonage.WebRtc.EglThread? p0);
        }

        /// <java-name>
        /// com/vonage/webrtc/EglThread$RenderUpdate
        /// </java-name>
        [global::Android.Runtime.Register("com/vonage/webrtc/EglThread$RenderUpdate", "", "Vonage.WebRtc.EglThread/IRenderUpdateInvoker")]
        public interface IRenderUpdate : IJavaObject, IDisposable, IJavaPeerable {
            /// <summary>
            /// Like IReleaseMonitor, the connector string sends Java's update calls on managed
            /// implementations through GetUpdate_ZHandler in IRenderUpdateInvoker.
            /// </summary>
            [global::Android.Runtime.Register("update", "(Z)V", "GetUpdate_ZHandler:Vonage.WebRtc.EglThread/IRenderUpdateInvoker, Syrora.Maui.Vonage.Android")]
            void Update (bool p0);
        }
    }
}
