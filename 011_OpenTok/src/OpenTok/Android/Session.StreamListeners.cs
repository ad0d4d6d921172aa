/*
 * Connects the Java listener callbacks of an OpenTok session to .NET. It declares interfaces for
 * archive, connection, mute and reconnection callbacks, plus invoker, implementor and event-args
 * types for stream caption and stream property changes. When Java calls into .NET, a Get…Handler
 * method builds and caches a delegate to a static n_… method, which turns the raw JNI handles into
 * managed peers and calls the interface method on the target. When .NET calls into Java, an
 * invoker looks up the Java method ID once per instance, packs the arguments into a
 * stack-allocated JValue array (a null argument becomes a zero handle) and calls CallVoidMethod.
 * Implementor classes are Java-visible objects that turn each callback into a C# EventHandler
 * call, passing the stored sender and a new EventArgs; __IsEmpty reports whether any handler is
 * still attached.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android {

	/// <summary>
	/// <para>Represents a communication session, providing access to events relative to the connection of a 
	///  client to a session and the streams within the session. <docs source="java-docs/Session.xml" 
	/// lang="en">
	/// <attr path="/class" name="visibility">public</attr>
	/// </docs></para>
	/// </summary>
	/// <java-name>
	/// com/opentok/android/Session
	/// </java-name>
	public partial class Session : global::Java.Util.Observable {
		/// <summary>
		/// <para><docs source="java-docs/Session$ArchiveListener.xml">
		/// <attr path="/interface" name="visibility">public abstract static</attr>
		/// </docs></para>
		/// </summary>
		/// <java-name>
		/// com/opentok/android/Session$ArchiveListener
		/// </java-name>
		[Register ("com/opentok/android/Session$ArchiveListener", "", "OpenTok.Android.Session/IArchiveListenerInvoker")]
		public interface IArchiveListener : IJavaObject, IDisposable, IJavaPeerable {
			/// <summary>
			/// <para><docs source="java-docs/Session$ArchiveListener.xml#onArchiveStarted(com.opentok.android.Session, java.lang.String, java.lang.String)">
			/// <attr path="/interface/method[@name='onArchiveStarted' and count(parameter)=3 and parameter[1][@type='com.opentok.android.Session'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]" name="visibility">public abstract</attr>
			/// </docs></para>
			/// </summary>
			[Register ("onArchiveStarted", "(Lcom/opentok/android/Session;Ljava/lang/String;Ljava/lang/String;)V", "GetOnArchiveStarted_Lcom_opentok_android_Session_Ljava_lang_String_Ljava_lang_String_Handler:OpenTok.Android.Session/IArchiveListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnArchiveStarted (global::OpenTok.Android.Session session, string id, string name);

			/// <summary>
			/// <para><docs source="java-docs/Session$ArchiveListener.xml#onArchiveStopped(com.opentok.android.Session, java.lang.String)">
			/// <attr path="/interface/method[@name='onArchiveStopped' and count(parameter)=2 and parameter[1][@type='com.opentok.android.Session'] and parameter[2][@type='java.lang.String']]" name="visibility">public abstract</attr>
			/// </docs></para>
			/// </summary>
			[Register ("onArchiveStopped", "(Lcom/opentok/android/Session;Ljava/lang/String;)V", "GetOnArchiveStopped_Lcom_opentok_android_Session_Ljava_lang_String_Handler:OpenTok.Android.Session/IArchiveListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnArchiveStopped (global::OpenTok.Android.Session session, string id);

		}
	}

	/// <summary>
	/// <para>Represents a communication session, providing access to events relative to the connection of a 
	///  client to a session and the streams within the session. <docs source="java-docs/Session.xml" 
	/// lang="en">
	/// <attr path="/class" name="visibility">public</attr>
	/// </docs></para>
	/// </summary>
	/// <java-name>
	/// com/opentok/android/Session
	/// </java-name>
	public partial class Session {

		/// <summary>
		/// <para><docs source="java-docs/Session$ConnectionListener.xml">
		/// <attr path="/interface" name="visibility">public abstract static</attr>
		/// </docs></para>
		/// </summary>
		/// <java-name>
		/// com/opentok/android/Session$ConnectionListener
		/// </java-name>
		[global::Android.Runtime.Register ("com/opentok/android/Session$ConnectionListener", "", "OpenTok.Android.Session/IConnectionListenerInvoker")]
		public interface IConnectionListener : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {
			/// <summary>
			/// <para><docs source="java-docs/Session$ConnectionListener.xml#onConnectionCreated(com.opentok.android.Session, com.opentok.android.Connection)">
			/// <attr path="/interface/method[@name='onConnectionCreated' and count(parameter)=2 and parameter[1][@type='com.opentok.android.Session'] and parameter[2][@type='com.opentok.android.Connection']]" name="visibility">public abstract</attr>
			/// </docs></para>
			/// </summary>
			[global::Android.Runtime.Register ("onConnectionCreated", "(Lcom/opentok/android/Session;Lcom/opentok/android/Connection;)V", "GetOnConnectionCreated_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_Handler:OpenTok.Android.Session/IConnectionListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnConnectionCreated (Session session, global::OpenTok.Android.Connection connection);

			/// <summary>
			/// <para><docs source="java-docs/Session$ConnectionListener.xml#onConnectionDestroyed(com.opentok.android.Session, com.opentok.android.Connection)">
			/// <attr path="/interface/method[@name='onConnectionDestroyed' and count(parameter)=2 and parameter[1][@type='com.opentok.android.Session'] and parameter[2][@type='com.opentok.android.Connection']]" name="visibility">public abstract</attr>
			/// </docs></para>
			/// </summary>
			[global::Android.Runtime.Register ("onConnectionDestroyed", "(Lcom/opentok/android/Session;Lcom/opentok/android/Connection;)V", "GetOnConnectionDestroyed_Lcom_opentok_android_Session_Lcom_opentok_android_Connection_Handler:OpenTok.Android.Session/IConnectionListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnConnectionDestroyed (Session session, global::OpenTok.Android.Connection connection);
		}
	}

	/// <summary>
	/// <para>Represents a communication session, providing access to events relative to the connection of a 
	///  client to a session and the streams within the session. <docs source="java-docs/Session.xml" 
	/// lang="en">
	/// <attr path="/class" name="visibility">public</attr>
	/// </docs></para>
	/// </summary>
	/// <java-name>
	/// com/opentok/android/Session
	/// </java-name>
	public partial class Session {

		/// <summary>
		/// <para><docs source="java-docs/Session$MuteListener.xml">
		/// <attr path="/interface" name="visibility">public abstract static</attr>
		/// </docs></para>
		/// </summary>
		/// <java-name>
		/// com/opentok/android/Session$MuteListener
		/// </java-name>
		[global::Android.Runtime.Register ("com/opentok/android/Session$MuteListener", "", "OpenTok.Android.Session/IMuteListenerInvoker")]
		public interface IMuteListener : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {
			/// <summary>
			/// <para><docs source="java-docs/Session$MuteListener.xml#onMuteForced(com.opentok.android.Session, com.opentok.android.MuteForcedInfo)">
			/// <attr path="/interface/method[@name='onMuteForced' and count(parameter)=2 and parameter[1][@type='com.opentok.android.Session'] and parameter[2][@type='com.opentok.android.MuteForcedInfo']]" name="visibility">public abstract</attr>
			/// </docs></para>
			/// </summary>
			[global::Android.Runtime.Register ("onMuteForced", "(Lcom/opentok/android/Session;Lcom/opentok/android/MuteForcedInfo;)V", "GetOnMuteForced_Lcom_opentok_android_Session_Lcom_opentok_android_MuteForcedInfo_Handler:OpenTok.Android.Session/IMuteListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnMuteForced (Session session, global::OpenTok.Android.MuteForcedInfo info);
		}
	}

	public partial class Session {

		internal partial class IStreamCaptionsPropertiesListenerInvoker : global::Java.Lang.Object, IStreamCaptionsPropertiesListener {

#pragma warning disable 0169
			/// <summary>
			/// Builds the marshaling delegate for the onStreamHasCaptionsChanged callback on first
			/// request and stores it in a static field. Later requests get the same delegate, so
			/// every Java-to-.NET dispatch of this callback goes through one shared wrapper around
			/// the static n_ method below.
			/// </summary>
			static Delegate GetOnStreamHasCaptionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ZHandler ()
			{
				// The delegate is created only when the cached field is still null; after that the
				// cached instance is returned unchanged.
				if (cb_onStreamHasCaptionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z == null)
					cb_onStreamHasCaptionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLZ_V) n_OnStreamHasCaptionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z);
				return cb_onStreamHasCaptionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z;
			}

			/// <summary>
			/// Static entry point that Java reaches through the cached delegate. native__this is
			/// the Java listener object, native_p0 and native_p1 are the session and stream
			/// handles, and p2 arrives already as a managed bool. Each handle is resolved with
			/// DoNotTransfer, so the JNI references stay owned by the caller and are not released
			/// here.
			/// </summary>
			static void n_OnStreamHasCaptionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, bool p2)
			{
				// The target is resolved as the interface type, not as a concrete class. The call
				// below therefore reaches whichever managed object implements the listener, for
				// example the implementor further down that raises Handler.
				global::OpenTok.Android.Session.IStreamCaptionsPropertiesListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IStreamCaptionsPropertiesListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Session p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_p0, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Stream p1 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_p1, JniHandleOwnership.DoNotTransfer)!;
				// The three resolved arguments are passed on in the same order as the Java
				// signature (Session, Stream, boolean).
				__this.OnStreamHasCaptionsChanged (p0, p1, p2);
			}
#pragma warning restore 0169

			/// <summary>
			/// Direction from .NET to Java: invoking this method on the invoker calls the Java
			/// listener's onStreamHasCaptionsChanged with the given arguments.
			/// </summary>
			public unsafe void OnStreamHasCaptionsChanged (global::OpenTok.Android.Session? p0, global::OpenTok.Android.Stream? p1, bool p2)
			{
				// The method ID is looked up against class_ref only while the cached ID is still
				// zero. Each later call reuses the stored ID and skips the lookup.
				if (id_onStreamHasCaptionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z == IntPtr.Zero)
					id_onStreamHasCaptionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z = JNIEnv.GetMethodID (class_ref, "onStreamHasCaptionsChanged", "(Lcom/opentok/android/Session;Lcom/opentok/android/Stream;Z)V");
				// Three JValue slots on the stack, matching the (Session, Stream, Z) signature;
				// the buffer lives only for this call.
				JValue* __args = stackalloc JValue [3];
				// A null managed argument is sent as a zero handle, which Java sees as null.
				// Otherwise the peer's JNI handle is passed without transferring ownership.
				__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				__args [2] = new JValue (p2);
				// Calls the method on this wrapper's own Java handle. The V return type in the
				// signature means there is no result to unmarshal.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onStreamHasCaptionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z, __args);
			}

			/// <summary>
			/// Ties the Java interface name to this invoker type so the runtime can look up the JNI
			/// class and the managed peer type for it.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Session$StreamCaptionsPropertiesListener", typeof (IStreamCaptionsPropertiesListenerInvoker));
		}
	}

	public partial class Session {

		/// <summary>
		/// Carries the three values of a captions-changed callback to C# handlers. P0 holds the
		/// Session, P1 the Stream and P2 the boolean, exactly as they were received; all three are
		/// set once in the constructor and exposed read-only.
		/// </summary>
		public class StreamCaptionsPropertiesEventArgs : global::System.EventArgs {

			public StreamCaptionsPropertiesEventArgs (global::OpenTok.Android.Session p0, global::OpenTok.Android.Stream p1, bool p2)
			{
				this.p0 = p0;
				this.p1 = p1;
				this.p2 = p2;
			}

			global::OpenTok.Android.Session p0;
			public global::OpenTok.Android.Session P0 {
				get { return p0; }
			}

			global::OpenTok.Android.Stream p1;
			public global::OpenTok.Android.Stream P1 {
				get { return p1; }
			}

			bool p2;
			public bool P2 {
				get { return p2; }
			}
		}

		/// <summary>
		/// Java-visible class registered under a mono/… name. Java code that holds this object as
		/// its captions listener calls OnStreamHasCaptionsChanged, and that call raises Handler on
		/// the .NET side.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/opentok/android/Session_StreamCaptionsPropertiesListenerImplementor")]
		internal sealed class IStreamCaptionsPropertiesListenerImplementor : global::Java.Lang.Object, IStreamCaptionsPropertiesListener {
			object sender;

			/// <summary>
			/// Calling the base with IntPtr.Zero and DoNotTransfer defers creating the Java peer,
			/// so the constructor below can decide whether one is needed.
			/// </summary>
			public IStreamCaptionsPropertiesListenerImplementor (object sender)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// If a handle is already attached at this point, the constructor returns at once
				// and no second Java instance is created.
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;
				// Starts creating the Java peer through its no-argument constructor ("()V"), using
				// the runtime type of this object.
				var __ref = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// The new local reference is handed over with TransferLocalRef, so this object
				// takes ownership of it; FinishCreateInstance must follow to run the Java
				// constructor.
				SetHandle (__ref.Handle, JniHandleOwnership.TransferLocalRef);
				JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
				// sender is passed as the first argument to every Handler call, so subscribers see
				// this object rather than the implementor.
				this.sender = sender;
			}

#pragma warning disable 0649
			/// <summary>
			/// Multicast handler for captions changes; it stays null while nothing has subscribed,
			/// and callbacks that arrive then are ignored.
			/// </summary>
			public EventHandler<global::OpenTok.Android.Session.StreamCaptionsPropertiesEventArgs>? Handler;
#pragma warning restore 0649

			public void OnStreamHasCaptionsChanged (global::OpenTok.Android.Session p0, global::OpenTok.Android.Stream p1, bool p2)
			{
				// The handler is copied to a local before the null check, so an unsubscribe that
				// happens between the check and the call cannot turn the call into a null
				// invocation.
				var __h = Handler;
				if (__h != null)
					__h (sender, new global::OpenTok.Android.Session.StreamCaptionsPropertiesEventArgs (p0, p1, p2));
			}

			/// <summary>
			/// Returns true only when Handler is null, which lets the owner tell whether this
			/// implementor still has any subscriber.
			/// </summary>
			internal static bool __IsEmpty (IStreamCaptionsPropertiesListenerImplementor value)
			{
				return value.Handler == null;
			}
		}
	}

	public partial class Session {

		/// <summary>
		/// Wraps an existing Java object that implements StreamPropertiesListener so .NET code can
		/// call it through the interface. DoNotGenerateAcw=true means no Java callable wrapper is
		/// generated for this class, because it only ever wraps an object Java already created.
		/// </summary>
		[global::Android.Runtime.Register ("com/opentok/android/Session$StreamPropertiesListener", DoNotGenerateAcw=true)]
		internal class IStreamPropertiesListenerInvoker : global::Java.Lang.Object, IStreamPropertiesListener {

			/// <summary>
			/// Global reference to the runtime class of the wrapped object. It is set in the
			/// constructor, used for method-ID lookups and released in Dispose.
			/// </summary>
			nint class_ref;

			/// <summary>
			/// The JNI class of the listener interface itself, taken from _members; Validate checks
			/// incoming handles against it.
			/// </summary>
			static nint java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override nint ThresholdClass {
				get { return class_ref; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Turns a JNI handle into the managed listener, applying the ownership rule given in
			/// transfer.
			/// </summary>
			public static global::OpenTok.Android.Session.IStreamPropertiesListener? GetObject (nint handle, global::Android.Runtime.JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IStreamPropertiesListener> (handle, transfer);
			}

			/// <summary>
			/// Runs inside the base constructor call, before any wrapper state exists. A handle
			/// whose object does not implement the interface throws InvalidCastException, and the
			/// message names the actual Java class.
			/// </summary>
			static nint Validate (nint handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.Session.StreamPropertiesListener"));
				return handle;
			}

			/// <summary>
			/// Deletes the global class reference only while it is non-zero and then sets it to
			/// zero, so a repeated Dispose does not delete it twice. The base then disposes the
			/// object handle itself.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Constructor that wraps the given handle once Validate has accepted it.
			/// </summary>
			public IStreamPropertiesListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference, which is valid only in the current JNI
				// frame.
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				// The class is promoted to a global reference so that method-ID lookups in later
				// calls, possibly on other threads, can still use it.
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				// The temporary local reference is released straight away, because the global
				// reference now keeps the class alive.
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Shared cache for the onStreamHasAudioChanged marshaling delegate, filled by the
			/// method below.
			/// </summary>
			static Delegate? cb_onStreamHasAudioChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z;
#pragma warning disable 0169
			/// <summary>
			/// Creates the delegate around the static n_ method on the first request, then returns
			/// the cached instance each time; _JniMarshal_PPLLZ_V matches two object handles and
			/// one boolean.
			/// </summary>
			static Delegate GetOnStreamHasAudioChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ZHandler ()
			{
				if (cb_onStreamHasAudioChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z == null)
					cb_onStreamHasAudioChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLZ_V) n_OnStreamHasAudioChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z);
				return cb_onStreamHasAudioChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z;
			}

			/// <summary>
			/// Java-to-.NET entry for audio changes. session and stream are nullable here; only the
			/// listener target is asserted to exist, and a null Java argument reaches the callee as
			/// null.
			/// </summary>
			static void n_OnStreamHasAudioChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_stream, bool hasAudio)
			{
				global::OpenTok.Android.Session.IStreamPropertiesListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IStreamPropertiesListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Session? session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer);
				global::OpenTok.Android.Stream? stream = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_stream, JniHandleOwnership.DoNotTransfer);
				__this.OnStreamHasAudioChanged (session, stream, hasAudio);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance cache of the Java method ID, resolved against this instance's
			/// class_ref; zero means it has not been looked up yet.
			/// </summary>
			IntPtr id_onStreamHasAudioChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z;
			/// <summary>
			/// Forwards the call to the wrapped Java listener's onStreamHasAudioChanged.
			/// </summary>
			public unsafe void OnStreamHasAudioChanged (global::OpenTok.Android.Session? session, global::OpenTok.Android.Stream? stream, bool hasAudio)
			{
				if (id_onStreamHasAudioChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z == IntPtr.Zero)
					id_onStreamHasAudioChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z = JNIEnv.GetMethodID (class_ref, "onStreamHasAudioChanged", "(Lcom/opentok/android/Session;Lcom/opentok/android/Stream;Z)V");
				// Three slots: the session handle, the stream handle and the hasAudio flag.
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (session == null ? IntPtr.Zero : ((global::Java.Lang.Object) session).Handle);
				__args [1] = new JValue (stream == null ? IntPtr.Zero : ((global::Java.Lang.Object) stream).Handle);
				__args [2] = new JValue (hasAudio);
				// Calls the Java method on the wrapped object; a null session or stream has
				// already been turned into a zero handle above.
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onStreamHasAudioChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z, __args);
			}

			/// <summary>
			/// Shared delegate cache for onStreamHasVideoChanged, with the same signature as the
			/// audio callback.
			/// </summary>
			static Delegate? cb_onStreamHasVideoChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z;
#pragma warning disable 0169
			/// <summary>
			/// Same lazy build-and-cache logic as the audio handler, but bound to the video n_
			/// method.
			/// </summary>
			static Delegate GetOnStreamHasVideoChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_ZHandler ()
			{
				if (cb_onStreamHasVideoChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z == null)
					cb_onStreamHasVideoChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLZ_V) n_OnStreamHasVideoChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z);
				return cb_onStreamHasVideoChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z;
			}

			/// <summary>
			/// Resolves the JNI handles to managed peers and passes hasVideo on unchanged.
			/// </summary>
			static void n_OnStreamHasVideoChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_stream, bool hasVideo)
			{
				global::OpenTok.Android.Session.IStreamPropertiesListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IStreamPropertiesListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Session? session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer);
				global::OpenTok.Android.Stream? stream = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_stream, JniHandleOwnership.DoNotTransfer);
				__this.OnStreamHasVideoChanged (session, stream, hasVideo);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method-ID cache for onStreamHasVideoChanged.
			/// </summary>
			IntPtr id_onStreamHasVideoChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z;
			/// <summary>
			/// Calls the Java listener's onStreamHasVideoChanged with the given arguments.
			/// </summary>
			public unsafe void OnStreamHasVideoChanged (global::OpenTok.Android.Session? session, global::OpenTok.Android.Stream? stream, bool hasVideo)
			{
				if (id_onStreamHasVideoChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z == IntPtr.Zero)
					id_onStreamHasVideoChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z = JNIEnv.GetMethodID (class_ref, "onStreamHasVideoChanged", "(Lcom/opentok/android/Session;Lcom/opentok/android/Stream;Z)V");
				// Three slots matching (Session, Stream, Z).
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (session == null ? IntPtr.Zero : ((global::Java.Lang.Object) session).Handle);
				__args [1] = new JValue (stream == null ? IntPtr.Zero : ((global::Java.Lang.Object) stream).Handle);
				__args [2] = new JValue (hasVideo);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onStreamHasVideoChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Z, __args);
			}

			/// <summary>
			/// Delegate cache for the dimensions callback, which adds two int parameters.
			/// </summary>
			static Delegate? cb_onStreamVideoDimensionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_II;
#pragma warning disable 0169
			/// <summary>
			/// _JniMarshal_PPLLII_V matches the two object handles followed by two ints, so this
			/// delegate is built with a different marshaler from the boolean callbacks.
			/// </summary>
			static Delegate GetOnStreamVideoDimensionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_IIHandler ()
			{
				if (cb_onStreamVideoDimensionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_II == null)
					cb_onStreamVideoDimensionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLII_V) n_OnStreamVideoDimensionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_II);
				return cb_onStreamVideoDimensionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_II;
			}

			/// <summary>
			/// width and height arrive as plain ints and are passed on without any range check.
			/// </summary>
			static void n_OnStreamVideoDimensionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_II (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_stream, int width, int height)
			{
				global::OpenTok.Android.Session.IStreamPropertiesListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IStreamPropertiesListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Session? session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer);
				global::OpenTok.Android.Stream? stream = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_stream, JniHandleOwnership.DoNotTransfer);
				__this.OnStreamVideoDimensionsChanged (session, stream, width, height);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method-ID cache for onStreamVideoDimensionsChanged.
			/// </summary>
			IntPtr id_onStreamVideoDimensionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_II;
			/// <summary>
			/// Calls the Java listener's onStreamVideoDimensionsChanged with the given arguments.
			/// </summary>
			public unsafe void OnStreamVideoDimensionsChanged (global::OpenTok.Android.Session? session, global::OpenTok.Android.Stream? stream, int width, int height)
			{
				if (id_onStreamVideoDimensionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_II == IntPtr.Zero)
					id_onStreamVideoDimensionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_II = JNIEnv.GetMethodID (class_ref, "onStreamVideoDimensionsChanged", "(Lcom/opentok/android/Session;Lcom/opentok/android/Stream;II)V");
				// Four slots for the (…II)V signature; for width 1280 and height 720, slot 2 holds
				// 1280 and slot 3 holds 720, so their order must match the Java parameter order.
				JValue* __args = stackalloc JValue [4];
				__args [0] = new JValue (session == null ? IntPtr.Zero : ((global::Java.Lang.Object) session).Handle);
				__args [1] = new JValue (stream == null ? IntPtr.Zero : ((global::Java.Lang.Object) stream).Handle);
				__args [2] = new JValue (width);
				__args [3] = new JValue (height);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onStreamVideoDimensionsChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_II, __args);
			}

			/// <summary>
			/// Delegate cache for the video-type callback; its third argument is a Java object, not
			/// a primitive.
			/// </summary>
			static Delegate? cb_onStreamVideoTypeChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Lcom_opentok_android_Stream_StreamVideoType_;
#pragma warning disable 0169
			/// <summary>
			/// _JniMarshal_PPLLL_V treats all three arguments as object handles, including the
			/// video type.
			/// </summary>
			static Delegate GetOnStreamVideoTypeChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Lcom_opentok_android_Stream_StreamVideoType_Handler ()
			{
				if (cb_onStreamVideoTypeChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Lcom_opentok_android_Stream_StreamVideoType_ == null)
					cb_onStreamVideoTypeChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Lcom_opentok_android_Stream_StreamVideoType_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_OnStreamVideoTypeChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Lcom_opentok_android_Stream_StreamVideoType_);
				return cb_onStreamVideoTypeChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Lcom_opentok_android_Stream_StreamVideoType_;
			}

			/// <summary>
			/// Entry point for video-type changes, receiving three object handles.
			/// </summary>
			static void n_OnStreamVideoTypeChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Lcom_opentok_android_Stream_StreamVideoType_ (IntPtr jnienv, IntPtr native__this, IntPtr native_session, IntPtr native_stream, IntPtr native_videoType)
			{
				global::OpenTok.Android.Session.IStreamPropertiesListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session.IStreamPropertiesListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Session? session = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (native_session, JniHandleOwnership.DoNotTransfer);
				global::OpenTok.Android.Stream? stream = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_stream, JniHandleOwnership.DoNotTransfer);
				// The video type is resolved to its managed peer in the same way as the session
				// and the stream, so a null Java value reaches the callee as null.
				global::OpenTok.Android.Stream.StreamVideoType? videoType = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream.StreamVideoType> (native_videoType, JniHandleOwnership.DoNotTransfer);
				__this.OnStreamVideoTypeChanged (session, stream, videoType);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance method-ID cache for onStreamVideoTypeChanged.
			/// </summary>
			IntPtr id_onStreamVideoTypeChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Lcom_opentok_android_Stream_StreamVideoType_;
			/// <summary>
			/// Calls the Java listener's onStreamVideoTypeChanged with the given arguments.
			/// </summary>
			public unsafe void OnStreamVideoTypeChanged (global::OpenTok.Android.Session? session, global::OpenTok.Android.Stream? stream, global::OpenTok.Android.Stream.StreamVideoType? videoType)
			{
				if (id_onStreamVideoTypeChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Lcom_opentok_android_Stream_StreamVideoType_ == IntPtr.Zero)
					id_onStreamVideoTypeChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Lcom_opentok_android_Stream_StreamVideoType_ = JNIEnv.GetMethodID (class_ref, "onStreamVideoTypeChanged", "(Lcom/opentok/android/Session;Lcom/opentok/android/Stream;Lcom/opentok/android/Stream$StreamVideoType;)V");
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (session == null ? IntPtr.Zero : ((global::Java.Lang.Object) session).Handle);
				__args [1] = new JValue (stream == null ? IntPtr.Zero : ((global::Java.Lang.Object) stream).Handle);
				// The video type is sent as a reference handle, with null turned into a zero
				// handle just like the other two references.
				__args [2] = new JValue (videoType == null ? IntPtr.Zero : ((global::Java.Lang.Object) videoType).Handle);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onStreamVideoTypeChanged_Lcom_opentok_android_Session_Lcom_opentok_android_Stream_Lcom_opentok_android_Stream_StreamVideoType_, __args);
			}

			/// <summary>
			/// Ties the StreamPropertiesListener Java name to this invoker; java_class_ref and the
			/// JniPeerMembers override both read from this field.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/Session$StreamPropertiesListener", typeof (IStreamPropertiesListenerInvoker));
		}
	}

	public partial class Session {

		/// <summary>
		/// Read-only carrier for an audio-changed callback. The session, stream and flag are stored
		/// exactly as received.
		/// </summary>
		public class StreamHasAudioChangedEventArgs : global::System.EventArgs {

			public StreamHasAudioChangedEventArgs (global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream, bool hasAudio)
			{
				this.session = session;
				this.stream = stream;
				this.hasAudio = hasAudio;
			}

			global::OpenTok.Android.Session session;
			public global::OpenTok.Android.Session Session {
				get { return session; }
			}

			global::OpenTok.Android.Stream stream;
			public global::OpenTok.Android.Stream Stream {
				get { return stream; }
			}

			bool hasAudio;
			public bool HasAudio {
				get { return hasAudio; }
			}
		}

		/// <summary>
		/// Read-only carrier for a video-changed callback, with the same layout as the audio
		/// version.
		/// </summary>
		public class StreamHasVideoChangedEventArgs : global::System.EventArgs {

			public StreamHasVideoChangedEventArgs (global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream, bool hasVideo)
			{
				this.session = session;
				this.stream = stream;
				this.hasVideo = hasVideo;
			}

			global::OpenTok.Android.Session session;
			public global::OpenTok.Android.Session Session {
				get { return session; }
			}

			global::OpenTok.Android.Stream stream;
			public global::OpenTok.Android.Stream Stream {
				get { return stream; }
			}

			bool hasVideo;
			public bool HasVideo {
				get { return hasVideo; }
			}
		}

		/// <summary>
		/// Read-only carrier for a dimensions callback. Width and height are stored without any
		/// validation, so a handler receives any value Java reported.
		/// </summary>
		public class StreamVideoDimensionsChangedEventArgs : global::System.EventArgs {

			public StreamVideoDimensionsChangedEventArgs (global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream, int width, int height)
			{
				this.session = session;
				this.stream = stream;
				this.width = width;
				this.height = height;
			}

			global::OpenTok.Android.Session session;
			public global::OpenTok.Android.Session Session {
				get { return session; }
			}

			global::OpenTok.Android.Stream stream;
			public global::OpenTok.Android.Stream Stream {
				get { return stream; }
			}

			int width;
			public int Width {
				get { return width; }
			}

			int height;
			public int Height {
				get { return height; }
			}
		}

		/// <summary>
		/// Read-only carrier for a video-type callback, holding the Java video-type object as
		/// received.
		/// </summary>
		public class StreamVideoTypeChangedEventArgs : global::System.EventArgs {

			public StreamVideoTypeChangedEventArgs (global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream, global::OpenTok.Android.Stream.StreamVideoType videoType)
			{
				this.session = session;
				this.stream = stream;
				this.videoType = videoType;
			}

			global::OpenTok.Android.Session session;
			public global::OpenTok.Android.Session Session {
				get { return session; }
			}

			global::OpenTok.Android.Stream stream;
			public global::OpenTok.Android.Stream Stream {
				get { return stream; }
			}

			global::OpenTok.Android.Stream.StreamVideoType videoType;
			public global::OpenTok.Android.Stream.StreamVideoType VideoType {
				get { return videoType; }
			}
		}

		/// <summary>
		/// Java-visible listener for stream property changes. It has one handler field per
		/// callback, and each callback fires only its own handler.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/opentok/android/Session_StreamPropertiesListenerImplementor")]
		internal sealed class IStreamPropertiesListenerImplementor : global::Java.Lang.Object, IStreamPropertiesListener {
			object sender;

			/// <summary>
			/// Same two-step peer creation as the captions implementor: the constructor returns
			/// early when a handle already exists, and otherwise sets sender after the Java peer is
			/// created.
			/// </summary>
			public IStreamPropertiesListenerImplementor (object sender)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;
				var __ref = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__ref.Handle, JniHandleOwnership.TransferLocalRef);
				JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
				this.sender = sender;
			}

#pragma warning disable 0649
			/// <summary>
			/// The four handler fields are independent of each other; a callback whose handler is
			/// null is dropped without any effect.
			/// </summary>
			public EventHandler<global::OpenTok.Android.Session.StreamHasAudioChangedEventArgs>? OnStreamHasAudioChangedHandler;
			public EventHandler<global::OpenTok.Android.Session.StreamHasVideoChangedEventArgs>? OnStreamHasVideoChangedHandler;
			public EventHandler<global::OpenTok.Android.Session.StreamVideoDimensionsChangedEventArgs>? OnStreamVideoDimensionsChangedHandler;
			public EventHandler<global::OpenTok.Android.Session.StreamVideoTypeChangedEventArgs>? OnStreamVideoTypeChangedHandler;
#pragma warning restore 0649

			/// <summary>
			/// Raises the audio handler with sender and a new event-args object, using a local copy
			/// to guard against a concurrent unsubscribe.
			/// </summary>
			public void OnStreamHasAudioChanged (global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream, bool hasAudio)
			{
				var __h = OnStreamHasAudioChangedHandler;
				if (__h != null)
					__h (sender, new global::OpenTok.Android.Session.StreamHasAudioChangedEventArgs (session, stream, hasAudio));
			}

			/// <summary>
			/// Raises the video handler in the same way as the audio callback.
			/// </summary>
			public void OnStreamHasVideoChanged (global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream, bool hasVideo)
			{
				var __h = OnStreamHasVideoChangedHandler;
				if (__h != null)
					__h (sender, new global::OpenTok.Android.Session.StreamHasVideoChangedEventArgs (session, stream, hasVideo));
			}

			/// <summary>
			/// Raises the dimensions handler, passing width and height on unchanged.
			/// </summary>
			public void OnStreamVideoDimensionsChanged (global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream, int width, int height)
			{
				var __h = OnStreamVideoDimensionsChangedHandler;
				if (__h != null)
					__h (sender, new global::OpenTok.Android.Session.StreamVideoDimensionsChangedEventArgs (session, stream, width, height));
			}

			/// <summary>
			/// Raises the video-type handler with the received type object.
			/// </summary>
			public void OnStreamVideoTypeChanged (global::OpenTok.Android.Session session, global::OpenTok.Android.Stream stream, global::OpenTok.Android.Stream.StreamVideoType videoType)
			{
				var __h = OnStreamVideoTypeChangedHandler;
				if (__h != null)
					__h (sender, new global::OpenTok.Android.Session.StreamVideoTypeChangedEventArgs (session, stream, videoType));
			}

			/// <summary>
			/// Returns true only when all four handlers are null; if just the dimensions handler is
			/// set, the first three checks pass but the last one fails, so the result is false.
			/// </summary>
			internal static bool __IsEmpty (IStreamPropertiesListenerImplementor value)
			{
				return value.OnStreamHasAudioChangedHandler == null && value.OnStreamHasVideoChangedHandler == null && value.OnStreamVideoDimensionsChangedHandler == null && value.OnStreamVideoTypeChangedHandler == null;
			}
		}
	}

	public partial class Session {

		/// <summary>
		/// <para><docs source="java-docs/Session$ReconnectionListener.xml">
		/// <attr path="/interface" name="visibility">public abstract static</attr>
		/// </docs></para>
		/// </summary>
		/// <java-name>
		/// com/opentok/android/Session$ReconnectionListener
		/// </java-name>
		[global::Android.Runtime.Register ("com/opentok/android/Session$ReconnectionListener", "", "OpenTok.Android.Session/IReconnectionListenerInvoker")]
		public interface IReconnectionListener : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {
			/// <summary>
			/// <para><docs source="java-docs/Session$ReconnectionListener.xml#onReconnected(com.opentok.android.Session)">
			/// <attr path="/interface/method[@name='onReconnected' and count(parameter)=1 and parameter[1][@type='com.opentok.android.Session']]" name="visibility">public abstract</attr>
			/// </docs></para>
			/// </summary>
			[global::Android.Runtime.Register ("onReconnected", "(Lcom/opentok/android/Session;)V", "GetOnReconnected_Lcom_opentok_android_Session_Handler:OpenTok.Android.Session/IReconnectionListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnReconnected (Session session);

			/// <summary>
			/// <para><docs source="java-docs/Session$ReconnectionListener.xml#onReconnecting(com.opentok.android.Session)">
			/// <attr path="/interface/method[@name='onReconnecting' and count(parameter)=1 and parameter[1][@type='com.opentok.android.Session']]" name="visibility">public abstract</attr>
			/// </docs></para>
			/// </summary>
			[global::Android.Runtime.Register ("onReconnecting", "(Lcom/opentok/android/Session;)V", "GetOnReconnecting_Lcom_opentok_android_Session_Handler:OpenTok.Android.Session/IReconnectionListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnReconnecting (Session session);
		}
	}
}
