/*
 * Binds the Java class com/vonage/webrtc/RenderSynchronizer for .NET on Android, so managed code
 * reaches the Java object through JNI and the Java Listener callbacks reach managed code. The
 * constructors create the Java peer and attach its handle, and RegisterListener and RemoveListener
 * pass a listener's Java handle across. IListenerInvoker wraps a listener that lives in Java, and
 * its static n_ methods are the native entry points Java uses to reach a managed IListener.
 * IListenerImplementor turns the two callbacks into EventHandler fields that are raised with a
 * stored sender.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Vonage.WebRtc
{
    /// <summary>
    /// DoNotGenerateAcw tells the build not to emit a Java wrapper class, because this type maps
    /// onto an existing Java class.
    /// </summary>
    [global::Android.Runtime.Register("com/vonage/webrtc/RenderSynchronizer", DoNotGenerateAcw = true)]
    public sealed class RenderSynchronizer : global::Java.Lang.Object {
        // Metadata.xml XPath interface reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='RenderSynchronizer']/interface[@name='RenderSynchronizer.Listener']"
        [global::Android.Runtime.Register ("com/vonage/webrtc/RenderSynchronizer$Listener", "", "Vonage.WebRtc.RenderSynchronizer/IListenerInvoker")]
        public interface IListener : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {
            // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='RenderSynchronizer']/interface[@name='RenderSynchronizer.Listener']/method[@name='onRenderWindowClose' and count(parameter)=0]"
            [global::Android.Runtime.Register ("onRenderWindowClose", "()V", "GetOnRenderWindowCloseHandler:Vonage.WebRtc.RenderSynchronizer/IListenerInvoker, Syrora.Maui.Vonage.Android")]
            void OnRenderWindowClose ();

            // Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='RenderSynchronizer']/interface[@name='RenderSynchronizer.Listener']/method[@name='onRenderWindowOpen' and count(parameter)=0]"
            [global::Android.Runtime.Register ("onRenderWindowOpen", "()V", "GetOnRenderWindowOpenHandler:Vonage.WebRtc.RenderSynchronizer/IListenerInvoker, Syrora.Maui.Vonage.Android")]
            void OnRenderWindowOpen ();
        }

        /// <summary>
        /// Wraps a Java object that implements Listener, so managed callers can invoke its methods
        /// through JNI, and hosts the static callbacks named by the Register attributes on
        /// IListener.
        /// </summary>
        [global::Android.Runtime.Register ("com/vonage/webrtc/RenderSynchronizer$Listener", DoNotGenerateAcw=true)]
        internal class IListenerInvoker : global::Java.Lang.Object, IListener {

            /// <summary>
            /// Holds the marshalling delegate once it is made, so later lookups return the same
            /// instance and JNI code does not get a new delegate each time.
            /// </summary>
            static Delegate? cb_onRenderWindowClose_OnRenderWindowClose_V;
	#pragma warning disable 0169
			/// <summary>
			/// The IListener Register attribute names this method, and the runtime calls it to get
			/// the native function for Java onRenderWindowClose. It builds the delegate on the
			/// first call and reuses it afterwards.
			/// </summary>
			static Delegate GetOnRenderWindowCloseHandler ()
			{
				if (cb_onRenderWindowClose_OnRenderWindowClose_V == null)
					cb_onRenderWindowClose_OnRenderWindowClose_V = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnRenderWindowClose);
				return cb_onRenderWindowClose_OnRenderWindowClose_V!;
			}

			/// <summary>
			/// Runs when Java calls onRenderWindowClose. It looks up the managed peer for
			/// native__this without taking ownership of the JNI reference, then makes a virtual
			/// call to the managed OnRenderWindowClose.
			/// </summary>
			static void n_OnRenderWindowClose (IntPtr jnienv, IntPtr native__this)
			{
				IListener __this = global::Java.Lang.Object.GetObject<IListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnRenderWindowClose ();
			}
	#pragma warning restore 0169

            /// <summary>
            /// Managed-to-Java direction: it looks up the Java method by name and the JNI signature
            /// "()V" (no parameters, void) and invokes it on this object's handle with no
            /// arguments.
            /// </summary>
            public unsafe void OnRenderWindowClose ()
            {
                const string __id = "onRenderWindowClose.()V";

                _members_com_vonage_webrtc_RenderSynchronizer_Listener.InstanceMethods.InvokeAbstractVoidMethod (__id, this, null);
            }

            /// <summary>
            /// Cached delegate for the open callback, built on first request the same way as the
            /// close delegate.
            /// </summary>
            static Delegate? cb_onRenderWindowOpen_OnRenderWindowOpen_V;
	#pragma warning disable 0169
			/// <summary>
			/// The runtime calls this to get the native function for Java onRenderWindowOpen. It
			/// creates the delegate once and returns it on every later call.
			/// </summary>
			static Delegate GetOnRenderWindowOpenHandler ()
			{
				if (cb_onRenderWindowOpen_OnRenderWindowOpen_V == null)
					cb_onRenderWindowOpen_OnRenderWindowOpen_V = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnRenderWindowOpen);
				return cb_onRenderWindowOpen_OnRenderWindowOpen_V!;
			}

			/// <summary>
			/// Java-to-managed entry for onRenderWindowOpen. It resolves the existing managed peer
			/// without transferring the reference, then dispatches.
			/// </summary>
			static void n_OnRenderWindowOpen (IntPtr jnienv, IntPtr native__this)
			{
				IListener __this = global::Java.Lang.Object.GetObject<IListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnRenderWindowOpen ();
			}
	#pragma warning restore 0169

            /// <summary>
            /// Invokes the Java onRenderWindowOpen on the wrapped object, with no arguments.
            /// </summary>
            public unsafe void OnRenderWindowOpen ()
            {
                const string __id = "onRenderWindowOpen.()V";

                _members_com_vonage_webrtc_RenderSynchronizer_Listener.InstanceMethods.InvokeAbstractVoidMethod (__id, this, null);
            }

            /// <summary>
            /// Method lookups for this invoker are resolved against the Java Listener interface,
            /// and this one instance is shared by all calls.
            /// </summary>
            static readonly JniPeerMembers _members_com_vonage_webrtc_RenderSynchronizer_Listener = new XAPeerMembers ("com/vonage/webrtc/RenderSynchronizer$Listener", typeof (IListenerInvoker));

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            public override global::Java.Interop.JniPeerMembers JniPeerMembers {
                get { return _members_com_vonage_webrtc_RenderSynchronizer_Listener; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass {
                // Handle of the Java Listener class, which the runtime uses for its base-class
                // comparisons.
                get { return _members_com_vonage_webrtc_RenderSynchronizer_Listener.JniPeerType.PeerReference.Handle; }
            }

            [global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
            [global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
            protected override global::System.Type ThresholdType {
                get { return _members_com_vonage_webrtc_RenderSynchronizer_Listener.ManagedPeerType; }
            }

            static IntPtr java_class_ref {
                get { return _members_com_vonage_webrtc_RenderSynchronizer_Listener.JniPeerType.PeerReference.Handle; }
            }

            /// <summary>
            /// The runtime calls this when it wraps a Java reference that already exists. transfer
            /// states whether this object takes ownership of that handle.
            /// </summary>
            public IListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
            {
            }
        }

        /// <summary>
        /// Managed implementation of Listener. The Register name gives the Java-side class that
        /// forwards calls to this object.
        /// </summary>
        [global::Android.Runtime.Register ("mono/com/vonage/webrtc/RenderSynchronizer_ListenerImplementor")]
        internal sealed class IListenerImplementor : global::Java.Lang.Object, IListener {

            /// <summary>
            /// Passed as the sender argument to both handlers.
            /// </summary>
            object sender;

            public unsafe IListenerImplementor (object sender) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
            {
                // A non-zero handle means a Java object already backs this instance, so the
                // constructor returns without creating a second one.
                if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
                    return;

                // Creation happens in three steps: start, attach the handle (taking over the local
                // reference), then finish running the Java constructor. The handle must be set
                // before the Java constructor completes.
                JniObjectReference __result = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
                SetHandle (__result.Handle, JniHandleOwnership.TransferLocalRef);
                JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
                this.sender = sender;
            }

            public global::System.EventHandler? OnRenderWindowCloseHandler;

            public void OnRenderWindowClose ()
            {
                // Copying to a local first means a concurrent change to the field between the null
                // check and the call cannot produce a null invocation.
                global::System.EventHandler? handler = OnRenderWindowCloseHandler;
                if (handler != null)
                    handler (this.sender, new global::System.EventArgs ());
            }

            public global::System.EventHandler? OnRenderWindowOpenHandler;

            public void OnRenderWindowOpen ()
            {
                // Same local copy as in the close callback. When no handler is set, the Java
                // callback does nothing.
                global::System.EventHandler? handler = OnRenderWindowOpenHandler;
                if (handler != null)
                    handler (this.sender, new global::System.EventArgs ());
            }

            /// <summary>
            /// Returns true only when neither handler is set, for example just after construction.
            /// </summary>
            internal static bool __IsEmpty (RenderSynchronizer.IListenerImplementor value)
            {
                return value.OnRenderWindowCloseHandler == null && value.OnRenderWindowOpenHandler == null;
            }
        }

		/// <summary>
		/// Resolves constructors and methods against the Java RenderSynchronizer class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/vonage/webrtc/RenderSynchronizer", typeof (RenderSynchronizer));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers => _members;
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass => _members.JniPeerType.PeerReference.Handle;
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType => _members.ManagedPeerType;

		/// <summary>
		/// Used by the runtime to wrap a Java RenderSynchronizer that already exists, instead of
		/// creating a new one.
		/// </summary>
		internal RenderSynchronizer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		/// <summary>
		/// Raw JNI class handle for RenderSynchronizer, taken from the shared peer members.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='RenderSynchronizer']/constructor[@name='RenderSynchronizer' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe RenderSynchronizer () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a Java peer already exists, for example when Java code
			// constructed this object.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// Creates the Java object through its no-argument constructor "()V", then attaches the
			// new local reference to this wrapper.
			JniObjectReference __result = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
			SetHandle (__result.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='RenderSynchronizer']/constructor[@name='RenderSynchronizer' and count(parameter)=1 and parameter[1][@type='float']]"
		[global::Android.Runtime.Register (".ctor", "(F)V", "")]
		public unsafe RenderSynchronizer (float targetFrameRateFps) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// One stack-allocated JNI argument carries the float. Signature "(F)V" picks the Java
			// constructor that takes a float.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (targetFrameRateFps);
			JniObjectReference __result = _members.InstanceMethods.StartCreateInstance ("(F)V", this.GetType (), __args);
			SetHandle (__result.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(F)V", this, __args);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='RenderSynchronizer']/method[@name='registerListener' and count(parameter)=1 and parameter[1][@type='com.vonage.webrtc.RenderSynchronizer.Listener']]"
		[global::Android.Runtime.Register ("registerListener", "(Lcom/vonage/webrtc/RenderSynchronizer$Listener;)V", "")]
		public unsafe void RegisterListener (RenderSynchronizer.IListener listener)
		{
			const string __id = "registerListener.(Lcom/vonage/webrtc/RenderSynchronizer$Listener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null listener is passed as IntPtr.Zero, which Java receives as null. Otherwise
				// the listener's existing Java handle is passed.
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
					_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
				// Keeps the managed listener reachable until the JNI call returns, so its handle
				// cannot be released while Java is using it.
				global::System.GC.KeepAlive (listener);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.vonage.webrtc']/class[@name='RenderSynchronizer']/method[@name='removeListener' and count(parameter)=1 and parameter[1][@type='com.vonage.webrtc.RenderSynchronizer.Listener']]"
		[global::Android.Runtime.Register ("removeListener", "(Lcom/vonage/webrtc/RenderSynchronizer$Listener;)V", "")]
		public unsafe void RemoveListener (RenderSynchronizer.IListener listener)
		{
			// JNI name and signature for the Java removeListener method, which takes one Listener
			// and returns void.
			const string __id = "removeListener.(Lcom/vonage/webrtc/RenderSynchronizer$Listener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Handles a null listener the same way as RegisterListener.
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
					_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
				// Keeps the listener reachable for the duration of the native call.
				global::System.GC.KeepAlive (listener);
			}
		}
	}
}

/// <summary>
/// JNI marshalling delegate shape with environment and class pointers plus a float, returning a
/// bool.
/// </summary>
internal delegate bool _JniMarshal_PPF_Z (IntPtr jnienv, IntPtr klass, float p0);
/// <summary>
/// Marshalling delegate shape with environment and class pointers plus two ints, returning a native
/// object reference.
/// </summary>
internal delegate IntPtr _JniMarshal_PPII_L (IntPtr jnienv, IntPtr klass, int p0, int p1);
