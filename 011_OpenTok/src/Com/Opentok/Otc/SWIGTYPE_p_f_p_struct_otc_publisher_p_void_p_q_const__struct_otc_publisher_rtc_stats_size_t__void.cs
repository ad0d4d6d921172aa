/*
 * Binds the Java class
 * com/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void
 * into .NET as a Java.Lang.Object subclass. A managed instance is either built fresh through one
 * of two constructors or wrapped around a reference the runtime already holds. The static helper
 * GetCPtr sends an instance, or null, to the Java static method a and returns the long it yields.
 * All class and method resolution goes through the shared static _members. Construction follows
 * the same order every time: create the Java side, attach the reference with SetHandle, and only
 * then finish, since the finishing call is given this.
 */
using System;
using Android.Runtime;

namespace Com.Opentok.Otc;

/// <summary>
/// No Java wrapper is generated for this type (DoNotGenerateAcw), so the Java class named here has
/// to be supplied by the Java library itself.
/// </summary>
[global::Android.Runtime.Register("com/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void", DoNotGenerateAcw=true)]
public class SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void : global::Java.Lang.Object {
		/// <summary>
		/// Internal access to the JNI class handle; it reads the same _members entry as
		/// ThresholdClass.
		/// </summary>
		internal new static nint class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning _members here makes inherited Java.Lang.Object operations use this class's JNI
		/// members.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Trimming is disabled for Xamarin.Android")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("AOT", "IL3050:RequiresDynamicCode", Justification = "Trimming is disabled for Xamarin.Android")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get => _members;
		}

		/// <summary>
		/// Class handle reported to the runtime for this level of the hierarchy.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override nint ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed type registered alongside the Java class in _members.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType;	}
		}

		/// <summary>
		/// Used when a Java reference already exists; JniHandleOwnership says whether the new peer
		/// owns that reference or leaves it with the caller.
		/// </summary>
		protected SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void (nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// One table per class, created once in the static initializer; it maps the JNI class name
		/// to this managed type and caches the lookups used below.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void", typeof (SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.otc']/class[@name='SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void']/constructor[@name='SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Trimming is disabled for Xamarin.Android")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("AOT", "IL3050:RequiresDynamicCode", Justification = "Trimming is disabled for Xamarin.Android")]
		protected unsafe SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already nonzero shows that a Java object is bound to this peer, so
			// construction stops rather than allocating another.
			if (Handle != IntPtr.Zero)
				return;

			// The runtime type is passed so that a derived managed class is created as its own
			// registered Java type.
			global::Java.Interop.JniObjectReference reference = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// The peer adopts the local reference; TransferLocalRef hands its lifetime to this
			// object.
			SetHandle (reference.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			// Finishes the no-argument constructor call; it must come after SetHandle because it
			// receives this.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}


		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.otc']/class[@name='SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void']/constructor[@name='SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='boolean']]"
		[global::Android.Runtime.Register (".ctor", "(JZ)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Trimming is disabled for Xamarin.Android")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("AOT", "IL3050:RequiresDynamicCode", Justification = "Trimming is disabled for Xamarin.Android")]
		protected unsafe SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void (long p0, bool p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when the peer is already bound, just like the parameterless
			// constructor.
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "(JZ)V";
			// Stack buffer sized to the two parameters in (JZ)V.
			var __jniArgs = stackalloc global::Java.Interop.JniArgumentValue[2];
			// p0 fills the first position as a 64-bit long and p1 the second as a boolean,
			// matching J then Z; reordering would break the signature match.
			__jniArgs [0] = new global::Java.Interop.JniArgumentValue (p0);
			__jniArgs [1] = new global::Java.Interop.JniArgumentValue (p1);
			// Creates the Java side with the long and boolean arguments.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __jniArgs);
			// Adopts the returned local reference as this peer's handle.
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			// The same argument buffer is passed again so construction completes with identical
			// values.
			_members.InstanceMethods.FinishCreateInstance (__id, this, __jniArgs);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void']/method[@name='a' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void']]"
		[global::Android.Runtime.Register ("a", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void;)J", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Trimming is disabled for Xamarin.Android")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("AOT", "IL3050:RequiresDynamicCode", Justification = "Trimming is disabled for Xamarin.Android")]
		protected static unsafe long GetCPtr (global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void? p0)
		{
			// Method key: static a, taking this class as its only parameter and returning a long
			// (J).
			const string __id = "a.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_publisher_p_void_p_q_const__struct_otc_publisher_rtc_stats_size_t__void;)J";
			// The try/finally holds the argument alive across the native call no matter how the
			// call ends.
			try {
				var __jniArgs = stackalloc global::Java.Interop.JniArgumentValue [1];
				// Worked case: p0 == null gives IntPtr.Zero, so a receives a null reference;
				// otherwise the peer's current handle is passed.
				__jniArgs [0] = new global::Java.Interop.JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Invokes a as a static Java method and receives a 64-bit result.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __jniArgs);
				return __rm;
			} finally {
				// Prevents p0 from being collected, and its Java reference released, before the
				// JNI call has finished reading the handle.
				global::System.GC.KeepAlive (p0);
			}
		}
}
