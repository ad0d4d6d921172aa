/*
 * Exposes a Java object of class otc_session_callbacks to managed code. Each callback slot, plus
 * Reserved and User_data, becomes a property whose get and set call the Java getX and setX methods
 * through JNI and carry the values as SWIGTYPE_ wrapper objects. Every call goes through the
 * static _members cache, which resolves the Java class and the method and field IDs named by the
 * "name.signature" strings. A constructor must first create or attach the Java instance, because
 * every accessor acts on its handle. For managed subclasses, the static n_ methods and their
 * lazily built delegates let Java calls to the same getters and setters, and to delete, reach
 * managed overrides. GetCPtr and SwigRelease pass an instance to static Java methods that return a
 * long.
 */
using System;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Runtime;
using Java.Interop;

namespace Com.Opentok.Otc {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']"
	[global::Android.Runtime.Register ("com/opentok/otc/otc_session_callbacks", DoNotGenerateAcw=true)]
	public class Otc_session_callbacks : global::Java.Lang.Object {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/field[@name='swigCMemOwn']"
		[Register ("swigCMemOwn")]
		protected bool SwigCMemOwn {
			// Reads the Java boolean field straight from the object on every access; the key pairs
			// the field name with its JNI type code Z, and a mismatch makes the field lookup fail
			// at run time.
			get { return _members.InstanceFields.GetBooleanValue ("swigCMemOwn.Z", this); }
			set {
				// Writes into the Java object's field itself, so Java code reading swigCMemOwn
				// sees the change at once; no copy is kept on the managed side.
				_members.InstanceFields.SetValue ("swigCMemOwn.Z", this, value);
			}
		}

		/// <summary>
		/// Hides the inherited class_ref with this class's JNI class handle. The handle comes from
		/// the shared _members lookup and is an existing reference, not a new one the caller must
		/// free.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// One cache per class, shared by every instance. It resolves the Java class once and keeps
		/// the method and field IDs looked up by the "name.signature" keys used below, so each
		/// accessor pays for its JNI lookup only on first use. The type argument ties that Java
		/// class to this managed type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/otc/otc_session_callbacks", typeof (Otc_session_callbacks));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override JniPeerMembers JniPeerMembers {
			// Handing the base Java.Lang.Object this class's member cache makes inherited
			// machinery resolve members against otc_session_callbacks instead of a base Java
			// class.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Reports the same JNI class handle as class_ref, taken from the shared cache.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// ManagedPeerType is the type given to XAPeerMembers, so this reports
			// Otc_session_callbacks even when the instance is a managed subclass.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists. transfer decides whether this wrapper takes
		/// over the given JNI reference (TransferLocalRef releases the local one after keeping its
		/// own) or leaves it with the caller (DoNotTransfer).
		/// </summary>
		protected Otc_session_callbacks (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/constructor[@name='otc_session_callbacks']"
		[Register (".ctor", "()V", "")]
		public unsafe Otc_session_callbacks () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle is already set when the Java side created the object first and is only
			// attaching this managed peer; the Java constructor must then not run a second time.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// StartCreateInstance allocates the Java object for GetType(), so a managed
				// subclass gets an instance of its own Java class. The handle is bound before
				// FinishCreateInstance runs the ()V constructor, so a call back into managed code
				// during construction finds this peer.
				JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// TransferLocalRef hands the JNI local reference to this object, which replaces it
				// with one it owns; __r must not be used after this line.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/constructor[@name='otc_session_callbacks' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='boolean']]"
		[Register (".ctor", "(JZ)V", "")]
		protected unsafe Otc_session_callbacks (long p0, bool p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early exit as the parameterless constructor: an existing handle means the Java
			// object is already there and only the peer is being attached.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Two argument slots for the JNI signature (JZ)V, a Java long then a Java boolean;
				// both values reach the Java constructor unchanged.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				// Start and finish receive the same signature and arguments; a signature that
				// matched no Java constructor would make construction fail at lookup.
				JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(JZ)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(JZ)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Delegate for the native getOn_archive_started hook; null until the handler below first
		/// runs, then the same instance is returned to every later registration.
		/// </summary>
		static Delegate? cb_getOn_archive_started;
#pragma warning disable 0169
		/// <summary>
		/// Reached by name through the connector string in the getter's Register attribute, not by
		/// a direct call, which is why warning 0169 is silenced here; renaming it without updating
		/// that string breaks native registration for managed subclasses.
		/// </summary>
		static Delegate GetGetOn_archive_startedHandler ()
		{
			// CreateDelegate wraps n_GetOn_archive_started in the delegate type the runtime uses
			// for a call taking the environment and this and returning a reference.
			if (cb_getOn_archive_started == null)
				cb_getOn_archive_started = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_archive_started);
			return cb_getOn_archive_started;
		}

		/// <summary>
		/// Runs when Java calls getOn_archive_started on an object whose managed class overrides
		/// On_archive_started; it forwards to the managed getter and returns the result to Java.
		/// </summary>
		static IntPtr n_GetOn_archive_started (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because the incoming this reference belongs to the JNI call frame; the
			// lookup finds or creates the managed peer without taking or freeing that reference.
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// ToLocalJniHandle gives Java a fresh local reference to the returned wrapper's Java
			// object, or a null handle when the getter returns null.
			return JNIEnv.ToLocalJniHandle (__this.On_archive_started);
		}
#pragma warning restore 0169

		/// <summary>
		/// Separate cache for the setter hook; getter and setter need different delegates because
		/// the setter takes one argument and returns nothing.
		/// </summary>
		static Delegate? cb_setOn_archive_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_archive_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void_Handler ()
		{
			// Built on first request only, so a class that never overrides the setter never
			// creates this delegate.
			if (cb_setOn_archive_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void_ == null)
				cb_setOn_archive_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_archive_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void_);
			return cb_setOn_archive_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void_;
		}

