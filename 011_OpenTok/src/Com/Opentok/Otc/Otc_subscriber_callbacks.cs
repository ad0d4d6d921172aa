/*
 * Presents the Java class com/opentok/otc/otc_subscriber_callbacks to .NET for Android code as a
 * managed peer. Every property reads or writes its value by calling a Java getter or setter
 * through JNI, and no copy is kept on the managed side. Calls from managed code go through the
 * single static _members table, which resolves each Java method or field from a "name.signature"
 * string. Calls in the other direction, when Java invokes a getter, setter or delete that a
 * managed subclass overrides, enter through the static n_ methods; the runtime finds them through
 * the handler names in the Register attributes and wraps each one once in a cached delegate. The
 * only managed state is that static table and the delegate caches, so a peer must be bound to a
 * Java handle by one of its constructors before any member is used.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Opentok.Otc
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']"
	[global::Android.Runtime.Register ("com/opentok/otc/otc_subscriber_callbacks", DoNotGenerateAcw=true)]
	public class Otc_subscriber_callbacks : global::Java.Lang.Object {
		/// <summary>
		/// One member table shared by every instance. It holds the Java class reference for the
		/// given JNI class name and caches method and field IDs under their "name.signature" keys,
		/// so each ID is resolved once rather than on every call. The JNI class name must match the
		/// Java class exactly, or lookups through this table fail at runtime.
		/// </summary>
		static global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/opentok/otc/otc_subscriber_callbacks", typeof (global::Com.Opentok.Otc.Otc_subscriber_callbacks));

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='swigCMemOwn']"
		[Register ("swigCMemOwn")]
		protected bool SwigCMemOwn {
			get {
				// Reads the Java instance field directly rather than through a Java method. The
				// key is the field name, a dot, then the JNI type code Z for boolean. Because the
				// property is protected, only subclasses can reach it.
				return _members.InstanceFields.GetBooleanValue ("swigCMemOwn.Z", this);
			}
			set {
				// Writes the same Java field in place. The key must keep the same name and Z type
				// as the getter, or the field ID lookup fails.
				_members.InstanceFields.SetValue ("swigCMemOwn.Z", this, value);
			}
		}

		/// <summary>
		/// Raw handle of the Java class reference held by _members. That reference belongs to the
		/// table, so callers must not delete it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the shared table to the base Java.Lang.Object, so members called through the base
		/// type resolve against this Java class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType name this binding's own Java class and managed type.
		/// The runtime compares an instance's actual type against them to tell a plain instance
		/// from an instance of a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Must stay in step with ThresholdClass: both describe this class rather than a subclass,
		/// which is why neither uses GetType().
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Activation constructor that the runtime calls when it needs a managed wrapper for a Java
		/// object that already exists, as in the GetObject calls below. The transfer argument says
		/// whether this peer takes over the given reference or leaves it to the caller.
		/// </summary>
		protected Otc_subscriber_callbacks (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/constructor[@name='otc_subscriber_callbacks' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe Otc_subscriber_callbacks () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is already non-zero when the runtime has bound this peer to an existing Java
			// object before running the constructor. In that case the constructor returns without
			// making a second Java object.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniObjectReference o;
				// The Java constructor "()V" takes no arguments, so the buffer is empty. It is
				// still passed so that both creation calls receive the same buffer.
				var __args = stackalloc JniArgumentValue [0];
				// Creates the Java object for the runtime type returned by GetType(). When that
				// type is a managed subclass, the Java side is that subclass's callable wrapper,
				// so its overrides can be reached from Java.
				o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), __args);
				// Binds the new reference to this peer before construction finishes.
				// TransferLocalRef makes the peer own the reference: it keeps a lasting reference
				// and releases the local one. Binding first lets any call from the Java
				// constructor back into managed code find this instance.
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				// Completes construction, which for a managed subclass runs the Java "()V"
				// constructor on the object allocated above. The signature and buffer must match
				// those given to StartCreateInstance.
				_members.InstanceMethods.FinishCreateInstance ("()V", this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/constructor[@name='otc_subscriber_callbacks' and count(parameter)=2]"
		[Register (".ctor", "(JZ)V", "")]
		protected unsafe Otc_subscriber_callbacks (long p0, bool p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as the public constructor, because a peer that is already bound
			// must not create another Java object.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Two argument slots in the order of the signature "(JZ)V": J carries the long p0
				// and Z carries the bool p1. For example, a subclass calling base(5, true) sends 5
				// as a Java long and true as a Java boolean. Swapping these lines or the signature
				// would deliver the values to the wrong Java parameter.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				JniObjectReference o;
				// Same start, bind and finish order as the parameterless constructor, but keyed by
				// "(JZ)V", so the Java constructor that takes a long and a boolean is chosen.
				o = _members.InstanceMethods.StartCreateInstance ("(JZ)V", GetType (), __args);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(JZ)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Cache for the delegate that lets Java call the managed getter. It is null until
		/// GetGetOn_audio_dataHandler first runs and is then reused for every instance. Holding it
		/// in a static field also keeps the delegate from being collected while native code may
		/// still call it.
		/// </summary>
		static Delegate? cb_getOn_audio_data;
#pragma warning disable 0169
		/// <summary>
		/// Found by name: the string "GetGetOn_audio_dataHandler" in the getter's Register
		/// attribute must match this method exactly. The runtime looks it up by reflection when it
		/// registers a Java subclass that overrides the getter.
		/// </summary>
		static Delegate GetGetOn_audio_dataHandler ()
		{
			// JNINativeWrapper.CreateDelegate wraps n_GetOn_audio_data so that a managed exception
			// raised inside it is passed on to Java instead of unwinding through native frames.
			// The cast selects the delegate type whose parameters match that method.
			if (cb_getOn_audio_data == null)
				cb_getOn_audio_data = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_audio_data);
			return cb_getOn_audio_data;
		}

		/// <summary>
		/// Entry point when Java calls getOn_audio_data on an object whose managed type overrides
		/// On_audio_data. jnienv is the calling thread's JNI environment, and native__this is the
		/// Java object. The call runs on whatever thread Java used.
		/// </summary>
		static IntPtr n_GetOn_audio_data (IntPtr jnienv, IntPtr native__this)
		{
			// Finds or creates the managed peer for the Java object. DoNotTransfer is used because
			// native__this is a local reference owned by Java's call frame and must not be deleted
			// here.
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Calls the virtual property so that an override runs, then returns a new local
			// reference that Java receives as the method result. A null value becomes a zero
			// handle, which Java sees as null.
			return JNIEnv.ToLocalJniHandle (__this.On_audio_data);
		}
#pragma warning restore 0169

		/// <summary>
		/// Same role as cb_getOn_audio_data, but for the path where Java calls the setter.
		/// </summary>
		static Delegate? cb_setOn_audio_data_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void_;
#pragma warning disable 0169
		/// <summary>
		/// Its name must equal, character for character, the third string in the setter's Register
		/// attribute further down, because that string is the only link to this method.
		/// </summary>
		static Delegate GetSetOn_audio_data_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void_Handler ()
		{
			// Built once on the first request. The delegate type must match the three pointer
			// parameters and void result of the n_Set method it wraps.
			if (cb_setOn_audio_data_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void_ == null)
				cb_setOn_audio_data_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_audio_data_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void_);
			return cb_setOn_audio_data_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void_;
		}

		/// <summary>
		/// Entry point when Java calls setOn_audio_data on an object whose managed subclass
		/// overrides the setter. native_p0 is the single Java argument. This method is only
		/// registered for such subclasses; otherwise Java's own setter runs and this method is
		/// never entered.
		/// </summary>
		static void n_SetOn_audio_data_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the argument without taking over its reference, which still belongs to the
			// Java caller. When Java passes null, native_p0 is zero and p0 is null; the ! operator
			// only silences the nullable warning and performs no check.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigning through the virtual property runs any managed override. The base setter
			// then forwards p0 to Java, and a null p0 goes back as a zero handle.
			__this.On_audio_data = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_audio_data']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void On_audio_data {
			// The third argument names the handler above. That link lets Java reach a managed
			// override of this getter.
			[Register ("getOn_audio_data", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void;", "GetGetOn_audio_dataHandler")]
			get {
				// Key for _members: the Java method name, a dot, then the JNI signature. The
				// return type in the signature must match the Java declaration exactly, or the
				// method ID lookup fails.
				const string __id = "getOn_audio_data.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void;";
				// There are no arguments, so null is passed. For an instance of exactly this class
				// the call is virtual. For a managed subclass, this class's Java method is called
				// non-virtually, so an override that reads base.On_audio_data does not loop back
				// through Java into itself.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// GetObject takes ownership of the returned local reference and releases it after
				// binding or reusing a peer. Nothing is cached, so each read crosses JNI again and
				// reflects whatever the Java field holds at that moment.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Links the setter to its handler, so a managed override of the setter can be reached
			// from Java.
			[Register ("setOn_audio_data", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void;)V", "GetSetOn_audio_data_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void_Handler")]
			set {
				// Same key format as the getter's. Here the parameter type sits inside the
				// parentheses and the V marks a void result.
				const string __id = "setOn_audio_data.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_audio_data__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value is sent as IntPtr.Zero, which Java receives as null. Any other
					// value is converted to Java.Lang.Object to obtain its handle.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Uses the same virtual or non-virtual choice as the getter, with the one
					// argument in __args.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until the Java call has returned. Otherwise its
					// finalizer could release the Java reference whose raw handle is still sitting
					// in __args.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Cache for the getter delegate of On_audio_disabled, filled on first use in the same way
		/// as cb_getOn_audio_data.
		/// </summary>
		static Delegate? cb_getOn_audio_disabled;
#pragma warning disable 0169
		/// <summary>
		/// The name must stay equal to "GetGetOn_audio_disabledHandler" in the getter's Register
		/// attribute, or an overriding subclass cannot be registered.
		/// </summary>
		static Delegate GetGetOn_audio_disabledHandler ()
		{
			if (cb_getOn_audio_disabled == null)
				cb_getOn_audio_disabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_audio_disabled);
			return cb_getOn_audio_disabled;
		}

		static IntPtr n_GetOn_audio_disabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns a fresh local reference to the value of the possibly overridden property.
			// Java owns that reference once the call returns.
			return JNIEnv.ToLocalJniHandle (__this.On_audio_disabled);
		}
#pragma warning restore 0169

		static Delegate? cb_setOn_audio_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_audio_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler ()
		{
			if (cb_setOn_audio_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ == null)
				cb_setOn_audio_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_audio_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_);
			return cb_setOn_audio_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
		}

		/// <summary>
		/// Path from Java into an overriding managed setter for On_audio_disabled. It follows the
		/// same reference rules as the audio-data setter entry.
		/// </summary>
		static void n_SetOn_audio_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// p0 is null when Java passed null, and it is stored as null.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_audio_disabled = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_audio_disabled']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void On_audio_disabled {
			// On_audio_disabled shares its type with On_audio_enabled, On_disconnected,
			// On_reconnected, On_video_data_received, On_video_disable_warning and
			// On_video_disable_warning_lifted. The compiler therefore accepts a value read from
			// any of those here, and only the property name tells them apart.
			[Register ("getOn_audio_disabled", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;", "GetGetOn_audio_disabledHandler")]
			get {
				const string __id = "getOn_audio_disabled.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;";
				// Calls getOn_audio_disabled on the Java object and returns whatever that Java
				// getter yields at the time of the call.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			[Register ("setOn_audio_disabled", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V", "GetSetOn_audio_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler")]
			set {
				// The parameter type in this signature is the same shared wrapper type as in the
				// getter's return type. A setter whose signature did not match its getter would
				// resolve to a different Java method or fail.
				const string __id = "setOn_audio_disabled.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null becomes a zero handle here, as in every setter in this class.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Protects the wrapper from collection until setOn_audio_disabled has
					// returned.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_audio_enabled.
		/// </summary>
		static Delegate? cb_getOn_audio_enabled;
#pragma warning disable 0169
		static Delegate GetGetOn_audio_enabledHandler ()
		{
			// Checked and set without locking. When it is first used, the delegate created is
			// stored and returned on every later request.
			if (cb_getOn_audio_enabled == null)
				cb_getOn_audio_enabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_audio_enabled);
			return cb_getOn_audio_enabled;
		}

		static IntPtr n_GetOn_audio_enabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Reads On_audio_enabled through the virtual property, so a subclass override decides
			// what Java receives.
			return JNIEnv.ToLocalJniHandle (__this.On_audio_enabled);
		}
#pragma warning restore 0169

		static Delegate? cb_setOn_audio_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_audio_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler ()
		{
			if (cb_setOn_audio_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ == null)
				cb_setOn_audio_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_audio_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_);
			return cb_setOn_audio_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
		}

		/// <summary>
		/// Reached from Java only for a managed subclass that overrides the On_audio_enabled
		/// setter.
		/// </summary>
		static void n_SetOn_audio_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Binds the Java argument to a wrapper of the shared type without taking its
			// reference.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The virtual assignment lets the override run before any call back to Java.
			__this.On_audio_enabled = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_audio_enabled']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void On_audio_enabled {
			// Same shared wrapper type as On_audio_disabled, read through getOn_audio_enabled.
			[Register ("getOn_audio_enabled", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;", "GetGetOn_audio_enabledHandler")]
			get {
				const string __id = "getOn_audio_enabled.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;";
				// Calls the Java getOn_audio_enabled, non-virtually when the instance is a managed
				// subclass.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// The local reference returned by Java is handed to GetObject, which releases it,
				// so it must not be freed again here.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			[Register ("setOn_audio_enabled", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V", "GetSetOn_audio_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler")]
			set {
				const string __id = "setOn_audio_enabled.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value clears the Java field by sending a zero handle.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Same reachability guard as in the other setters.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_audio_level_updated.
		/// </summary>
		static Delegate? cb_getOn_audio_level_updated;
#pragma warning disable 0169
		static Delegate GetGetOn_audio_level_updatedHandler ()
		{
			// The delegate is built on the first request and reused after that; it must wrap
			// n_GetOn_audio_level_updated, whose signature matches the cast type.
			if (cb_getOn_audio_level_updated == null)
				cb_getOn_audio_level_updated = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_audio_level_updated);
			return cb_getOn_audio_level_updated;
		}

		/// <summary>
		/// Java enters here to read On_audio_level_updated from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_audio_level_updated (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A null property value is returned to Java as a zero handle, which Java treats as
			// null.
			return JNIEnv.ToLocalJniHandle (__this.On_audio_level_updated);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_audio_level_updated.
		/// </summary>
		static Delegate? cb_setOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void_;
#pragma warning disable 0169
		/// <summary>
		/// Returns the cached setter delegate, creating it on the first call.
		/// </summary>
		static Delegate GetSetOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void_Handler ()
		{
			if (cb_setOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void_ == null)
				cb_setOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void_);
			return cb_setOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void_;
		}

		/// <summary>
		/// Java enters here to write On_audio_level_updated on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// On_audio_level_updated is the only property here whose type has the _float_ part in
			// its name, so no other property's value can be assigned to it without a cast.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Hands p0 to the virtual setter, which forwards it to Java unless an override stops
			// it.
			__this.On_audio_level_updated = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_audio_level_updated']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void On_audio_level_updated {
			// Getter bound to getOn_audio_level_updated, with GetGetOn_audio_level_updatedHandler
			// as its handler for overrides.
			[Register ("getOn_audio_level_updated", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void;", "GetGetOn_audio_level_updatedHandler")]
			get {
				const string __id = "getOn_audio_level_updated.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void;";
				// Passes no arguments and returns a Java object reference, which is resolved into
				// the managed wrapper type on the next line.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter bound to setOn_audio_level_updated, with its own handler name for overrides.
			[Register ("setOn_audio_level_updated", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void;)V", "GetSetOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void_Handler")]
			set {
				const string __id = "setOn_audio_level_updated.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_float__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The value's handle is copied into the argument slot. The slot holds only the
					// raw handle, which is why the KeepAlive below is needed.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value from being finalized while its handle is in use.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_audio_stats.
		/// </summary>
		static Delegate? cb_getOn_audio_stats;
#pragma warning disable 0169
		static Delegate GetGetOn_audio_statsHandler ()
		{
			// Creates the delegate on the first call; after that the same instance is returned.
			if (cb_getOn_audio_stats == null)
				cb_getOn_audio_stats = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_audio_stats);
			return cb_getOn_audio_stats;
		}

		/// <summary>
		/// Java enters here to read On_audio_stats from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_audio_stats (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The value comes from the virtual property; Java receives a new local reference or
			// null.
			return JNIEnv.ToLocalJniHandle (__this.On_audio_stats);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_audio_stats.
		/// </summary>
		static Delegate? cb_setOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void_Handler ()
		{
			if (cb_setOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void_ == null)
				cb_setOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void_);
			return cb_setOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void_;
		}

		/// <summary>
		/// Java enters here to write On_audio_stats on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the Java argument in the audio-stats wrapper type; its reference stays with
			// Java.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The assignment goes through the virtual setter, so an override is honored.
			__this.On_audio_stats = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_audio_stats']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void On_audio_stats {
			// On_audio_stats has its own wrapper type, different from On_video_stats, so the two
			// cannot be swapped without a cast.
			[Register ("getOn_audio_stats", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void;", "GetGetOn_audio_statsHandler")]
			get {
				const string __id = "getOn_audio_stats.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void;";
				// Calls getOn_audio_stats on the Java object.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Converts the returned reference to the audio-stats wrapper type and releases the
				// local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_audio_stats with its matching handler name.
			[Register ("setOn_audio_stats", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void;)V", "GetSetOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void_Handler")]
			set {
				const string __id = "setOn_audio_stats.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_audio_stats__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null is sent as IntPtr.Zero, and any other value sends its current handle.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// The wrapper stays reachable until setOn_audio_stats has returned.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_caption_text.
		/// </summary>
		static Delegate? cb_getOn_caption_text;
#pragma warning disable 0169
		static Delegate GetGetOn_caption_textHandler ()
		{
			// Built once, then returned for every later registration request.
			if (cb_getOn_caption_text == null)
				cb_getOn_caption_text = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_caption_text);
			return cb_getOn_caption_text;
		}

		/// <summary>
		/// Java enters here to read On_caption_text from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_caption_text (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A managed override's result, or the base Java value, goes back to Java as a new
			// local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_caption_text);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_caption_text.
		/// </summary>
		static Delegate? cb_setOn_caption_text_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_caption_text_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void_Handler ()
		{
			// Creates the setter delegate on the first request; it must match
			// n_SetOn_caption_text_...'s signature.
			if (cb_setOn_caption_text_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void_ == null)
				cb_setOn_caption_text_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_caption_text_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void_);
			return cb_setOn_caption_text_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void_;
		}

		/// <summary>
		/// Java enters here to write On_caption_text on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_caption_text_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the Java argument without owning its reference; a Java null gives a null p0.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Stores through the virtual property so that an override runs first.
			__this.On_caption_text = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_caption_text']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void On_caption_text {
			// On_caption_text uses a wrapper type of its own, so its value cannot be confused with
			// another property's value without a cast.
			[Register ("getOn_caption_text", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void;", "GetGetOn_caption_textHandler")]
			get {
				const string __id = "getOn_caption_text.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void;";
				// Calls getOn_caption_text with no arguments.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Returns the wrapper for the Java result, or null when Java returned null.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_caption_text.
			[Register ("setOn_caption_text", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void;)V", "GetSetOn_caption_text_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void_Handler")]
			set {
				const string __id = "setOn_caption_text.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_int__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Converts a non-null value to Java.Lang.Object to read its handle, and sends
					// zero for null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Holds the wrapper alive across the JNI call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_connected.
		/// </summary>
		static Delegate? cb_getOn_connected;
#pragma warning disable 0169
		static Delegate GetGetOn_connectedHandler ()
		{
			// Built on the first call and reused after that.
			if (cb_getOn_connected == null)
				cb_getOn_connected = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_connected);
			return cb_getOn_connected;
		}

		/// <summary>
		/// Java enters here to read On_connected from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_connected (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Hands Java a new local reference to the current On_connected value.
			return JNIEnv.ToLocalJniHandle (__this.On_connected);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_connected.
		/// </summary>
		static Delegate? cb_setOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void_Handler ()
		{
			// Created on the first request from the runtime when a subclass overrides the setter.
			if (cb_setOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void_ == null)
				cb_setOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void_);
			return cb_setOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void_;
		}

		/// <summary>
		/// Java enters here to write On_connected on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the argument in the stream-related wrapper type used only by On_connected.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The virtual setter runs, and the base implementation forwards the value to Java.
			__this.On_connected = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_connected']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void On_connected {
			// On_connected is the only property whose type names struct_otc_stream, so it has no
			// type-compatible sibling.
			[Register ("getOn_connected", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void;", "GetGetOn_connectedHandler")]
			get {
				const string __id = "getOn_connected.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void;";
				// Calls getOn_connected, non-virtually for a managed subclass.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// GetObject takes over and releases the returned local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_connected.
			[Register ("setOn_connected", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void;)V", "GetSetOn_connected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void_Handler")]
			set {
				const string __id = "setOn_connected.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_stream__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value reaches Java as null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value alive until setOn_connected returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_disconnected.
		/// </summary>
		static Delegate? cb_getOn_disconnected;
#pragma warning disable 0169
		static Delegate GetGetOn_disconnectedHandler ()
		{
			// Built on the first request; it wraps n_GetOn_disconnected.
			if (cb_getOn_disconnected == null)
				cb_getOn_disconnected = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_disconnected);
			return cb_getOn_disconnected;
		}

		/// <summary>
		/// Java enters here to read On_disconnected from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_disconnected (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the property value to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_disconnected);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_disconnected.
		/// </summary>
		static Delegate? cb_setOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler ()
		{
			// The delegate for the setter path is built once and cached in the field above.
			if (cb_setOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ == null)
				cb_setOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_);
			return cb_setOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
		}

		/// <summary>
		/// Java enters here to write On_disconnected on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Uses the same shared wrapper type as On_audio_disabled; the argument's reference
			// stays with Java.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Routes through the virtual property so the override sees the new value.
			__this.On_disconnected = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_disconnected']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void On_disconnected {
			// Getter registered under getOn_disconnected, returning the shared wrapper type.
			[Register ("getOn_disconnected", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;", "GetGetOn_disconnectedHandler")]
			get {
				const string __id = "getOn_disconnected.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;";
				// Calls the Java getter with no arguments.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Each read asks Java again; nothing is remembered between reads.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_disconnected.
			[Register ("setOn_disconnected", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V", "GetSetOn_disconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler")]
			set {
				const string __id = "setOn_disconnected.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The raw handle of value, or zero for null, fills the single argument slot.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Protects value from finalization until the call ends.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_error.
		/// </summary>
		static Delegate? cb_getOn_error;
#pragma warning disable 0169
		static Delegate GetGetOn_errorHandler ()
		{
			// Built on the first request and reused after that.
			if (cb_getOn_error == null)
				cb_getOn_error = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_error);
			return cb_getOn_error;
		}

		/// <summary>
		/// Java enters here to read On_error from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_error (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns On_error to Java as a new local reference, or a zero handle for null.
			return JNIEnv.ToLocalJniHandle (__this.On_error);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_error.
		/// </summary>
		static Delegate? cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void_Handler ()
		{
			// Created on the first call; the cast must match the three-pointer setter entry below.
			if (cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void_ == null)
				cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void_);
			return cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void_;
		}

		/// <summary>
		/// Java enters here to write On_error on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the argument in On_error's own wrapper type without taking its reference.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The virtual assignment runs any override before the value reaches Java.
			__this.On_error = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_error']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void On_error {
			// On_error has a wrapper type used by no other property here, so assigning another
			// property's value to it would not compile.
			[Register ("getOn_error", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void;", "GetGetOn_errorHandler")]
			get {
				const string __id = "getOn_error.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void;";
				// Calls getOn_error with no arguments.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Resolves the returned reference into the On_error wrapper type and releases the
				// local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_error with its matching handler.
			[Register ("setOn_error", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void;)V", "GetSetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void_Handler")]
			set {
				const string __id = "setOn_error.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__char_enum_otc_subscriber_error_code__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null is sent as a zero handle; otherwise the value's handle is sent.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value alive until setOn_error has returned.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_reconnected.
		/// </summary>
		static Delegate? cb_getOn_reconnected;
#pragma warning disable 0169
		static Delegate GetGetOn_reconnectedHandler ()
		{
			// Built once; wraps n_GetOn_reconnected.
			if (cb_getOn_reconnected == null)
				cb_getOn_reconnected = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_reconnected);
			return cb_getOn_reconnected;
		}

		/// <summary>
		/// Java enters here to read On_reconnected from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_reconnected (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the current On_reconnected value to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_reconnected);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_reconnected.
		/// </summary>
		static Delegate? cb_setOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler ()
		{
			if (cb_setOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ == null)
				cb_setOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_);
			return cb_setOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
		}

		/// <summary>
		/// Java enters here to write On_reconnected on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Uses the shared wrapper type also used by On_disconnected and On_audio_enabled.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual setter.
			__this.On_reconnected = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_reconnected']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void On_reconnected {
			// Getter registered under getOn_reconnected.
			[Register ("getOn_reconnected", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;", "GetGetOn_reconnectedHandler")]
			get {
				const string __id = "getOn_reconnected.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;";
				// Calls getOn_reconnected on the Java object.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_reconnected.
			[Register ("setOn_reconnected", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V", "GetSetOn_reconnected_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler")]
			set {
				const string __id = "setOn_reconnected.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value clears the Java field by sending IntPtr.Zero.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Same reachability guard as in every other setter.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_render_frame.
		/// </summary>
		static Delegate? cb_getOn_render_frame;
#pragma warning disable 0169
		static Delegate GetGetOn_render_frameHandler ()
		{
			// Built on the first request and then reused.
			if (cb_getOn_render_frame == null)
				cb_getOn_render_frame = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_render_frame);
			return cb_getOn_render_frame;
		}

		/// <summary>
		/// Java enters here to read On_render_frame from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_render_frame (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the property value to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_render_frame);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_render_frame.
		/// </summary>
		static Delegate? cb_setOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void_Handler ()
		{
			if (cb_setOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void_ == null)
				cb_setOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void_);
			return cb_setOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void_;
		}

		/// <summary>
		/// Java enters here to write On_render_frame on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the argument in the video-frame wrapper type, leaving its reference with Java.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The virtual setter runs, and the base implementation calls setOn_render_frame.
			__this.On_render_frame = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_render_frame']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void On_render_frame {
			// On_render_frame has its own wrapper type, distinct from every other property's type.
			[Register ("getOn_render_frame", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void;", "GetGetOn_render_frameHandler")]
			get {
				const string __id = "getOn_render_frame.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void;";
				// Calls getOn_render_frame with no arguments.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Converts the result and releases the local reference that was returned.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_render_frame.
			[Register ("setOn_render_frame", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void;)V", "GetSetOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void_Handler")]
			set {
				const string __id = "setOn_render_frame.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_p_q_const__struct_otc_video_frame__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Sends the value's handle, or zero for null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps the wrapper reachable until the call completes.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_video_data_received.
		/// </summary>
		static Delegate? cb_getOn_video_data_received;
#pragma warning disable 0169
		static Delegate GetGetOn_video_data_receivedHandler ()
		{
			// Built on the first request; wraps n_GetOn_video_data_received.
			if (cb_getOn_video_data_received == null)
				cb_getOn_video_data_received = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_video_data_received);
			return cb_getOn_video_data_received;
		}

		/// <summary>
		/// Java enters here to read On_video_data_received from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_video_data_received (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the value to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_video_data_received);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_video_data_received.
		/// </summary>
		static Delegate? cb_setOn_video_data_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_video_data_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler ()
		{
			if (cb_setOn_video_data_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ == null)
				cb_setOn_video_data_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_video_data_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_);
			return cb_setOn_video_data_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
		}

		/// <summary>
		/// Java enters here to write On_video_data_received on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_video_data_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Uses the same shared wrapper type as On_disconnected and On_reconnected.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual setter so an override can intercept the value.
			__this.On_video_data_received = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_video_data_received']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void On_video_data_received {
			// Getter registered under getOn_video_data_received.
			[Register ("getOn_video_data_received", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;", "GetGetOn_video_data_receivedHandler")]
			get {
				const string __id = "getOn_video_data_received.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;";
				// Calls the Java getter for this property.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_video_data_received.
			[Register ("setOn_video_data_received", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V", "GetSetOn_video_data_received_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler")]
			set {
				const string __id = "setOn_video_data_received.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value reaches Java as null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value alive across the JNI call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_video_disable_warning.
		/// </summary>
		static Delegate? cb_getOn_video_disable_warning;
#pragma warning disable 0169
		static Delegate GetGetOn_video_disable_warningHandler ()
		{
			// Built once, on the first request.
			if (cb_getOn_video_disable_warning == null)
				cb_getOn_video_disable_warning = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_video_disable_warning);
			return cb_getOn_video_disable_warning;
		}

		/// <summary>
		/// Java enters here to read On_video_disable_warning from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_video_disable_warning (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the value to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_video_disable_warning);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_video_disable_warning.
		/// </summary>
		static Delegate? cb_setOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler ()
		{
			if (cb_setOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ == null)
				cb_setOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_);
			return cb_setOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
		}

		/// <summary>
		/// Java enters here to write On_video_disable_warning on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the argument in the shared wrapper type without owning its reference.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual setter.
			__this.On_video_disable_warning = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_video_disable_warning']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void On_video_disable_warning {
			// Getter registered under getOn_video_disable_warning. It has the same type as
			// On_video_disable_warning_lifted, so a mix-up between the two would compile without
			// error.
			[Register ("getOn_video_disable_warning", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;", "GetGetOn_video_disable_warningHandler")]
			get {
				const string __id = "getOn_video_disable_warning.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;";
				// Calls getOn_video_disable_warning on the Java object.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_video_disable_warning.
			[Register ("setOn_video_disable_warning", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V", "GetSetOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler")]
			set {
				const string __id = "setOn_video_disable_warning.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Sends the value's handle, or zero for null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until the call returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_video_disable_warning_lifted.
		/// </summary>
		static Delegate? cb_getOn_video_disable_warning_lifted;
#pragma warning disable 0169
		static Delegate GetGetOn_video_disable_warning_liftedHandler ()
		{
			// Built on the first request; wraps n_GetOn_video_disable_warning_lifted.
			if (cb_getOn_video_disable_warning_lifted == null)
				cb_getOn_video_disable_warning_lifted = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_video_disable_warning_lifted);
			return cb_getOn_video_disable_warning_lifted;
		}

		/// <summary>
		/// Java enters here to read On_video_disable_warning_lifted from an overriding managed
		/// subclass.
		/// </summary>
		static IntPtr n_GetOn_video_disable_warning_lifted (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the value to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_video_disable_warning_lifted);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_video_disable_warning_lifted.
		/// </summary>
		static Delegate? cb_setOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler ()
		{
			if (cb_setOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ == null)
				cb_setOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_);
			return cb_setOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_;
		}

		/// <summary>
		/// Java enters here to write On_video_disable_warning_lifted on an overriding managed
		/// subclass.
		/// </summary>
		static void n_SetOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Uses the same shared wrapper type as On_video_disable_warning.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual setter.
			__this.On_video_disable_warning_lifted = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_video_disable_warning_lifted']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void On_video_disable_warning_lifted {
			// Getter registered under getOn_video_disable_warning_lifted.
			[Register ("getOn_video_disable_warning_lifted", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;", "GetGetOn_video_disable_warning_liftedHandler")]
			get {
				const string __id = "getOn_video_disable_warning_lifted.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;";
				// Calls the Java getter for this property.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_video_disable_warning_lifted.
			[Register ("setOn_video_disable_warning_lifted", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V", "GetSetOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void_Handler")]
			set {
				const string __id = "setOn_video_disable_warning_lifted.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value clears the Java field.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value alive across the JNI call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_video_disabled.
		/// </summary>
		static Delegate? cb_getOn_video_disabled;
#pragma warning disable 0169
		static Delegate GetGetOn_video_disabledHandler ()
		{
			// Built on the first request and reused after that.
			if (cb_getOn_video_disabled == null)
				cb_getOn_video_disabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_video_disabled);
			return cb_getOn_video_disabled;
		}

		/// <summary>
		/// Java enters here to read On_video_disabled from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_video_disabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the value to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_video_disabled);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_video_disabled.
		/// </summary>
		static Delegate? cb_setOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_Handler ()
		{
			if (cb_setOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_ == null)
				cb_setOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_);
			return cb_setOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_;
		}

		/// <summary>
		/// Java enters here to write On_video_disabled on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the argument in the type shared only with On_video_enabled.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual setter.
			__this.On_video_disabled = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_video_disabled']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void On_video_disabled {
			// On_video_disabled and On_video_enabled have the same type, so a value read from one
			// property is accepted by the other.
			[Register ("getOn_video_disabled", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void;", "GetGetOn_video_disabledHandler")]
			get {
				const string __id = "getOn_video_disabled.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void;";
				// Calls getOn_video_disabled with no arguments.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_video_disabled.
			[Register ("setOn_video_disabled", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void;)V", "GetSetOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_Handler")]
			set {
				const string __id = "setOn_video_disabled.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Sends the value's handle, or zero for null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until the call returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_video_enabled.
		/// </summary>
		static Delegate? cb_getOn_video_enabled;
#pragma warning disable 0169
		static Delegate GetGetOn_video_enabledHandler ()
		{
			// Built once, on the first request.
			if (cb_getOn_video_enabled == null)
				cb_getOn_video_enabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_video_enabled);
			return cb_getOn_video_enabled;
		}

		/// <summary>
		/// Java enters here to read On_video_enabled from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_video_enabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the value to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_video_enabled);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_video_enabled.
		/// </summary>
		static Delegate? cb_setOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_Handler ()
		{
			if (cb_setOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_ == null)
				cb_setOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_);
			return cb_setOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_;
		}

		/// <summary>
		/// Java enters here to write On_video_enabled on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Uses the wrapper type shared with On_video_disabled.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual setter.
			__this.On_video_enabled = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_video_enabled']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void On_video_enabled {
			// Getter registered under getOn_video_enabled.
			[Register ("getOn_video_enabled", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void;", "GetGetOn_video_enabledHandler")]
			get {
				const string __id = "getOn_video_enabled.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void;";
				// Calls getOn_video_enabled on the Java object.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_video_enabled.
			[Register ("setOn_video_enabled", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void;)V", "GetSetOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void_Handler")]
			set {
				const string __id = "setOn_video_enabled.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_enum_otc_video_reason__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value reaches Java as null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value alive across the JNI call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for On_video_stats.
		/// </summary>
		static Delegate? cb_getOn_video_stats;
#pragma warning disable 0169
		static Delegate GetGetOn_video_statsHandler ()
		{
			// Built on the first request; wraps n_GetOn_video_stats.
			if (cb_getOn_video_stats == null)
				cb_getOn_video_stats = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetOn_video_stats);
			return cb_getOn_video_stats;
		}

		/// <summary>
		/// Java enters here to read On_video_stats from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetOn_video_stats (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the value to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_video_stats);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for On_video_stats.
		/// </summary>
		static Delegate? cb_setOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void_Handler ()
		{
			if (cb_setOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void_ == null)
				cb_setOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void_);
			return cb_setOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void_;
		}

		/// <summary>
		/// Java enters here to write On_video_stats on an overriding managed subclass.
		/// </summary>
		static void n_SetOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the argument in the video-stats wrapper type, which differs from
			// On_audio_stats's type.
			global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual setter.
			__this.On_video_stats = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='on_video_stats']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void On_video_stats {
			// Getter registered under getOn_video_stats.
			[Register ("getOn_video_stats", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void;", "GetGetOn_video_statsHandler")]
			get {
				const string __id = "getOn_video_stats.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void;";
				// Calls the Java getter with no arguments.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setOn_video_stats.
			[Register ("setOn_video_stats", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void;)V", "GetSetOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void_Handler")]
			set {
				const string __id = "setOn_video_stats.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_subscriber_p_void_struct_otc_subscriber_video_stats__void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Sends the value's handle, or zero for null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until setOn_video_stats returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for Reserved.
		/// </summary>
		static Delegate? cb_getReserved;
#pragma warning disable 0169
		static Delegate GetGetReservedHandler ()
		{
			// Built on the first request and then reused.
			if (cb_getReserved == null)
				cb_getReserved = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetReserved);
			return cb_getReserved;
		}

		/// <summary>
		/// Java enters here to read Reserved from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetReserved (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns Reserved to Java as a new local reference, or a zero handle for null.
			return JNIEnv.ToLocalJniHandle (__this.Reserved);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for Reserved. Its name is shorter than the others because the Java
		/// parameter type is the plain SWIGTYPE_p_void.
		/// </summary>
		static Delegate? cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_;
#pragma warning disable 0169
		static Delegate GetSetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_Handler ()
		{
			if (cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_ == null)
				cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_);
			return cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_;
		}

		/// <summary>
		/// Java enters here to write Reserved on an overriding managed subclass.
		/// </summary>
		static void n_SetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the argument as SWIGTYPE_p_void without taking its reference.
			global::Com.Opentok.Otc.SWIGTYPE_p_void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual setter.
			__this.Reserved = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='reserved']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_void Reserved {
			// Reserved and User_data both have the type SWIGTYPE_p_void, so either property
			// accepts the other's value and only the name tells them apart.
			[Register ("getReserved", "()Lcom/opentok/otc/SWIGTYPE_p_void;", "GetGetReservedHandler")]
			get {
				const string __id = "getReserved.()Lcom/opentok/otc/SWIGTYPE_p_void;";
				// Calls getReserved on the Java object.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Converts the result to SWIGTYPE_p_void and releases the local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setReserved.
			[Register ("setReserved", "(Lcom/opentok/otc/SWIGTYPE_p_void;)V", "GetSetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_Handler")]
			set {
				const string __id = "setReserved.(Lcom/opentok/otc/SWIGTYPE_p_void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value is sent as IntPtr.Zero.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value alive across the JNI call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Getter-delegate cache for User_data.
		/// </summary>
		static Delegate? cb_getUser_data;
#pragma warning disable 0169
		static Delegate GetGetUser_dataHandler ()
		{
			// Built once, on the first request.
			if (cb_getUser_data == null)
				cb_getUser_data = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetUser_data);
			return cb_getUser_data;
		}

		/// <summary>
		/// Java enters here to read User_data from an overriding managed subclass.
		/// </summary>
		static IntPtr n_GetUser_data (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns User_data to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.User_data);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter-delegate cache for User_data.
		/// </summary>
		static Delegate? cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_;
#pragma warning disable 0169
		static Delegate GetSetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_Handler ()
		{
			if (cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_ == null)
				cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_);
			return cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_;
		}

		/// <summary>
		/// Java enters here to write User_data on an overriding managed subclass.
		/// </summary>
		static void n_SetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the argument as SWIGTYPE_p_void; the reference stays with Java.
			global::Com.Opentok.Otc.SWIGTYPE_p_void p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual setter.
			__this.User_data = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/field[@name='user_data']"
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_void User_data {
			// Getter registered under getUser_data, which has the same Java signature shape as
			// getReserved.
			[Register ("getUser_data", "()Lcom/opentok/otc/SWIGTYPE_p_void;", "GetGetUser_dataHandler")]
			get {
				const string __id = "getUser_data.()Lcom/opentok/otc/SWIGTYPE_p_void;";
				// Calls getUser_data with no arguments.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Setter registered under setUser_data.
			[Register ("setUser_data", "(Lcom/opentok/otc/SWIGTYPE_p_void;)V", "GetSetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_Handler")]
			set {
				const string __id = "setUser_data.(Lcom/opentok/otc/SWIGTYPE_p_void;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Sends the value's handle, or zero for null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps value reachable until setUser_data returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Cache for the delegate through which Java reaches an overriding managed Delete.
		/// </summary>
		static Delegate? cb_delete;
#pragma warning disable 0169
		/// <summary>
		/// Found by the name "GetDeleteHandler" given in Delete's Register attribute.
		/// </summary>
		static Delegate GetDeleteHandler ()
		{
			// Uses a different delegate type from the getter and setter handlers, because n_Delete
			// takes only the environment and the this pointer and returns nothing.
			if (cb_delete == null)
				cb_delete = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Delete);
			return cb_delete;
		}

		/// <summary>
		/// Java enters here when it calls delete on an instance of a managed subclass that
		/// overrides Delete.
		/// </summary>
		static void n_Delete (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Opentok.Otc.Otc_subscriber_callbacks __this = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.Otc_subscriber_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Dispatches to the virtual Delete; the managed override decides whether to call
			// base.Delete, which forwards to Java.
			__this.Delete ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/method[@name='delete' and count(parameter)=0]"
		[Register ("delete", "()V", "GetDeleteHandler")]
		public virtual unsafe void Delete ()
		{
			// Key for the Java instance method delete, which takes no arguments and returns void.
			const string __id = "delete.()V";

			try {
				// The argument pointer is null because "()V" takes no arguments, and for a managed
				// subclass the Java delete of this class is called non-virtually. What delete does
				// is decided on the Java side; this call does not dispose the managed peer.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/method[@name='getCPtr' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[Register ("getCPtr", "(Lcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		protected static unsafe long GetCPtr (global::Com.Opentok.Otc.Otc_subscriber_callbacks? p0)
		{
			// Static Java method that takes an otc_subscriber_callbacks and returns a Java long,
			// which is what the trailing J in the signature means.
			const string __id = "getCPtr.(Lcom/opentok/otc/otc_subscriber_callbacks;)J";

			try {
				var __args = stackalloc JniArgumentValue [1];
				// A null p0 is sent as a zero handle, so Java receives null.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// A static call with no instance. Its Register attribute names no handler, so no
				// managed override can intercept it.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				// The Java long maps to a C# long and is returned unchanged.
				return __rm;
			} finally {
				// Keeps p0 alive until the static call returns, so its Java reference stays valid
				// while the raw handle is in __args.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_subscriber_callbacks']/method[@name='swigRelease' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.otc_subscriber_callbacks']]"
		[Register ("swigRelease", "(Lcom/opentok/otc/otc_subscriber_callbacks;)J", "")]
		protected static unsafe long SwigRelease (global::Com.Opentok.Otc.Otc_subscriber_callbacks? p0)
		{
			// Same signature shape as getCPtr, but it calls the static Java method swigRelease;
			// only the method name differs.
			const string __id = "swigRelease.(Lcom/opentok/otc/otc_subscriber_callbacks;)J";

			try {
				var __args = stackalloc JniArgumentValue [1];
				// As in GetCPtr, a null p0 becomes a zero handle and reaches Java as null.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Called through StaticMethods, so the result comes straight from the Java class
				// whatever p0's managed type is.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __args);
				return __rm;
			} finally {
				// Keeps p0 reachable until swigRelease has returned.
				global::System.GC.KeepAlive (p0);
			}
		}

	}
}
