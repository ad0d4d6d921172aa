/*
 * Exposes the static settings of the Java class com/opentok/android/OpenTokConfig to C# through
 * JNI, along with its nested PreferH264 enum. Each property forwards to a static Java getter or
 * setter through the shared _members table, found by name plus JNI signature, so no value is
 * cached on the C# side. Boolean arguments go in a one-slot stack array. Strings and enum objects
 * travel as Java references that are either released after the call or handed to a wrapper.
 * PreferH264 follows the same pattern for its constants and its valueOf and values methods.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig']"
	[global::Android.Runtime.Register("com/opentok/android/OpenTokConfig", DoNotGenerateAcw=true)]
	public class OpenTokConfig : global::Java.Lang.Object
	{

		/// <summary>
		/// Caches the lookup of the Java class, and every member below invokes through it; each id
		/// string must match the Java member name and JNI signature exactly, e.g. "getJNILogs.()Z"
		/// names a no-argument method returning boolean.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/OpenTokConfig", typeof (global::OpenTok.Android.OpenTokConfig));
		/// <summary>
		/// Raw handle of the Java class; `new` hides the inherited member of the same name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning this class's table makes base Java.Lang.Object operations resolve against
		/// com/opentok/android/OpenTokConfig rather than java/lang/Object.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, reports this binding's own Java class handle and managed
		/// type to the Java.Lang.Object base.
		/// </summary>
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
		/// Wraps an existing Java reference; transfer decides whether the wrapper takes ownership
		/// of it or leaves it with the caller.
		/// </summary>
		protected OpenTokConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig']/constructor[@name='OpenTokConfig' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public OpenTokConfig () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If the base call already left a Java handle in place, no second Java object is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// The order matters: allocate for the runtime type with the no-argument signature
				// "()V", bind the new local reference to this wrapper, then finish construction
				// with the handle already set.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig']/method[@name='getDumpClientLoggingToFile' and count(parameter)=0]"
		public static unsafe bool DumpClientLoggingToFile {
			// Every read and write crosses JNI; the flag lives only in the Java class, so changes
			// made from Java are visible here too.
			[Register ("getDumpClientLoggingToFile", "()Z", "")]
			get {
				bool __result = _members.StaticMethods.InvokeBooleanMethod ("getDumpClientLoggingToFile.()Z", null);
				return __result;
			}
			[Register ("setDumpClientLoggingToFile", "(Z)V", "")]
			set {
				// The bool is packed into a single stack slot to match the "(Z)V" signature; the
				// slot only lives for the duration of the call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.StaticMethods.InvokeVoidMethod ("setDumpClientLoggingToFile.(Z)V", __args);
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig']/method[@name='getJNILogs' and count(parameter)=0]"
		public static unsafe bool JNILogs {
			// Same static getter and setter pattern as DumpClientLoggingToFile, bound to the Java
			// methods getJNILogs and setJNILogs.
			[Register ("getJNILogs", "()Z", "")]
			get {
				bool __result = _members.StaticMethods.InvokeBooleanMethod ("getJNILogs.()Z", null);
				return __result;
			}
			[Register ("setJNILogs", "(Z)V", "")]
			set {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.StaticMethods.InvokeVoidMethod ("setJNILogs.(Z)V", __args);
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig']/method[@name='getOTKitLogs' and count(parameter)=0]"
		public static unsafe bool OTKitLogs {
			// Same static boolean pattern, bound to getOTKitLogs and setOTKitLogs.
			[Register ("getOTKitLogs", "()Z", "")]
			get {
				bool __result = _members.StaticMethods.InvokeBooleanMethod ("getOTKitLogs.()Z", null);
				return __result;
			}
			[Register ("setOTKitLogs", "(Z)V", "")]
			set {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.StaticMethods.InvokeVoidMethod ("setOTKitLogs.(Z)V", __args);
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig']/method[@name='getPreferH264Codec' and count(parameter)=0]"
		public static unsafe global::OpenTok.Android.OpenTokConfig.PreferH264? PreferH264Codec {
			// The getter hands the returned local reference to GetObject, which owns and releases
			// it; a null Java reference comes back as null.
			[Register ("getPreferH264Codec", "()Lcom/opentok/android/OpenTokConfig$PreferH264;", "")]
			get {
				const string __id = "getPreferH264Codec.()Lcom/opentok/android/OpenTokConfig$PreferH264;";
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpenTokConfig.PreferH264> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[Register ("setPreferH264Codec", "(Lcom/opentok/android/OpenTokConfig$PreferH264;)V", "")]
			set {
				const string __id = "setPreferH264Codec.(Lcom/opentok/android/OpenTokConfig$PreferH264;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value is passed as a zero handle, which Java receives as null.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.StaticMethods.InvokeVoidMethod (__id, __args);
				} finally {
					// Keeps the wrapper, and with it the handle passed above, reachable until the
					// Java call has returned.
					global::System.GC.KeepAlive (value);
				}
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig']/method[@name='getRTCStatsReportFilePath' and count(parameter)=0]"
		public static unsafe string? RTCStatsReportFilePath {
			[Register ("getRTCStatsReportFilePath", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getRTCStatsReportFilePath.()Ljava/lang/String;";
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// Converts the returned Java string to a C# string and releases the local
				// reference; a null Java reference yields null.
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[Register ("setRTCStatsReportFilePath", "(Ljava/lang/String;)V", "")]
			set {
				const string __id = "setRTCStatsReportFilePath.(Ljava/lang/String;)V";
				// NewString creates a Java local reference for the value, and the finally block
				// deletes it even if the call throws, so repeated sets do not pile up local
				// references.
				IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.StaticMethods.InvokeVoidMethod (__id, __args);
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig']/method[@name='getWebRTCLogs' and count(parameter)=0]"
		public static unsafe bool WebRTCLogs {
			// Same static boolean pattern, bound to getWebRTCLogs and setWebRTCLogs.
			[Register ("getWebRTCLogs", "()Z", "")]
			get {
				bool __result = _members.StaticMethods.InvokeBooleanMethod ("getWebRTCLogs.()Z", null);
				return __result;
			}
			[Register ("setWebRTCLogs", "(Z)V", "")]
			set {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.StaticMethods.InvokeVoidMethod ("setWebRTCLogs.(Z)V", __args);
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig.PreferH264']"
		[global::Android.Runtime.Register ("com/opentok/android/OpenTokConfig$PreferH264", DoNotGenerateAcw=true)]
		public sealed class PreferH264 : global::Java.Lang.Enum
		{

			/// <summary>
			/// The nested enum keeps its own table, bound to "OpenTokConfig$PreferH264", where $ is
			/// the JVM separator for nested classes.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/OpenTokConfig$PreferH264", typeof (global::OpenTok.Android.OpenTokConfig.PreferH264));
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
			/// Internal, so instances come only from Java values wrapped by GetObject, such as the
			/// constants and the results of ValueOf and Values.
			/// </summary>
			internal PreferH264 (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig.PreferH264']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/opentok/android/OpenTokConfig$PreferH264;", "")]
			public static unsafe global::OpenTok.Android.OpenTokConfig.PreferH264? ValueOf (string p0)
			{
				// Passes the name as a temporary Java string, released in finally; under Java enum
				// rules, a name that matches no constant makes the Java side throw instead of
				// returning.
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/opentok/android/OpenTokConfig$PreferH264;";
				IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpenTokConfig.PreferH264> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig.PreferH264']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/opentok/android/OpenTokConfig$PreferH264;", "")]
			public static unsafe global::OpenTok.Android.OpenTokConfig.PreferH264?[] Values ()
			{
				// Converts the returned Java array into a managed array, wrapping each element as
				// PreferH264 and releasing the array's local reference.
				const string __id = "values.()[Lcom/opentok/android/OpenTokConfig$PreferH264;";
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return (global::OpenTok.Android.OpenTokConfig.PreferH264?[]) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::OpenTok.Android.OpenTokConfig.PreferH264));
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig.PreferH264']/field[@name='DISABLE']"
			[Register ("DISABLE")]
			public static global::OpenTok.Android.OpenTokConfig.PreferH264 Disable {
				// Reads the static Java field on each access; the `!` asserts non-null because a
				// Java enum constant field is always initialised.
				get {
					const string __id = "DISABLE.Lcom/opentok/android/OpenTokConfig$PreferH264;";
					var __rm = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpenTokConfig.PreferH264> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig.PreferH264']/field[@name='ENABLE']"
			[Register ("ENABLE")]
			public static global::OpenTok.Android.OpenTokConfig.PreferH264 Enable {
				// Same static-field read as Disable, bound to the ENABLE constant.
				get {
					const string __id = "ENABLE.Lcom/opentok/android/OpenTokConfig$PreferH264;";
					var __rm = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpenTokConfig.PreferH264> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.opentok.android']/class[@name='OpenTokConfig.PreferH264']/field[@name='NOT_SET']"
			[Register ("NOT_SET")]
			public static global::OpenTok.Android.OpenTokConfig.PreferH264 NotSet {
				// Same static-field read, bound to NOT_SET; this is one of three constants
				// alongside DISABLE and ENABLE.
				get {
					const string __id = "NOT_SET.Lcom/opentok/android/OpenTokConfig$PreferH264;";
					var __rm = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpenTokConfig.PreferH264> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}
		}
	}
}
