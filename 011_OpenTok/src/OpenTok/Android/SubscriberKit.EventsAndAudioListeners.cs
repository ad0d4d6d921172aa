/*
 * Bridges the Java subscriber's listener callbacks to .NET events, and wraps two Java listener
 * interfaces so calls can cross in both directions. Each public event adds or removes its handler
 * on an implementor object through Java.Interop.EventHelper. EventHelper creates and registers
 * that implementor with the matching Set...Listener call only when none is held, and clears the
 * Java listener once the implementor reports itself empty. Events that share a weak_implementor
 * field share one Java listener. The invoker classes let managed code call a Java-side listener
 * through a cached JNI method ID, while the implementor class receives Java calls and raises a
 * .NET handler.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']"
	public partial class SubscriberKit : global::Java.Lang.Object, global::Java.Util.IObserver {

		/// <summary>
		/// If no stream implementor is held, the first handler added creates one via
		/// __CreateIStreamListenerImplementor and passes it to SetStreamListener. Later adds,
		/// including those for StreamDisconnected and Reconnected, reuse the implementor in
		/// weak_implementor_SetStreamListener and only attach to its OnAudioEnabledHandler.
		/// </summary>
		public event global::System.EventHandler<AudioEnabledEventArgs> AudioEnabled {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<IStreamListener, IStreamListenerImplementor> (
						ref weak_implementor_SetStreamListener,
						__CreateIStreamListenerImplementor,
						SetStreamListener,
						(__h) => __h.OnAudioEnabledHandler += value
				);
			}
			// Detaches the handler first. If IStreamListenerImplementor.__IsEmpty then returns
			// true, SetStreamListener is called with null so Java stops calling into the
			// implementor.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<IStreamListener, IStreamListenerImplementor> (
						ref weak_implementor_SetStreamListener,
						IStreamListenerImplementor.__IsEmpty,
						(__v) => SetStreamListener ((IStreamListener) null),
						(__h) => __h.OnAudioEnabledHandler -= value
				);
			}
		}

		/// <summary>
		/// Uses the same stream implementor as AudioEnabled and Reconnected; only the delegate
		/// field it touches differs.
		/// </summary>
		public event global::System.EventHandler<StreamListenerDisconnectedEventArgs> StreamDisconnected {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<IStreamListener, IStreamListenerImplementor> (
						ref weak_implementor_SetStreamListener,
						__CreateIStreamListenerImplementor,
						SetStreamListener,
						(__h) => __h.StreamDisconnectedHandler += value
				);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<IStreamListener, IStreamListenerImplementor> (
						ref weak_implementor_SetStreamListener,
						IStreamListenerImplementor.__IsEmpty,
						(__v) => SetStreamListener ((IStreamListener) null),
						(__h) => __h.StreamDisconnectedHandler -= value
				);
			}
		}

		/// <summary>
		/// Adding this handler does not register a second Java listener when AudioEnabled or
		/// StreamDisconnected already created the stream implementor.
		/// </summary>
		public event global::System.EventHandler<ReconnectedEventArgs> Reconnected {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<IStreamListener, IStreamListenerImplementor> (
						ref weak_implementor_SetStreamListener,
						__CreateIStreamListenerImplementor,
						SetStreamListener,
						(__h) => __h.OnReconnectedHandler += value
				);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<IStreamListener, IStreamListenerImplementor> (
						ref weak_implementor_SetStreamListener,
						IStreamListenerImplementor.__IsEmpty,
						(__v) => SetStreamListener ((IStreamListener) null),
						(__h) => __h.OnReconnectedHandler -= value
				);
			}
		}

		/// <summary>
		/// Factory that EventHelper calls only when it holds no stream implementor; this
		/// SubscriberKit is handed to the new implementor.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("CodeQuality", "IDE0051:Remove unused private members", Justification = "Required to implement interface")]
		IStreamListenerImplementor __CreateIStreamListenerImplementor ()
		{
			return new IStreamListenerImplementor (this);
		}

		/// <summary>
		/// The subscriber events keep their own implementor field and setter, separate from the
		/// stream events, so adding Connected leaves the stream listener untouched.
		/// </summary>
		public event global::System.EventHandler<ConnectedEventArgs> Connected {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<ISubscriberListener, ISubscriberListenerImplementor> (
						ref weak_implementor_SetSubscriberListener,
						__CreateISubscriberListenerImplementor,
						SetSubscriberListener,
						(__h) => __h.OnConnectedHandler += value
				);
			}
			// The Java subscriber listener is cleared with SetSubscriberListener(null) only after
			// ISubscriberListenerImplementor.__IsEmpty reports no handlers left.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<ISubscriberListener, ISubscriberListenerImplementor> (
						ref weak_implementor_SetSubscriberListener,
						ISubscriberListenerImplementor.__IsEmpty,
						(__v) => SetSubscriberListener ((ISubscriberListener) null),
						(__h) => __h.OnConnectedHandler -= value
				);
			}
		}

		public event global::System.EventHandler<SubscriberListenerDisconnectedEventArgs> Disconnected {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<ISubscriberListener, ISubscriberListenerImplementor> (
						ref weak_implementor_SetSubscriberListener,
						__CreateISubscriberListenerImplementor,
						SetSubscriberListener,
						(__h) => __h.OnDisconnectedHandler += value
				);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<ISubscriberListener, ISubscriberListenerImplementor> (
						ref weak_implementor_SetSubscriberListener,
						ISubscriberListenerImplementor.__IsEmpty,
						(__v) => SetSubscriberListener ((ISubscriberListener) null),
						(__h) => __h.OnDisconnectedHandler -= value
				);
			}
		}

		public event global::System.EventHandler<ErrorEventArgs> Error {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<ISubscriberListener, ISubscriberListenerImplementor> (
						ref weak_implementor_SetSubscriberListener,
						__CreateISubscriberListenerImplementor,
						SetSubscriberListener,
						(__h) => __h.OnErrorHandler += value
				);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<ISubscriberListener, ISubscriberListenerImplementor> (
						ref weak_implementor_SetSubscriberListener,
						ISubscriberListenerImplementor.__IsEmpty,
						(__v) => SetSubscriberListener ((ISubscriberListener) null),
						(__h) => __h.OnErrorHandler -= value
				);
			}
		}

		/// <summary>
		/// Factory for the implementor shared by Connected, Disconnected and Error.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("CodeQuality", "IDE0051:Remove unused private members", Justification = "Required to implement interface")]
		ISubscriberListenerImplementor __CreateISubscriberListenerImplementor ()
		{
			return new ISubscriberListenerImplementor (this);
		}

		/// <summary>
		/// Five video events share weak_implementor_SetVideoListener, so one
		/// IVideoListenerImplementor and one SetVideoListener registration serve all of them.
		/// </summary>
		public event global::System.EventHandler<VideoDataReceivedEventArgs> VideoDataReceived {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<IVideoListener, IVideoListenerImplementor> (
						ref weak_implementor_SetVideoListener,
						__CreateIVideoListenerImplementor,
						SetVideoListener,
						(__h) => __h.OnVideoDataReceivedHandler += value
				);
			}
			// Removing a handler that was never added still goes through EventHelper; the listener
			// is cleared only if the implementor reports itself empty.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<IVideoListener, IVideoListenerImplementor> (
						ref weak_implementor_SetVideoListener,
						IVideoListenerImplementor.__IsEmpty,
						(__v) => SetVideoListener ((IVideoListener) null),
						(__h) => __h.OnVideoDataReceivedHandler -= value
				);
			}
		}

		public event global::System.EventHandler<VideoDisableWarningEventArgs> VideoDisableWarning {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<IVideoListener, IVideoListenerImplementor> (
						ref weak_implementor_SetVideoListener,
						__CreateIVideoListenerImplementor,
						SetVideoListener,
						(__h) => __h.OnVideoDisableWarningHandler += value
				);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<IVideoListener, IVideoListenerImplementor> (
						ref weak_implementor_SetVideoListener,
						IVideoListenerImplementor.__IsEmpty,
						(__v) => SetVideoListener ((IVideoListener) null),
						(__h) => __h.OnVideoDisableWarningHandler -= value
				);
			}
		}

		public event global::System.EventHandler<VideoDisableWarningLiftedEventArgs> VideoDisableWarningLifted {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<IVideoListener, IVideoListenerImplementor> (
						ref weak_implementor_SetVideoListener,
						__CreateIVideoListenerImplementor,
						SetVideoListener,
						(__h) => __h.OnVideoDisableWarningLiftedHandler += value
				);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<IVideoListener, IVideoListenerImplementor> (
						ref weak_implementor_SetVideoListener,
						IVideoListenerImplementor.__IsEmpty,
						(__v) => SetVideoListener ((IVideoListener) null),
						(__h) => __h.OnVideoDisableWarningLiftedHandler -= value
				);
			}
		}

		public event global::System.EventHandler<VideoDisabledEventArgs> VideoDisabled {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<IVideoListener, IVideoListenerImplementor> (
						ref weak_implementor_SetVideoListener,
						__CreateIVideoListenerImplementor,
						SetVideoListener,
						(__h) => __h.OnVideoDisabledHandler += value
				);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<IVideoListener, IVideoListenerImplementor> (
						ref weak_implementor_SetVideoListener,
						IVideoListenerImplementor.__IsEmpty,
						(__v) => SetVideoListener ((IVideoListener) null),
						(__h) => __h.OnVideoDisabledHandler -= value
				);
			}
		}

		public event global::System.EventHandler<VideoEnabledEventArgs> VideoEnabled {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<IVideoListener, IVideoListenerImplementor> (
						ref weak_implementor_SetVideoListener,
						__CreateIVideoListenerImplementor,
						SetVideoListener,
						(__h) => __h.OnVideoEnabledHandler += value
				);
			}
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<IVideoListener, IVideoListenerImplementor> (
						ref weak_implementor_SetVideoListener,
						IVideoListenerImplementor.__IsEmpty,
						(__v) => SetVideoListener ((IVideoListener) null),
						(__h) => __h.OnVideoEnabledHandler -= value
				);
			}
		}

		/// <summary>
		/// Factory for the single implementor behind the five video events.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("CodeQuality", "IDE0051:Remove unused private members", Justification = "Required to implement interface")]
		IVideoListenerImplementor __CreateIVideoListenerImplementor ()
		{
			return new IVideoListenerImplementor (this);
		}

		/// <summary>
		/// The only event in this file on weak_implementor_SetVideoStatsListener; it attaches to
		/// the implementor's Handler field.
		/// </summary>
		public event global::System.EventHandler<VideoStatsEventArgs> VideoStats {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<IVideoStatsListener, IVideoStatsListenerImplementor> (
						ref weak_implementor_SetVideoStatsListener,
						__CreateIVideoStatsListenerImplementor,
						SetVideoStatsListener,
						(__h) => __h.Handler += value
				);
			}
			// Once __IsEmpty reports the stats implementor empty, SetVideoStatsListener(null)
			// unregisters it from Java.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<IVideoStatsListener, IVideoStatsListenerImplementor> (
						ref weak_implementor_SetVideoStatsListener,
						IVideoStatsListenerImplementor.__IsEmpty,
						(__v) => SetVideoStatsListener ((IVideoStatsListener) null),
						(__h) => __h.Handler -= value
				);
			}
		}

		/// <summary>
		/// Factory for the video stats implementor; runs only when EventHelper holds none.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("CodeQuality", "IDE0051:Remove unused private members", Justification = "Required to implement interface")]
		IVideoStatsListenerImplementor __CreateIVideoStatsListenerImplementor ()
		{
			return new IVideoStatsListenerImplementor (this);
		}

		/// <summary>
		/// Static peer table that binds this managed type to the Java class named in the string;
		/// the runtime uses it for JNI member lookups on SubscriberKit.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/SubscriberKit", typeof (SubscriberKit));

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/interface[@name='AudioLevelListener']"
		[global::Android.Runtime.Register ("com/opentok/android/SubscriberKit$AudioLevelListener", DoNotGenerateAcw=true)]
		internal partial class IAudioLevelListenerInvoker : global::Java.Lang.Object, IAudioLevelListener {
			/// <summary>
			/// Peer table for the invoker, tied to the Java AudioLevelListener interface rather
			/// than to any implementing class.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/SubscriberKit$AudioLevelListener", typeof (IAudioLevelListenerInvoker));

			/// <summary>
			/// Global reference to the runtime class of the wrapped Java object; set in the
			/// constructor and released in Dispose.
			/// </summary>
			global::System.IntPtr class_ref;
			/// <summary>
			/// Static so the native callback delegate stays reachable for as long as native code
			/// may call through it.
			/// </summary>
			static global::System.Delegate cb_onAudioLevelUpdated_Lcom_opentok_android_SubscriberKit_F;
			/// <summary>
			/// Method ID cached per instance after the first OnAudioLevelUpdated call; zero means
			/// not yet looked up.
			/// </summary>
			global::System.IntPtr id_onAudioLevelUpdated_Lcom_opentok_android_SubscriberKit_F;

			/// <summary>
			/// Handle of the Java interface type, which Validate uses for its instance check.
			/// </summary>
			static global::System.IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// Hidden from debugger and editor; gives the base class this invoker's peer table for
			/// member lookups.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Supplies the wrapped object's actual runtime class, rather than the interface, to
			/// the base class.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.IntPtr ThresholdClass {
				get { return class_ref; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Returns the managed wrapper for a Java handle; transfer states whether ownership of
			/// the JNI reference passes with the call.
			/// </summary>
			public static IAudioLevelListener GetObject (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IAudioLevelListener> (handle, transfer);
			}

			/// <summary>
			/// Runs inside the base constructor call, so a handle whose Java object does not
			/// implement AudioLevelListener throws InvalidCastException before any wrapper state is
			/// built.
			/// </summary>
			static global::System.IntPtr Validate (global::System.IntPtr handle)
			{
				if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new global::System.InvalidCastException ("Unable to convert instance of type '" + global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle) + "' to type 'com.opentok.android.SubscriberKit.AudioLevelListener'.");
				return handle;
			}

			/// <summary>
			/// Deletes the global class reference once and zeroes it, so a second Dispose does not
			/// delete the reference again, then lets the base release the object handle.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != global::System.IntPtr.Zero)
					global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = global::System.IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// GetObjectClass returns a local reference that is valid only in the current JNI
			/// frame. It is promoted to a global reference so class_ref outlives the frame, and the
			/// local is then deleted so it does not occupy the local reference table.
			/// </summary>
			public IAudioLevelListenerInvoker (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				var lrefClass = global::Android.Runtime.JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = global::Android.Runtime.JNIEnv.NewGlobalRef (lrefClass);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (lrefClass);
			}

			/// <summary>
			/// Creates the wrapped delegate on first use and returns the cached one afterwards;
			/// JNINativeWrapper.CreateDelegate adds the runtime's exception marshalling around the
			/// static entry point.
			/// </summary>
			static global::System.Delegate GetOnAudioLevelUpdated_Lcom_opentok_android_SubscriberKit_FHandler ()
			{
				if (cb_onAudioLevelUpdated_Lcom_opentok_android_SubscriberKit_F == null)
					cb_onAudioLevelUpdated_Lcom_opentok_android_SubscriberKit_F = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLF_V (n_OnAudioLevelUpdated_Lcom_opentok_android_SubscriberKit_F));
				return cb_onAudioLevelUpdated_Lcom_opentok_android_SubscriberKit_F;
			}

			/// <summary>
			/// Native entry point for Java's onAudioLevelUpdated. Both handles are looked up with
			/// DoNotTransfer because Java still owns those references for the duration of the call.
			/// The call is then forwarded to the managed implementation.
			/// </summary>
			static void n_OnAudioLevelUpdated_Lcom_opentok_android_SubscriberKit_F (global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_subscriber, float audioLevel)
			{
				var __this = global::Java.Lang.Object.GetObject<IAudioLevelListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				var subscriber = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_subscriber, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				__this.OnAudioLevelUpdated (subscriber, audioLevel);
			}

			/// <summary>
			/// Looks the method ID up on class_ref, the object's runtime class, so JNI resolves the
			/// implementation that object actually has.
			/// </summary>
			public unsafe void OnAudioLevelUpdated (global::OpenTok.Android.SubscriberKit subscriber, float audioLevel)
			{
				if (id_onAudioLevelUpdated_Lcom_opentok_android_SubscriberKit_F == global::System.IntPtr.Zero)
					id_onAudioLevelUpdated_Lcom_opentok_android_SubscriberKit_F = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "onAudioLevelUpdated", "(Lcom/opentok/android/SubscriberKit;F)V");

				// Two argument slots, in the same order as the JNI signature: the SubscriberKit
				// first, then the float.
				var __args = stackalloc global::Android.Runtime.JValue [2];
				// A null subscriber becomes a zero handle, which Java receives as null.
				__args [0] = new global::Android.Runtime.JValue ((subscriber == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) subscriber).Handle);
				__args [1] = new global::Android.Runtime.JValue (audioLevel);
				global::Android.Runtime.JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onAudioLevelUpdated_Lcom_opentok_android_SubscriberKit_F, __args);
			}
		}

		/// <summary>
		/// Immutable carrier for one audio level callback; both values are fixed in the
		/// constructor.
		/// </summary>
		public class AudioLevelEventArgs : global::System.EventArgs {
			private SubscriberKit subscriber;
			private float audioLevel;
			
			public AudioLevelEventArgs(SubscriberKit subscriber, float audioLevel)
			{
				this.subscriber = subscriber;
				this.audioLevel = audioLevel;
			}
			
			public SubscriberKit Subscriber {
				get { return this.subscriber; }
			}
			
			public float AudioLevel {
				get { return this.audioLevel; }
			}
		}

		[global::Android.Runtime.Register ("mono/com/opentok/android/SubscriberKit_AudioLevelListenerImplementor")]
		internal sealed partial class IAudioLevelListenerImplementor : global::Java.Lang.Object, IAudioLevelListener	{
			
			/// <summary>
			/// Object passed as sender to every handler; set at the end of the constructor.
			/// </summary>
			object sender;
			
			/// <summary>
			/// The base is built with a zero handle so that the Java peer can be created explicitly
			/// below.
			/// </summary>
			public unsafe IAudioLevelListenerImplementor (object sender)
				: base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
			{
				// A non-zero handle means the Java peer already exists, so construction stops here
				// without creating a second one.
				if (((global::Java.Lang.Object) this).Handle != global::System.IntPtr.Zero)
					return;
				// Creates the Java object through its no-argument constructor. SetHandle takes
				// ownership of the returned local reference, and FinishCreateInstance completes
				// construction before sender is stored.
				var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
				this.sender = sender;
			}
			
	#pragma warning disable 0169
			public global::System.EventHandler<AudioLevelEventArgs> Handler;
			
			/// <summary>
			/// Java calls this through the registered peer and it raises Handler with the stored
			/// sender. With no handlers attached, the callback does nothing.
			/// </summary>
			public void OnAudioLevelUpdated (global::OpenTok.Android.SubscriberKit subscriber, float audioLevel)
			{
				// Copying to a local first means a handler removed between the null check and the
				// call cannot cause a null invocation.
				var __h = Handler;
				if (__h != null)
					__h (sender, new AudioLevelEventArgs (subscriber, audioLevel));
			}
			
			/// <summary>
			/// Returns true when no delegate remains. The events above pass the equivalent check of
			/// their own implementors to RemoveEventHandler to decide when to clear the Java
			/// listener.
			/// </summary>
			internal static bool __IsEmpty (IAudioLevelListenerImplementor value)
			{
				return value.Handler == null;
			}
	#pragma warning restore 0169
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']/interface[@name='AudioStatsListener']"
		[global::Android.Runtime.Register ("com/opentok/android/SubscriberKit$AudioStatsListener", DoNotGenerateAcw=true)]
		internal partial class IAudioStatsListenerInvoker : global::Java.Lang.Object, IAudioStatsListener {
			/// <summary>
			/// Invoker for the Java AudioStatsListener, with the same class reference, validation
			/// and disposal pattern as the audio level invoker but carrying an object argument in
			/// place of the float.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/opentok/android/SubscriberKit$AudioStatsListener", typeof (IAudioStatsListenerInvoker));

			global::System.IntPtr class_ref;
			static global::System.Delegate cb_onAudioStats_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_SubscriberKit_SubscriberAudioStats_;
			/// <summary>
			/// Method ID for onAudioStats, cached per instance on first use; zero means not yet
			/// looked up.
			/// </summary>
			global::System.IntPtr id_onAudioStats_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_SubscriberKit_SubscriberAudioStats_;

			static global::System.IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.IntPtr ThresholdClass {
				get { return class_ref; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			public static IAudioStatsListener GetObject (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IAudioStatsListener> (handle, transfer);
			}

			static global::System.IntPtr Validate (global::System.IntPtr handle)
			{
				if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new global::System.InvalidCastException ("Unable to convert instance of type '" + global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle) + "' to type 'com.opentok.android.SubscriberKit.AudioStatsListener'.");
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != global::System.IntPtr.Zero)
					global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = global::System.IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Keeps only a global class reference; the local reference from GetObjectClass is
			/// released before the constructor returns.
			/// </summary>
			public IAudioStatsListenerInvoker (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				var lrefClass = global::Android.Runtime.JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = global::Android.Runtime.JNIEnv.NewGlobalRef (lrefClass);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (lrefClass);
			}

			/// <summary>
			/// Builds the callback delegate once and keeps it in the static field, so repeated
			/// registrations reuse the same delegate.
			/// </summary>
			static global::System.Delegate GetOnAudioStats_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_SubscriberKit_SubscriberAudioStats_Handler ()
			{
				if (cb_onAudioStats_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_SubscriberKit_SubscriberAudioStats_ == null)
					cb_onAudioStats_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_SubscriberKit_SubscriberAudioStats_ = global::Android.Runtime.JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLL_V (n_OnAudioStats_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_SubscriberKit_SubscriberAudioStats_));
				return cb_onAudioStats_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_SubscriberKit_SubscriberAudioStats_;
			}

			/// <summary>
			/// Native entry point for onAudioStats. Each of the three handles is wrapped without
			/// taking ownership, and the stats handle maps to a SubscriberAudioStats wrapper.
			/// </summary>
			static void n_OnAudioStats_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_SubscriberKit_SubscriberAudioStats_ (global::System.IntPtr jnienv, global::System.IntPtr native__this, global::System.IntPtr native_subscriber, global::System.IntPtr native_stats)
			{
				var __this = global::Java.Lang.Object.GetObject<IAudioStatsListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				var subscriber = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_subscriber, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				var stats = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.SubscriberAudioStats> (native_stats, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				__this.OnAudioStats (subscriber, stats);
			}

			/// <summary>
			/// The JNI signature string must match the Java method exactly, or GetMethodID finds no
			/// method.
			/// </summary>
			public unsafe void OnAudioStats (global::OpenTok.Android.SubscriberKit subscriber, global::OpenTok.Android.SubscriberKit.SubscriberAudioStats stats)
			{
				if (id_onAudioStats_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_SubscriberKit_SubscriberAudioStats_ == global::System.IntPtr.Zero)
					id_onAudioStats_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_SubscriberKit_SubscriberAudioStats_ = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "onAudioStats", "(Lcom/opentok/android/SubscriberKit;Lcom/opentok/android/SubscriberKit$SubscriberAudioStats;)V");

				var __args = stackalloc global::Android.Runtime.JValue [2];
				__args [0] = new global::Android.Runtime.JValue ((subscriber == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) subscriber).Handle);
				// Either argument may be null; each null becomes a zero handle. For example,
				// OnAudioStats(sub, null) passes sub's handle and a Java null.
				__args [1] = new global::Android.Runtime.JValue ((stats == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) stats).Handle);
				global::Android.Runtime.JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onAudioStats_Lcom_opentok_android_SubscriberKit_Lcom_opentok_android_SubscriberKit_SubscriberAudioStats_, __args);
			}
		}
	}
}
