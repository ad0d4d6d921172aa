/*
 * Represents
 * com/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void
 * as a managed Java.Lang.Object subclass. Managed code can wrap a Java reference it was handed, or
 * create a new Java object through the no-argument constructor or the constructor taking a long
 * and a bool. The protected static GetCPtr forwards an instance, or null, to the static Java
 * method a and returns a long. A single static _members table resolves the class and every method,
 * and the property overrides expose it to the base class. Each creating constructor starts the
 * Java object, binds it with SetHandle, and then finishes construction with this, in that order.
 */
using System;
using Android.Runtime;

namespace Com.Opentok.Otc;

/// <summary>
/// Registered with DoNotGenerateAcw, so no Java wrapper is emitted and the named Java class must
/// already be provided.
/// </summary>
[global::Android.Runtime.Register("com/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void", DoNotGenerateAcw=true)]
public class SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void : global::Java.Lang.Object {
		/// <summary>
		/// Internal getter for the class handle resolved by _members, identical to what
		/// ThresholdClass reports.
		/// </summary>
		internal new static nint class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Overriding this makes the Java.Lang.Object base issue its JNI calls against this class's
		/// table instead of its own.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Trimming is disabled for Xamarin.Android")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("AOT", "IL3050:RequiresDynamicCode", Justification = "Trimming is disabled for Xamarin.Android")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get => _members;
		}

		/// <summary>
		/// Returns the JNI class handle the runtime uses for this type.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override nint ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed type bound to the Java class in _members, namely this class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType;	}
		}

		/// <summary>
		/// Surfaces an existing Java reference as this type; the transfer mode decides whether the
		/// peer adopts javaReference or leaves it with its current owner.
		/// </summary>
		protected SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void (nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Static and created once, shared by all instances; it locates the Java class from its JNI
		/// name and is used by the constructors, the overrides and GetCPtr.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void", typeof (SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.otc']/class[@name='SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void']/constructor[@name='SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Trimming is disabled for Xamarin.Android")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("AOT", "IL3050:RequiresDynamicCode", Justification = "Trimming is disabled for Xamarin.Android")]
		protected unsafe SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle after the base call means this peer is already tied to a Java
			// object, so no further object is created.
			if (Handle != IntPtr.Zero)
				return;

			// GetType() is used so that a managed subclass is created as its own registered Java
			// type.
			global::Java.Interop.JniObjectReference reference = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// The peer now owns the local reference because of TransferLocalRef.
			SetHandle (reference.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			// Runs the closing ()V step; FinishCreateInstance receives this, whose handle was set
			// just above.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}


		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.otc']/class[@name='SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void']/constructor[@name='SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='boolean']]"
		[global::Android.Runtime.Register (".ctor", "(JZ)V", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Trimming is disabled for Xamarin.Android")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("AOT", "IL3050:RequiresDynamicCode", Justification = "Trimming is disabled for Xamarin.Android")]
		protected unsafe SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void (long p0, bool p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation for a peer that already holds a handle, matching the other
			// constructor.
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "(JZ)V";
			// A two-element stack buffer, one element for each parameter in (JZ)V.
			var __jniArgs = stackalloc global::Java.Interop.JniArgumentValue[2];
			// Fills index 0 with p0 as the long (J) and index 1 with p1 as the boolean (Z); this
			// positional order must follow the signature.
			__jniArgs [0] = new global::Java.Interop.JniArgumentValue (p0);
			__jniArgs [1] = new global::Java.Interop.JniArgumentValue (p1);
			// Begins creating the Java instance with the long and boolean arguments.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __jniArgs);
			// Binds the reference that was returned, so the finish step has a handle to work with.
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			// Finishes construction, passing the same arguments again.
			_members.InstanceMethods.FinishCreateInstance (__id, this, __jniArgs);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.otc']/class[@name='SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void']/method[@name='a' and count(parameter)=1 and parameter[1][@type='com.opentok.otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void']]"
		[global::Android.Runtime.Register ("a", "(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void;)J", "")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Trimming is disabled for Xamarin.Android")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("AOT", "IL3050:RequiresDynamicCode", Justification = "Trimming is disabled for Xamarin.Android")]
		protected static unsafe long GetCPtr (global::Com.Opentok.Otc.SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void? p0)
		{
			// JNI key for static method a, with one parameter of this class type and a long (J)
			// return.
			const string __id = "a.(Lcom/opentok/otc/SWIGTYPE_p_f_p_struct_otc_session_p_void_p_q_const__char_p_q_const__char_p_q_const__struct_otc_connection__void;)J";
			// The finally below keeps the argument alive whether a returns normally or throws.
			try {
				var __jniArgs = stackalloc global::Java.Interop.JniArgumentValue [1];
				// A null p0 turns into IntPtr.Zero, so a is sent a null reference without a C#
				// exception; otherwise the peer's Handle is used.
				__jniArgs [0] = new global::Java.Interop.JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Calls a statically and holds its 64-bit value.
				var __rm = _members.StaticMethods.InvokeInt64Method (__id, __jniArgs);
				// That value reaches the caller unchanged.
				return __rm;
			} finally {
				// Keeps p0 from being collected, and its reference released, until after the
				// native call that used its handle.
				global::System.GC.KeepAlive (p0);
			}
		}
}
