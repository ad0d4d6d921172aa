/*
 * Exposes Java PublisherKit listener callbacks as .NET events, and provides the JNI glue for the
 * audio-level, audio-stats and audio-transformer types nested in PublisherKit. Each event's add
 * accessor uses EventHelper to reuse or create one Java-callable implementor per listener kind,
 * kept in a weak_implementor_ field, register it through the matching Set...Listener method, and
 * attach the handler. Each remove accessor detaches the handler and clears the Java listener once
 * the implementor's __IsEmpty check passes. Implementor classes receive calls from Java and raise
 * an EventHandler with the PublisherKit as sender. Invoker classes go the other way: they wrap a
 * Java listener object so managed code can call it, and route Java-to-managed callbacks through
 * their static n_ methods.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']"
	public partial class PublisherKit : global::Java.Lang.Object, global::Java.Util.IObserver {

		/// <summary>
		/// StreamCreated and StreamDestroyed pass the same weak_implementor_SetPublisherListener
		/// field. Both events therefore share one implementor object and one Java listener slot,
		/// and each subscribes to its own handler field on that implementor.
		/// </summary>
		public event global::System.EventHandler<PublisherKit.StreamCreatedEventArgs> StreamCreated {
								add {
								// EventHelper reuses the implementor held in the weak reference if
								// it is still alive. Otherwise it builds one with
								// __CreateIPublisherListenerImplementor, stores it, and hands it
								// to SetPublisherListener. Only then does the lambda append this
								// handler.
								global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IPublisherListener, PublisherKit.IPublisherListenerImplementor> (
										ref weak_implementor_SetPublisherListener, 
										__CreateIPublisherListenerImplementor,
										SetPublisherListener,
										(__h) => __h.OnStreamCreatedHandler += value);
							}

							// The lambda removes the handler first. The __IsEmpty predicate then
							// decides whether the shared implementor has no handlers left; if so,
							// SetPublisherListener(null) detaches it from the Java side.
							remove {
								global::Java.Interop.EventHelper.RemoveEventHandler<PublisherKit.IPublisherListener, PublisherKit.IPublisherListenerImplementor> (
										ref weak_implementor_SetPublisherListener, 
										PublisherKit.IPublisherListenerImplementor.__IsEmpty, 
										(obj) => SetPublisherListener (null), 
										(__h) => __h.OnStreamCreatedHandler -= value);
							}
						}
		public event global::System.EventHandler<PublisherKit.StreamDestroyedEventArgs> StreamDestroyed {
								add {
								global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IPublisherListener, PublisherKit.IPublisherListenerImplementor> (
										ref weak_implementor_SetPublisherListener, 
										__CreateIPublisherListenerImplementor,
										SetPublisherListener,
										(__h) => __h.OnStreamDestroyedHandler += value);
							}

							remove {
								global::Java.Interop.EventHelper.RemoveEventHandler<PublisherKit.IPublisherListener, PublisherKit.IPublisherListenerImplementor> (
										ref weak_implementor_SetPublisherListener, 
										PublisherKit.IPublisherListenerImplementor.__IsEmpty, 
										(obj) => SetPublisherListener (null), 
										(__h) => __h.OnStreamDestroyedHandler -= value);
							}
						}
		/// <summary>
		/// Passes this PublisherKit as the sender, so every event raised through the implementor
		/// reports this instance as its source.
		/// </summary>
		global::OpenTok.Android.PublisherKit.IPublisherListenerImplementor __CreateIPublisherListenerImplementor () => new PublisherKit.IPublisherListenerImplementor (this);

		/// <summary>
		/// Uses its own weak reference and listener setter, separate from the publisher and video
		/// listeners. Subscribing here therefore never replaces those listeners.
		/// </summary>
		public event global::System.EventHandler<PublisherKit.PublisherRtcStatsReportEventArgs> RtcStatsReport {
						add {
						global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IPublisherRtcStatsReportListener, PublisherKit.IPublisherRtcStatsReportListenerImplementor> (
								ref weak_implementor_SetRtcStatsReportListener, 
								__CreateIPublisherRtcStatsReportListenerImplementor,
								SetRtcStatsReportListener,
								(__h) => __h.Handler += value);
					}

					remove {
						global::Java.Interop.EventHelper.RemoveEventHandler<PublisherKit.IPublisherRtcStatsReportListener, PublisherKit.IPublisherRtcStatsReportListenerImplementor> (
								ref weak_implementor_SetRtcStatsReportListener, 
								PublisherKit.IPublisherRtcStatsReportListenerImplementor.__IsEmpty, 
								(obj) => SetRtcStatsReportListener (null), 
								(__h) => __h.Handler -= value);
					}
				}
		/// <summary>
		/// Factory that EventHelper calls only when no live stats-report implementor exists yet.
		/// </summary>
		global::OpenTok.Android.PublisherKit.IPublisherRtcStatsReportListenerImplementor __CreateIPublisherRtcStatsReportListenerImplementor () => new PublisherKit.IPublisherRtcStatsReportListenerImplementor (this);

		/// <summary>
		/// The four video events (VideoDisableWarning, VideoDisableWarningLifted, VideoDisabled,
		/// VideoEnabled) all share weak_implementor_SetVideoListener. One IVideoListenerImplementor
		/// carries a separate handler field for each of them.
		/// </summary>
		public event global::System.EventHandler<PublisherKit.VideoDisableWarningEventArgs> VideoDisableWarning {
								add {
								global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IVideoListener, PublisherKit.IVideoListenerImplementor> (
										ref weak_implementor_SetVideoListener, 
										__CreateIVideoListenerImplementor,
										SetVideoListener,
										(__h) => __h.OnVideoDisableWarningHandler += value);
							}

							remove {
								global::Java.Interop.EventHelper.RemoveEventHandler<PublisherKit.IVideoListener, PublisherKit.IVideoListenerImplementor> (
										ref weak_implementor_SetVideoListener, 
										PublisherKit.IVideoListenerImplementor.__IsEmpty, 
										(obj) => SetVideoListener (null), 
										(__h) => __h.OnVideoDisableWarningHandler -= value);
							}
						}
		public event global::System.EventHandler<PublisherKit.VideoDisableWarningLiftedEventArgs> VideoDisableWarningLifted {
								add {
								global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IVideoListener, PublisherKit.IVideoListenerImplementor> (
										ref weak_implementor_SetVideoListener, 
										__CreateIVideoListenerImplementor,
										SetVideoListener,
										(__h) => __h.OnVideoDisableWarningLiftedHandler += value);
							}

							remove {
								global::Java.Interop.EventHelper.RemoveEventHandler<PublisherKit.IVideoListener, PublisherKit.IVideoListenerImplementor> (
										ref weak_implementor_SetVideoListener, 
										PublisherKit.IVideoListenerImplementor.__IsEmpty, 
										(obj) => SetVideoListener (null), 
										(__h) => __h.OnVideoDisableWarningLiftedHandler -= value);
							}
						}
		public event global::System.EventHandler<PublisherKit.VideoDisabledEventArgs> VideoDisabled {
								add {
								global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IVideoListener, PublisherKit.IVideoListenerImplementor> (
										ref weak_implementor_SetVideoListener, 
										__CreateIVideoListenerImplementor,
										SetVideoListener,
										(__h) => __h.OnVideoDisabledHandler += value);
							}

							remove {
								global::Java.Interop.EventHelper.RemoveEventHandler<PublisherKit.IVideoListener, PublisherKit.IVideoListenerImplementor> (
										ref weak_implementor_SetVideoListener, 
										PublisherKit.IVideoListenerImplementor.__IsEmpty, 
										(obj) => SetVideoListener (null), 
										(__h) => __h.OnVideoDisabledHandler -= value);
							}
						}
		public event global::System.EventHandler<PublisherKit.VideoEnabledEventArgs> VideoEnabled {
								add {
								global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IVideoListener, PublisherKit.IVideoListenerImplementor> (
										ref weak_implementor_SetVideoListener, 
										__CreateIVideoListenerImplementor,
										SetVideoListener,
										(__h) => __h.OnVideoEnabledHandler += value);
							}

							remove {
								global::Java.Interop.EventHelper.RemoveEventHandler<PublisherKit.IVideoListener, PublisherKit.IVideoListenerImplementor> (
										ref weak_implementor_SetVideoListener, 
										PublisherKit.IVideoListenerImplementor.__IsEmpty, 
										(obj) => SetVideoListener (null), 
										(__h) => __h.OnVideoEnabledHandler -= value);
							}
						}
		/// <summary>
		/// Shared factory for all four video events. Whichever of those events is subscribed first
		/// causes the single implementor to be created.
		/// </summary>
		global::OpenTok.Android.PublisherKit.IVideoListenerImplementor __CreateIVideoListenerImplementor () => new PublisherKit.IVideoListenerImplementor (this);

		/// <summary>
		/// Follows the same add/remove pattern as RtcStatsReport, with a single Handler field on
		/// its own implementor.
		/// </summary>
		public event global::System.EventHandler<PublisherKit.VideoStatsEventArgs> VideoStats {
								add {
								global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IVideoStatsListener, PublisherKit.IVideoStatsListenerImplementor> (
										ref weak_implementor_SetVideoStatsListener, 
										__CreateIVideoStatsListenerImplementor,
										SetVideoStatsListener,
										(__h) => __h.Handler += value);
							}

							remove {
								global::Java.Interop.EventHelper.RemoveEventHandler<PublisherKit.IVideoStatsListener, PublisherKit.IVideoStatsListenerImplementor> (
										ref weak_implementor_SetVideoStatsListener, 
										PublisherKit.IVideoStatsListenerImplementor.__IsEmpty, 
										(obj) => SetVideoStatsListener (null), 
										(__h) => __h.Handler -= value);
							}
						}
		global::OpenTok.Android.PublisherKit.IVideoStatsListenerImplementor __CreateIVideoStatsListenerImplementor () => new PublisherKit.IVideoStatsListenerImplementor (this);

		/// <summary>
		/// JNI member table for the Java class com/opentok/android/PublisherKit. The other partial
		/// parts of PublisherKit use it to resolve and call Java members.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/PublisherKit", typeof (PublisherKit));

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='AudioLevelListener']"
		[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$AudioLevelListener", DoNotGenerateAcw=true)]
		internal class IAudioLevelListenerInvoker : global::Java.Lang.Object, IAudioLevelListener {

			// The IJavaObject implementation
			static readonly	JniPeerMembers _members =  new XAPeerMembers ("com/opentok/android/PublisherKit$AudioLevelListener", typeof (IAudioLevelListenerInvoker));

			/// <summary>
			/// Handle of the declared Java interface class. Validate uses it for the instance-of
			/// check; it is not the runtime class of any particular object.
			/// </summary>
			static IntPtr java_class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Reports class_ref, the runtime class of the wrapped object captured in the
			/// constructor, rather than the declared interface class.
			/// </summary>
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
			/// Global reference to the wrapped object's Java class. It is owned by this invoker,
			/// created in the constructor and released in Dispose.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed peer for a Java handle. The transfer argument decides whether
			/// this call takes over ownership of that handle.
			/// </summary>
			public static global::OpenTok.Android.PublisherKit.IAudioLevelListener? GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IAudioLevelListener> (handle, transfer);
			}

			/// <summary>
			/// Runs as part of the base constructor argument, so a handle that does not implement
			/// AudioLevelListener is rejected with InvalidCastException before any peer is set up.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new System.InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.PublisherKit.AudioLevelListener"));
				return handle;
			}

			/// <summary>
			/// Deletes the class global reference and zeroes the field, so a second Dispose does
			/// not delete it again. The base object is then disposed.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Validate runs before the base constructor takes the handle. The class is first
			/// obtained as a local reference, promoted to a global reference so it outlives the
			/// current JNI frame, and then the local reference is freed.
			/// </summary>
			public IAudioLevelListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer) {
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Cached marshaling delegate. Keeping it in a static field keeps it alive for as long
			/// as native code may call it.
			/// </summary>
			static Delegate? cb_onAudioLevelUpdated_Lcom_opentok_android_PublisherKit_F;
#pragma warning disable 0169
			/// <summary>
			/// Lazily wraps n_OnAudioLevelUpdated in a native-callable delegate on first request,
			/// then returns the cached instance on later calls.
			/// </summary>
			static Delegate GetOnAudioLevelUpdated_Lcom_opentok_android_PublisherKit_FHandler ()
			{
				if (cb_onAudioLevelUpdated_Lcom_opentok_android_PublisherKit_F == null)
					cb_onAudioLevelUpdated_Lcom_opentok_android_PublisherKit_F = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLF_V) n_OnAudioLevelUpdated_Lcom_opentok_android_PublisherKit_F);
				return cb_onAudioLevelUpdated_Lcom_opentok_android_PublisherKit_F;
			}

			/// <summary>
			/// Entry point for Java calling onAudioLevelUpdated on a managed listener. It turns
			/// both handles into managed peers without taking ownership (DoNotTransfer), then
			/// forwards to the managed OnAudioLevelUpdated.
			/// </summary>
			static void n_OnAudioLevelUpdated_Lcom_opentok_android_PublisherKit_F (IntPtr jnienv, IntPtr native__this, IntPtr native_publisher, float audioLevel)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IAudioLevelListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
				var publisher = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (native_publisher, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				__this.OnAudioLevelUpdated (publisher!, audioLevel);
			}
#pragma warning restore 0169

			/// <summary>
			/// Method ID cached per invoker instance. It is looked up on class_ref on the first
			/// call only.
			/// </summary>
			IntPtr id_onAudioLevelUpdated_Lcom_opentok_android_PublisherKit_F;
			/// <summary>
			/// Calls the Java object's onAudioLevelUpdated. The descriptor
			/// "(Lcom/opentok/android/PublisherKit;F)V" selects the overload that takes a
			/// PublisherKit and a float and returns void.
			/// </summary>
			public unsafe void OnAudioLevelUpdated (global::OpenTok.Android.PublisherKit publisher, float audioLevel)
			{
				if (id_onAudioLevelUpdated_Lcom_opentok_android_PublisherKit_F == IntPtr.Zero)
					id_onAudioLevelUpdated_Lcom_opentok_android_PublisherKit_F = JNIEnv.GetMethodID (class_ref, "onAudioLevelUpdated", "(Lcom/opentok/android/PublisherKit;F)V");
				// Packs the two arguments into a stack-allocated JValue array. A null publisher is
				// passed as IntPtr.Zero, which Java receives as null.
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (publisher == null ? IntPtr.Zero : ((global::Java.Lang.Object) publisher).Handle);
				__args [1] = new JValue (audioLevel);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onAudioLevelUpdated_Lcom_opentok_android_PublisherKit_F, __args);
			}

		}

		/// <summary>
		/// Immutable carrier for one audio-level callback. Both values are set in the constructor
		/// and are only readable afterwards.
		/// </summary>
		public class AudioLevelEventArgs : global::System.EventArgs {

			public AudioLevelEventArgs (global::OpenTok.Android.PublisherKit publisher, float audioLevel)
			{
				this.publisher = publisher;
				this.audioLevel = audioLevel;
			}

			global::OpenTok.Android.PublisherKit publisher;
			public global::OpenTok.Android.PublisherKit Publisher {
				get { return publisher; }
			}

			float audioLevel;
			public float AudioLevel {
				get { return audioLevel; }
			}
		}

		/// <summary>
		/// Java-callable peer registered under a mono/ class name. Instances of it are what Java
		/// holds and calls when it delivers audio-level updates.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/opentok/android/PublisherKit_AudioLevelListenerImplementor")]
		internal sealed class IAudioLevelListenerImplementor : global::Java.Lang.Object, IAudioLevelListener {

			/// <summary>
			/// The object passed to handlers as sender. Factory methods like the __Create... ones
			/// above supply the owning PublisherKit here.
			/// </summary>
			object sender;

			/// <summary>
			/// Multicast handler list. It is null when nobody is subscribed, which is exactly the
			/// state __IsEmpty tests for.
			/// </summary>
			public global::System.EventHandler<PublisherKit.AudioLevelEventArgs>? Handler;

			/// <summary>
			/// Starts with a zero handle. If the base already attached a Java handle, it returns at
			/// once. Otherwise StartCreateInstance allocates the Java object, SetHandle takes
			/// ownership of its local reference, and FinishCreateInstance runs the no-argument
			/// "()V" Java constructor.
			/// </summary>
			public unsafe IAudioLevelListenerImplementor (object sender)
				: base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
			{
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;
				var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
				this.sender = sender;
			}

			public void OnAudioLevelUpdated (global::OpenTok.Android.PublisherKit publisher, float audioLevel)
			{
				// Copies Handler into a local first, so a handler removed between the null check
				// and the call cannot make the call throw NullReferenceException.
				var __h = Handler;
				if (__h != null)
					__h (sender, new PublisherKit.AudioLevelEventArgs (publisher, audioLevel));
			}

			/// <summary>
			/// Predicate used by EventHelper.RemoveEventHandler. It returns true once the last
			/// handler is gone, which triggers clearing the Java listener.
			/// </summary>
			internal static bool __IsEmpty (IAudioLevelListenerImplementor value)
			{
				return value.Handler == null;
			}
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='AudioStatsListener']"
		[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$AudioStatsListener", DoNotGenerateAcw=true)]
		internal class IAudioStatsListenerInvoker : global::Java.Lang.Object, IAudioStatsListener {

			// The IJavaObject implementation
			static readonly	JniPeerMembers _members =  new XAPeerMembers ("com/opentok/android/PublisherKit$AudioStatsListener", typeof (IAudioStatsListenerInvoker));

			static IntPtr java_class_ref {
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
				get { return class_ref; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			IntPtr class_ref;

			public static global::OpenTok.Android.PublisherKit.IAudioStatsListener? GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IAudioStatsListener> (handle, transfer);
			}

			/// <summary>
			/// Same guard as the audio-level invoker, checking against the AudioStatsListener
			/// interface instead.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new System.InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.PublisherKit.AudioStatsListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Captures a global reference to the object's runtime class, for use in method-ID
			/// lookup and ThresholdClass.
			/// </summary>
			public IAudioStatsListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer) {
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Cached delegate that keeps the stats marshaling callback alive for native callers.
			/// </summary>
			static Delegate? cb_onAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_;
#pragma warning disable 0169
			static Delegate GetOnAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_Handler ()
			{
				if (cb_onAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_ == null)
					cb_onAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_);
				return cb_onAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_;
			}

			/// <summary>
			/// Entry point for Java calling onAudioStats. The Java array is converted into a
			/// managed PublisherAudioStats[] before the managed OnAudioStats runs.
			/// </summary>
			static void n_OnAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_ (IntPtr jnienv, IntPtr native__this, IntPtr native_publisher, IntPtr native_stats)
			{
				var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IAudioStatsListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
				var publisher = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (native_publisher, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
				// GetArray builds a managed array from the Java array's elements. It does not take
				// ownership of native_stats.
				var stats = (global::OpenTok.Android.PublisherKit.PublisherAudioStats[]?) JNIEnv.GetArray (native_stats, global::Android.Runtime.JniHandleOwnership.DoNotTransfer, typeof (global::OpenTok.Android.PublisherKit.PublisherAudioStats));
				__this.OnAudioStats (publisher!, stats!);
				// Writes the managed elements back into the Java array after the call, so any
				// element the listener replaced is seen by the Java caller. This is skipped when
				// the array is null.
				if (stats != null)
					JNIEnv.CopyArray<global::OpenTok.Android.PublisherKit.PublisherAudioStats> (stats, native_stats);
			}
#pragma warning restore 0169

			/// <summary>
			/// Method ID cached per invoker on first use. The descriptor takes a PublisherKit and
			/// an array of PublisherKit$PublisherAudioStats.
			/// </summary>
			IntPtr id_onAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_;
			public unsafe void OnAudioStats (global::OpenTok.Android.PublisherKit publisher, global::OpenTok.Android.PublisherKit.PublisherAudioStats[]? stats)
			{
				if (id_onAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_ == IntPtr.Zero)
					id_onAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_ = JNIEnv.GetMethodID (class_ref, "onAudioStats", "(Lcom/opentok/android/PublisherKit;[Lcom/opentok/android/PublisherKit$PublisherAudioStats;)V");
				// Creates a Java array from the managed elements for the duration of the call.
				IntPtr native_stats = JNIEnv.NewArray<global::OpenTok.Android.PublisherKit.PublisherAudioStats> (stats);
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (publisher == null ? IntPtr.Zero : ((global::Java.Lang.Object) publisher).Handle);
				__args [1] = new JValue (native_stats);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_, __args);
				// After Java returns, copies the Java array back into stats so changes Java made
				// to the elements are visible to the caller. The local reference to the temporary
				// array is then freed.
				if (stats != null) {
					JNIEnv.CopyArray<global::OpenTok.Android.PublisherKit.PublisherAudioStats> (native_stats, stats);
					JNIEnv.DeleteLocalRef (native_stats);
				}
			}

		}

		/// <summary>
		/// Carries the stats array as the same reference that was passed in. Handlers therefore
		/// see, and can change, the elements the callback delivered.
		/// </summary>
		public class AudioStatsEventArgs : global::System.EventArgs {

			public AudioStatsEventArgs (global::OpenTok.Android.PublisherKit publisher, global::OpenTok.Android.PublisherKit.PublisherAudioStats[] stats)
			{
				this.publisher = publisher;
				this.stats = stats;
			}

			global::OpenTok.Android.PublisherKit publisher;
			public global::OpenTok.Android.PublisherKit Publisher {
				get { return publisher; }
			}

			global::OpenTok.Android.PublisherKit.PublisherAudioStats[] stats;
			public global::OpenTok.Android.PublisherKit.PublisherAudioStats[] Stats {
				get { return stats; }
			}
		}

		/// <summary>
		/// Java-callable peer for audio-stats callbacks, built the same way as the audio-level
		/// implementor.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/opentok/android/PublisherKit_AudioStatsListenerImplementor")]
		internal sealed class IAudioStatsListenerImplementor : global::Java.Lang.Object, IAudioStatsListener {

			object sender;

			/// <summary>
			/// Null when there are no subscribers, which is the condition __IsEmpty reports.
			/// </summary>
			public global::System.EventHandler<PublisherKit.AudioStatsEventArgs>? Handler;

			/// <summary>
			/// The Java object is created only when no handle is attached yet. Its local reference
			/// is handed over to this peer by SetHandle.
			/// </summary>
			public unsafe IAudioStatsListenerImplementor (object sender)
				: base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
			{
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;
				var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
				this.sender = sender;
			}

			/// <summary>
			/// Takes a snapshot of Handler before invoking it, so concurrent unsubscription cannot
			/// cause a null call. Raises the event with the stored sender.
			/// </summary>
			public void OnAudioStats (global::OpenTok.Android.PublisherKit publisher, global::OpenTok.Android.PublisherKit.PublisherAudioStats[] stats)
			{
				var __h = Handler;
				if (__h != null)
					__h (sender, new PublisherKit.AudioStatsEventArgs (publisher, stats));
			}

			/// <summary>
			/// Used on removal to decide when the Java audio-stats listener can be detached.
			/// </summary>
			internal static bool __IsEmpty (IAudioStatsListenerImplementor value)
			{
				return value.Handler == null;
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.AudioTransformer']"
		[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$AudioTransformer", DoNotGenerateAcw=true)]
		public partial class AudioTransformer : global::Java.Lang.Object {

			/// <summary>
			/// Handle of the declared Java class PublisherKit$AudioTransformer. The new modifier
			/// hides the inherited member of the same name.
			/// </summary>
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
			/// Wraps an existing Java object; transfer states who owns the handle from now on.
			/// </summary>
			protected AudioTransformer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit.AudioTransformer']/constructor[@name='PublisherKit.AudioTransformer' and count(parameter)=3 and parameter[1][@type='com.opentok.android.PublisherKit'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='com.opentok.android.PublisherKit.CustomAudioTransformer']]"
			[global::Android.Runtime.Register (".ctor", "(Lcom/opentok/android/PublisherKit;Ljava/lang/String;Lcom/opentok/android/PublisherKit$CustomAudioTransformer;)V", "")]
			public unsafe AudioTransformer (global::OpenTok.Android.PublisherKit __self, string p0, global::OpenTok.Android.PublisherKit.ICustomAudioTransformer p1)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Builds the constructor descriptor from the declaring type's JNI name. The first
				// argument is the outer PublisherKit instance, as a Java inner-class constructor
				// requires. Its shape is (outer PublisherKit, String, CustomAudioTransformer)
				// returning void.
				string __id = "(L" + JNIEnv.GetJniName (GetType ().DeclaringType!) + ";Ljava/lang/String;Lcom/opentok/android/PublisherKit$CustomAudioTransformer;)V";
				// If a handle is already attached, the Java object exists and no new one is
				// created.
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;

				// Converts p0 to a Java string local reference, which is released in the finally
				// block.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [3];
					__args [0] = new JniArgumentValue (__self == null ? IntPtr.Zero : ((global::Java.Lang.Object) __self).Handle);
					__args [1] = new JniArgumentValue (native_p0);
					__args [2] = new JniArgumentValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
					// Keeps __self and p1 reachable until the JNI calls have finished. Without
					// this, the GC could finalize them, and release their Java references, while
					// their handles are still being passed.
					global::System.GC.KeepAlive (__self);
					global::System.GC.KeepAlive (p1);
				}
			}
		}
	}
}
