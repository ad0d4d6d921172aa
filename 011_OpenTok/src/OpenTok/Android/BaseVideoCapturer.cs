/*
 * Exposes the Java capturer class com/opentok/android/BaseVideoCapturer and its nested
 * CaptureSettings, CaptureSwitch and VideoContentHint types to managed code over JNI. Calls run in
 * two directions. Managed callers use the wrapper bodies, which find Java method and field IDs by
 * "name.signature" strings in a shared JniPeerMembers cache and call into Java. Java calls on a
 * managed subclass arrive at static n_ methods, which find the managed peer and run its member.
 * The Get…Handler methods build and cache the delegates that bind those Java native methods to the
 * n_ callbacks, and each array argument crosses as a copy that is written back after the call.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.Lang;

namespace OpenTok.Android
{
    /// <summary>
    /// Abstract managed peer of the Java capturer class. DoNotGenerateAcw stops a Java wrapper
    /// class being emitted for this type itself. A managed subclass must implement
    /// IsCaptureStarted, Destroy, GetCaptureSettings, Init, OnPause, OnResume, StartCapture and
    /// StopCapture. Java reaches those overrides only through the n_ callbacks below, because the
    /// abstract members have no body that calls Java.
    /// </summary>
    [Register ("com/opentok/android/BaseVideoCapturer", DoNotGenerateAcw=true)]
    public abstract class BaseVideoCapturer : Java.Lang.Object {
        /// <summary>
        /// Integer codes registered against the Java static fields of the same names. As C#
        /// constants they are compiled into every caller, so a caller that hands one to Java relies
        /// on it equalling the Java field's value at build time rather than reading the field at
        /// run time.
        /// </summary>
        [Register ("ABGR")]
        public const int Abgr = 10;
        [Register ("ARGB")]
        public const int Argb = 2;
        [Register ("BGRA")]
        public const int Bgra = 7;
        [Register ("MJPEG")]
        public const int Mjpeg = 9;
        [Register ("NV12")]
        public const int Nv12 = 4;
        [Register ("NV21")]
        public const int Nv21 = 1;
        [Register ("RGB")]
        public const int Rgb = 8;
        [Register ("RGBA")]
        public const int Rgba = 11;
        [Register ("UYVY")]
        public const int Uyvy = 6;
        [Register ("YUV420P")]
        public const int Yuv420p = 3;
        [Register ("YUY2")]
        public const int Yuy2 = 5;

        /// <summary>
        /// Cache shared by every wrapper in this class. It holds the Java class reference and the
        /// method and field IDs, keyed by the "name.signature" id strings used below, so each ID is
        /// looked up only once. Its managed type also tells the invoke helpers whether they are
        /// calling on this exact type or on a subclass.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/BaseVideoCapturer", typeof (BaseVideoCapturer));

        /// <summary>
        /// Hides the base member of the same name with this class's JNI class handle, read from the
        /// shared cache so no fresh FindClass-style lookup happens on each access.
        /// </summary>
        internal static new IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Together with ThresholdType, this controls dispatch. When the instance's runtime type
        /// equals ThresholdType, the invoke helpers make a virtual Java call. Otherwise they call
        /// this class's Java implementation non-virtually. A managed override that calls base
        /// therefore reaches Java's code instead of looping back into itself through Java's virtual
        /// dispatch.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override global::System.Type ThresholdType {
            // The managed type registered with the cache, compared against GetType() to choose
            // between the virtual and non-virtual call paths described above.
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Used by the runtime to wrap a Java object that already exists. transfer says whether
        /// this peer takes over the given JNI reference or leaves it with the caller, so passing
        /// the wrong value either leaks or double-frees a reference.
        /// </summary>
        protected BaseVideoCapturer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        /// <summary>
        /// Creates the Java object for a new managed instance and links the two.
        /// </summary>
        [Register (".ctor", "()V", "")]
        public unsafe BaseVideoCapturer () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // A non-zero handle here means Java created its object first and is now activating
            // this managed peer. Creating a second Java object would leave one of the pair
            // unmatched, so the early return keeps exactly one Java object per peer.
            if (Handle != IntPtr.Zero)
                return;

            // GetType() rather than typeof(BaseVideoCapturer) lets a managed subclass be created
            // as its own Java wrapper class, whose native methods route back to the subclass's
            // overrides. "()V" selects Java's no-argument constructor.
            var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
            // TransferLocalRef makes this peer own the local reference returned by the start step.
            // The sequence is fixed: allocate, take the handle, then finish. The Java constructor
            // body runs only in FinishCreateInstance, after this peer already holds the handle.
            SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
        }

        /// <summary>
        /// Delegate for the isCaptureStarted callback. It stays null until its handler first runs
        /// and is then reused for every later registration.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_isCaptureStarted;
#pragma warning disable 0169
        /// <summary>
        /// Named as the third argument of the Register attribute on IsCaptureStarted. The runtime
        /// calls it while binding the Java native method of a managed subclass.
        /// JNINativeWrapper.CreateDelegate wraps n_IsCaptureStarted with the runtime's exception
        /// handling so a managed throw is reported to Java.
        /// </summary>
        static Delegate GetIsCaptureStartedHandler ()
        {
            if (cb_isCaptureStarted == null)
                cb_isCaptureStarted = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsCaptureStarted);
            return cb_isCaptureStarted;
        }

        /// <summary>
        /// Entry point when Java calls isCaptureStarted on a managed subclass. DoNotTransfer leaves
        /// the incoming reference owned by Java. The lookup returns the existing managed peer, so
        /// the subclass's own getter produces the boolean handed back to Java.
        /// </summary>
        static bool n_IsCaptureStarted (IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.IsCaptureStarted;
        }
#pragma warning restore 0169

        /// <summary>
        /// Has no Java-calling body. Every subclass must supply the answer, and Java reaches it
        /// only through n_IsCaptureStarted.
        /// </summary>
        public abstract bool IsCaptureStarted {
            [Register ("isCaptureStarted", "()Z", "GetIsCaptureStartedHandler")]
            get;
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_destroy;
#pragma warning disable 0169
        /// <summary>
        /// Builds the destroy delegate once, in the same lazy pattern as the isCaptureStarted
        /// handler, but over a callback that takes no arguments and returns nothing.
        /// </summary>
        static Delegate GetDestroyHandler ()
        {
            if (cb_destroy == null)
                cb_destroy = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Destroy);
            return cb_destroy;
        }

        /// <summary>
        /// Forwards Java's destroy to the managed override. Nothing is returned, so no handle
        /// conversion happens on the way back.
        /// </summary>
        static void n_Destroy (IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.Destroy ();
        }
#pragma warning restore 0169

        /// <summary>
        /// Being abstract, it offers no managed route to any Java destroy code. The subclass
        /// override is the only code that runs when Java calls destroy.
        /// </summary>
        [Register ("destroy", "()V", "GetDestroyHandler")]
        public abstract void Destroy ();

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_getCaptureSettings;
#pragma warning disable 0169
        /// <summary>
        /// Handler for getCaptureSettings. Its delegate returns a handle, because the callback
        /// gives Java an object rather than a primitive.
        /// </summary>
        static Delegate GetGetCaptureSettingsHandler ()
        {
            if (cb_getCaptureSettings == null)
                cb_getCaptureSettings = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCaptureSettings);
            return cb_getCaptureSettings;
        }

        /// <summary>
        /// Converts the override's CaptureSettings into a new local JNI reference, which the
        /// calling Java frame then owns. A null result becomes a null handle, so Java sees null.
        /// </summary>
        static IntPtr n_GetCaptureSettings (IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.GetCaptureSettings ());
        }
#pragma warning restore 0169

        /// <summary>
        /// The subclass builds and returns its settings object. That object's properties are the
        /// Java object's fields, so whatever the subclass sets is what Java reads.
        /// </summary>
        [Register ("getCaptureSettings", "()Lcom/opentok/android/BaseVideoCapturer$CaptureSettings;", "GetGetCaptureSettingsHandler")]
        public abstract global::OpenTok.Android.BaseVideoCapturer.CaptureSettings GetCaptureSettings ();

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_getVideoContentHint;
#pragma warning disable 0169
        static Delegate GetGetVideoContentHintHandler ()
        {
            if (cb_getVideoContentHint == null)
                cb_getVideoContentHint = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetVideoContentHint);
            return cb_getVideoContentHint;
        }

        /// <summary>
        /// Unlike GetCaptureSettings, this member is virtual. A subclass that does not override it
        /// falls through to the wrapper body below, which the threshold check turns into a
        /// non-virtual call to Java's own getVideoContentHint.
        /// </summary>
        static IntPtr n_GetVideoContentHint (IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.GetVideoContentHint ());
        }
#pragma warning restore 0169

        /// <summary>
        /// Calls Java getVideoContentHint. TransferLocalRef lets the returned wrapper take
        /// ownership of the result reference. A null Java result gives null, which the nullable
        /// return type allows.
        /// </summary>
        [Register ("getVideoContentHint", "()Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;", "GetGetVideoContentHintHandler")]
        public virtual unsafe global::OpenTok.Android.BaseVideoCapturer.VideoContentHint? GetVideoContentHint ()
        {
            const string __id = "getVideoContentHint.()Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;";
            var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
            return global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer.VideoContentHint> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_init;
#pragma warning disable 0169
        /// <summary>
        /// Init handler, cached once like the others, over a void callback with no arguments.
        /// </summary>
        static Delegate GetInitHandler ()
        {
            if (cb_init == null)
                cb_init = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Init);
            return cb_init;
        }

        /// <summary>
        /// Runs the subclass's Init when Java calls init on the managed object.
        /// </summary>
        static void n_Init (IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.Init ();
        }
#pragma warning restore 0169

        /// <summary>
        /// Abstract. Only the subclass override runs, because there is no wrapper body to reach a
        /// Java init.
        /// </summary>
        [Register ("init", "()V", "GetInitHandler")]
        public abstract void Init ();

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_onPause;
#pragma warning disable 0169
        /// <summary>
        /// The cast to the delegate type fixes the callback's shape. It compiles only because
        /// n_OnPause takes the JNI environment and instance pointers and returns void.
        /// </summary>
        static Delegate GetOnPauseHandler ()
        {
            if (cb_onPause == null)
                cb_onPause = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnPause);
            return cb_onPause;
        }

        /// <summary>
        /// Java's onPause on a managed subclass lands here and is forwarded to the override.
        /// </summary>
        static void n_OnPause (IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnPause ();
        }
#pragma warning restore 0169

        /// <summary>
        /// Abstract. As with OnResume, the subclass must implement it, because Java's call reaches
        /// only managed code.
        /// </summary>
        [Register ("onPause", "()V", "GetOnPauseHandler")]
        public abstract void OnPause ();

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_onRestart;
#pragma warning disable 0169
        static Delegate GetOnRestartHandler ()
        {
            if (cb_onRestart == null)
                cb_onRestart = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnRestart);
            return cb_onRestart;
        }

        /// <summary>
        /// When the subclass has no OnRestart override, this call ends in the virtual wrapper below
        /// and then in Java's onRestart via a non-virtual call.
        /// </summary>
        static void n_OnRestart (IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnRestart ();
        }
#pragma warning restore 0169

        /// <summary>
        /// Has a Java body. An override may call base.OnRestart() to run Java's onRestart. Because
        /// the instance's type differs from ThresholdType, the threshold check makes that call
        /// non-virtual, so it does not re-enter the override.
        /// </summary>
        [Register ("onRestart", "()V", "GetOnRestartHandler")]
        public virtual unsafe void OnRestart ()
        {
            const string __id = "onRestart.()V";
            _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_onResume;
#pragma warning disable 0169
        static Delegate GetOnResumeHandler ()
        {
            if (cb_onResume == null)
                cb_onResume = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnResume);
            return cb_onResume;
        }

        /// <summary>
        /// Forwards Java's onResume to the abstract override. There is no Java fallback, unlike
        /// OnRestart and OnStop.
        /// </summary>
        static void n_OnResume (IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnResume ();
        }
#pragma warning restore 0169

        [Register ("onResume", "()V", "GetOnResumeHandler")]
        public abstract void OnResume ();

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_onStop;
#pragma warning disable 0169
        static Delegate GetOnStopHandler ()
        {
            if (cb_onStop == null)
                cb_onStop = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnStop);
            return cb_onStop;
        }

        /// <summary>
        /// Same dispatch as n_OnRestart. The override, or the inherited wrapper, decides what runs.
        /// </summary>
        static void n_OnStop (IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnStop ();
        }
#pragma warning restore 0169

        [Register ("onStop", "()V", "GetOnStopHandler")]
        public virtual unsafe void OnStop ()
        {
            // The id string doubles as the cache key in _members. It must spell the Java name and
            // signature exactly, or the method lookup on first call fails.
            const string __id = "onStop.()V";
            _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_provideBufferFrame_Ljava_nio_ByteBuffer_IIIIZ;
#pragma warning disable 0169
        /// <summary>
        /// Delegate for the ByteBuffer frame callback, covering one object handle, four ints and a
        /// boolean.
        /// </summary>
        static Delegate GetProvideBufferFrame_Ljava_nio_ByteBuffer_IIIIZHandler ()
        {
            if (cb_provideBufferFrame_Ljava_nio_ByteBuffer_IIIIZ == null)
                cb_provideBufferFrame_Ljava_nio_ByteBuffer_IIIIZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLIIIIZ_V) n_ProvideBufferFrame_Ljava_nio_ByteBuffer_IIIIZ);
            return cb_provideBufferFrame_Ljava_nio_ByteBuffer_IIIIZ;
        }

        /// <summary>
        /// The ByteBuffer is wrapped with DoNotTransfer around the same Java buffer, so the
        /// override reads and writes Java's buffer, not a copy. The four ints and the boolean pass
        /// by value in Java's parameter order.
        /// </summary>
        static void n_ProvideBufferFrame_Ljava_nio_ByteBuffer_IIIIZ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2, int p3, int p4, bool p5)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_p0, JniHandleOwnership.DoNotTransfer);
            __this.ProvideBufferFrame (p0, p1, p2, p3, p4, p5);
        }
#pragma warning restore 0169

        /// <summary>
        /// Passes a ByteBuffer and five scalar values to Java's provideBufferFrame in declared
        /// order. A null buffer is sent as a null handle.
        /// </summary>
        [Register ("provideBufferFrame", "(Ljava/nio/ByteBuffer;IIIIZ)V", "GetProvideBufferFrame_Ljava_nio_ByteBuffer_IIIIZHandler")]
        public virtual unsafe void ProvideBufferFrame (global::Java.Nio.ByteBuffer? p0, int p1, int p2, int p3, int p4, bool p5)
        {
            const string __id = "provideBufferFrame.(Ljava/nio/ByteBuffer;IIIIZ)V";
            try {
                // stackalloc keeps the argument block on the stack for this call only. Its six
                // slots match the signature's one reference and five primitives, and the slot
                // order must follow the signature string.
                JniArgumentValue* __args = stackalloc JniArgumentValue [6];
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
                __args [1] = new JniArgumentValue (p1);
                __args [2] = new JniArgumentValue (p2);
                __args [3] = new JniArgumentValue (p3);
                __args [4] = new JniArgumentValue (p4);
                __args [5] = new JniArgumentValue (p5);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                // Keeps the buffer wrapper reachable until Java has returned. Otherwise a
                // collection during the call could release the handle already placed in the
                // argument block.
                global::System.GC.KeepAlive (p0);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_provideBufferFrame_Ljava_nio_ByteBuffer_IIIIZarrayB;
#pragma warning disable 0169
        /// <summary>
        /// Delegate for the ByteBuffer overload that adds a trailing byte array, handled as a
        /// second object handle.
        /// </summary>
        static Delegate GetProvideBufferFrame_Ljava_nio_ByteBuffer_IIIIZarrayBHandler ()
        {
            if (cb_provideBufferFrame_Ljava_nio_ByteBuffer_IIIIZarrayB == null)
                cb_provideBufferFrame_Ljava_nio_ByteBuffer_IIIIZarrayB = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLIIIIZL_V) n_ProvideBufferFrame_Ljava_nio_ByteBuffer_IIIIZarrayB);
            return cb_provideBufferFrame_Ljava_nio_ByteBuffer_IIIIZarrayB;
        }

        /// <summary>
        /// The trailing Java byte array is copied into a new managed array before the override
        /// runs. Its contents are copied back afterwards so Java sees any writes. A null Java array
        /// yields null and skips the copy-back.
        /// </summary>
        static void n_ProvideBufferFrame_Ljava_nio_ByteBuffer_IIIIZarrayB (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2, int p3, int p4, bool p5, IntPtr native_p6)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_p0, JniHandleOwnership.DoNotTransfer);
            var p6 = (byte[]) JNIEnv.GetArray (native_p6, JniHandleOwnership.DoNotTransfer, typeof (byte));
            __this.ProvideBufferFrame (p0, p1, p2, p3, p4, p5, p6);
            if (p6 != null)
                JNIEnv.CopyArray (p6, native_p6);
        }
#pragma warning restore 0169

        /// <summary>
        /// Overload with a trailing byte array. Unlike the ByteBuffer, the array is marshaled as a
        /// copy rather than shared.
        /// </summary>
        [Register ("provideBufferFrame", "(Ljava/nio/ByteBuffer;IIIIZ[B)V", "GetProvideBufferFrame_Ljava_nio_ByteBuffer_IIIIZarrayBHandler")]
        public virtual unsafe void ProvideBufferFrame (global::Java.Nio.ByteBuffer? p0, int p1, int p2, int p3, int p4, bool p5, byte[] p6)
        {
            const string __id = "provideBufferFrame.(Ljava/nio/ByteBuffer;IIIIZ[B)V";
            // Makes a Java array holding a copy of p6. Java works on that copy, so changes reach
            // p6 only through the copy-back in finally. For example, if p6 is {1,2,3,4} and Java
            // sets its first element to 9, p6 is {9,2,3,4} once the call returns.
            var native_p6 = JNIEnv.NewArray (p6);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [7];
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
                __args [1] = new JniArgumentValue (p1);
                __args [2] = new JniArgumentValue (p2);
                __args [3] = new JniArgumentValue (p3);
                __args [4] = new JniArgumentValue (p4);
                __args [5] = new JniArgumentValue (p5);
                __args [6] = new JniArgumentValue (native_p6);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                // The copy-back runs even if Java throws. The local reference is then deleted, so
                // repeated per-frame calls do not fill the JNI local reference table.
                if (p6 != null) {
                    JNIEnv.CopyArray (native_p6, p6);
                    JNIEnv.DeleteLocalRef (native_p6);
                }
                global::System.GC.KeepAlive (p0);
                global::System.GC.KeepAlive (p6);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_provideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZ;
#pragma warning disable 0169
        /// <summary>
        /// Delegate for the planar frame callback, covering three buffer handles, nine ints and a
        /// boolean.
        /// </summary>
        static Delegate GetProvideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZHandler ()
        {
            if (cb_provideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZ == null)
                cb_provideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLIIIIIIIIIZ_V) n_ProvideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZ);
            return cb_provideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZ;
        }

        /// <summary>
        /// Each of the three buffers is wrapped without taking its reference. All three stay owned
        /// by Java, and the override sees the live buffers rather than copies.
        /// </summary>
        static void n_ProvideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9, int p10, int p11, bool p12)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_p0, JniHandleOwnership.DoNotTransfer);
            var p1 = Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_p1, JniHandleOwnership.DoNotTransfer);
            var p2 = Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_p2, JniHandleOwnership.DoNotTransfer);
            __this.ProvideBufferFramePlanar (p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12);
        }
#pragma warning restore 0169

        /// <summary>
        /// Sends thirteen arguments to Java in order: three buffers, each of which may be null,
        /// then nine ints and one boolean.
        /// </summary>
        [Register ("provideBufferFramePlanar", "(Ljava/nio/ByteBuffer;Ljava/nio/ByteBuffer;Ljava/nio/ByteBuffer;IIIIIIIIIZ)V", "GetProvideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZHandler")]
        public virtual unsafe void ProvideBufferFramePlanar (global::Java.Nio.ByteBuffer? p0, global::Java.Nio.ByteBuffer? p1, global::Java.Nio.ByteBuffer? p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9, int p10, int p11, bool p12)
        {
            const string __id = "provideBufferFramePlanar.(Ljava/nio/ByteBuffer;Ljava/nio/ByteBuffer;Ljava/nio/ByteBuffer;IIIIIIIIIZ)V";
            try {
                // Slots 0 to 2 hold buffer handles and slots 3 to 12 the scalars. The block size
                // has to equal the signature's parameter count, 13 here.
                JniArgumentValue* __args = stackalloc JniArgumentValue [13];
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
                __args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
                __args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
                __args [3] = new JniArgumentValue (p3);
                __args [4] = new JniArgumentValue (p4);
                __args [5] = new JniArgumentValue (p5);
                __args [6] = new JniArgumentValue (p6);
                __args [7] = new JniArgumentValue (p7);
                __args [8] = new JniArgumentValue (p8);
                __args [9] = new JniArgumentValue (p9);
                __args [10] = new JniArgumentValue (p10);
                __args [11] = new JniArgumentValue (p11);
                __args [12] = new JniArgumentValue (p12);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                // All three buffers are kept alive for the whole call, not just the first, because
                // each handle is in the argument block.
                global::System.GC.KeepAlive (p0);
                global::System.GC.KeepAlive (p1);
                global::System.GC.KeepAlive (p2);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_provideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZarrayB;
#pragma warning disable 0169
        /// <summary>
        /// Delegate for the planar overload with a trailing byte array, the fourteenth parameter.
        /// </summary>
        static Delegate GetProvideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZarrayBHandler ()
        {
            if (cb_provideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZarrayB == null)
                cb_provideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZarrayB = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLLIIIIIIIIIZL_V) n_ProvideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZarrayB);
            return cb_provideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZarrayB;
        }

        /// <summary>
        /// Same copy-in, call and copy-back flow as the non-planar array overload, applied to the
        /// fourteenth argument only. The three buffers are still shared with Java, not copied.
        /// </summary>
        static void n_ProvideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZarrayB (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9, int p10, int p11, bool p12, IntPtr native_p13)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_p0, JniHandleOwnership.DoNotTransfer);
            var p1 = Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_p1, JniHandleOwnership.DoNotTransfer);
            var p2 = Java.Lang.Object.GetObject<global::Java.Nio.ByteBuffer> (native_p2, JniHandleOwnership.DoNotTransfer);
            var p13 = (byte[]) JNIEnv.GetArray (native_p13, JniHandleOwnership.DoNotTransfer, typeof (byte));
            __this.ProvideBufferFramePlanar (p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10, p11, p12, p13);
            if (p13 != null)
                JNIEnv.CopyArray (p13, native_p13);
        }
#pragma warning restore 0169

        /// <summary>
        /// Planar overload that appends a byte array after the boolean.
        /// </summary>
        [Register ("provideBufferFramePlanar", "(Ljava/nio/ByteBuffer;Ljava/nio/ByteBuffer;Ljava/nio/ByteBuffer;IIIIIIIIIZ[B)V", "GetProvideBufferFramePlanar_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_Ljava_nio_ByteBuffer_IIIIIIIIIZarrayBHandler")]
        public virtual unsafe void ProvideBufferFramePlanar (global::Java.Nio.ByteBuffer? p0, global::Java.Nio.ByteBuffer? p1, global::Java.Nio.ByteBuffer? p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9, int p10, int p11, bool p12, byte[] p13)
        {
            const string __id = "provideBufferFramePlanar.(Ljava/nio/ByteBuffer;Ljava/nio/ByteBuffer;Ljava/nio/ByteBuffer;IIIIIIIIIZ[B)V";
            // Created before the try, so the finally can copy it back and delete it. The Java copy
            // of p13 exists only for this call.
            var native_p13 = JNIEnv.NewArray (p13);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [14];
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
                __args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
                __args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
                __args [3] = new JniArgumentValue (p3);
                __args [4] = new JniArgumentValue (p4);
                __args [5] = new JniArgumentValue (p5);
                __args [6] = new JniArgumentValue (p6);
                __args [7] = new JniArgumentValue (p7);
                __args [8] = new JniArgumentValue (p8);
                __args [9] = new JniArgumentValue (p9);
                __args [10] = new JniArgumentValue (p10);
                __args [11] = new JniArgumentValue (p11);
                __args [12] = new JniArgumentValue (p12);
                __args [13] = new JniArgumentValue (native_p13);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                // Guarded on p13, so a null array has nothing copied back or released here.
                if (p13 != null) {
                    JNIEnv.CopyArray (native_p13, p13);
                    JNIEnv.DeleteLocalRef (native_p13);
                }
                global::System.GC.KeepAlive (p0);
                global::System.GC.KeepAlive (p1);
                global::System.GC.KeepAlive (p2);
                global::System.GC.KeepAlive (p13);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_provideByteArrayFrame_arrayBIIIIZ;
#pragma warning disable 0169
        /// <summary>
        /// Uses the same delegate type as the ByteBuffer overload. Both take one object handle plus
        /// the same scalars, and only the conversion inside the n_ method differs.
        /// </summary>
        static Delegate GetProvideByteArrayFrame_arrayBIIIIZHandler ()
        {
            if (cb_provideByteArrayFrame_arrayBIIIIZ == null)
                cb_provideByteArrayFrame_arrayBIIIIZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLIIIIZ_V) n_ProvideByteArrayFrame_arrayBIIIIZ);
            return cb_provideByteArrayFrame_arrayBIIIIZ;
        }

        /// <summary>
        /// Here the first argument is the frame itself as a byte array. The whole frame is copied
        /// into managed memory and back again on every call, so a 640-byte frame moves 640 bytes in
        /// each direction.
        /// </summary>
        static void n_ProvideByteArrayFrame_arrayBIIIIZ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2, int p3, int p4, bool p5)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = (byte[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (byte));
            __this.ProvideByteArrayFrame (p0, p1, p2, p3, p4, p5);
            if (p0 != null)
                JNIEnv.CopyArray (p0, native_p0);
        }
#pragma warning restore 0169

        /// <summary>
        /// Byte-array frame variant. The array goes to Java as a copy and returns through the
        /// finally block.
        /// </summary>
        [Register ("provideByteArrayFrame", "([BIIIIZ)V", "GetProvideByteArrayFrame_arrayBIIIIZHandler")]
        public virtual unsafe void ProvideByteArrayFrame (byte[] p0, int p1, int p2, int p3, int p4, bool p5)
        {
            const string __id = "provideByteArrayFrame.([BIIIIZ)V";
            // The frame is copied into a new Java array before the call, so this method costs one
            // full copy in and one out.
            var native_p0 = JNIEnv.NewArray (p0);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [6];
                __args [0] = new JniArgumentValue (native_p0);
                __args [1] = new JniArgumentValue (p1);
                __args [2] = new JniArgumentValue (p2);
                __args [3] = new JniArgumentValue (p3);
                __args [4] = new JniArgumentValue (p4);
                __args [5] = new JniArgumentValue (p5);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                // Copying back after the call lets edits that Java makes to its copy of the frame
                // reach p0.
                if (p0 != null) {
                    JNIEnv.CopyArray (native_p0, p0);
                    JNIEnv.DeleteLocalRef (native_p0);
                }
                global::System.GC.KeepAlive (p0);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_provideByteArrayFrame_arrayBIIIIZarrayB;
#pragma warning disable 0169
        static Delegate GetProvideByteArrayFrame_arrayBIIIIZarrayBHandler ()
        {
            if (cb_provideByteArrayFrame_arrayBIIIIZarrayB == null)
                cb_provideByteArrayFrame_arrayBIIIIZarrayB = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLIIIIZL_V) n_ProvideByteArrayFrame_arrayBIIIIZarrayB);
            return cb_provideByteArrayFrame_arrayBIIIIZarrayB;
        }

        /// <summary>
        /// Both arrays are copied in independently. Each is copied back only if it converted to
        /// non-null, so one null array does not block the other's write-back.
        /// </summary>
        static void n_ProvideByteArrayFrame_arrayBIIIIZarrayB (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2, int p3, int p4, bool p5, IntPtr native_p6)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = (byte[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (byte));
            var p6 = (byte[]) JNIEnv.GetArray (native_p6, JniHandleOwnership.DoNotTransfer, typeof (byte));
            __this.ProvideByteArrayFrame (p0, p1, p2, p3, p4, p5, p6);
            if (p0 != null)
                JNIEnv.CopyArray (p0, native_p0);
            if (p6 != null)
                JNIEnv.CopyArray (p6, native_p6);
        }
#pragma warning restore 0169

        /// <summary>
        /// Overload with two byte arrays. Each becomes its own Java copy.
        /// </summary>
        [Register ("provideByteArrayFrame", "([BIIIIZ[B)V", "GetProvideByteArrayFrame_arrayBIIIIZarrayBHandler")]
        public virtual unsafe void ProvideByteArrayFrame (byte[] p0, int p1, int p2, int p3, int p4, bool p5, byte[] p6)
        {
            const string __id = "provideByteArrayFrame.([BIIIIZ[B)V";
            // Both Java copies are created before the try. The finally then copies back and
            // deletes each one separately.
            var native_p0 = JNIEnv.NewArray (p0);
            var native_p6 = JNIEnv.NewArray (p6);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [7];
                __args [0] = new JniArgumentValue (native_p0);
                __args [1] = new JniArgumentValue (p1);
                __args [2] = new JniArgumentValue (p2);
                __args [3] = new JniArgumentValue (p3);
                __args [4] = new JniArgumentValue (p4);
                __args [5] = new JniArgumentValue (p5);
                __args [6] = new JniArgumentValue (native_p6);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                if (p0 != null) {
                    JNIEnv.CopyArray (native_p0, p0);
                    JNIEnv.DeleteLocalRef (native_p0);
                }
                if (p6 != null) {
                    JNIEnv.CopyArray (native_p6, p6);
                    JNIEnv.DeleteLocalRef (native_p6);
                }
                global::System.GC.KeepAlive (p0);
                global::System.GC.KeepAlive (p6);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_provideIntArrayFrame_arrayIIIIIZ;
#pragma warning disable 0169
        /// <summary>
        /// Shares its delegate type with the byte-array handlers, because JNI passes any array as
        /// an object handle. Only the element type used in the n_ method tells them apart.
        /// </summary>
        static Delegate GetProvideIntArrayFrame_arrayIIIIIZHandler ()
        {
            if (cb_provideIntArrayFrame_arrayIIIIIZ == null)
                cb_provideIntArrayFrame_arrayIIIIIZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLIIIIZ_V) n_ProvideIntArrayFrame_arrayIIIIIZ);
            return cb_provideIntArrayFrame_arrayIIIIIZ;
        }

        /// <summary>
        /// GetArray with typeof(int) builds an int[] copy. At four bytes per element, a 100-element
        /// frame moves 400 bytes in and 400 back.
        /// </summary>
        static void n_ProvideIntArrayFrame_arrayIIIIIZ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2, int p3, int p4, bool p5)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = (int[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (int));
            __this.ProvideIntArrayFrame (p0, p1, p2, p3, p4, p5);
            if (p0 != null)
                JNIEnv.CopyArray (p0, native_p0);
        }
#pragma warning restore 0169

        /// <summary>
        /// Int-array frame variant, with the same copy-in, call and copy-back pattern as the
        /// byte-array version.
        /// </summary>
        [Register ("provideIntArrayFrame", "([IIIIIZ)V", "GetProvideIntArrayFrame_arrayIIIIIZHandler")]
        public virtual unsafe void ProvideIntArrayFrame (int[] p0, int p1, int p2, int p3, int p4, bool p5)
        {
            const string __id = "provideIntArrayFrame.([IIIIIZ)V";
            // NewArray on an int[] produces a Java int array holding a copy of p0.
            var native_p0 = JNIEnv.NewArray (p0);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [6];
                __args [0] = new JniArgumentValue (native_p0);
                __args [1] = new JniArgumentValue (p1);
                __args [2] = new JniArgumentValue (p2);
                __args [3] = new JniArgumentValue (p3);
                __args [4] = new JniArgumentValue (p4);
                __args [5] = new JniArgumentValue (p5);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                if (p0 != null) {
                    JNIEnv.CopyArray (native_p0, p0);
                    JNIEnv.DeleteLocalRef (native_p0);
                }
                global::System.GC.KeepAlive (p0);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_provideIntArrayFrame_arrayIIIIIZarrayB;
#pragma warning disable 0169
        /// <summary>
        /// Delegate for the int-array overload with a trailing byte array.
        /// </summary>
        static Delegate GetProvideIntArrayFrame_arrayIIIIIZarrayBHandler ()
        {
            if (cb_provideIntArrayFrame_arrayIIIIIZarrayB == null)
                cb_provideIntArrayFrame_arrayIIIIIZarrayB = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLIIIIZL_V) n_ProvideIntArrayFrame_arrayIIIIIZarrayB);
            return cb_provideIntArrayFrame_arrayIIIIIZarrayB;
        }

        /// <summary>
        /// Mixed element types: p0 converts as int and p6 as byte, and each is written back with
        /// its own copy.
        /// </summary>
        static void n_ProvideIntArrayFrame_arrayIIIIIZarrayB (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2, int p3, int p4, bool p5, IntPtr native_p6)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = (int[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (int));
            var p6 = (byte[]) JNIEnv.GetArray (native_p6, JniHandleOwnership.DoNotTransfer, typeof (byte));
            __this.ProvideIntArrayFrame (p0, p1, p2, p3, p4, p5, p6);
            if (p0 != null)
                JNIEnv.CopyArray (p0, native_p0);
            if (p6 != null)
                JNIEnv.CopyArray (p6, native_p6);
        }
#pragma warning restore 0169

        /// <summary>
        /// Two-array overload. The int frame and the byte array are copied and released
        /// independently.
        /// </summary>
        [Register ("provideIntArrayFrame", "([IIIIIZ[B)V", "GetProvideIntArrayFrame_arrayIIIIIZarrayBHandler")]
        public virtual unsafe void ProvideIntArrayFrame (int[] p0, int p1, int p2, int p3, int p4, bool p5, byte[] p6)
        {
            const string __id = "provideIntArrayFrame.([IIIIIZ[B)V";
            var native_p0 = JNIEnv.NewArray (p0);
            var native_p6 = JNIEnv.NewArray (p6);
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [7];
                __args [0] = new JniArgumentValue (native_p0);
                __args [1] = new JniArgumentValue (p1);
                __args [2] = new JniArgumentValue (p2);
                __args [3] = new JniArgumentValue (p3);
                __args [4] = new JniArgumentValue (p4);
                __args [5] = new JniArgumentValue (p5);
                __args [6] = new JniArgumentValue (native_p6);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                // Releases the int array's Java copy only when p0 was supplied. The byte array has
                // its own guard below.
                if (p0 != null) {
                    JNIEnv.CopyArray (native_p0, p0);
                    JNIEnv.DeleteLocalRef (native_p0);
                }
                if (p6 != null) {
                    JNIEnv.CopyArray (native_p6, p6);
                    JNIEnv.DeleteLocalRef (native_p6);
                }
                global::System.GC.KeepAlive (p0);
                global::System.GC.KeepAlive (p6);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_setPublisherKit_Lcom_opentok_android_PublisherKit_;
#pragma warning disable 0169
        /// <summary>
        /// Delegate for setPublisherKit, covering a single object argument.
        /// </summary>
        static Delegate GetSetPublisherKit_Lcom_opentok_android_PublisherKit_Handler ()
        {
            if (cb_setPublisherKit_Lcom_opentok_android_PublisherKit_ == null)
                cb_setPublisherKit_Lcom_opentok_android_PublisherKit_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetPublisherKit_Lcom_opentok_android_PublisherKit_);
            return cb_setPublisherKit_Lcom_opentok_android_PublisherKit_;
        }

        /// <summary>
        /// The PublisherKit arrives as the managed peer of the Java object Java passed, reusing an
        /// existing peer when there is one. The override therefore receives the same kit identity.
        /// </summary>
        static void n_SetPublisherKit_Lcom_opentok_android_PublisherKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (native_p0, JniHandleOwnership.DoNotTransfer);
            __this.SetPublisherKit (p0);
        }
#pragma warning restore 0169

        /// <summary>
        /// Protected, so only subclasses call it. It passes the kit's handle, or a null handle, to
        /// Java's setPublisherKit.
        /// </summary>
        [Register ("setPublisherKit", "(Lcom/opentok/android/PublisherKit;)V", "GetSetPublisherKit_Lcom_opentok_android_PublisherKit_Handler")]
        protected virtual unsafe void SetPublisherKit (global::OpenTok.Android.PublisherKit? p0)
        {
            const string __id = "setPublisherKit.(Lcom/opentok/android/PublisherKit;)V";
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                global::System.GC.KeepAlive (p0);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_setVideoContentHint_Lcom_opentok_android_BaseVideoCapturer_VideoContentHint_;
#pragma warning disable 0169
        /// <summary>
        /// Delegate for setVideoContentHint, with one enum object argument.
        /// </summary>
        static Delegate GetSetVideoContentHint_Lcom_opentok_android_BaseVideoCapturer_VideoContentHint_Handler ()
        {
            if (cb_setVideoContentHint_Lcom_opentok_android_BaseVideoCapturer_VideoContentHint_ == null)
                cb_setVideoContentHint_Lcom_opentok_android_BaseVideoCapturer_VideoContentHint_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetVideoContentHint_Lcom_opentok_android_BaseVideoCapturer_VideoContentHint_);
            return cb_setVideoContentHint_Lcom_opentok_android_BaseVideoCapturer_VideoContentHint_;
        }

        /// <summary>
        /// The hint is resolved to the managed wrapper of the Java enum constant. A null Java
        /// argument gives null.
        /// </summary>
        static void n_SetVideoContentHint_Lcom_opentok_android_BaseVideoCapturer_VideoContentHint_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var p0 = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer.VideoContentHint> (native_p0, JniHandleOwnership.DoNotTransfer);
            __this.SetVideoContentHint (p0);
        }
#pragma warning restore 0169

        /// <summary>
        /// Sets the hint on the Java object. This class keeps no managed copy, and
        /// GetVideoContentHint reads the value back through Java.
        /// </summary>
        [Register ("setVideoContentHint", "(Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;)V", "GetSetVideoContentHint_Lcom_opentok_android_BaseVideoCapturer_VideoContentHint_Handler")]
        public virtual unsafe void SetVideoContentHint (global::OpenTok.Android.BaseVideoCapturer.VideoContentHint? p0)
        {
            const string __id = "setVideoContentHint.(Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;)V";
            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
            } finally {
                global::System.GC.KeepAlive (p0);
            }
        }

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_startCapture;
#pragma warning disable 0169
        /// <summary>
        /// Delegate for startCapture. Its int result is returned straight to Java.
        /// </summary>
        static Delegate GetStartCaptureHandler ()
        {
            if (cb_startCapture == null)
                cb_startCapture = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_StartCapture);
            return cb_startCapture;
        }

        /// <summary>
        /// The int from the override goes back to Java unchanged. No code here interprets it.
        /// </summary>
        static int n_StartCapture (IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.StartCapture ();
        }
#pragma warning restore 0169

        /// <summary>
        /// Abstract. The subclass decides which number to report to Java.
        /// </summary>
        [Register ("startCapture", "()I", "GetStartCaptureHandler")]
        public abstract int StartCapture ();

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
        static Delegate? cb_stopCapture;
#pragma warning disable 0169
        static Delegate GetStopCaptureHandler ()
        {
            if (cb_stopCapture == null)
                cb_stopCapture = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_StopCapture);
            return cb_stopCapture;
        }

        /// <summary>
        /// Forwards Java's stopCapture and returns the override's int unchanged, as n_StartCapture
        /// does.
        /// </summary>
        static int n_StopCapture (IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.StopCapture ();
        }
#pragma warning restore 0169

        [Register ("stopCapture", "()I", "GetStopCaptureHandler")]
        public abstract int StopCapture ();

        /// <summary>
        /// Java settings object nested in the capturer class. Each property reads or writes the
        /// Java field directly, so there is no managed state that could drift from Java's.
        /// </summary>
        [Register ("com/opentok/android/BaseVideoCapturer$CaptureSettings", DoNotGenerateAcw=true)]
        public class CaptureSettings : Java.Lang.Object {
            /// <summary>
            /// Every get or set is a JNI field access keyed by the id string. Reading twice costs
            /// two calls, and a value Java changes is visible immediately.
            /// </summary>
            [Register ("expectedDelay")]
            public int ExpectedDelay {
                get {
                    const string __id = "expectedDelay.I";
                    var __v = _members.InstanceFields.GetInt32Value (__id, this);
                    return __v;
                }
                set {
                    const string __id = "expectedDelay.I";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            /// <summary>
            /// Written straight into Java's int field, with no range check on the managed side.
            /// </summary>
            [Register ("format")]
            public int Format {
                get {
                    const string __id = "format.I";
                    var __v = _members.InstanceFields.GetInt32Value (__id, this);
                    return __v;
                }
                set {
                    const string __id = "format.I";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            [Register ("fps")]
            public int Fps {
                get {
                    const string __id = "fps.I";
                    var __v = _members.InstanceFields.GetInt32Value (__id, this);
                    return __v;
                }
                set {
                    const string __id = "fps.I";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            /// <summary>
            /// Height and Width are separate Java fields. Setting one leaves the other untouched.
            /// </summary>
            [Register ("height")]
            public int Height {
                get {
                    const string __id = "height.I";
                    var __v = _members.InstanceFields.GetInt32Value (__id, this);
                    return __v;
                }
                set {
                    const string __id = "height.I";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            /// <summary>
            /// The boolean field uses the "Z" signature. The id string, not the property name,
            /// selects the Java field.
            /// </summary>
            [Register ("mirrorInLocalRender")]
            public bool MirrorInLocalRender {
                get {
                    const string __id = "mirrorInLocalRender.Z";
                    var __v = _members.InstanceFields.GetBooleanValue (__id, this);
                    return __v;
                }
                set {
                    const string __id = "mirrorInLocalRender.Z";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            [Register ("width")]
            public int Width {
                get {
                    const string __id = "width.I";
                    var __v = _members.InstanceFields.GetInt32Value (__id, this);
                    return __v;
                }
                set {
                    const string __id = "width.I";
                    _members.InstanceFields.SetValue (__id, this, value);
                }
            }

            /// <summary>
            /// Separate cache for the nested Java class. It hides the outer _members inside this
            /// type, so these field IDs are looked up against CaptureSettings rather than the
            /// capturer class.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/BaseVideoCapturer$CaptureSettings", typeof (CaptureSettings));

            internal static new IntPtr class_ref {
                get {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            protected CaptureSettings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [Register (".ctor", "()V", "")]
            public unsafe CaptureSettings () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                if (Handle != IntPtr.Zero)
                    return;

                // Same start, take handle, finish sequence as the outer constructor, skipped when
                // a Java-created object is activating this peer.
                try {
                    var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
                    SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                    _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
                } finally {
                }
            }

        }

        /// <summary>
        /// Wraps a Java object that implements CaptureSwitch when no managed implementation exists.
        /// It forwards each interface member to Java through JNI method IDs that it looks up itself
        /// against the object's concrete class.
        /// </summary>
        [Register ("com/opentok/android/BaseVideoCapturer$CaptureSwitch", DoNotGenerateAcw=true)]
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2046:'RegisterAttribute.SkipRegistration' must match across all definitions", Justification = "Interface definition must match registration in all implementations")]
        internal class ICaptureSwitchInvoker : global::Java.Lang.Object, ICaptureSwitch {

            /// <summary>
            /// Global reference to the wrapped object's own runtime class. Method IDs are resolved
            /// against it, and it is released in Dispose.
            /// </summary>
            IntPtr class_ref;

            /// <summary>
            /// The interface's class from the shared cache. It is used only to check that a handle
            /// implements CaptureSwitch.
            /// </summary>
            static IntPtr java_class_ref {
                get {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            /// <summary>
            /// Returns the concrete class held in class_ref rather than the interface class.
            /// </summary>
            protected override IntPtr ThresholdClass {
                get { return class_ref; }
            }

            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Returns the managed peer for the handle, creating one when needed. transfer decides
            /// who owns the reference.
            /// </summary>
            public static new ICaptureSwitch? GetObject (IntPtr handle, JniHandleOwnership transfer)
            {
                    return global::Java.Lang.Object.GetObject<OpenTok.Android.BaseVideoCapturer.ICaptureSwitch> (handle, transfer);
            }

            /// <summary>
            /// Runs inside the constructor's base call, before any field is set. A handle whose
            /// object does not implement CaptureSwitch fails with InvalidCastException naming its
            /// actual class, rather than producing a wrapper whose calls fail later.
            /// </summary>
            static IntPtr Validate (IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
                    throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
                            JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.BaseVideoCapturer.CaptureSwitch"));
                return handle;
            }

            /// <summary>
            /// Deletes the global class reference and zeroes it, so a second Dispose skips the
            /// delete. Base disposal runs last, after this class's own reference is gone.
            /// </summary>
            protected override void Dispose (bool disposing)
            {
                if (this.class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef (this.class_ref);
                this.class_ref = IntPtr.Zero;
                base.Dispose (disposing);
            }

            /// <summary>
            /// GetObjectClass yields a local reference. Promoting it to a global reference lets it
            /// outlive this JNI frame, and deleting the local straight after leaves exactly one
            /// owned reference per invoker.
            /// </summary>
            public ICaptureSwitchInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
            {
                IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
                this.class_ref = JNIEnv.NewGlobalRef (local_ref);
                JNIEnv.DeleteLocalRef (local_ref);
            }

            /// <summary>
            /// Delegate used when Java calls getCameraIndex on a managed implementation. The
            /// interface's Register attribute names this handler.
            /// </summary>
            static Delegate? cb_getCameraIndex;
#pragma warning disable 0169
            static Delegate GetGetCameraIndexHandler ()
            {
                if (cb_getCameraIndex == null)
                    cb_getCameraIndex = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetCameraIndex);
                return cb_getCameraIndex;
            }

            /// <summary>
            /// The ! suppresses the nullable warning. The lookup returns whichever managed object
            /// implements the interface, which need not be an invoker.
            /// </summary>
            static int n_GetCameraIndex (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<OpenTok.Android.BaseVideoCapturer.ICaptureSwitch> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                return __this.CameraIndex;
            }
#pragma warning restore 0169

            /// <summary>
            /// Method ID cached per invoker instance, fetched on the first read and reused
            /// afterwards. It belongs to the class held in class_ref.
            /// </summary>
            IntPtr id_getCameraIndex;
            public int CameraIndex {
                get {
                    if (id_getCameraIndex == IntPtr.Zero)
                        id_getCameraIndex = JNIEnv.GetMethodID (class_ref, "getCameraIndex", "()I");
                    return JNIEnv.CallIntMethod (Handle, id_getCameraIndex);
                }
            }

            static Delegate? cb_cycleCamera;
#pragma warning disable 0169
            static Delegate GetCycleCameraHandler ()
            {
                if (cb_cycleCamera == null)
                    cb_cycleCamera = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_CycleCamera);
                return cb_cycleCamera;
            }

            /// <summary>
            /// Routes Java's cycleCamera on a managed implementation to that object's CycleCamera.
            /// </summary>
            static void n_CycleCamera (IntPtr jnienv, IntPtr native__this)
            {
                var __this = global::Java.Lang.Object.GetObject<OpenTok.Android.BaseVideoCapturer.ICaptureSwitch> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                __this.CycleCamera ();
            }
#pragma warning restore 0169

            /// <summary>
            /// Cached lazily, as id_getCameraIndex is, and valid only for the class in class_ref.
            /// </summary>
            IntPtr id_cycleCamera;
            public void CycleCamera ()
            {
                if (id_cycleCamera == IntPtr.Zero)
                    id_cycleCamera = JNIEnv.GetMethodID (class_ref, "cycleCamera", "()V");
                JNIEnv.CallVoidMethod  (Handle, id_cycleCamera);
            }

            static Delegate? cb_swapCamera_I;
#pragma warning disable 0169
            static Delegate GetSwapCamera_IHandler ()
            {
                if (cb_swapCamera_I == null)
                    cb_swapCamera_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SwapCamera_I);
                return cb_swapCamera_I;
            }

            /// <summary>
            /// p0 arrives as a plain int and is passed straight to the implementation.
            /// </summary>
            static void n_SwapCamera_I (IntPtr jnienv, IntPtr native__this, int p0)
            {
                var __this = global::Java.Lang.Object.GetObject<OpenTok.Android.BaseVideoCapturer.ICaptureSwitch> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
                __this.SwapCamera (p0);
            }
#pragma warning restore 0169

            IntPtr id_swapCamera_I;
            /// <summary>
            /// These calls go through JNIEnv with IDs taken from class_ref rather than through
            /// _members. The methods are therefore resolved on the concrete class of the wrapped
            /// object.
            /// </summary>
            public unsafe void SwapCamera (int p0)
            {
                if (id_swapCamera_I == IntPtr.Zero)
                    id_swapCamera_I = JNIEnv.GetMethodID (class_ref, "swapCamera", "(I)V");
                // One JValue slot for the single int argument, on the stack for this call only.
                JValue* __args = stackalloc JValue [1];
                __args [0] = new JValue (p0);
                JNIEnv.CallVoidMethod  (Handle, id_swapCamera_I, __args);
            }

            /// <summary>
            /// Keyed to the interface's Java name but tied to the invoker's managed type.
            /// java_class_ref and ThresholdType both read from here.
            /// </summary>
            private static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/BaseVideoCapturer$CaptureSwitch", typeof (ICaptureSwitchInvoker));
        }

        /// <summary>
        /// Managed view of the Java CaptureSwitch interface. Its Register attribute names
        /// ICaptureSwitchInvoker as the type the runtime uses when a Java object implementing it
        /// has no managed class.
        /// </summary>
        [Register ("com/opentok/android/BaseVideoCapturer$CaptureSwitch", "", "OpenTok.Android.BaseVideoCapturer/ICaptureSwitchInvoker")]
        public interface ICaptureSwitch : IJavaObject, IDisposable {

            /// <summary>
            /// Read-only from managed code. On an invoker, each read is a Java getCameraIndex call.
            /// </summary>
            int CameraIndex {
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                [Register ("getCameraIndex", "()I", "GetGetCameraIndexHandler:OpenTok.Android.BaseVideoCapturer/ICaptureSwitchInvoker, Syrora.Maui.Vonage.Android")]
                get;
            }

            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [Register ("cycleCamera", "()V", "GetCycleCameraHandler:OpenTok.Android.BaseVideoCapturer/ICaptureSwitchInvoker, Syrora.Maui.Vonage.Android")]
            void CycleCamera ();

            /// <summary>
            /// Its handler string points at the invoker's GetSwapCamera_IHandler. Managed
            /// implementers therefore get their Java-facing callback from the invoker type.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [Register ("swapCamera", "(I)V", "GetSwapCamera_IHandler:OpenTok.Android.BaseVideoCapturer/ICaptureSwitchInvoker, Syrora.Maui.Vonage.Android")]
            void SwapCamera (int p0);
        }

        /// <summary>
        /// Managed wrapper of a Java enum. Because the constructor is internal, instances come only
        /// from Java, through the static properties, ValueOf or Values.
        /// </summary>
        [Register ("com/opentok/android/BaseVideoCapturer$VideoContentHint", DoNotGenerateAcw=true)]
        public sealed class VideoContentHint : global::Java.Lang.Enum {

            /// <summary>
            /// Each read fetches the static field from Java again and wraps it. TransferLocalRef
            /// hands the fetched reference to the wrapper.
            /// </summary>
            [Register ("DETAIL")]
            public static global::OpenTok.Android.BaseVideoCapturer.VideoContentHint? Detail {
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                get {
                    const string __id = "DETAIL.Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer.VideoContentHint> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [Register ("MOTION")]
            public static global::OpenTok.Android.BaseVideoCapturer.VideoContentHint? Motion {
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                get {
                    const string __id = "MOTION.Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer.VideoContentHint> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [Register ("NONE")]
            public static global::OpenTok.Android.BaseVideoCapturer.VideoContentHint? None {
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                get {
                    const string __id = "NONE.Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer.VideoContentHint> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            [Register ("TEXT")]
            public static global::OpenTok.Android.BaseVideoCapturer.VideoContentHint? Text {
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                get {
                    const string __id = "TEXT.Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;";
                    var __v = _members.StaticFields.GetObjectValue (__id);
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer.VideoContentHint> (__v.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// Cache for the enum class. It holds the static field IDs for the four constants and
            /// the IDs of the static methods below.
            /// </summary>
            static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/BaseVideoCapturer$VideoContentHint", typeof (VideoContentHint));

            internal static new IntPtr class_ref {
                get {
                    return _members.JniPeerType.PeerReference.Handle;
                }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Called by the runtime to wrap constants that already exist in Java. New constants
            /// cannot be made from managed code.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            internal VideoContentHint (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

            /// <summary>
            /// Calls Java getValue. The abstract invoke form always dispatches virtually in Java,
            /// whatever the managed type, so the constant's own implementation answers.
            /// </summary>
            public unsafe int Value {
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
                [Register ("getValue", "()I", "")]
                get {
                    const string __id = "getValue.()I";
                    var __rm = _members.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
                    return __rm;
                }
            }

            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [Register ("valueOf", "(I)Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;", "")]
            public static unsafe global::OpenTok.Android.BaseVideoCapturer.VideoContentHint? ValueOf (int p0)
            {
                const string __id = "valueOf.(I)Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;";
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (p0);
                var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                return global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer.VideoContentHint> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }

            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [Register ("valueOf", "(Ljava/lang/String;)Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;", "")]
            public static unsafe global::OpenTok.Android.BaseVideoCapturer.VideoContentHint? ValueOf (string? p0)
            {
                const string __id = "valueOf.(Ljava/lang/String;)Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;";
                var native_p0 = JNIEnv.NewString (p0);
                try {
                    JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (native_p0);
                    var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                    return global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoCapturer.VideoContentHint> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                    JNIEnv.DeleteLocalRef (native_p0);
                }
            }

            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL3050:RequiresDynamicCode", Justification = "Accessing the type's static Type property will preserve the anonymous type.")]
            [Register ("values", "()[Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;", "")]
            public static unsafe global::OpenTok.Android.BaseVideoCapturer.VideoContentHint?[] Values ()
            {
                const string __id = "values.()[Lcom/opentok/android/BaseVideoCapturer$VideoContentHint;";
                var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
                return (global::OpenTok.Android.BaseVideoCapturer.VideoContentHint?[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::OpenTok.Android.BaseVideoCapturer.VideoContentHint));
            }

        }
    }
}
