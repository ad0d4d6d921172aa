/*
 * Wraps the Java class com/opentok/otc/otc_publisher_callbacks as a managed Java.Lang.Object peer,
 * and fourteen of its properties each map onto a Java getter and setter pair. Calls run in two
 * directions. Managed property accessors call into Java through the static _members table. Each
 * static n_ method is handed to the runtime by a cached-delegate connector named in a Register
 * attribute, and it lets calls from Java reach a managed override. Every JNI lookup is keyed by a
 * "name.signature" string that must match the Java member exactly, and construction either adopts
 * an existing Java handle or creates a new Java object in two steps.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Opentok.Otc
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']"
	[global::Android.Runtime.Register("com/opentok/otc/otc_publisher_callbacks", DoNotGenerateAcw=true)]
	public class Otc_publisher_callbacks : global::Java.Lang.Object {

		/// <summary>
		/// Cached delegate for the Java-to-managed getter path. It is static, so one delegate
		/// serves every instance, and it stays null until the runtime first asks for the connector
		/// below.
		/// </summary>
		static Delegate? cb_getOn_audio_level_updated;
#pragma warning disable 0169
		/// <summary>
		/// The connector's name appears as a string in the getter's Register attribute, and the
		/// runtime looks it up by that name when it registers the native method. Renaming it
		/// without changing the attribute breaks the Java-to-managed path. The Func shape matches a
		/// JNI call that takes the environment pointer and the receiver and returns an object
		/// reference.
		/// </summary>
		static Delegate GetGetOn_audio_level_updatedHandler ()
		{
			// The delegate is created lazily. A race between threads can at most build two
			// delegates around the same static method, and either one works.
			if (cb_getOn_audio_level_updated is null)
				cb_getOn_audio_level_updated = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_audio_level_updated);
			return cb_getOn_audio_level_updated;
		}

		/// <summary>
		/// Runs when Java invokes getOn_audio_level_updated on an object whose calls are routed to
		/// managed code. It returns a raw JNI reference rather than a managed object because the
		/// caller is Java.
		/// </summary>
		static IntPtr n_GetOn_audio_level_updated (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the receiver reference belongs to the calling JNI
			// frame; adopting it here would release a reference the caller still owns. The
			// null-forgiving operator only silences the compiler and checks nothing.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Reading the virtual property runs a managed override if one exists. ToLocalJniHandle
			// hands Java a new local reference, so the result stays valid after the managed
			// wrapper is collected.
			return JNIEnv.ToLocalJniHandle (__this.On_audio_level_updated);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the setter path; its suffix repeats the connector name given in the
		/// setter's Register attribute.
		/// </summary>
		static Delegate? cb_setOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void_;
#pragma warning disable 0169
		/// <summary>
		/// An Action of three pointers (environment, receiver and the single argument) with no
		/// result, matching the void signature of setOn_audio_level_updated.
		/// </summary>
		static Delegate GetSetOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void_Handler ()
		{
			if (cb_setOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void_ is null)
				cb_setOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void_);
			return cb_setOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void_;
		}

		/// <summary>
		/// Java-to-managed setter entry. It turns both JNI references into managed peers and
		/// assigns through the property, so an override sees the new value.
		/// </summary>
		static void n_SetOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The argument is wrapped without taking ownership, for the same reason as the
			// receiver: the reference belongs to the calling JNI frame.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assignment dispatches to the virtual setter, which in this base class forwards the
			// value back to the Java setter.
			__this.On_audio_level_updated = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// The property is virtual so a subclass can override it. The Register attributes on each
		/// accessor tie the Java method name and signature to the connector that routes Java calls
		/// into that override.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void On_audio_level_updated {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_audio_level_updated' and count(parameter)=0]"
			[Register ("getOn_audio_level_updated", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void;", "GetGetOn_audio_level_updatedHandler")]
			get {
				// The text before the dot names the Java method and the text after it is its JNI
				// signature: () for no parameters, then L...; for an object result. A mismatch
				// with the Java class shows up only at runtime, when the method ID is looked up.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_audio_level_updated.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void;", this, null);
				// TransferLocalRef lets the returned wrapper adopt, and later release, the local
				// reference produced by the call, so repeated reads do not pile up local
				// references.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_audio_level_updated' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void']]"
			[Register ("setOn_audio_level_updated", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void;)V", "GetSetOn_audio_level_updated_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void_Handler")]
			set {
				try {
					// stackalloc puts the one-slot argument array on the stack, which is why the
					// accessor is unsafe; the pointer is valid only until this setter returns.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value is sent as IntPtr.Zero, which Java receives as null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					// InvokeVirtualVoidMethod chooses between a virtual and a non-virtual JNI call
					// based on this object's runtime type. A managed override that calls the base
					// setter therefore reaches the Java implementation instead of re-entering
					// itself through the connector.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_audio_level_updated.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_float__void;)V", this, __args);
				} finally {
					// Keeps the wrapper reachable until the Java call has finished. Without it the
					// collector could finalize the wrapper and release its handle while Java is
					// still using the argument.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getOn_audio_stats connector, filled on first request and shared
		/// by every instance.
		/// </summary>
		static Delegate? cb_getOn_audio_stats;
#pragma warning disable 0169
		/// <summary>
		/// The runtime looks this connector up by the name written in the getter's Register
		/// attribute, so the method name and that string must change together.
		/// </summary>
		static Delegate GetGetOn_audio_statsHandler ()
		{
			if (cb_getOn_audio_stats is null)
				cb_getOn_audio_stats = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_audio_stats);
			return cb_getOn_audio_stats;
		}

		static IntPtr n_GetOn_audio_stats (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Reads through the virtual property, then gives Java its own local reference to the
			// result.
			return JNIEnv.ToLocalJniHandle (__this.On_audio_stats);
		}
#pragma warning restore 0169

		static Delegate? cb_setOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void_;
#pragma warning disable 0169
		/// <summary>
		/// Returns the setter delegate, creating it once; its Action shape is environment, receiver
		/// and argument with no result.
		/// </summary>
		static Delegate GetSetOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void_Handler ()
		{
			if (cb_setOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void_ is null)
				cb_setOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void_);
			return cb_setOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void_;
		}

		static void n_SetOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the incoming argument without taking its reference, which stays owned by the
			// Java caller's frame.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_audio_stats = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Every read asks Java for the current value and no copy is held on the managed side, so a
		/// value set from Java is seen on the next read.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void On_audio_stats {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_audio_stats' and count(parameter)=0]"
			[Register ("getOn_audio_stats", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void;", "GetGetOn_audio_statsHandler")]
			get {
				// The method name and signature joined by a dot form the lookup key; the signature
				// must match the Java method exactly or the lookup fails at runtime.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_audio_stats.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void;", this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_audio_stats' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void']]"
			[Register ("setOn_audio_stats", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void;)V", "GetSetOn_audio_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Passes the wrapper's existing handle, or IntPtr.Zero for null; no new JNI
					// reference is created for the argument.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_audio_stats.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_audio_stats_size_t__void;)V", this, __args);
				} finally {
					// Keeps value reachable until the Java call returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getOn_error connector.
		/// </summary>
		static Delegate? cb_getOn_error;
#pragma warning disable 0169
		/// <summary>
		/// Builds the getter delegate once; later requests return the cached instance.
		/// </summary>
		static Delegate GetGetOn_errorHandler ()
		{
			if (cb_getOn_error is null)
				cb_getOn_error = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_error);
			return cb_getOn_error;
		}

		static IntPtr n_GetOn_error (IntPtr jnienv, IntPtr native__this)
		{
			// The receiver lookup only borrows the JNI reference, so the calling frame keeps
			// ownership.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The On_error value goes back to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_error);
		}
#pragma warning restore 0169

		static Delegate? cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void_;
#pragma warning disable 0169
		/// <summary>
		/// Setter connector named in the Register attribute of the On_error setter.
		/// </summary>
		static Delegate GetSetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void_Handler ()
		{
			if (cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void_ is null)
				cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void_);
			return cb_setOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void_;
		}

		static void n_SetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// This lookup uses the GetObject overload without the environment pointer, unlike the
			// receiver lookup above, but with the same borrowed ownership.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual setter so a managed override receives the value.
			__this.On_error = p0;
		}
#pragma warning restore 0169

		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void On_error {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_error' and count(parameter)=0]"
			[Register ("getOn_error", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void;", "GetGetOn_errorHandler")]
			get {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_error.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void;", this, null);
				// If Java returns null, the result is null at runtime; the ! operator suppresses
				// only the compiler's nullability warning.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_error' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void']]"
			[Register ("setOn_error", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void;)V", "GetSetOn_error_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Stores the argument handle in the single stack slot, or IntPtr.Zero to pass
					// Java null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_error.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__char_enum_otc_publisher_error_code__void;)V", this, __args);
				} finally {
					// Holds the wrapper alive for the duration of the JNI call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getOn_publisher_mute_forced connector.
		/// </summary>
		static Delegate? cb_getOn_publisher_mute_forced;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the getter. The Func returns a raw JNI reference because the caller is
		/// Java.
		/// </summary>
		static Delegate GetGetOn_publisher_mute_forcedHandler ()
		{
			if (cb_getOn_publisher_mute_forced is null)
				cb_getOn_publisher_mute_forced = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_publisher_mute_forced);
			return cb_getOn_publisher_mute_forced;
		}

		static IntPtr n_GetOn_publisher_mute_forced (IntPtr jnienv, IntPtr native__this)
		{
			// Borrowed lookup of the managed peer behind the Java receiver.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.On_publisher_mute_forced);
		}
#pragma warning restore 0169

		/// <summary>
		/// On_publisher_mute_forced, On_video_disable_warning and On_video_disable_warning_lifted
		/// use one value type, so their setter connectors have the same shape, but each keeps its
		/// own cache field.
		/// </summary>
		static Delegate? cb_setOn_publisher_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_publisher_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_Handler ()
		{
			if (cb_setOn_publisher_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_ is null)
				cb_setOn_publisher_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_publisher_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_);
			return cb_setOn_publisher_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_;
		}

		static void n_SetOn_publisher_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Borrowed lookup of the argument; the Java caller still owns its reference.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.On_publisher_mute_forced = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Two other properties share this value type, so assigning a value to the wrong one of the
		/// three compiles without complaint.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void On_publisher_mute_forced {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_publisher_mute_forced' and count(parameter)=0]"
			[Register ("getOn_publisher_mute_forced", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;", "GetGetOn_publisher_mute_forcedHandler")]
			get {
				// A virtual JNI object call with no arguments, hence null for the argument
				// pointer.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_publisher_mute_forced.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;", this, null);
				// Adopts the returned local reference so it is released with the wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_publisher_mute_forced' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void']]"
			[Register ("setOn_publisher_mute_forced", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;)V", "GetSetOn_publisher_mute_forced_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value reaches Java as null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_publisher_mute_forced.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;)V", this, __args);
				} finally {
					// KeepAlive sits in finally, so value stays alive for the whole JNI call,
					// including when the call throws.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getOn_render_frame connector.
		/// </summary>
		static Delegate? cb_getOn_render_frame;
#pragma warning disable 0169
		/// <summary>
		/// Creates the getter delegate once: the environment pointer and receiver go in, an object
		/// reference comes out.
		/// </summary>
		static Delegate GetGetOn_render_frameHandler ()
		{
			if (cb_getOn_render_frame is null)
				cb_getOn_render_frame = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_render_frame);
			return cb_getOn_render_frame;
		}

		static IntPtr n_GetOn_render_frame (IntPtr jnienv, IntPtr native__this)
		{
			// Resolves the managed peer without adopting the JNI reference.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns a fresh local reference that the Java caller owns.
			return JNIEnv.ToLocalJniHandle (__this.On_render_frame);
		}
#pragma warning restore 0169

		static Delegate? cb_setOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void_;
#pragma warning disable 0169
		/// <summary>
		/// Setter connector named in the Register attribute of the On_render_frame setter.
		/// </summary>
		static Delegate GetSetOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void_Handler ()
		{
			if (cb_setOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void_ is null)
				cb_setOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void_);
			return cb_setOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void_;
		}

		static void n_SetOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The argument is wrapped as a borrowed reference.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Runs the virtual setter, reaching any managed override.
			__this.On_render_frame = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// No other property in this class uses this value type.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void On_render_frame {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_render_frame' and count(parameter)=0]"
			[Register ("getOn_render_frame", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void;", "GetGetOn_render_frameHandler")]
			get {
				// Each read is a JNI call into Java.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_render_frame.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void;", this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_render_frame' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void']]"
			[Register ("setOn_render_frame", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void;)V", "GetSetOn_render_frame_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					// Calls the Java setter with one argument; dispatch is virtual or non-virtual
					// depending on the runtime type, as in the other setters.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_render_frame.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_video_frame__void;)V", this, __args);
				} finally {
					// Keeps value alive until after the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getOn_stream_created connector.
		/// </summary>
		static Delegate? cb_getOn_stream_created;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the getter, created on first use and then reused.
		/// </summary>
		static Delegate GetGetOn_stream_createdHandler ()
		{
			if (cb_getOn_stream_created is null)
				cb_getOn_stream_created = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_stream_created);
			return cb_getOn_stream_created;
		}

		static IntPtr n_GetOn_stream_created (IntPtr jnienv, IntPtr native__this)
		{
			// Borrowed lookup of the receiver's managed peer.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns On_stream_created to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_stream_created);
		}
#pragma warning restore 0169

		/// <summary>
		/// On_stream_created and On_stream_destroyed share a value type, so their setter connectors
		/// have the same shape.
		/// </summary>
		static Delegate? cb_setOn_stream_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_stream_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_Handler ()
		{
			if (cb_setOn_stream_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_ is null)
				cb_setOn_stream_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_stream_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_);
			return cb_setOn_stream_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_;
		}

		static void n_SetOn_stream_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Borrowed wrap of the argument reference.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual property.
			__this.On_stream_created = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Shares its value type with On_stream_destroyed, so a value meant for one can be assigned
		/// to the other without a compile error.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void On_stream_created {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_stream_created' and count(parameter)=0]"
			[Register ("getOn_stream_created", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void;", "GetGetOn_stream_createdHandler")]
			get {
				// Object-returning JNI call keyed by method name and signature.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_stream_created.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void;", this, null);
				// The wrapper takes over the local reference returned by the call.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_stream_created' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void']]"
			[Register ("setOn_stream_created", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void;)V", "GetSetOn_stream_created_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// IntPtr.Zero is sent when value is null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_stream_created.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void;)V", this, __args);
				} finally {
					// KeepAlive prevents value from being collected while Java uses its handle.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getOn_stream_destroyed connector.
		/// </summary>
		static Delegate? cb_getOn_stream_destroyed;
#pragma warning disable 0169
		/// <summary>
		/// Connector referenced by name from the getter's Register attribute.
		/// </summary>
		static Delegate GetGetOn_stream_destroyedHandler ()
		{
			if (cb_getOn_stream_destroyed is null)
				cb_getOn_stream_destroyed = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_stream_destroyed);
			return cb_getOn_stream_destroyed;
		}

		static IntPtr n_GetOn_stream_destroyed (IntPtr jnienv, IntPtr native__this)
		{
			// Borrowed receiver lookup; the JNI frame keeps the reference.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Hands Java a new local reference to the current value.
			return JNIEnv.ToLocalJniHandle (__this.On_stream_destroyed);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter delegate cache; same delegate shape as the On_stream_created setter, but a
		/// separate field and connector.
		/// </summary>
		static Delegate? cb_setOn_stream_destroyed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_stream_destroyed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_Handler ()
		{
			if (cb_setOn_stream_destroyed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_ is null)
				cb_setOn_stream_destroyed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_stream_destroyed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_);
			return cb_setOn_stream_destroyed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_;
		}

		static void n_SetOn_stream_destroyed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The argument is wrapped without adopting its reference.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The virtual setter runs, so an override sees the value.
			__this.On_stream_destroyed = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Same value type as On_stream_created.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void On_stream_destroyed {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_stream_destroyed' and count(parameter)=0]"
			[Register ("getOn_stream_destroyed", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void;", "GetGetOn_stream_destroyedHandler")]
			get {
				// Calls getOn_stream_destroyed through the shared _members lookup.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_stream_destroyed.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void;", this, null);
				// Wraps and adopts the returned local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_stream_destroyed' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void']]"
			[Register ("setOn_stream_destroyed", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void;)V", "GetSetOn_stream_destroyed_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Calls Java setOn_stream_destroyed with the single argument.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_stream_destroyed.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_stream__void;)V", this, __args);
				} finally {
					// Keeps value reachable through the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getOn_video_disable_warning connector.
		/// </summary>
		static Delegate? cb_getOn_video_disable_warning;
#pragma warning disable 0169
		/// <summary>
		/// Builds the getter delegate on first request.
		/// </summary>
		static Delegate GetGetOn_video_disable_warningHandler ()
		{
			if (cb_getOn_video_disable_warning is null)
				cb_getOn_video_disable_warning = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_video_disable_warning);
			return cb_getOn_video_disable_warning;
		}

		static IntPtr n_GetOn_video_disable_warning (IntPtr jnienv, IntPtr native__this)
		{
			// Borrowed lookup of the managed peer.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns a new local reference for Java to own.
			return JNIEnv.ToLocalJniHandle (__this.On_video_disable_warning);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter delegate cache, one of the three sharing this value type.
		/// </summary>
		static Delegate? cb_setOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_Handler ()
		{
			if (cb_setOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_ is null)
				cb_setOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_);
			return cb_setOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_;
		}

		static void n_SetOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The argument reference is borrowed, not adopted.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Routes the value through the virtual setter.
			__this.On_video_disable_warning = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Shares its value type with On_publisher_mute_forced and On_video_disable_warning_lifted.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void On_video_disable_warning {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_video_disable_warning' and count(parameter)=0]"
			[Register ("getOn_video_disable_warning", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;", "GetGetOn_video_disable_warningHandler")]
			get {
				// No-argument virtual object call into Java.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_video_disable_warning.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;", this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_video_disable_warning' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void']]"
			[Register ("setOn_video_disable_warning", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;)V", "GetSetOn_video_disable_warning_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Sends the handle, or Java null when value is null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_video_disable_warning.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;)V", this, __args);
				} finally {
					// Holds value alive until the JNI call completes.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getOn_video_disable_warning_lifted connector.
		/// </summary>
		static Delegate? cb_getOn_video_disable_warning_lifted;
#pragma warning disable 0169
		/// <summary>
		/// Connector whose name the getter's Register attribute repeats as a string.
		/// </summary>
		static Delegate GetGetOn_video_disable_warning_liftedHandler ()
		{
			if (cb_getOn_video_disable_warning_lifted is null)
				cb_getOn_video_disable_warning_lifted = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_video_disable_warning_lifted);
			return cb_getOn_video_disable_warning_lifted;
		}

		static IntPtr n_GetOn_video_disable_warning_lifted (IntPtr jnienv, IntPtr native__this)
		{
			// Borrowed receiver lookup.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the value to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_video_disable_warning_lifted);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter delegate cache, separate from the On_video_disable_warning one even though the
		/// types match.
		/// </summary>
		static Delegate? cb_setOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_Handler ()
		{
			if (cb_setOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_ is null)
				cb_setOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_);
			return cb_setOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_;
		}

		static void n_SetOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Borrowed wrap of the argument.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual property.
			__this.On_video_disable_warning_lifted = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Same value type as On_video_disable_warning and On_publisher_mute_forced.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void On_video_disable_warning_lifted {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_video_disable_warning_lifted' and count(parameter)=0]"
			[Register ("getOn_video_disable_warning_lifted", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;", "GetGetOn_video_disable_warning_liftedHandler")]
			get {
				// Reads the current value from Java on every access.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_video_disable_warning_lifted.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;", this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_video_disable_warning_lifted' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void']]"
			[Register ("setOn_video_disable_warning_lifted", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;)V", "GetSetOn_video_disable_warning_lifted_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value is sent as IntPtr.Zero.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_video_disable_warning_lifted.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void__void;)V", this, __args);
				} finally {
					// Keeps value alive through the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getOn_video_disabled connector.
		/// </summary>
		static Delegate? cb_getOn_video_disabled;
#pragma warning disable 0169
		/// <summary>
		/// Creates and caches the getter delegate.
		/// </summary>
		static Delegate GetGetOn_video_disabledHandler ()
		{
			if (cb_getOn_video_disabled is null)
				cb_getOn_video_disabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_video_disabled);
			return cb_getOn_video_disabled;
		}

		static IntPtr n_GetOn_video_disabled (IntPtr jnienv, IntPtr native__this)
		{
			// Borrowed lookup of the receiver's peer.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Hands Java a local reference it owns.
			return JNIEnv.ToLocalJniHandle (__this.On_video_disabled);
		}
#pragma warning restore 0169

		/// <summary>
		/// On_video_disabled and On_video_enabled share a value type, so their setter connectors
		/// have the same shape.
		/// </summary>
		static Delegate? cb_setOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_Handler ()
		{
			if (cb_setOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_ is null)
				cb_setOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_);
			return cb_setOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_;
		}

		static void n_SetOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The argument is wrapped as a borrowed reference.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The virtual setter runs with the new value.
			__this.On_video_disabled = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Shares its value type with On_video_enabled, so a value meant for one can be assigned to
		/// the other without a compile error.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void On_video_disabled {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_video_disabled' and count(parameter)=0]"
			[Register ("getOn_video_disabled", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void;", "GetGetOn_video_disabledHandler")]
			get {
				// Calls getOn_video_disabled; a wrong signature string fails at runtime.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_video_disabled.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void;", this, null);
				// Adopts the local reference returned by Java.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_video_disabled' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void']]"
			[Register ("setOn_video_disabled", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void;)V", "GetSetOn_video_disabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Stores the handle, or IntPtr.Zero for null, in the one stack slot.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_video_disabled.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void;)V", this, __args);
				} finally {
					// Keeps value reachable until the setter call returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getOn_video_enabled connector.
		/// </summary>
		static Delegate? cb_getOn_video_enabled;
#pragma warning disable 0169
		/// <summary>
		/// Connector for the getter, built once.
		/// </summary>
		static Delegate GetGetOn_video_enabledHandler ()
		{
			if (cb_getOn_video_enabled is null)
				cb_getOn_video_enabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_video_enabled);
			return cb_getOn_video_enabled;
		}

		static IntPtr n_GetOn_video_enabled (IntPtr jnienv, IntPtr native__this)
		{
			// Borrowed receiver lookup.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns a new local reference to Java.
			return JNIEnv.ToLocalJniHandle (__this.On_video_enabled);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter delegate cache paired with the On_video_disabled one by type.
		/// </summary>
		static Delegate? cb_setOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_Handler ()
		{
			if (cb_setOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_ is null)
				cb_setOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_);
			return cb_setOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_;
		}

		static void n_SetOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Borrowed wrap of the argument reference.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual setter.
			__this.On_video_enabled = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Same value type as On_video_disabled.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void On_video_enabled {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_video_enabled' and count(parameter)=0]"
			[Register ("getOn_video_enabled", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void;", "GetGetOn_video_enabledHandler")]
			get {
				// A fresh JNI call on every read; nothing is cached in managed code.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_video_enabled.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void;", this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_video_enabled' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void']]"
			[Register ("setOn_video_enabled", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void;)V", "GetSetOn_video_enabled_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Java null is passed when value is null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_video_enabled.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_enum_otc_video_reason__void;)V", this, __args);
				} finally {
					// Keeps value alive during the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getOn_video_stats connector.
		/// </summary>
		static Delegate? cb_getOn_video_stats;
#pragma warning disable 0169
		/// <summary>
		/// Builds the getter delegate on first request and reuses it.
		/// </summary>
		static Delegate GetGetOn_video_statsHandler ()
		{
			if (cb_getOn_video_stats is null)
				cb_getOn_video_stats = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOn_video_stats);
			return cb_getOn_video_stats;
		}

		static IntPtr n_GetOn_video_stats (IntPtr jnienv, IntPtr native__this)
		{
			// Borrowed lookup of the managed peer.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the value as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.On_video_stats);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter delegate cache; its type suffix differs from the On_audio_stats one.
		/// </summary>
		static Delegate? cb_setOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void_;
#pragma warning disable 0169
		static Delegate GetSetOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void_Handler ()
		{
			if (cb_setOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void_ is null)
				cb_setOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void_);
			return cb_setOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void_;
		}

		static void n_SetOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The argument reference stays owned by the Java frame.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Routes the value through the virtual setter.
			__this.On_video_stats = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// No other property in this class uses this value type.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void On_video_stats {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getOn_video_stats' and count(parameter)=0]"
			[Register ("getOn_video_stats", "()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void;", "GetGetOn_video_statsHandler")]
			get {
				// No-argument virtual object call keyed by name and signature.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getOn_video_stats.()Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void;", this, null);
				// The wrapper adopts and later releases the returned local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setOn_video_stats' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void']]"
			[Register ("setOn_video_stats", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void;)V", "GetSetOn_video_stats_Lcom_opentok_otc_SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Handle or IntPtr.Zero goes into the single argument slot.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setOn_video_stats.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_a___struct_otc_publisher_video_stats_size_t__void;)V", this, __args);
				} finally {
					// Holds value alive until Java returns.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getReserved connector.
		/// </summary>
		static Delegate? cb_getReserved;
#pragma warning disable 0169
		/// <summary>
		/// Creates the getter delegate once, on first request.
		/// </summary>
		static Delegate GetGetReservedHandler ()
		{
			if (cb_getReserved is null)
				cb_getReserved = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetReserved);
			return cb_getReserved;
		}

		static IntPtr n_GetReserved (IntPtr jnienv, IntPtr native__this)
		{
			// Borrowed receiver lookup.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns Reserved to Java as a new local reference.
			return JNIEnv.ToLocalJniHandle (__this.Reserved);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter delegate cache; Reserved and User_data use the same value type, SWIGTYPE_p_void.
		/// </summary>
		static Delegate? cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_;
#pragma warning disable 0169
		static Delegate GetSetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_Handler ()
		{
			if (cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_ is null)
				cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_);
			return cb_setReserved_Lcom_opentok_otc_SWIGTYPE_p_void_;
		}

		static void n_SetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Borrowed wrap of the argument.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigns through the virtual property.
			__this.Reserved = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Shares the SWIGTYPE_p_void type with User_data, so the compiler does not tell the two
		/// apart.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_void Reserved {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getReserved' and count(parameter)=0]"
			[Register ("getReserved", "()Lcom/opentok/otc/SWIGTYPE_p_void;", "GetGetReservedHandler")]
			get {
				// Signature ()L...; with the SWIGTYPE_p_void class name; it must match the Java
				// getter exactly.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getReserved.()Lcom/opentok/otc/SWIGTYPE_p_void;", this, null);
				// Adopts the local reference returned by the call.
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setReserved' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_void']]"
			[Register ("setReserved", "(Lcom/opentok/otc/SWIGTYPE_p_void;)V", "GetSetReserved_Lcom_opentok_otc_SWIGTYPE_p_void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// IntPtr.Zero when value is null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setReserved.(Lcom/opentok/otc/SWIGTYPE_p_void;)V", this, __args);
				} finally {
					// Keeps value reachable through the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Delegate cache for the getUser_data connector.
		/// </summary>
		static Delegate? cb_getUser_data;
#pragma warning disable 0169
		/// <summary>
		/// Builds and caches the getter delegate.
		/// </summary>
		static Delegate GetGetUser_dataHandler ()
		{
			if (cb_getUser_data is null)
				cb_getUser_data = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetUser_data);
			return cb_getUser_data;
		}

		static IntPtr n_GetUser_data (IntPtr jnienv, IntPtr native__this)
		{
			// Borrowed lookup of the receiver's peer.
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Hands Java a new local reference to User_data.
			return JNIEnv.ToLocalJniHandle (__this.User_data);
		}
#pragma warning restore 0169

		/// <summary>
		/// Setter delegate cache, separate from the Reserved one despite the shared type.
		/// </summary>
		static Delegate? cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_;
#pragma warning disable 0169
		static Delegate GetSetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_Handler ()
		{
			if (cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_ is null)
				cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_);
			return cb_setUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_;
		}

		static void n_SetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The argument is wrapped without adopting its reference.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The virtual setter runs with the value.
			__this.User_data = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Same SWIGTYPE_p_void type as Reserved.
		/// </summary>
		public virtual unsafe global::Com.Opentok.Otc.SWIGTYPE_p_void User_data {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getUser_data' and count(parameter)=0]"
			[Register ("getUser_data", "()Lcom/opentok/otc/SWIGTYPE_p_void;", "GetGetUser_dataHandler")]
			get {
				// Reads the current value from Java on each access.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getUser_data.()Lcom/opentok/otc/SWIGTYPE_p_void;", this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Opentok.Otc.SWIGTYPE_p_void> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='setUser_data' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_void']]"
			[Register ("setUser_data", "(Lcom/opentok/otc/SWIGTYPE_p_void;)V", "GetSetUser_data_Lcom_opentok_otc_SWIGTYPE_p_void_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value reaches Java as null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : value.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setUser_data.(Lcom/opentok/otc/SWIGTYPE_p_void;)V", this, __args);
				} finally {
					// Keeps value alive until the JNI call finishes.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Cache for the Delete connector. Unlike the property connectors it wraps an Action of two
		/// pointers, because delete takes no argument and returns nothing.
		/// </summary>
		static Delegate? cb_delete;
#pragma warning disable 0169
		/// <summary>
		/// Connector named in the Register attribute on Delete; it is created once and reused.
		/// </summary>
		static Delegate GetDeleteHandler ()
		{
			if (cb_delete is null)
				cb_delete = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Delete);
			return cb_delete;
		}

		/// <summary>
		/// Java-to-managed entry for delete. It calls the virtual Delete, so a managed override
		/// runs.
		/// </summary>
		static void n_Delete (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Otc_publisher_callbacks> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Delete ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Maps to the Java instance field swigCMemOwn, which the Register attribute names. Reads
		/// and writes go straight to the field through JNI, with Z as the boolean type code, and no
		/// Java method is called.
		/// </summary>
		[global::Android.Runtime.Register ("swigCMemOwn")]
		protected bool SwigCMemOwn {
			get {
				// Field lookup keyed by "name.typecode", the field counterpart of the method keys
				// used above.
				return _members.InstanceFields.GetBooleanValue ("swigCMemOwn.Z", this);
			}
			set {
				// Writes the Java field directly, so any logic in Java setters is bypassed.
				_members.InstanceFields.SetValue ("swigCMemOwn.Z", this, value);
			}
		}

		/// <summary>
		/// JNI handle of the Java class, taken from the shared _members table and visible only
		/// inside this assembly.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Gives the base Java.Lang.Object the same _members table that every accessor here uses;
		/// the two attributes hide it from the debugger and from editor completion.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Java class handle that the base Java.Lang.Object uses in its own dispatch checks; it
		/// comes from _members, as class_ref does, so the two match.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed type paired with the class handle above, also taken from _members.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Called to wrap a Java object that already exists; transfer says whether the wrapper
		/// adopts the reference passed in.
		/// </summary>
		protected Otc_publisher_callbacks (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Creates a new Java object through the no-argument Java constructor, signature ()V.
		/// </summary>
		[Register (".ctor", "()V", "")]
		public unsafe Otc_publisher_callbacks () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java side created this object first and is
			// activating its managed peer, so no second Java object is made.
			if (Handle != IntPtr.Zero)
				return;

			// StartCreateInstance is given GetType(), so a managed subclass gets an instance of
			// its own Java class rather than of this base class.
			var __id = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// Setting the handle before the Java constructor runs lets calls made from that
			// constructor find this managed peer; TransferLocalRef adopts the local reference from
			// the allocation.
			SetHandle (__id.Handle, JniHandleOwnership.TransferLocalRef);
			// Runs the Java constructor on the object that has already been allocated.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// Protected constructor for the (JZ)V Java constructor: J is a long and Z a boolean, so p0
		/// and p1 fill two argument slots in that order.
		/// </summary>
		[Register (".ctor", "(JZ)V", "")]
		protected unsafe Otc_publisher_callbacks (long p0, bool p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when the Java side has already supplied a handle.
			if (Handle != IntPtr.Zero)
				return;

			// Two stack slots: slot 0 holds the long p0 and slot 1 the bool p1, matching the order
			// in (JZ).
			var __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue (p0);
			__args [1] = new JniArgumentValue (p1);
			// Same start, set and finish sequence as the parameterless constructor; the argument
			// array goes to both the start and finish calls.
			var __id = _members.InstanceMethods.StartCreateInstance ("(JZ)V", GetType (), __args);
			SetHandle (__id.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(JZ)V", this, __args);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='delete' and count(parameter)=0]"
		[Register ("delete", "()V", "GetDeleteHandler")]
		public virtual unsafe void Delete ()
		{
			// Calls Java delete()V on this instance, choosing virtual or non-virtual dispatch the
			// same way as the property setters.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("delete.()V", this, null);
		}
		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='getCPtr' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[Register ("getCPtr", "(Lcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		protected static unsafe long GetCPtr (global::Com.Opentok.Otc.Otc_publisher_callbacks? p0)
		{
			// Static call to Java getCPtr with one object argument; the Java long comes back
			// unchanged, and a null p0 is passed as Java null.
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : p0.Handle);
				// Goes through StaticMethods, so no receiver is needed and the result is read as a
				// 64-bit integer.
				var __rm = _members.StaticMethods.InvokeInt64Method ("getCPtr.(Lcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __rm;
			} finally {
				// Keeps p0 alive until the static call returns.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='otc_publisher_callbacks']/method[@name='swigRelease' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.otc_publisher_callbacks']]"
		[Register ("swigRelease", "(Lcom/opentok/otc/otc_publisher_callbacks;)J", "")]
		protected static unsafe long SwigRelease (global::Com.Opentok.Otc.Otc_publisher_callbacks? p0)
		{
			// Same shape as GetCPtr but calls swigRelease; it is also static and returns the Java
			// long as is.
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : p0.Handle);
				var __rm = _members.StaticMethods.InvokeInt64Method ("swigRelease.(Lcom/opentok/otc/otc_publisher_callbacks;)J", __args);
				return __rm;
			} finally {
				// Holds p0 reachable through the JNI call.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Shared peer-member table for the Java class named here; every accessor, constructor and
		/// static call in this class looks up its method or field IDs through it. Static fields
		/// initialize in declaration order, and the cb_ fields before it have no initializers, so
		/// its position at the end makes no difference.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/otc/otc_publisher_callbacks", typeof (Otc_publisher_callbacks));
	}
}