		/// <summary>
		/// Java-to-managed path for setOn_archive_started: the incoming reference becomes its
		/// wrapper and goes to the managed setter, which an override may handle without calling
		/// Java.
		/// </summary>
		static void n_SetOn_archive_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A null reference from Java yields null here in spite of the null-forgiving operator,
			// and the setter receives that null.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_archive_started = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_archive_started' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void On_archive_started {
			// Binds this getter to the Java method getOn_archive_started by exact JNI signature
			// and names the factory that supplies the native hook when a subclass overrides the
			// property.
			[Register ("getOn_archive_started", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void;", "GetGetOn_archive_startedHandler")]
			get {
				// Key into the _members cache in the form name.signature; the signature must match
				// the Java method exactly or the lookup fails with a missing-method error on first
				// use.
				const string __id = "getOn_archive_started.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void;";
				try {
					// For an exact Otc_session_callbacks instance this is an ordinary virtual Java
					// call; for a managed subclass it is made non-virtually against this Java
					// class, so it cannot bounce back into the managed override and recurse.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// TransferLocalRef lets the wrapper lookup release the local reference the
					// call returned; a null Java result comes back as null.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// The setter's connector names its own hook factory, separate from the getter's; both
			// strings must match the method names above exactly.
			[Register ("setOn_archive_started", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void;)V", "GetSetOn_archive_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void_Handler")]
			set {
				const string __id = "setOn_archive_started.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char__void;)V";
				try {
					// One argument slot on the stack; it lives only until this accessor returns,
					// which covers the synchronous JNI call.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value is sent as a null Java reference; otherwise the wrapper's
					// existing handle is passed without a new reference being made.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until the JNI call has returned, so the collector
					// cannot finalize the wrapper and release the handle still held in __args.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_archive_stopped, filled lazily like the one for
		/// On_archive_started but holding its own delegate.
		/// </summary>
		static Delegate? cb_getOn_archive_stopped;
#pragma warning disable 0169
		/// <summary>
		/// Returns the delegate for n_GetOn_archive_stopped, creating it on the first request.
		/// </summary>
		static Delegate GetGetOn_archive_stoppedHandler ()
		{
			if (cb_getOn_archive_stopped == null)
				cb_getOn_archive_stopped = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_archive_stopped);
			return cb_getOn_archive_stopped;
		}

		/// <summary>
		/// Entered only through the registered native method; maps the this reference to its peer
		/// and returns what the managed On_archive_stopped getter yields.
		/// </summary>
		static IntPtr n_GetOn_archive_stopped (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.On_archive_stopped);
		}
#pragma warning restore 0169

		static Delegate? cb_setOn_archive_stopped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void_;
#pragma warning disable 0169
		/// <summary>
		/// Its name must equal the connector string in the On_archive_stopped setter's Register
		/// attribute, long type suffix included, or the hook is not found.
		/// </summary>
		static Delegate GetSetOn_archive_stopped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void_Handler ()
		{
			if (cb_setOn_archive_stopped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void_ == null)
				cb_setOn_archive_stopped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_archive_stopped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void_);
			return cb_setOn_archive_stopped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void_;
		}

		/// <summary>
		/// Forwards a Java setOn_archive_stopped call to the managed setter with the argument
		/// already wrapped.
		/// </summary>
		static void n_SetOn_archive_stopped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// This wrapper type differs from On_archive_started's, so a value read from one of
			// those properties cannot be assigned to the other.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_archive_stopped = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_archive_stopped' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void On_archive_stopped {
			// The return type in this signature must name the same Java class as the wrapper type
			// GetObject creates below.
			[Register ("getOn_archive_stopped", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void;", "GetGetOn_archive_stoppedHandler")]
			get {
				const string __id = "getOn_archive_stopped.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void;";
				try {
					// The Java getter takes no arguments, so no argument pointer is passed.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// GetObject returns the managed wrapper already registered for that Java
					// object, or creates one of the requested type.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			[Register ("setOn_archive_stopped", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void;)V", "GetSetOn_archive_stopped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void_Handler")]
			set {
				const string __id = "setOn_archive_stopped.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The argument carries only the Java handle; the managed wrapper itself is not
					// stored by this call.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Any Java exception thrown by setOn_archive_stopped surfaces here as a
					// managed exception.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Runs in finally, so value stays reachable even when the Java call throws.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_connected, null until first requested.
		/// </summary>
		static Delegate? cb_getOn_connected;
#pragma warning disable 0169
		/// <summary>
		/// Creates the On_connected getter hook on first use and reuses it after.
		/// </summary>
		static Delegate GetGetOn_connectedHandler ()
		{
			if (cb_getOn_connected == null)
				cb_getOn_connected = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_connected);
			return cb_getOn_connected;
		}

		/// <summary>
		/// Hook for Java's getOn_connected on a subclassed object: resolves the peer, then calls
		/// the managed getter.
		/// </summary>
		static IntPtr n_GetOn_connected (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A property returning null becomes a null handle for Java rather than an error.
			return JNIEnv.ToLocalJniHandle (__this.On_connected);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_connected.
		/// </summary>
		static Delegate? cb_setOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_;
#pragma warning disable 0169
		/// <summary>
		/// Matched by name against the setter's connector string; the name carries the wrapper
		/// type's full spelling.
		/// </summary>
		static Delegate GetSetOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_Handler ()
		{
			if (cb_setOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ == null)
				cb_setOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_);
			return cb_setOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_connected to the managed setter.
		/// </summary>
		static void n_SetOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// On_connected, On_disconnected, On_reconnected and On_reconnection_started share this
			// wrapper type, so the compiler will not flag a value assigned to the wrong one of the
			// four.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_connected = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_connected' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void On_connected {
			// Maps the getter to getOn_connected; each of the four properties sharing this type
			// still calls its own Java method.
			[Register ("getOn_connected", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;", "GetGetOn_connectedHandler")]
			get {
				const string __id = "getOn_connected.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;";
				try {
					// Null arguments: the Java getter takes no parameters.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// The local reference returned by the call is consumed here; no caller sees
					// it.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Names the setter hook factory for On_connected, distinct from the other three
			// properties of the same type.
			[Register ("setOn_connected", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;)V", "GetSetOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_Handler")]
			set {
				const string __id = "setOn_connected.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value clears nothing on the managed side; it is simply sent to Java
					// as a null reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Dispatch follows the same rule as the getter: virtual for this exact class,
					// non-virtual for a managed subclass.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Holds the wrapper alive across the call so its handle stays valid while Java
					// uses it.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_connection_created.
		/// </summary>
		static Delegate? cb_getOn_connection_created;
#pragma warning disable 0169
		/// <summary>
		/// Lazily builds the native getter hook for On_connection_created.
		/// </summary>
		static Delegate GetGetOn_connection_createdHandler ()
		{
			if (cb_getOn_connection_created == null)
				cb_getOn_connection_created = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_connection_created);
			return cb_getOn_connection_created;
		}

		/// <summary>
		/// Called from Java's getOn_connection_created when a managed subclass overrides the
		/// property.
		/// </summary>
		static IntPtr n_GetOn_connection_created (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the managed result to a new local reference owned by the Java caller.
			return JNIEnv.ToLocalJniHandle (__this.On_connection_created);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_connection_created.
		/// </summary>
		static Delegate? cb_setOn_connection_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_;
#pragma warning disable 0169
		/// <summary>
		/// Factory named in the setter's connector; renaming either side alone breaks registration.
		/// </summary>
		static Delegate GetSetOn_connection_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_Handler ()
		{
			if (cb_setOn_connection_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_ == null)
				cb_setOn_connection_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_connection_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_);
			return cb_setOn_connection_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_;
		}

		/// <summary>
		/// Java-side setOn_connection_created lands here and is passed to the managed setter.
		/// </summary>
		static void n_SetOn_connection_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// On_connection_created and On_connection_dropped use this same wrapper type, so
			// values of either compile against both properties.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_connection_created = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_connection_created' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void On_connection_created {
			// Exact JNI signature for getOn_connection_created; a change on the Java side requires
			// the same change here and in the __id key.
			[Register ("getOn_connection_created", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void;", "GetGetOn_connection_createdHandler")]
			get {
				const string __id = "getOn_connection_created.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void;";
				try {
					// Looks up the method ID once per class through _members, then calls it on
					// this instance.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// TransferLocalRef: the returned local reference is released after the wrapper
					// is resolved.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter registration for setOn_connection_created and its hook factory.
			[Register ("setOn_connection_created", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void;)V", "GetSetOn_connection_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_Handler")]
			set {
				const string __id = "setOn_connection_created.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void;)V";
				try {
					// Single stack slot for the one Java argument.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null maps to a null Java reference; a non-null wrapper contributes its
					// current handle.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Prevents collection of value before the Java call completes.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_connection_dropped.
		/// </summary>
		static Delegate? cb_getOn_connection_dropped;
#pragma warning disable 0169
		/// <summary>
		/// Returns the cached getter hook, creating it when first needed.
		/// </summary>
		static Delegate GetGetOn_connection_droppedHandler ()
		{
			if (cb_getOn_connection_dropped == null)
				cb_getOn_connection_dropped = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_connection_dropped);
			return cb_getOn_connection_dropped;
		}

		/// <summary>
		/// Native entry for Java's getOn_connection_dropped on a subclassed instance.
		/// </summary>
		static IntPtr n_GetOn_connection_dropped (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Null from the managed getter becomes a null handle for Java.
			return JNIEnv.ToLocalJniHandle (__this.On_connection_dropped);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_connection_dropped.
		/// </summary>
		static Delegate? cb_setOn_connection_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_;
#pragma warning disable 0169
		/// <summary>
		/// Factory looked up by the name given in the setter's Register attribute.
		/// </summary>
		static Delegate GetSetOn_connection_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_Handler ()
		{
			if (cb_setOn_connection_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_ == null)
				cb_setOn_connection_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_connection_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_);
			return cb_setOn_connection_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_;
		}

		/// <summary>
		/// Forwards setOn_connection_dropped from Java into the managed setter.
		/// </summary>
		static void n_SetOn_connection_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Same wrapper type as On_connection_created; the property name alone selects which
			// Java setter runs.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_connection_dropped = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_connection_dropped' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void On_connection_dropped {
			// Ties the getter to getOn_connection_dropped; its cache key differs from
			// On_connection_created's only by method name.
			[Register ("getOn_connection_dropped", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void;", "GetGetOn_connection_droppedHandler")]
			get {
				const string __id = "getOn_connection_dropped.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void;";
				try {
					// Instance call through the shared cache; the ID lookup for this key happens
					// once per class.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Wraps the result, releasing the local reference; a null result stays null.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter registration naming setOn_connection_dropped and its hook factory.
			[Register ("setOn_connection_dropped", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void;)V", "GetSetOn_connection_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void_Handler")]
			set {
				const string __id = "setOn_connection_dropped.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_connection__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Passes the handle, or a null reference for a null value.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Raises a managed exception if the Java setter throws.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value alive through the call, even when it throws.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_disconnected.
		/// </summary>
		static Delegate? cb_getOn_disconnected;
#pragma warning disable 0169
		/// <summary>
		/// Lazily creates the On_disconnected getter hook.
		/// </summary>
		static Delegate GetGetOn_disconnectedHandler ()
		{
			if (cb_getOn_disconnected == null)
				cb_getOn_disconnected = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_disconnected);
			return cb_getOn_disconnected;
		}

		/// <summary>
		/// Entry for Java's getOn_disconnected on an object whose managed class overrides the
		/// property.
		/// </summary>
		static IntPtr n_GetOn_disconnected (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java receives a new local reference it owns, or a null handle.
			return JNIEnv.ToLocalJniHandle (__this.On_disconnected);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_disconnected, separate from On_connected's even though they
		/// share a wrapper type.
		/// </summary>
		static Delegate? cb_setOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_;
#pragma warning disable 0169
		/// <summary>
		/// Factory matched by name from the setter's connector.
		/// </summary>
		static Delegate GetSetOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_Handler ()
		{
			if (cb_setOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ == null)
				cb_setOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_);
			return cb_setOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_disconnected into the managed setter.
		/// </summary>
		static void n_SetOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the argument without taking the caller's reference.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_disconnected = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_disconnected' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void On_disconnected {
			// Getter bound to getOn_disconnected by exact signature.
			[Register ("getOn_disconnected", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;", "GetGetOn_disconnectedHandler")]
			get {
				const string __id = "getOn_disconnected.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;";
				try {
					// No arguments; the call uses the cached method ID.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Resolves or creates the wrapper and frees the returned local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_disconnected with its own hook factory.
			[Register ("setOn_disconnected", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;)V", "GetSetOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_Handler")]
			set {
				const string __id = "setOn_disconnected.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value becomes a null Java reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Dispatch rule as for the getter: non-virtual for managed subclasses.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Ensures the handle in __args remains valid until the call returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_error.
		/// </summary>
		static Delegate? cb_getOn_error;
#pragma warning disable 0169
		/// <summary>
		/// Creates the On_error getter hook once and reuses it.
		/// </summary>
		static Delegate GetGetOn_errorHandler ()
		{
			if (cb_getOn_error == null)
				cb_getOn_error = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_error);
			return cb_getOn_error;
		}

		/// <summary>
		/// Native entry for Java's getOn_error when a managed subclass overrides On_error.
		/// </summary>
		static IntPtr n_GetOn_error (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Hands the result to Java as a new local reference, or null.
			return JNIEnv.ToLocalJniHandle (__this.On_error);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_error.
		/// </summary>
		static Delegate? cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void_;
#pragma warning disable 0169
		/// <summary>
		/// Its exact name is referenced by the On_error setter's connector.
		/// </summary>
		static Delegate GetSetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void_Handler ()
		{
			if (cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void_ == null)
				cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void_);
			return cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_error to the managed setter.
		/// </summary>
		static void n_SetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// On_error has a wrapper type used by no other property here, so a mismatched
			// assignment does not compile.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_error = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_error' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void On_error {
			// Getter bound to getOn_error; signature and __id must agree with each other and with
			// the Java method.
			[Register ("getOn_error", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void;", "GetGetOn_errorHandler")]
			get {
				const string __id = "getOn_error.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void;";
				try {
					// Method ID from the shared cache, called on this object.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Releases the returned local reference after the wrapper is found or made.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_error and its hook factory.
			[Register ("setOn_error", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void;)V", "GetSetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void_Handler")]
			set {
				const string __id = "setOn_error.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_enum_otc_session_error_code__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Passes the wrapper's handle, or a null reference for null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Java exceptions from setOn_error become managed exceptions.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until the Java setter has returned.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_mute_forced.
		/// </summary>
		static Delegate? cb_getOn_mute_forced;
#pragma warning disable 0169
		/// <summary>
		/// Lazily creates the On_mute_forced getter hook.
		/// </summary>
		static Delegate GetGetOn_mute_forcedHandler ()
		{
			if (cb_getOn_mute_forced == null)
				cb_getOn_mute_forced = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_mute_forced);
			return cb_getOn_mute_forced;
		}

		/// <summary>
		/// Entry for Java's getOn_mute_forced on a subclassed object.
		/// </summary>
		static IntPtr n_GetOn_mute_forced (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns a caller-owned local reference, or a null handle.
			return JNIEnv.ToLocalJniHandle (__this.On_mute_forced);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_mute_forced.
		/// </summary>
		static Delegate? cb_setOn_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void_;
#pragma warning disable 0169
		/// <summary>
		/// Factory resolved by name from the setter's connector string.
		/// </summary>
		static Delegate GetSetOn_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void_Handler ()
		{
			if (cb_setOn_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void_ == null)
				cb_setOn_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void_);
			return cb_setOn_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_mute_forced to the managed setter.
		/// </summary>
		static void n_SetOn_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The argument is wrapped without taking ownership of the caller's reference.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_mute_forced = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_mute_forced' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void On_mute_forced {
			// Getter bound to getOn_mute_forced; its wrapper type is used only by this property.
			[Register ("getOn_mute_forced", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void;", "GetGetOn_mute_forcedHandler")]
			get {
				const string __id = "getOn_mute_forced.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void;";
				try {
					// No-argument instance call through the cached method ID.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Consumes the local reference while producing the wrapper.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_mute_forced with its hook factory.
			[Register ("setOn_mute_forced", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void;)V", "GetSetOn_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void_Handler")]
			set {
				const string __id = "setOn_mute_forced.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_struct_otc_on_mute_forced_info__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null becomes a null Java reference; otherwise the handle is passed.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Throws a managed exception if the Java setter raises one.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps the wrapper alive for the duration of the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_reconnected.
		/// </summary>
		static Delegate? cb_getOn_reconnected;
#pragma warning disable 0169
		/// <summary>
		/// Builds the On_reconnected getter hook on first request.
		/// </summary>
		static Delegate GetGetOn_reconnectedHandler ()
		{
			if (cb_getOn_reconnected == null)
				cb_getOn_reconnected = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_reconnected);
			return cb_getOn_reconnected;
		}

		/// <summary>
		/// Native entry for Java's getOn_reconnected when overridden in a managed subclass.
		/// </summary>
		static IntPtr n_GetOn_reconnected (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Null results become a null handle; others a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_reconnected);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_reconnected.
		/// </summary>
		static Delegate? cb_setOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_;
#pragma warning disable 0169
		/// <summary>
		/// Name must match the On_reconnected setter's connector exactly.
		/// </summary>
		static Delegate GetSetOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_Handler ()
		{
			if (cb_setOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ == null)
				cb_setOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_);
			return cb_setOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_reconnected to the managed setter.
		/// </summary>
		static void n_SetOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Same wrapper type as On_connected; only the property chosen decides which Java
			// setter is reached.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_reconnected = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_reconnected' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void On_reconnected {
			// Getter bound to getOn_reconnected by exact signature.
			[Register ("getOn_reconnected", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;", "GetGetOn_reconnectedHandler")]
			get {
				const string __id = "getOn_reconnected.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;";
				try {
					// Cached method ID, no arguments.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Wraps the result and releases its local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_reconnected and its hook factory.
			[Register ("setOn_reconnected", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;)V", "GetSetOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_Handler")]
			set {
				const string __id = "setOn_reconnected.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Sends the handle, or a null reference for null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Non-virtual for managed subclasses, so an override calling base does not
					// recurse.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Protects the handle in __args from collection during the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_reconnection_started.
		/// </summary>
		static Delegate? cb_getOn_reconnection_started;
#pragma warning disable 0169
		/// <summary>
		/// Lazily creates the On_reconnection_started getter hook.
		/// </summary>
		static Delegate GetGetOn_reconnection_startedHandler ()
		{
			if (cb_getOn_reconnection_started == null)
				cb_getOn_reconnection_started = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_reconnection_started);
			return cb_getOn_reconnection_started;
		}

		/// <summary>
		/// Entry for Java's getOn_reconnection_started on a subclassed instance.
		/// </summary>
		static IntPtr n_GetOn_reconnection_started (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the managed result into a local reference for Java.
			return JNIEnv.ToLocalJniHandle (__this.On_reconnection_started);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_reconnection_started.
		/// </summary>
		static Delegate? cb_setOn_reconnection_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_;
#pragma warning disable 0169
		/// <summary>
		/// Looked up by the name in the setter's connector.
		/// </summary>
		static Delegate GetSetOn_reconnection_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_Handler ()
		{
			if (cb_setOn_reconnection_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ == null)
				cb_setOn_reconnection_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_reconnection_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_);
			return cb_setOn_reconnection_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_reconnection_started to the managed setter.
		/// </summary>
		static void n_SetOn_reconnection_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Fourth property using this wrapper type, alongside On_connected, On_disconnected and
			// On_reconnected.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_reconnection_started = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_reconnection_started' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void On_reconnection_started {
			// Getter bound to getOn_reconnection_started.
			[Register ("getOn_reconnection_started", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;", "GetGetOn_reconnection_startedHandler")]
			get {
				const string __id = "getOn_reconnection_started.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;";
				try {
					// Instance call through the shared member cache.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Local reference released once wrapped.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_reconnection_started with its own hook factory.
			[Register ("setOn_reconnection_started", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;)V", "GetSetOn_reconnection_started_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void__void_Handler")]
			set {
				const string __id = "setOn_reconnection_started.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null goes to Java as a null reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Java exceptions surface as managed exceptions here.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until the call finishes.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_signal_received.
		/// </summary>
		static Delegate? cb_getOn_signal_received;
#pragma warning disable 0169
		/// <summary>
		/// Creates the On_signal_received getter hook once.
		/// </summary>
		static Delegate GetGetOn_signal_receivedHandler ()
		{
			if (cb_getOn_signal_received == null)
				cb_getOn_signal_received = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_signal_received);
			return cb_getOn_signal_received;
		}

		/// <summary>
		/// Native entry for Java's getOn_signal_received on an overriding subclass.
		/// </summary>
		static IntPtr n_GetOn_signal_received (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Null becomes a null handle; otherwise a fresh local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_signal_received);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_signal_received.
		/// </summary>
		static Delegate? cb_setOn_signal_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void_;
#pragma warning disable 0169
		/// <summary>
		/// Factory name referenced verbatim by the setter's connector.
		/// </summary>
		static Delegate GetSetOn_signal_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void_Handler ()
		{
			if (cb_setOn_signal_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void_ == null)
				cb_setOn_signal_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_signal_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void_);
			return cb_setOn_signal_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_signal_received into managed code.
		/// </summary>
		static void n_SetOn_signal_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wrapper type used only by this property, so other properties' values do not compile
			// here.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_signal_received = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_signal_received' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void On_signal_received {
			// Getter bound to getOn_signal_received; the long signature must match the Java return
			// type exactly.
			[Register ("getOn_signal_received", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void;", "GetGetOn_signal_receivedHandler")]
			get {
				const string __id = "getOn_signal_received.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void;";
				try {
					// No-argument call with the cached method ID.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Frees the returned local reference after wrapping.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_signal_received and its hook factory.
			[Register ("setOn_signal_received", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void;)V", "GetSetOn_signal_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void_Handler")]
			set {
				const string __id = "setOn_signal_received.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Handle of the wrapper, or a null reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Dispatch non-virtual for managed subclasses, virtual otherwise.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value alive across the Java call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_stream_dropped.
		/// </summary>
		static Delegate? cb_getOn_stream_dropped;
#pragma warning disable 0169
		/// <summary>
		/// Lazily builds the On_stream_dropped getter hook.
		/// </summary>
		static Delegate GetGetOn_stream_droppedHandler ()
		{
			if (cb_getOn_stream_dropped == null)
				cb_getOn_stream_dropped = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_stream_dropped);
			return cb_getOn_stream_dropped;
		}

		/// <summary>
		/// Entry for Java's getOn_stream_dropped on a subclassed object.
		/// </summary>
		static IntPtr n_GetOn_stream_dropped (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns a caller-owned local reference, or null.
			return JNIEnv.ToLocalJniHandle (__this.On_stream_dropped);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_stream_dropped.
		/// </summary>
		static Delegate? cb_setOn_stream_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_;
#pragma warning disable 0169
		/// <summary>
		/// Matched by name from the setter's connector string.
		/// </summary>
		static Delegate GetSetOn_stream_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_Handler ()
		{
			if (cb_setOn_stream_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_ == null)
				cb_setOn_stream_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_stream_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_);
			return cb_setOn_stream_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_stream_dropped to the managed setter.
		/// </summary>
		static void n_SetOn_stream_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// On_stream_dropped and On_stream_received share this wrapper type, so the compiler
			// accepts either's value for both.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_stream_dropped = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_stream_dropped' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void On_stream_dropped {
			// Getter bound to getOn_stream_dropped.
			[Register ("getOn_stream_dropped", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void;", "GetGetOn_stream_droppedHandler")]
			get {
				const string __id = "getOn_stream_dropped.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void;";
				try {
					// Uses the cached method ID; no arguments.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Wraps the result and releases the local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_stream_dropped with its hook factory.
			[Register ("setOn_stream_dropped", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void;)V", "GetSetOn_stream_dropped_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_Handler")]
			set {
				const string __id = "setOn_stream_dropped.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null value sent as a null Java reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// A Java exception from the setter is rethrown as a managed one.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Prevents value's collection until the call returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_stream_has_audio_changed.
		/// </summary>
		static Delegate? cb_getOn_stream_has_audio_changed;
#pragma warning disable 0169
		/// <summary>
		/// Creates the On_stream_has_audio_changed getter hook on first use.
		/// </summary>
		static Delegate GetGetOn_stream_has_audio_changedHandler ()
		{
			if (cb_getOn_stream_has_audio_changed == null)
				cb_getOn_stream_has_audio_changed = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_stream_has_audio_changed);
			return cb_getOn_stream_has_audio_changed;
		}

		/// <summary>
		/// Native entry for Java's getOn_stream_has_audio_changed when a subclass overrides it.
		/// </summary>
		static IntPtr n_GetOn_stream_has_audio_changed (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Hands Java a new local reference or a null handle.
			return JNIEnv.ToLocalJniHandle (__this.On_stream_has_audio_changed);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_stream_has_audio_changed.
		/// </summary>
		static Delegate? cb_setOn_stream_has_audio_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_;
#pragma warning disable 0169
		/// <summary>
		/// Name must equal the setter's connector string.
		/// </summary>
		static Delegate GetSetOn_stream_has_audio_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_Handler ()
		{
			if (cb_setOn_stream_has_audio_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_ == null)
				cb_setOn_stream_has_audio_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_stream_has_audio_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_);
			return cb_setOn_stream_has_audio_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_stream_has_audio_changed to the managed setter.
		/// </summary>
		static void n_SetOn_stream_has_audio_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The three has_audio, has_captions and has_video properties share this wrapper type;
			// only the property name separates their Java setters.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_stream_has_audio_changed = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_stream_has_audio_changed' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void On_stream_has_audio_changed {
			// Getter bound to getOn_stream_has_audio_changed.
			[Register ("getOn_stream_has_audio_changed", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;", "GetGetOn_stream_has_audio_changedHandler")]
			get {
				const string __id = "getOn_stream_has_audio_changed.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;";
				try {
					// Cached method ID, instance call, no arguments.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Releases the local reference after wrapping.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_stream_has_audio_changed.
			[Register ("setOn_stream_has_audio_changed", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;)V", "GetSetOn_stream_has_audio_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_Handler")]
			set {
				const string __id = "setOn_stream_has_audio_changed.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Passes the handle or a null reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Dispatch rule as for the getter.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable through the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_stream_has_captions_changed.
		/// </summary>
		static Delegate? cb_getOn_stream_has_captions_changed;
#pragma warning disable 0169
		/// <summary>
		/// Builds the On_stream_has_captions_changed getter hook lazily.
		/// </summary>
		static Delegate GetGetOn_stream_has_captions_changedHandler ()
		{
			if (cb_getOn_stream_has_captions_changed == null)
				cb_getOn_stream_has_captions_changed = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_stream_has_captions_changed);
			return cb_getOn_stream_has_captions_changed;
		}

		/// <summary>
		/// Entry for Java's getOn_stream_has_captions_changed on an overriding subclass.
		/// </summary>
		static IntPtr n_GetOn_stream_has_captions_changed (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A null result reaches Java as a null handle.
			return JNIEnv.ToLocalJniHandle (__this.On_stream_has_captions_changed);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_stream_has_captions_changed.
		/// </summary>
		static Delegate? cb_setOn_stream_has_captions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_;
#pragma warning disable 0169
		/// <summary>
		/// Resolved by name from the setter's connector.
		/// </summary>
		static Delegate GetSetOn_stream_has_captions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_Handler ()
		{
			if (cb_setOn_stream_has_captions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_ == null)
				cb_setOn_stream_has_captions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_stream_has_captions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_);
			return cb_setOn_stream_has_captions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_stream_has_captions_changed into the managed setter.
		/// </summary>
		static void n_SetOn_stream_has_captions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Same wrapper type as the audio and video variants.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_stream_has_captions_changed = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_stream_has_captions_changed' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void On_stream_has_captions_changed {
			// Getter bound to getOn_stream_has_captions_changed.
			[Register ("getOn_stream_has_captions_changed", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;", "GetGetOn_stream_has_captions_changedHandler")]
			get {
				const string __id = "getOn_stream_has_captions_changed.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;";
				try {
					// No-argument instance call via the member cache.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Local reference consumed during wrapping.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_stream_has_captions_changed.
			[Register ("setOn_stream_has_captions_changed", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;)V", "GetSetOn_stream_has_captions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_Handler")]
			set {
				const string __id = "setOn_stream_has_captions_changed.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null maps to a null Java reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Surfaces Java exceptions as managed exceptions.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Wrapper kept alive until the Java setter returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_stream_has_video_changed.
		/// </summary>
		static Delegate? cb_getOn_stream_has_video_changed;
#pragma warning disable 0169
		/// <summary>
		/// Creates the On_stream_has_video_changed getter hook on first request.
		/// </summary>
		static Delegate GetGetOn_stream_has_video_changedHandler ()
		{
			if (cb_getOn_stream_has_video_changed == null)
				cb_getOn_stream_has_video_changed = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_stream_has_video_changed);
			return cb_getOn_stream_has_video_changed;
		}

		/// <summary>
		/// Native entry for Java's getOn_stream_has_video_changed.
		/// </summary>
		static IntPtr n_GetOn_stream_has_video_changed (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// New local reference for Java, or a null handle.
			return JNIEnv.ToLocalJniHandle (__this.On_stream_has_video_changed);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_stream_has_video_changed.
		/// </summary>
		static Delegate? cb_setOn_stream_has_video_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_;
#pragma warning disable 0169
		/// <summary>
		/// Its name is the connector string in the setter's Register attribute.
		/// </summary>
		static Delegate GetSetOn_stream_has_video_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_Handler ()
		{
			if (cb_setOn_stream_has_video_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_ == null)
				cb_setOn_stream_has_video_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_stream_has_video_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_);
			return cb_setOn_stream_has_video_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_stream_has_video_changed to the managed setter.
		/// </summary>
		static void n_SetOn_stream_has_video_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Third property of this wrapper type; assignments among the three compile unchecked.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_stream_has_video_changed = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_stream_has_video_changed' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void On_stream_has_video_changed {
			// Getter bound to getOn_stream_has_video_changed.
			[Register ("getOn_stream_has_video_changed", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;", "GetGetOn_stream_has_video_changedHandler")]
			get {
				const string __id = "getOn_stream_has_video_changed.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;";
				try {
					// Cached method ID, no arguments.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Wraps the result and frees the local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_stream_has_video_changed.
			[Register ("setOn_stream_has_video_changed", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;)V", "GetSetOn_stream_has_video_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void_Handler")]
			set {
				const string __id = "setOn_stream_has_video_changed.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Handle or null reference for the single argument.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Non-virtual for managed subclasses.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value alive during the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_stream_received.
		/// </summary>
		static Delegate? cb_getOn_stream_received;
#pragma warning disable 0169
		/// <summary>
		/// Lazily creates the On_stream_received getter hook.
		/// </summary>
		static Delegate GetGetOn_stream_receivedHandler ()
		{
			if (cb_getOn_stream_received == null)
				cb_getOn_stream_received = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_stream_received);
			return cb_getOn_stream_received;
		}

		/// <summary>
		/// Entry for Java's getOn_stream_received on an overriding subclass.
		/// </summary>
		static IntPtr n_GetOn_stream_received (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns a local reference the Java caller owns, or null.
			return JNIEnv.ToLocalJniHandle (__this.On_stream_received);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_stream_received.
		/// </summary>
		static Delegate? cb_setOn_stream_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_;
#pragma warning disable 0169
		/// <summary>
		/// Factory matched by the setter's connector name.
		/// </summary>
		static Delegate GetSetOn_stream_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_Handler ()
		{
			if (cb_setOn_stream_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_ == null)
				cb_setOn_stream_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_stream_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_);
			return cb_setOn_stream_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_stream_received to the managed setter.
		/// </summary>
		static void n_SetOn_stream_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Shares its wrapper type with On_stream_dropped.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_stream_received = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_stream_received' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void On_stream_received {
			// Getter bound to getOn_stream_received.
			[Register ("getOn_stream_received", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void;", "GetGetOn_stream_receivedHandler")]
			get {
				const string __id = "getOn_stream_received.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void;";
				try {
					// Instance call using the cached method ID.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Local reference released after wrapping.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_stream_received.
			[Register ("setOn_stream_received", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void;)V", "GetSetOn_stream_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void_Handler")]
			set {
				const string __id = "setOn_stream_received.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null becomes a null Java reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Java exceptions are rethrown as managed exceptions.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until the call returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_stream_video_dimensions_changed.
		/// </summary>
		static Delegate? cb_getOn_stream_video_dimensions_changed;
#pragma warning disable 0169
		/// <summary>
		/// Builds the On_stream_video_dimensions_changed getter hook once.
		/// </summary>
		static Delegate GetGetOn_stream_video_dimensions_changedHandler ()
		{
			if (cb_getOn_stream_video_dimensions_changed == null)
				cb_getOn_stream_video_dimensions_changed = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_stream_video_dimensions_changed);
			return cb_getOn_stream_video_dimensions_changed;
		}

		/// <summary>
		/// Native entry for Java's getOn_stream_video_dimensions_changed.
		/// </summary>
		static IntPtr n_GetOn_stream_video_dimensions_changed (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Null result becomes a null handle for Java.
			return JNIEnv.ToLocalJniHandle (__this.On_stream_video_dimensions_changed);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_stream_video_dimensions_changed.
		/// </summary>
		static Delegate? cb_setOn_stream_video_dimensions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void_;
#pragma warning disable 0169
		/// <summary>
		/// Name must match the setter's connector string exactly.
		/// </summary>
		static Delegate GetSetOn_stream_video_dimensions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void_Handler ()
		{
			if (cb_setOn_stream_video_dimensions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void_ == null)
				cb_setOn_stream_video_dimensions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_stream_video_dimensions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void_);
			return cb_setOn_stream_video_dimensions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_stream_video_dimensions_changed to the managed setter.
		/// </summary>
		static void n_SetOn_stream_video_dimensions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wrapper type unique to this property among those here.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_stream_video_dimensions_changed = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_stream_video_dimensions_changed' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void On_stream_video_dimensions_changed {
			// Getter bound to getOn_stream_video_dimensions_changed.
			[Register ("getOn_stream_video_dimensions_changed", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void;", "GetGetOn_stream_video_dimensions_changedHandler")]
			get {
				const string __id = "getOn_stream_video_dimensions_changed.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void;";
				try {
					// No-argument call through the member cache.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Consumes the returned local reference while wrapping.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_stream_video_dimensions_changed.
			[Register ("setOn_stream_video_dimensions_changed", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void;)V", "GetSetOn_stream_video_dimensions_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void_Handler")]
			set {
				const string __id = "setOn_stream_video_dimensions_changed.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_int_int__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Passes the handle or a null reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Virtual for this exact class, non-virtual for managed subclasses.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Protects value from collection during the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for On_stream_video_type_changed.
		/// </summary>
		static Delegate? cb_getOn_stream_video_type_changed;
#pragma warning disable 0169
		/// <summary>
		/// Creates the On_stream_video_type_changed getter hook lazily.
		/// </summary>
		static Delegate GetGetOn_stream_video_type_changedHandler ()
		{
			if (cb_getOn_stream_video_type_changed == null)
				cb_getOn_stream_video_type_changed = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_stream_video_type_changed);
			return cb_getOn_stream_video_type_changed;
		}

		/// <summary>
		/// Entry for Java's getOn_stream_video_type_changed on an overriding subclass.
		/// </summary>
		static IntPtr n_GetOn_stream_video_type_changed (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Hands Java a new local reference or a null handle.
			return JNIEnv.ToLocalJniHandle (__this.On_stream_video_type_changed);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for On_stream_video_type_changed.
		/// </summary>
		static Delegate? cb_setOn_stream_video_type_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void_;
#pragma warning disable 0169
		/// <summary>
		/// Resolved by the name in the setter's connector.
		/// </summary>
		static Delegate GetSetOn_stream_video_type_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void_Handler ()
		{
			if (cb_setOn_stream_video_type_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void_ == null)
				cb_setOn_stream_video_type_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_stream_video_type_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void_);
			return cb_setOn_stream_video_type_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void_;
		}

		/// <summary>
		/// Forwards Java's setOn_stream_video_type_changed to the managed setter.
		/// </summary>
		static void n_SetOn_stream_video_type_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wrapper type used by no other property here.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_stream_video_type_changed = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getOn_stream_video_type_changed' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void On_stream_video_type_changed {
			// Getter bound to getOn_stream_video_type_changed.
			[Register ("getOn_stream_video_type_changed", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void;", "GetGetOn_stream_video_type_changedHandler")]
			get {
				const string __id = "getOn_stream_video_type_changed.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void;";
				try {
					// Cached method ID, no arguments.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Wraps and releases the local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setOn_stream_video_type_changed.
			[Register ("setOn_stream_video_type_changed", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void;)V", "GetSetOn_stream_video_type_changed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void_Handler")]
			set {
				const string __id = "setOn_stream_video_type_changed.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__struct_otc_stream_enum_otc_stream_video_type__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null is sent as a null Java reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Java exceptions surface as managed ones.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value alive through the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for Reserved.
		/// </summary>
		static Delegate? cb_getReserved;
#pragma warning disable 0169
		/// <summary>
		/// Lazily builds the Reserved getter hook.
		/// </summary>
		static Delegate GetGetReservedHandler ()
		{
			if (cb_getReserved == null)
				cb_getReserved = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetReserved);
			return cb_getReserved;
		}

		/// <summary>
		/// Native entry for Java's getReserved when a subclass overrides Reserved.
		/// </summary>
		static IntPtr n_GetReserved (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// New local reference or null handle for Java.
			return JNIEnv.ToLocalJniHandle (__this.Reserved);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for Reserved; its suffix names the SWIGTYPE_p_void parameter type.
		/// </summary>
		static Delegate? cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_;
#pragma warning disable 0169
		/// <summary>
		/// Matched by name from the Reserved setter's connector.
		/// </summary>
		static Delegate GetSetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_Handler ()
		{
			if (cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_ == null)
				cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_);
			return cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_;
		}

		/// <summary>
		/// Forwards Java's setReserved to the managed setter.
		/// </summary>
		static void n_SetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Reserved and User_data share SWIGTYPE_p_void, so either's value compiles for both.
			global::Com.Opentok.Otc.SWIGTYPE_p_void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Reserved = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getReserved' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_void Reserved {
			// Getter bound to getReserved with the SWIGTYPE_p_void return type.
			[Register ("getReserved", "()Lcom/opentok/otc/SWIGTYPE_p_void;", "GetGetReservedHandler")]
			get {
				const string __id = "getReserved.()Lcom/opentok/otc/SWIGTYPE_p_void;";
				try {
					// No-argument call through the cached method ID.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Wraps the result, releasing the local reference; null stays null.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setReserved and its hook factory.
			[Register ("setReserved", "(Lcom/opentok/otc/SWIGTYPE_p_void;)V", "GetSetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_Handler")]
			set {
				const string __id = "setReserved.(Lcom/opentok/otc/SWIGTYPE_p_void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Handle of the wrapper, or a null reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Non-virtual dispatch for managed subclasses.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until setReserved returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-hook cache for User_data.
		/// </summary>
		static Delegate? cb_getUser_data;
#pragma warning disable 0169
		/// <summary>
		/// Creates the User_data getter hook on first request.
		/// </summary>
		static Delegate GetGetUser_dataHandler ()
		{
			if (cb_getUser_data == null)
				cb_getUser_data = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetUser_data);
			return cb_getUser_data;
		}

		/// <summary>
		/// Native entry for Java's getUser_data on an overriding subclass.
		/// </summary>
		static IntPtr n_GetUser_data (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java receives a local reference it owns, or a null handle.
			return JNIEnv.ToLocalJniHandle (__this.User_data);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-hook cache for User_data.
		/// </summary>
		static Delegate? cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_;
#pragma warning disable 0169
		/// <summary>
		/// Factory named by the User_data setter's connector.
		/// </summary>
		static Delegate GetSetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_Handler ()
		{
			if (cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_ == null)
				cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_);
			return cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_;
		}

		/// <summary>
		/// Forwards Java's setUser_data to the managed setter.
		/// </summary>
		static void n_SetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Same SWIGTYPE_p_void wrapper as Reserved; the property name picks the Java setter.
			global::Com.Opentok.Otc.SWIGTYPE_p_void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.User_data = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getUser_data' and count(parameter)=0]"
		public unsafe virtual global::Com.Opentok.Otc.SWIGTYPE_p_void User_data {
			// Getter bound to getUser_data.
			[Register ("getUser_data", "()Lcom/opentok/otc/SWIGTYPE_p_void;", "GetGetUser_dataHandler")]
			get {
				const string __id = "getUser_data.()Lcom/opentok/otc/SWIGTYPE_p_void;";
				try {
					// Instance call using the cached method ID.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Local reference consumed during wrapping.
					return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			// Setter bound to setUser_data.
			[Register ("setUser_data", "(Lcom/opentok/otc/SWIGTYPE_p_void;)V", "GetSetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_Handler")]
			set {
				const string __id = "setUser_data.(Lcom/opentok/otc/SWIGTYPE_p_void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null becomes a null Java reference.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Java exceptions are rethrown as managed exceptions.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value alive for the whole call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Hook cache for delete, filled lazily by GetDeleteHandler.
		/// </summary>
		static Delegate? cb_delete;
#pragma warning disable 0169
		/// <summary>
		/// Builds a void-returning delegate, unlike the getter hooks, because delete() takes and
		/// returns nothing.
		/// </summary>
		static Delegate GetDeleteHandler ()
		{
			if (cb_delete == null)
				cb_delete = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Delete);
			return cb_delete;
		}

		/// <summary>
		/// Runs when Java calls delete() on an object whose managed class overrides Delete; it
		/// resolves the peer and forwards the call.
		/// </summary>
		static void n_Delete (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_session_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_session_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Delete ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='delete' and count(parameter)=0]"
		[Register ("delete", "()V", "GetDeleteHandler")]
		public virtual unsafe void Delete ()
		{
			// Key for the parameterless, void Java delete method.
			const string __id = "delete.()V";
			try {
				// Calls Java delete() on this object; its effect lies on the Java side, and this
				// wrapper and its handle are not disposed by the call.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='getCPtr' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.otc_session_callbacks']]"
		[Register ("getCPtr", "(Lcom/opentok/otc/otc_session_callbacks;)J", "")]
		protected static unsafe long GetCPtr (global::Com.Opentok.Otc.Otc_session_callbacks? p0)
		{
			// Static call: the object is the only argument, a null p0 is sent as a null Java
			// reference, and the long result is returned unchanged.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// InvokeInt64Method matches the J return code ending the signature; a different
				// Java return type needs a different invoke method as well.
				var __rm = _members.StaticMethods.InvokeInt64Method ("getCPtr.(Lcom/opentok/otc/otc_session_callbacks;)J", __args);
				return __rm;
			} finally {
				// Keeps p0 reachable until the static call returns, so its handle stays valid.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_session_callbacks']/method[@name='swigRelease' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.otc_session_callbacks']]"
		[Register ("swigRelease", "(Lcom/opentok/otc/otc_session_callbacks;)J", "")]
		protected static unsafe long SwigRelease (global::Com.Opentok.Otc.Otc_session_callbacks? p0)
		{
			// Same calling pattern as GetCPtr but targets the static Java method swigRelease; any
			// difference in effect comes from the Java side.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Static long-returning call keyed by name and signature, resolved once through
				// the shared cache.
				var __rm = _members.StaticMethods.InvokeInt64Method ("swigRelease.(Lcom/opentok/otc/otc_session_callbacks;)J", __args);
				return __rm;
			} finally {
				// Holds p0 alive across the call, including when the Java method throws.
				global::System.GC.KeepAlive (p0);
			}
		}

	}
}
