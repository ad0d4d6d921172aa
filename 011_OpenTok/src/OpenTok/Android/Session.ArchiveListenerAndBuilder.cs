/*
 * Binds part of a Java session class to .NET through JNI. Three stream-property events share one
 * lazily created listener implementor that the session registers with Java. An invoker class wraps
 * a Java archive-listener object so .NET can call its methods. An implementor class and two
 * event-args classes turn Java archive callbacks into .NET events. A Builder wraps the Java
 * builder's constructor and its chained setters. Most bound methods pair a cached static delegate
 * getter and an n_ callback (Java into .NET) with a managed method that calls Java through cached
 * method IDs or peer-member invocation.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android;

public partial class Session : global::Java.Util.Observable {

	/// <summary>
	/// Adding a handler goes through EventHelper. It reuses the implementor held weakly in
	/// weak_implementor_SetStreamPropertiesListener, or creates one with
	/// __CreateIStreamPropertiesListenerImplementor and hands it to SetStreamPropertiesListener. It
	/// then attaches the delegate to that implementor's field for this event.
	/// </summary>
	public event EventHandler<global::OpenTok.Android.Session.StreamHasVideoChangedEventArgs> StreamHasVideoChanged {
		add {
			global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IStreamPropertiesListener, global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor> (
					ref weak_implementor_SetStreamPropertiesListener,
					__CreateIStreamPropertiesListenerImplementor,
					SetStreamPropertiesListener,
					__h => __h.OnStreamHasVideoChangedHandler += value);
		}
		// Removing detaches the delegate. When __IsEmpty reports the implementor has no handlers
		// left, EventHelper clears the Java listener by calling SetStreamPropertiesListener(null).
		remove {
			global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IStreamPropertiesListener, global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor> (
					ref weak_implementor_SetStreamPropertiesListener,
					global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor.__IsEmpty,
					__v => SetStreamPropertiesListener (null),
					__h => __h.OnStreamHasVideoChangedHandler -= value);
		}
	}

	/// <summary>
	/// Uses the same weak implementor slot and listener setter as StreamHasVideoChanged, so all
	/// three stream events share one Java listener object.
	/// </summary>
	public event EventHandler<global::OpenTok.Android.Session.StreamVideoDimensionsChangedEventArgs> StreamVideoDimensionsChanged {
		add {
			global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IStreamPropertiesListener, global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor> (
					ref weak_implementor_SetStreamPropertiesListener,
					__CreateIStreamPropertiesListenerImplementor,
					SetStreamPropertiesListener,
					__h => __h.OnStreamVideoDimensionsChangedHandler += value);
		}
		// Clears the shared listener only when __IsEmpty says the implementor has no handlers
		// left.
		remove {
			global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IStreamPropertiesListener, global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor> (
					ref weak_implementor_SetStreamPropertiesListener,
					global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor.__IsEmpty,
					__v => SetStreamPropertiesListener (null),
					__h => __h.OnStreamVideoDimensionsChangedHandler -= value);
		}
	}

	/// <summary>
	/// Third event on the shared stream-properties implementor; it attaches to its own handler
	/// field.
	/// </summary>
	public event EventHandler<global::OpenTok.Android.Session.StreamVideoTypeChangedEventArgs> StreamVideoTypeChanged {
		add {
			global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.Session.IStreamPropertiesListener, global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor> (
					ref weak_implementor_SetStreamPropertiesListener,
					__CreateIStreamPropertiesListenerImplementor,
					SetStreamPropertiesListener,
					__h => __h.OnStreamVideoTypeChangedHandler += value);
		}
		// Same removal path as the other two stream events: detach, then clear the listener if the
		// implementor is empty.
		remove {
			global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.Session.IStreamPropertiesListener, global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor> (
					ref weak_implementor_SetStreamPropertiesListener,
					global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor.__IsEmpty,
					__v => SetStreamPropertiesListener (null),
					__h => __h.OnStreamVideoTypeChangedHandler -= value);
		}
	}

	/// <summary>
	/// Factory passed to EventHelper. It passes this session to the implementor, which can then use
	/// it as the sender when raising events.
	/// </summary>
	global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor __CreateIStreamPropertiesListenerImplementor ()
	{
		return new global::OpenTok.Android.Session.IStreamPropertiesListenerImplementor (this);
	}

	/// <summary>
	/// Peer-member table for the Java session class, keyed to the managed Session type. Builder's
	/// class_ref, JniPeerMembers and method calls below also resolve to it.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Session", typeof (Session));

	/// <summary>
	/// Wraps a Java object that implements the archive-listener interface so managed code can call
	/// it as IArchiveListener. DoNotGenerateAcw means no Java callable wrapper is generated for
	/// this class.
	/// </summary>
	[global::Android.Runtime.Register ("com/opentok/android/Session$ArchiveListener", DoNotGenerateAcw=true)]
	internal class IArchiveListenerInvoker : global::Java.Lang.Object, global::OpenTok.Android.Session.IArchiveListener {
		/// <summary>
		/// The interface's own peer members; only java_class_ref and ThresholdType read them.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Session$ArchiveListener", typeof (IArchiveListenerInvoker));

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='Session']/interface[@name='Session.ArchiveListener']"
		static IntPtr java_class_ref {
			// Handle of the interface class itself, used only by Validate for the instance-of
			// check.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Global reference to the wrapped object's concrete runtime class. Method IDs are looked
		/// up against it, and it serves as ThresholdClass. It is set in the constructor and
		/// released in Dispose.
		/// </summary>
		IntPtr class_ref;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Resolves a JNI handle to an IArchiveListener peer, with ownership of the handle decided
		/// by transfer.
		/// </summary>
		public static new global::OpenTok.Android.Session.IArchiveListener? GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IArchiveListener> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the constructor's base-call argument, so a handle whose object does not
		/// implement the interface throws InvalidCastException before any peer is set up.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.Session.ArchiveListener"));
			return handle;
		}

		/// <summary>
		/// Deletes the class global ref at most once. Zeroing it afterward makes a second Dispose
		/// skip the delete.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// GetObjectClass returns a local ref that is valid only in the current JNI frame. It is
		/// promoted to a global ref so the class survives later calls, and the local is then freed.
		/// </summary>
		public IArchiveListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Caches the marshalling delegate for the onArchiveStarted callback. Its five IntPtr
		/// parameters and void return match n_OnArchiveStarted.
		/// </summary>
		static Delegate? cb_onArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Creates the delegate on first call and returns the cached instance afterward.
		/// </summary>
		static Delegate GetOnArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_onArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_onArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_OnArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_);
			return cb_onArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Entry point when Java calls onArchiveStarted on a managed listener. Every handle is read
		/// with DoNotTransfer because the JNI caller still owns it. The Java strings are converted
		/// to .NET strings, and the call is forwarded to the managed OnArchiveStarted.
		/// </summary>
		static void n_OnArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_id, IntPtr native_name)
		{
			global::OpenTok.Android.Session.IArchiveListener? __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IArchiveListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::OpenTok.Android.Session? session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer);
			string? id = JNIEnv.GetString (native_id, JniHandleOwnership.DoNotTransfer);
			string? name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			__this.OnArchiveStarted (session!, id!, name!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cache, filled lazily on the first OnArchiveStarted call by looking up the name
		/// and JNI signature on class_ref.
		/// </summary>
		IntPtr id_onArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_;
		/// <summary>
		/// Calls the Java listener's onArchiveStarted with the three arguments in Java parameter
		/// order. A null session is passed as a zero handle.
		/// </summary>
		public unsafe void OnArchiveStarted (global::OpenTok.Android.Session session, string id, string name)
		{
			if (id_onArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_onArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onArchiveStarted", "(Lcom/opentok/android/Session;Ljava/lang/String;Ljava/lang/String;)V");
			// NewString creates local refs that this method owns; both are deleted right after
			// CallVoidMethod.
			IntPtr native_id = JNIEnv.NewString (id);
			IntPtr native_name = JNIEnv.NewString (name);
			// Three stack-allocated slots, one per Java parameter, with no heap allocation per
			// call.
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (session == null ? IntPtr.Zero : ((global::Java.Lang.Object) session).Handle);
			__args [1] = new JValue (native_id);
			__args [2] = new JValue (native_name);
			JNIEnv.CallVoidMethod  (Handle, id_onArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_id);
			JNIEnv.DeleteLocalRef (native_name);
		}

		/// <summary>
		/// Delegate cache for the onArchiveStopped callback. Its four IntPtr parameters and void
		/// return match n_OnArchiveStopped.
		/// </summary>
		static Delegate? cb_onArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_;
#pragma warning disable 0169
		/// <summary>
		/// Lazily creates the delegate once, then returns the cached instance.
		/// </summary>
		static Delegate GetOnArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_Handler ()
		{
			if (cb_onArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_ == null)
				cb_onArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_);
			return cb_onArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-.NET path for onArchiveStopped. It resolves the listener and session peers
		/// without taking ownership, converts the id string, and forwards the call.
		/// </summary>
		static void n_OnArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_id)
		{
			global::OpenTok.Android.Session.IArchiveListener? __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IArchiveListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::OpenTok.Android.Session? session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer);
			string? id = JNIEnv.GetString (native_id, JniHandleOwnership.DoNotTransfer);
			__this.OnArchiveStopped (session!, id!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Lazily resolved method ID for onArchiveStopped, looked up against class_ref.
		/// </summary>
		IntPtr id_onArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_;
		/// <summary>
		/// Calls the Java onArchiveStopped. The id becomes a local Java string that is deleted
		/// after the call, and a null session is sent as a zero handle.
		/// </summary>
		public unsafe void OnArchiveStopped (global::OpenTok.Android.Session session, string id)
		{
			if (id_onArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_ == IntPtr.Zero)
				id_onArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onArchiveStopped", "(Lcom/opentok/android/Session;Ljava/lang/String;)V");
			IntPtr native_id = JNIEnv.NewString (id);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (session == null ? IntPtr.Zero : ((global::Java.Lang.Object) session).Handle);
			__args [1] = new JValue (native_id);
			JNIEnv.CallVoidMethod  (Handle, id_onArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_id);
		}

	}

	/// <summary>
	/// Carries the three onArchiveStarted arguments unchanged to .NET handlers, exposed through
	/// read-only properties.
	/// </summary>
	public class ArchiveStartedEventArgs : global::System.EventArgs {

		public ArchiveStartedEventArgs (global::OpenTok.Android.Session session, string id, string name)
		{
			this.session = session;
			this.id = id;
			this.name = name;
		}

		global::OpenTok.Android.Session session;
		public global::OpenTok.Android.Session Session {
			get { return session; }
		}

		string id;
		public string Id {
			get { return id; }
		}

		string name;
		public string Name {
			get { return name; }
		}
	}

	/// <summary>
	/// Carries the session and archive id from onArchiveStopped to .NET handlers, read-only.
	/// </summary>
	public class ArchiveStoppedEventArgs : global::System.EventArgs {

		public ArchiveStoppedEventArgs (global::OpenTok.Android.Session session, string id)
		{
			this.session = session;
			this.id = id;
		}

		global::OpenTok.Android.Session session;
		public global::OpenTok.Android.Session Session {
			get { return session; }
		}

		string id;
		public string Id {
			get { return id; }
		}
	}

	/// <summary>
	/// A Java-visible listener class registered under the mono/ name. Its instances are real Java
	/// objects that Java can call back. Each callback is forwarded to the matching delegate field,
	/// with the stored sender as the event source.
	/// </summary>
	[global::Android.Runtime.Register ("mono/com/opentok/android/Session_ArchiveListenerImplementor")]
	internal sealed class IArchiveListenerImplementor : global::Java.Lang.Object, IArchiveListener {

		object sender;

		/// <summary>
		/// Passes a zero handle to the base constructor. If a handle already exists afterward, the
		/// instance is being created for an existing Java object, so it returns early. Otherwise it
		/// creates the Java object through its no-argument constructor "()V" and takes ownership of
		/// the returned local ref.
		/// </summary>
		public unsafe IArchiveListenerImplementor (object sender)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			const string __id = "()V";
			var __r = JniPeerMembers.InstanceMethods.StartCreateInstance (__id, this.GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			JniPeerMembers.InstanceMethods.FinishCreateInstance (__id, this, null);
			this.sender = sender;
		}

		/// <summary>
		/// Delegate field that the Archive event accessors attach to and detach from.
		/// </summary>
		public global::System.EventHandler<global::OpenTok.Android.Session.ArchiveStartedEventArgs>? OnArchiveStartedHandler;
		/// <summary>
		/// Copies the field to a local before the null check, so a handler removed between the
		/// check and the call cannot cause a null invocation. Each call creates new event args.
		/// </summary>
		public void OnArchiveStarted (global::OpenTok.Android.Session session, string id, string name)
		{
			var __h = OnArchiveStartedHandler;
			if (__h != null)
				__h (sender, new global::OpenTok.Android.Session.ArchiveStartedEventArgs (session, id, name));
		}

		/// <summary>
		/// Handler field for the stopped event; it is checked together with OnArchiveStartedHandler
		/// in __IsEmpty.
		/// </summary>
		public global::System.EventHandler<global::OpenTok.Android.Session.ArchiveStoppedEventArgs>? OnArchiveStoppedHandler;
		/// <summary>
		/// Same copy-then-invoke pattern as OnArchiveStarted, raising the event with
		/// ArchiveStoppedEventArgs.
		/// </summary>
		public void OnArchiveStopped (global::OpenTok.Android.Session session, string id)
		{
			var __h = OnArchiveStoppedHandler;
			if (__h != null)
				__h (sender, new global::OpenTok.Android.Session.ArchiveStoppedEventArgs (session, id));
		}
		/// <summary>
		/// True only when both handler fields are null. This lets event-removal code tell that the
		/// implementor no longer needs to stay registered.
		/// </summary>
		internal static bool __IsEmpty (IArchiveListenerImplementor value)
		{
			return value.OnArchiveStartedHandler is null && value.OnArchiveStoppedHandler is null;
		}
	}

	[global::Android.Runtime.Register ("com/opentok/android/Session$Builder", DoNotGenerateAcw=true)]
	public partial class Builder : global::Java.Lang.Object {

		/// <summary>
		/// Delegate caches for the setIpWhitelist and setProxyUrl callbacks, following the same
		/// lazy pattern as the getters below.
		/// </summary>
		static Delegate? cb_setIpWhitelist_Z;
		static Delegate? cb_setProxyUrl_Ljava_lang_String_;

		/// <summary>
		/// Class handle taken from _members, the same value ThresholdClass returns.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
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
		/// Used when an existing Java builder reference is wrapped as a managed peer; ownership
		/// follows transfer.
		/// </summary>
		protected Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='Session.Builder']/constructor[@name='Session.Builder' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public unsafe Builder (global::Android.Content.Context p0, string p1, string p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a handle already exists, the peer is being activated for an existing Java object,
			// so no new Java instance is created.
			if (Handle != IntPtr.Zero)
				return;

			// Local string refs for the two string arguments. They are freed in the finally block
			// whether or not creation succeeds.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			try {
				const string __id = "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// A null context is passed to Java as a zero handle.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				// Creates the Java builder with the three-argument constructor. SetHandle then
				// takes ownership of the returned local ref before FinishCreateInstance completes
				// activation.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
				// Keeps the context object reachable until Java has used its handle, so the
				// garbage collector cannot finalize it mid-call.
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate? cb_build;
#pragma warning disable 0169
		/// <summary>
		/// Named in Build's Register attribute. The runtime fetches it when Java must call a
		/// managed override of build, and the delegate is created once and cached.
		/// </summary>
		static Delegate GetBuildHandler ()
		{
			if (cb_build == null)
				cb_build = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Build);
			return cb_build;
		}

		/// <summary>
		/// Resolves the builder peer without taking ownership, runs the managed Build, and converts
		/// the Session result into a new local ref that JNI returns to Java.
		/// </summary>
		static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Build ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Calls Java build() virtually through the peer members. The returned local ref is wrapped
		/// with TransferLocalRef, so the wrapper owns it; a null Java result comes back as null.
		/// </summary>
		[global::Android.Runtime.Register ("build", "()Lcom/opentok/android/Session;", "GetBuildHandler")]
		public virtual unsafe global::OpenTok.Android.Session? Build ()
		{
			const string __id = "build.()Lcom/opentok/android/Session;";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for the connectionEventsSuppressed callback, filled by the getter below.
		/// </summary>
		static Delegate? cb_connectionEventsSuppressed_Ljava_lang_Boolean_;
#pragma warning disable 0169
		static Delegate GetConnectionEventsSuppressed_Ljava_lang_Boolean_Handler ()
		{
			if (cb_connectionEventsSuppressed_Ljava_lang_Boolean_ == null)
				cb_connectionEventsSuppressed_Ljava_lang_Boolean_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_ConnectionEventsSuppressed_Ljava_lang_Boolean_);
			return cb_connectionEventsSuppressed_Ljava_lang_Boolean_;
		}

		/// <summary>
		/// Java-to-.NET path for a managed override: the Boolean argument is resolved without
		/// ownership, and the returned Builder goes back to Java as a new local ref.
		/// </summary>
		static IntPtr n_ConnectionEventsSuppressed_Ljava_lang_Boolean_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Boolean> (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.ConnectionEventsSuppressed (p0!));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Chained setter: it passes the Java Boolean handle (zero for null) and wraps the Builder
		/// reference that Java returns, so calls can be chained.
		/// </summary>
		[global::Android.Runtime.Register ("connectionEventsSuppressed", "(Ljava/lang/Boolean;)Lcom/opentok/android/Session$Builder;", "GetConnectionEventsSuppressed_Ljava_lang_Boolean_Handler")]
		public virtual unsafe global::OpenTok.Android.Session.Builder? ConnectionEventsSuppressed (global::Java.Lang.Boolean p0)
		{
			const string __id = "connectionEventsSuppressed.(Ljava/lang/Boolean;)Lcom/opentok/android/Session$Builder;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the Boolean argument alive until the Java call has finished with its
				// handle.
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for the sessionOptions callback.
		/// </summary>
		static Delegate? cb_sessionOptions_Lcom_opentok_android_Session_SessionOptions_;
#pragma warning disable 0169
		static Delegate GetSessionOptions_Lcom_opentok_android_Session_SessionOptions_Handler ()
		{
			if (cb_sessionOptions_Lcom_opentok_android_Session_SessionOptions_ == null)
				cb_sessionOptions_Lcom_opentok_android_Session_SessionOptions_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SessionOptions_Lcom_opentok_android_Session_SessionOptions_);
			return cb_sessionOptions_Lcom_opentok_android_Session_SessionOptions_;
		}

		/// <summary>
		/// Wraps the incoming SessionOptions handle without taking ownership before calling the
		/// managed SessionOptions.
		/// </summary>
		static IntPtr n_SessionOptions_Lcom_opentok_android_Session_SessionOptions_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.SessionOptions> (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.SessionOptions (p0!));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Passes the options handle (zero for null) to Java and wraps the returned builder. Unlike
		/// the other setters, p0.Handle is read directly, without a cast to Java.Lang.Object.
		/// </summary>
		[global::Android.Runtime.Register ("sessionOptions", "(Lcom/opentok/android/Session$SessionOptions;)Lcom/opentok/android/Session$Builder;", "GetSessionOptions_Lcom_opentok_android_Session_SessionOptions_Handler")]
		public virtual unsafe global::OpenTok.Android.Session.Builder? SessionOptions (global::OpenTok.Android.Session.SessionOptions p0)
		{
			const string __id = "sessionOptions.(Lcom/opentok/android/Session$SessionOptions;)Lcom/opentok/android/Session$Builder;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : p0.Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for the setApiUrl callback.
		/// </summary>
		static Delegate? cb_setApiUrl_Ljava_net_URL_;
#pragma warning disable 0169
		static Delegate GetSetApiUrl_Ljava_net_URL_Handler ()
		{
			if (cb_setApiUrl_Ljava_net_URL_ == null)
				cb_setApiUrl_Ljava_net_URL_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetApiUrl_Ljava_net_URL_);
			return cb_setApiUrl_Ljava_net_URL_;
		}

		/// <summary>
		/// Resolves the Java URL argument as a managed URL peer, calls SetApiUrl, and returns the
		/// result to Java as a local ref.
		/// </summary>
		static IntPtr n_SetApiUrl_Ljava_net_URL_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Java.Net.URL> (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.SetApiUrl (p0!));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Chained setter for the API URL. A null URL is sent as a zero handle, and the URL is kept
		/// alive until the call returns.
		/// </summary>
		[global::Android.Runtime.Register ("setApiUrl", "(Ljava/net/URL;)Lcom/opentok/android/Session$Builder;", "GetSetApiUrl_Ljava_net_URL_Handler")]
		public virtual unsafe global::OpenTok.Android.Session.Builder? SetApiUrl (global::Java.Net.URL p0)
		{
			const string __id = "setApiUrl.(Ljava/net/URL;)Lcom/opentok/android/Session$Builder;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Delegate cache for setCustomIceServers, whose callback takes two reference arguments.
		/// </summary>
		static Delegate? cb_setCustomIceServers_Ljava_util_List_Lcom_opentok_android_Session_Builder_IncludeServers_;
#pragma warning disable 0169
		static Delegate GetSetCustomIceServers_Ljava_util_List_Lcom_opentok_android_Session_Builder_IncludeServers_Handler ()
		{
			if (cb_setCustomIceServers_Ljava_util_List_Lcom_opentok_android_Session_Builder_IncludeServers_ == null)
				cb_setCustomIceServers_Ljava_util_List_Lcom_opentok_android_Session_Builder_IncludeServers_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_SetCustomIceServers_Ljava_util_List_Lcom_opentok_android_Session_Builder_IncludeServers_);
			return cb_setCustomIceServers_Ljava_util_List_Lcom_opentok_android_Session_Builder_IncludeServers_;
		}

		/// <summary>
		/// The Java list handle is exposed as a JavaList of IceServer, and the IncludeServers value
		/// is resolved as a peer; neither takes ownership of its handle.
		/// </summary>
		static IntPtr n_SetCustomIceServers_Ljava_util_List_Lcom_opentok_android_Session_Builder_IncludeServers_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Android.Runtime.JavaList<global::OpenTok.Android.Session.Builder.IceServer>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			var p1 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder.IncludeServers> (native_p1, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.SetCustomIceServers (p0!, p1!));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Converts the managed list into a local Java list handle before the call. That handle is
		/// deleted in finally, and both arguments stay alive until the Java call completes.
		/// </summary>
		[global::Android.Runtime.Register ("setCustomIceServers", "(Ljava/util/List;Lcom/opentok/android/Session$Builder$IncludeServers;)Lcom/opentok/android/Session$Builder;", "GetSetCustomIceServers_Ljava_util_List_Lcom_opentok_android_Session_Builder_IncludeServers_Handler")]
		public virtual unsafe global::OpenTok.Android.Session.Builder? SetCustomIceServers (global::System.Collections.Generic.IList<global::OpenTok.Android.Session.Builder.IceServer> p0, global::OpenTok.Android.Session.Builder.IncludeServers p1)
		{
			const string __id = "setCustomIceServers.(Ljava/util/List;Lcom/opentok/android/Session$Builder$IncludeServers;)Lcom/opentok/android/Session$Builder;";
			IntPtr native_p0 = global::Android.Runtime.JavaList<global::OpenTok.Android.Session.Builder.IceServer>.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Delegate cache for the setIceRouting callback, created lazily by the getter below with
		/// the same one-reference-argument marshaller as the other setters.
		/// </summary>
		static Delegate? cb_setIceRouting_Lcom_opentok_android_Session_Builder_TransportPolicy_;
#pragma warning disable 0169
		static Delegate GetSetIceRouting_Lcom_opentok_android_Session_Builder_TransportPolicy_Handler ()
		{
			if (cb_setIceRouting_Lcom_opentok_android_Session_Builder_TransportPolicy_ == null)
				cb_setIceRouting_Lcom_opentok_android_Session_Builder_TransportPolicy_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetIceRouting_Lcom_opentok_android_Session_Builder_TransportPolicy_);
			return cb_setIceRouting_Lcom_opentok_android_Session_Builder_TransportPolicy_;
		}
#pragma warning restore 0169
	}
}
