/*
 * Exposes the Java session classes under com/opentok/android to C# through JNI, in two directions.
 * Calls from C# into Java find a Java method or field by a "name.signature" string through each
 * type's static _members table and invoke it on the wrapped Java object. Calls from Java into C#
 * arrive at the static n_ functions. Their delegates are built lazily by the Get...Handler methods
 * that the Register attributes name. Java strings and class lookups create JNI local references,
 * which are deleted in finally blocks; returned objects are wrapped with TransferLocalRef so the
 * wrapper takes over that reference.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Util;

namespace OpenTok.Android
{
	public partial class Session
	{
		public partial class Builder
		{
			/// <summary>
			/// Builds the delegate around n_SetIpWhitelist_Z on first use and caches it in
			/// cb_setIpWhitelist_Z, so later calls return the same delegate; the Register attribute
			/// on SetIpWhitelist names this method as its handler.
			/// </summary>
			static Delegate GetSetIpWhitelist_ZHandler ()
			{
				if (cb_setIpWhitelist_Z is null)
					cb_setIpWhitelist_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_L) n_SetIpWhitelist_Z);
				return cb_setIpWhitelist_Z;
			}

			/// <summary>
			/// Entry point for a Java call. It finds the managed Builder for the Java object
			/// without taking ownership of its handle, then calls the virtual SetIpWhitelist so a
			/// C# override runs. The Builder it returns goes back to Java as a local JNI handle.
			/// </summary>
			static global::System.IntPtr n_SetIpWhitelist_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::OpenTok.Android.Session.Builder? __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.SetIpWhitelist (p0));
			}

			/// <summary>
			/// The JNI signature "(Z)…Builder;" means one Java boolean in and a Session$Builder
			/// out, and it must match the Java method exactly for the lookup to succeed.
			/// </summary>
			[global::Android.Runtime.RegisterAttribute ("setIpWhitelist", "(Z)Lcom/opentok/android/Session$Builder;", "GetSetIpWhitelist_ZHandler")]
			public virtual unsafe global::OpenTok.Android.Session.Builder? SetIpWhitelist (bool p0)
			{
				// _members splits this key at the '.' into the Java method name and its signature
				// to find the method ID.
				const string __id = "setIpWhitelist.(Z)Lcom/opentok/android/Session$Builder;";
				// One stack slot holds the single argument; it is only read during the call below,
				// so stack lifetime is enough.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Virtual invocation, so a Java subclass override of setIpWhitelist is the one
				// that runs.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Wraps the builder that Java returns, so calls can be chained, and lets the
				// wrapper own the returned local reference.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}

			/// <summary>
			/// Same lazy, cached delegate pattern as GetSetIpWhitelist_ZHandler, for setProxyUrl.
			/// </summary>
			static Delegate GetSetProxyUrl_Ljava_lang_String_Handler ()
			{
				if (cb_setProxyUrl_Ljava_lang_String_ is null)
					cb_setProxyUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetProxyUrl_Ljava_lang_String_);
				return cb_setProxyUrl_Ljava_lang_String_;
			}

			/// <summary>
			/// Java-to-C# entry for setProxyUrl; it converts the Java string argument to a C#
			/// string before dispatching to the virtual SetProxyUrl.
			/// </summary>
			static global::System.IntPtr n_SetProxyUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.Session.Builder? __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// DoNotTransfer leaves the string reference owned by the Java caller, so it is
				// read here but not deleted.
				string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.SetProxyUrl (p0));
			}

			[global::Android.Runtime.RegisterAttribute ("setProxyUrl", "(Ljava/lang/String;)Lcom/opentok/android/Session$Builder;", "GetSetProxyUrl_Ljava_lang_String_Handler")]
			public virtual unsafe global::OpenTok.Android.Session.Builder? SetProxyUrl (string? p0)
			{
				const string __id = "setProxyUrl.(Ljava/lang/String;)Lcom/opentok/android/Session$Builder;";
				// The C# string is copied into a new Java string, creating a local reference this
				// method owns.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Deleting in finally releases the local reference even when the Java call
					// throws, so repeated calls do not build up references in the current JNI
					// frame.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			/// <summary>
			/// Ties the JNI class name to the managed Builder type; every member call above
			/// resolves its Java class, methods and IDs through this table.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Session$Builder", typeof (Builder));

		}
	}

	public partial class Session
	{
		[global::Android.Runtime.Register ("com/opentok/android/Session$ConnectionListener", DoNotGenerateAcw=true)]
		internal partial class IConnectionListenerInvoker : global::Java.Lang.Object, IConnectionListener {
			/// <summary>
			/// Global reference to the concrete Java class of the wrapped listener. The constructor
			/// fills it in; ThresholdClass and the method-ID lookup in OnConnectionCreated use it,
			/// and Dispose releases it.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// The Java class taken from _members, used by Validate to test whether a handle
			/// implements Session$ConnectionListener.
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
			/// Returns the object's own class, not the interface class, so lookups are made against
			/// the actual Java implementation.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Returns the managed peer for a Java handle, typed as the listener interface;
			/// transfer decides whether the caller's reference is handed over.
			/// </summary>
			public static new global::OpenTok.Android.Session.IConnectionListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IConnectionListener> (handle, transfer);
			}

			/// <summary>
			/// Runs as the base constructor argument, so a handle that is not a ConnectionListener
			/// throws InvalidCastException before any wrapper state is set. The message names the
			/// handle's real Java class.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.Session.ConnectionListener"));
				return handle;
			}

			/// <summary>
			/// Deletes the class global reference at most once, because the field is zeroed
			/// afterward and a second Dispose finds IntPtr.Zero. The base class then releases the
			/// object handle.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// After Validate and the base constructor have bound the handle, the constructor gets
			/// the object's class as a local reference. It promotes that to a global reference so
			/// it outlives the current JNI frame, then deletes the local one at once.
			/// </summary>
			public IConnectionListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Cached delegate for the onConnectionCreated callback; null until the handler below
			/// first runs.
			/// </summary>
			static Delegate? cb_onConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_;
#pragma warning disable 0169
			/// <summary>
			/// Creates the delegate for n_OnConnectionCreated once and returns the cached one
			/// afterward.
			/// </summary>
			static Delegate GetOnConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_Handler ()
			{
				if (cb_onConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_ == null)
					cb_onConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_);
				return cb_onConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_;
			}

			/// <summary>
			/// Called when Java invokes onConnectionCreated on an object backed by a C# listener.
			/// All three handles are resolved to managed peers without taking ownership, and the
			/// peers are passed to the C# implementation.
			/// </summary>
			static void n_OnConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_connection)
			{
				global::OpenTok.Android.Session.IConnectionListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IConnectionListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Session? session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer);
				global::OpenTok.Android.Connection? connection = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Connection> (native_connection, JniHandleOwnership.DoNotTransfer);
				__this.OnConnectionCreated (session!, connection!);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance cache of the Java method ID; zero means it has not been looked up yet.
			/// </summary>
			IntPtr id_onConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_;
			/// <summary>
			/// Calls onConnectionCreated on the wrapped Java listener. A null session or connection
			/// is passed as a null Java reference, IntPtr.Zero.
			/// </summary>
			public unsafe void OnConnectionCreated (global::OpenTok.Android.Session? session, global::OpenTok.Android.Connection? connection)
			{
				// The ID is looked up against class_ref, the object's own class, on the first call
				// only and reused afterward.
				if (id_onConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_ == IntPtr.Zero)
					id_onConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_ = JNIEnv.GetMethodID (class_ref, "onConnectionCreated", "(Lcom/opentok/android/Session;Lcom/opentok/android/Connection;)V");
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (session == null ? IntPtr.Zero : ((global::Java.Lang.Object) session).Handle);
				__args [1] = new JValue (connection == null ? IntPtr.Zero : ((global::Java.Lang.Object) connection).Handle);
					// Calls through the object handle with the cached ID, so dispatch reaches the
					// Java implementation of the listener.
					JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_, __args);
			}

			/// <summary>
			/// Cached delegate for the onConnectionDestroyed callback, created lazily by the
			/// handler below.
			/// </summary>
			static Delegate? cb_onConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_;
#pragma warning disable 0169
			/// <summary>
			/// Same lazy creation as the onConnectionCreated handler, wrapping
			/// n_OnConnectionDestroyed.
			/// </summary>
			static Delegate GetOnConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_Handler ()
			{
				if (cb_onConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_ == null)
					cb_onConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_);
				return cb_onConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_;
			}

			/// <summary>
			/// Java-to-C# entry for onConnectionDestroyed; it resolves the listener, session and
			/// connection peers without owning their handles, then dispatches to the C# listener.
			/// </summary>
			static void n_OnConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_connection)
			{
				global::OpenTok.Android.Session.IConnectionListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IConnectionListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Session? session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer);
				global::OpenTok.Android.Connection? connection = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Connection> (native_connection, JniHandleOwnership.DoNotTransfer);
				__this.OnConnectionDestroyed (session!, connection!);
			}
#pragma warning restore 0169

			/// <summary>
			/// Cached method ID for onConnectionDestroyed; zero until looked up.
			/// </summary>
			IntPtr id_onConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_;
		}
	}

	public partial class Session : global::Java.Util.Observable {

		public partial class Builder : global::Java.Lang.Object {

#pragma warning disable 0169
			/// <summary>
			/// Java-to-C# entry for setIceRouting. The TransportPolicy argument is resolved to its
			/// managed enum peer without taking ownership, and the Builder from the virtual
			/// SetIceRouting is returned to Java as a local handle.
			/// </summary>
			static IntPtr n_SetIceRouting_Lcom_opentok_android_Session_Builder_TransportPolicy_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.Session.Builder __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Session.Builder.TransportPolicy p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder.TransportPolicy> (native_p0, JniHandleOwnership.DoNotTransfer)!;
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.SetIceRouting (p0));
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Calls Java setIceRouting with a TransportPolicy constant and wraps the Builder that
			/// Java returns.
			/// </summary>
			[global::Android.Runtime.RegisterAttribute ("setIceRouting", "(Lcom/opentok/android/Session$Builder$TransportPolicy;)Lcom/opentok/android/Session$Builder;", "GetSetIceRouting_Lcom_opentok_android_Session_Builder_TransportPolicy_Handler")]
			public virtual unsafe global::OpenTok.Android.Session.Builder SetIceRouting (global::OpenTok.Android.Session.Builder.TransportPolicy p0)
			{
				const string __id = "setIceRouting.(Lcom/opentok/android/Session$Builder$TransportPolicy;)Lcom/opentok/android/Session$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null policy is sent as a null Java reference.
					__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					// GC.KeepAlive keeps the p0 wrapper reachable until the Java call has
					// returned, so its handle stays valid while Java uses it.
					GC.KeepAlive (p0);
				}
			}
		}
	}

	public partial class Session
	{
		/// <summary>
		/// Wraps Java Session$ConfigurableSessionOptions. Its only constructor takes an existing
		/// handle, so C# code can wrap Java instances of this type but cannot create them.
		/// </summary>
		[global::Android.Runtime.Register ("com/opentok/android/Session$ConfigurableSessionOptions", DoNotGenerateAcw=true)]
		protected internal class ConfigurableSessionOptions : global::OpenTok.Android.Session.SessionOptions
		{

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Session$ConfigurableSessionOptions", typeof (ConfigurableSessionOptions));

			/// <summary>
			/// new hides the base SessionOptions class_ref so this type reports its own Java class.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			protected ConfigurableSessionOptions (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}
	}

	public partial class Session
	{
		/// <summary>
		/// Wraps Java Session$Capabilities. Each property reads or writes a Java boolean field
		/// directly on the Java object, so a read always sees the current Java value and nothing is
		/// cached in C#.
		/// </summary>
		[global::Android.Runtime.Register ("com/opentok/android/Session$Capabilities", DoNotGenerateAcw=true)]
		public class Capabilities : global::Java.Lang.Object
		{

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Session$Capabilities", typeof (Capabilities));

			[global::Android.Runtime.Register ("canForceMute")]
			public bool CanForceMute {
				get {
					// "canForceMute.Z" names the Java field and its JNI type, where Z means
					// boolean.
					bool __v = _members.InstanceFields.GetBooleanValue ("canForceMute.Z", this);
					return __v;
				}
				set {
					// Writes into the Java object at once; the change is visible to Java code that
					// reads the field.
					_members.InstanceFields.SetValue ("canForceMute.Z", this, value);
				}
			}

			[global::Android.Runtime.Register ("canPublish")]
			public bool CanPublish {
				get {
					bool __v = _members.InstanceFields.GetBooleanValue ("canPublish.Z", this);
					return __v;
				}
				set {
					_members.InstanceFields.SetValue ("canPublish.Z", this, value);
				}
			}

			[global::Android.Runtime.Register ("canSubscribe")]
			public bool CanSubscribe {
				get {
					bool __v = _members.InstanceFields.GetBooleanValue ("canSubscribe.Z", this);
					return __v;
				}
				set {
					_members.InstanceFields.SetValue ("canSubscribe.Z", this, value);
				}
			}

			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Used when wrapping a Capabilities object that already exists in Java.
			/// </summary>
			protected Capabilities (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Creates a new Java Capabilities through its no-argument constructor, whose signature
			/// is "()V".
			/// </summary>
			[global::Android.Runtime.RegisterAttribute (".ctor", "()V", "")]
			public unsafe Capabilities () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
			// If a handle is already bound, the Java object already exists and the constructor
			// stops here, so no second Java object is made.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
			return;

				const string __id = "()V";

				// StartCreateInstance obtains the Java object for the runtime type, and SetHandle
				// binds it to this wrapper. FinishCreateInstance then completes construction, so
				// the wrapper already owns the reference when that step runs.
				var __rm = _members.InstanceMethods.StartCreateInstance (__id, this.GetType (), null);
				SetHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, null);
			}

		}
	}

	public partial class Session
	{
		public partial class Builder
		{
			/// <summary>
			/// Wraps Java Session$Builder$IceServer, which carries three string fields, each read
			/// and written directly on the Java object.
			/// </summary>
			[global::Android.Runtime.Register ("com/opentok/android/Session$Builder$IceServer", DoNotGenerateAcw=true)]
			public class IceServer : global::Java.Lang.Object
			{

			/// <summary>
			/// Class table for IceServer; the field accessors and the constructor below resolve
			/// through it.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Session$Builder$IceServer", typeof (IceServer));

				[global::Android.Runtime.Register ("credential")]
				public string? Credential {
					get {
						// The field comes back as a local reference; GetString converts it to a C#
						// string and, through TransferLocalRef, deletes that reference.
						return global::Android.Runtime.JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("credential.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
					}
					set {
						// The new Java string is stored in the field, which keeps its own
						// reference, so the local reference can be deleted in finally.
						IntPtr native_value = JNIEnv.NewString (value);
						try {
							_members.InstanceFields.SetValue ("credential.Ljava/lang/String;", this, new JniObjectReference (native_value));
						} finally {
							JNIEnv.DeleteLocalRef (native_value);
						}
					}
				}

				[global::Android.Runtime.Register ("url")]
				public string? Url {
					get {
						// Same read-and-release path as Credential, for the url field.
						return global::Android.Runtime.JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("url.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
					}
					set {
						// Same create, store and delete sequence as the Credential setter.
						IntPtr native_value = JNIEnv.NewString (value);
						try {
							_members.InstanceFields.SetValue ("url.Ljava/lang/String;", this, new JniObjectReference (native_value));
						} finally {
							JNIEnv.DeleteLocalRef (native_value);
						}
					}
				}

				[global::Android.Runtime.Register ("user")]
				public string? User {
					get {
						// Same read-and-release path as Credential, for the user field.
						return global::Android.Runtime.JNIEnv.GetString (_members.InstanceFields.GetObjectValue ("user.Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
					}
					set {
						// Same create, store and delete sequence as the Credential setter.
						IntPtr native_value = JNIEnv.NewString (value);
						try {
							_members.InstanceFields.SetValue ("user.Ljava/lang/String;", this, new JniObjectReference (native_value));
						} finally {
							JNIEnv.DeleteLocalRef (native_value);
						}
					}
				}

				internal static IntPtr class_ref {
					get {
						return _members.JniPeerType.PeerReference.Handle;
					}
				}

				public override global::Java.Interop.JniPeerMembers JniPeerMembers {
					get { return _members; }
				}

				protected override IntPtr ThresholdClass {
					get { return class_ref; }
				}

				protected override global::System.Type ThresholdType {
					get { return _members.ManagedPeerType; }
				}

				protected IceServer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

				/// <summary>
				/// Builds a Java IceServer from three strings, passed in the order the
				/// "(String;String;String;)V" signature gives.
				/// </summary>
				[global::Android.Runtime.RegisterAttribute (".ctor", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
				public unsafe IceServer (string? p0, string? p1, string? p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
				{
				// An already bound handle means the Java object exists, so construction is
				// skipped.
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

					// Each argument becomes a Java local string owned here until the finally block
					// below.
					IntPtr native_p0 = JNIEnv.NewString (p0);
					IntPtr native_p1 = JNIEnv.NewString (p1);
					IntPtr native_p2 = JNIEnv.NewString (p2);
					const string __id = "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V";

					try {
						JniArgumentValue* __args = stackalloc JniArgumentValue [3];
						__args [0] = new JniArgumentValue (native_p0);
						__args [1] = new JniArgumentValue (native_p1);
						__args [2] = new JniArgumentValue (native_p2);
						// Start and finish creation with the same argument buffer, binding the
						// handle in between as in the Capabilities constructor.
						var __rm = _members.InstanceMethods.StartCreateInstance (__id, this.GetType (), __args);
						SetHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
						_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
					} finally {
						// The three argument strings are deleted whether construction succeeds or
						// throws.
						JNIEnv.DeleteLocalRef (native_p0);
						JNIEnv.DeleteLocalRef (native_p1);
						JNIEnv.DeleteLocalRef (native_p2);
					}
				}

			}
		}
	}

	public partial class Session
	{
		public partial class Builder
		{
			/// <summary>
			/// Wraps the Java enum Session$Builder$IncludeServers, whose constants All and Custom
			/// are read from Java static fields.
			/// </summary>
			[global::Android.Runtime.Register ("com/opentok/android/Session$Builder$IncludeServers", DoNotGenerateAcw=true)]
			public sealed class IncludeServers : global::Java.Lang.Enum
			{

			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Session$Builder$IncludeServers", typeof (IncludeServers));

				[global::Android.Runtime.Register ("All")]
				public static global::OpenTok.Android.Session.Builder.IncludeServers All {
					get {
						// Each read fetches the static field again and returns its managed peer;
						// nothing is cached in C#.
						const string __id = "All.Lcom/opentok/android/Session$Builder$IncludeServers;";
						var __v = _members.StaticFields.GetObjectValue (__id);
						return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder.IncludeServers> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
					}
				}

				[global::Android.Runtime.Register ("Custom")]
				public static global::OpenTok.Android.Session.Builder.IncludeServers Custom {
					get {
						const string __id = "Custom.Lcom/opentok/android/Session$Builder$IncludeServers;";
						var __v = _members.StaticFields.GetObjectValue (__id);
						return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder.IncludeServers> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
					}
				}

				internal static new IntPtr class_ref {
					get {
						return _members.JniPeerType.PeerReference.Handle;
					}
				}

				public override global::Java.Interop.JniPeerMembers JniPeerMembers {
					get { return _members; }
				}

				protected override IntPtr ThresholdClass {
					get { return class_ref; }
				}

				protected override global::System.Type ThresholdType {
					get { return _members.ManagedPeerType; }
				}

				/// <summary>
				/// Internal, so outside code gets instances only through All, Custom, ValueOf or
				/// Values.
				/// </summary>
				internal IncludeServers (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

				/// <summary>
				/// Calls the Java enum's static valueOf, so the string must match a constant name
				/// exactly; Java rejects unknown names by throwing.
				/// </summary>
				[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/opentok/android/Session$Builder$IncludeServers;", "")]
				public static unsafe global::OpenTok.Android.Session.Builder.IncludeServers? ValueOf (string? p0)
				{
					const string __id = "valueOf.(Ljava/lang/String;)Lcom/opentok/android/Session$Builder$IncludeServers;";
					IntPtr native_p0 = JNIEnv.NewString (p0);
					try {
						JniArgumentValue* __args = stackalloc JniArgumentValue [1];
						__args [0] = new JniArgumentValue (native_p0);
						var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
						return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder.IncludeServers> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
						// The Java copy of the name is released even when valueOf throws.
						JNIEnv.DeleteLocalRef (native_p0);
					}
				}

				/// <summary>
				/// Calls Java values() and converts the returned Java array into a managed array of
				/// enum peers; TransferLocalRef releases the array reference after conversion.
				/// </summary>
				[global::Android.Runtime.Register ("values", "()[Lcom/opentok/android/Session$Builder$IncludeServers;", "")]
				public static unsafe global::OpenTok.Android.Session.Builder.IncludeServers?[]? Values ()
				{
					const string __id = "values.()[Lcom/opentok/android/Session$Builder$IncludeServers;";
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					return (global::OpenTok.Android.Session.Builder.IncludeServers?[]?) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::OpenTok.Android.Session.Builder.IncludeServers));
				}

			}
		}
	}

	public partial class Session
	{
		public partial class Builder
		{
			/// <summary>
			/// Wraps the Java enum Session$Builder$TransportPolicy, whose constants All and Relay
			/// are the values SetIceRouting accepts.
			/// </summary>
			[global::Android.Runtime.Register ("com/opentok/android/Session$Builder$TransportPolicy", DoNotGenerateAcw=true)]
			public sealed class TransportPolicy : global::Java.Lang.Enum
			{

			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Session$Builder$TransportPolicy", typeof (TransportPolicy));

				[global::Android.Runtime.Register ("All")]
				public static global::OpenTok.Android.Session.Builder.TransportPolicy All {
					get {
						// Reads the static All field on each access and returns its peer.
						const string __id = "All.Lcom/opentok/android/Session$Builder$TransportPolicy;";
						var __v = _members.StaticFields.GetObjectValue (__id);
						return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder.TransportPolicy> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
					}
				}

				[global::Android.Runtime.Register ("Relay")]
				public static global::OpenTok.Android.Session.Builder.TransportPolicy Relay {
					get {
						// Reads the static Relay field on each access in the same way.
						const string __id = "Relay.Lcom/opentok/android/Session$Builder$TransportPolicy;";
						var __v = _members.StaticFields.GetObjectValue (__id);
						return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder.TransportPolicy> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
					}
				}

				internal static new IntPtr class_ref {
					get {
						return _members.JniPeerType.PeerReference.Handle;
					}
				}

				public override global::Java.Interop.JniPeerMembers JniPeerMembers {
					get { return _members; }
				}

				protected override IntPtr ThresholdClass {
					get { return class_ref; }
				}

				protected override global::System.Type ThresholdType {
					get { return _members.ManagedPeerType; }
				}

				/// <summary>
				/// Internal, as for IncludeServers, so instances come only from the static members.
				/// </summary>
				internal TransportPolicy (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

				/// <summary>
				/// Same lookup as IncludeServers.ValueOf: the exact constant name is required, and
				/// the temporary Java string is deleted afterward.
				/// </summary>
				[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/opentok/android/Session$Builder$TransportPolicy;", "")]
				public static unsafe global::OpenTok.Android.Session.Builder.TransportPolicy? ValueOf (string? p0)
				{
					const string __id = "valueOf.(Ljava/lang/String;)Lcom/opentok/android/Session$Builder$TransportPolicy;";
					IntPtr native_p0 = JNIEnv.NewString (p0);
					try {
						JniArgumentValue* __args = stackalloc JniArgumentValue [1];
						__args [0] = new JniArgumentValue (native_p0);
						var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
						return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder.TransportPolicy> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
					} finally {
						JNIEnv.DeleteLocalRef (native_p0);
					}
				}

				/// <summary>
				/// Same array conversion as IncludeServers.Values, for TransportPolicy.
				/// </summary>
				[global::Android.Runtime.Register ("values", "()[Lcom/opentok/android/Session$Builder$TransportPolicy;", "")]
				public static unsafe global::OpenTok.Android.Session.Builder.TransportPolicy?[]? Values ()
				{
					const string __id = "values.()[Lcom/opentok/android/Session$Builder$TransportPolicy;";
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					return (global::OpenTok.Android.Session.Builder.TransportPolicy?[]?) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::OpenTok.Android.Session.Builder.TransportPolicy));
				}

			}
		}

	}
}
