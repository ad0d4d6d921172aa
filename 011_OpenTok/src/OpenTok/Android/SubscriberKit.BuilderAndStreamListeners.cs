/*
 * Bridges a Java subscriber's builder and listener callbacks to .NET through JNI peer objects.
 * Calls from Java enter through static n_ methods, which resolve the managed peers for the raw
 * handles and call the matching managed method. The implementor classes are Java-registered
 * objects that turn each callback into an EventHandler call with a fixed sender and a new
 * EventArgs object. The invoker classes go the other way: they wrap an existing Java listener and
 * call its methods through method IDs looked up on that object's class. Builder wraps the Java
 * builder, where renderer returns a builder for chaining and build produces the subscriber. Each
 * static callback delegate is created on first request and then reused.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android
{
	public partial class SubscriberKit : global::Java.Lang.Object, global::Java.Util.IObserver {

		/// <summary>
		/// Carries the subscriber and stats pair that IAudioStatsListenerImplementor.OnAudioStats
		/// receives from Java; both references are set once in the constructor and exposed
		/// read-only.
		/// </summary>
		public class AudioStatsEventArgs : EventArgs
		{
			SubscriberKit subscriber;
			SubscriberAudioStats stats;

			public AudioStatsEventArgs (SubscriberKit subscriber, SubscriberAudioStats stats)
			{
				this.subscriber = subscriber;
				this.stats = stats;
			}

			public SubscriberKit Subscriber
			{
				get { return subscriber; }
            }

			public SubscriberAudioStats Stats {
				get { return stats; }
			}
		}

		[global::Android.Runtime.RegisterAttribute ("mono/com/opentok/android/SubscriberKit_AudioStatsListenerImplementor")]
		internal sealed partial class IAudioStatsListenerImplementor : global::Java.Lang.Object, global::OpenTok.Android.SubscriberKit.IAudioStatsListener {

			/// <summary>
			/// Passed unchanged as the sender argument of every Handler call, so listeners see the
			/// object supplied at construction rather than this implementor.
			/// </summary>
			object sender;

			/// <summary>
			/// The base call adopts no Java object. A non-zero Handle means a Java instance already
			/// backs this peer, so the method returns without storing sender. Otherwise it runs the
			/// no-argument constructor of the registered Java class, takes ownership of the
			/// returned local reference, and completes construction.
			/// </summary>
			public unsafe IAudioStatsListenerImplementor (object sender) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;
				var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
				this.sender = sender;
			}

			/// <summary>
			/// Null means no listener is attached; __IsEmpty reports exactly this condition.
			/// </summary>
			public EventHandler<AudioStatsEventArgs>? Handler;

#pragma warning disable 0169
			public void OnAudioStats (global::OpenTok.Android.SubscriberKit subscriber, global::OpenTok.Android.SubscriberKit.SubscriberAudioStats stats)
			{
				// Reading Handler into a local first means a handler removed between the null
				// check and the call cannot cause a null invocation.
				var __h = Handler;
				if (__h != null)
					__h (sender, new AudioStatsEventArgs (subscriber, stats));
			}

			/// <summary>
			/// True only when no delegate is attached; the Java object itself is not consulted.
			/// </summary>
			internal static bool __IsEmpty (IAudioStatsListenerImplementor value)
			{
				return value.Handler == null;
			}
#pragma warning restore 0169
		}

		[Register ("com/opentok/android/SubscriberKit$Builder", DoNotGenerateAcw = true)]
		public partial class Builder : global::Java.Lang.Object {
			/// <summary>
			/// Handle of the Java class reference held by _members; 'new' hides the inherited
			/// member of the same name.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Wraps an existing Java builder; transfer decides whether this peer takes over the
			/// given JNI reference.
			/// </summary>
			protected Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Built on first request by GetBuildHandler and then reused.
			/// </summary>
			static Delegate? cb_build;
#pragma warning disable 0169
			/// <summary>
			/// The Register attribute on Build names this method; the runtime calls it to get the
			/// native entry point when Build is overridden in a managed subclass.
			/// </summary>
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Called from Java; the builder peer is looked up without taking ownership because
			/// Java still owns native__this. The managed result is returned as a new local
			/// reference, which Java then owns.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.SubscriberKit.Builder __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit.Builder']/method[@name='build' and count(parameter)=0]"
			[Register ("build", "()Lcom/opentok/android/SubscriberKit;", "GetBuildHandler")]
			public virtual unsafe global::OpenTok.Android.SubscriberKit Build ()
			{
				const string __id = "build.()Lcom/opentok/android/SubscriberKit;";
				// Calls Java build() virtually and wraps the returned local reference with
				// TransferLocalRef, so the wrapper takes charge of releasing that temporary
				// reference.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef)!;
			}

			/// <summary>
			/// Delegate for the renderer entry point, created once by the handler method below.
			/// </summary>
			static Delegate? cb_renderer_Lcom_opentok_android_BaseVideoRenderer_;
#pragma warning disable 0169
			static Delegate GetRenderer_Lcom_opentok_android_BaseVideoRenderer_Handler ()
			{
				if (cb_renderer_Lcom_opentok_android_BaseVideoRenderer_ == null)
					cb_renderer_Lcom_opentok_android_BaseVideoRenderer_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Renderer_Lcom_opentok_android_BaseVideoRenderer_);
				return cb_renderer_Lcom_opentok_android_BaseVideoRenderer_;
			}

			/// <summary>
			/// Both the builder and the renderer are resolved from handles Java still owns, hence
			/// DoNotTransfer for each. The builder returned by the managed Renderer is converted
			/// back to a local reference for Java.
			/// </summary>
			static IntPtr n_Renderer_Lcom_opentok_android_BaseVideoRenderer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.SubscriberKit.Builder __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.Builder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.BaseVideoRenderer p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoRenderer> (native_p0, JniHandleOwnership.DoNotTransfer)!;
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Renderer (p0));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit.Builder']/method[@name='renderer' and count(parameter)=1 and parameter[1][@type='com.opentok.android.BaseVideoRenderer']]"
			[Register ("renderer", "(Lcom/opentok/android/BaseVideoRenderer;)Lcom/opentok/android/SubscriberKit$Builder;", "GetRenderer_Lcom_opentok_android_BaseVideoRenderer_Handler")]
			public virtual unsafe global::OpenTok.Android.SubscriberKit.Builder Renderer (global::OpenTok.Android.BaseVideoRenderer p0)
			{
				const string __id = "renderer.(Lcom/opentok/android/BaseVideoRenderer;)Lcom/opentok/android/SubscriberKit$Builder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null renderer is sent to Java as a zero handle, which Java receives as
					// null.
					__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
					// Virtual dispatch runs the Java object's own renderer implementation, which
					// returns a builder for chaining.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					// Keeps p0 reachable until the Java call returns, so its Java object cannot be
					// released while Java is still using the handle.
					GC.KeepAlive (p0);
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit.Builder']/constructor[@name='SubscriberKit.Builder' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='com.opentok.android.Stream']]"
			[Register (".ctor", "(Landroid/content/Context;Lcom/opentok/android/Stream;)V", "")]
			public unsafe Builder (global::Android.Content.Context? p0, global::OpenTok.Android.Stream? p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A handle is already set when this peer was made for an existing Java builder; in
				// that case no second Java object is created.
				if (Handle != IntPtr.Zero)
					return;

				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// Null context or stream become Java nulls; otherwise the wrapped Java
					// object's handle is passed.
					__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
					__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
					// The order matters: StartCreateInstance yields the new Java object, SetHandle
					// binds it to this peer and takes ownership of the local reference, and
					// FinishCreateInstance completes construction with the same arguments. The
					// peer is therefore already mapped to its Java object when construction
					// finishes.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Lcom/opentok/android/Stream;)V", ((object) this).GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Lcom/opentok/android/Stream;)V", this, __args);
				} finally {
					// Both arguments stay reachable until the Java constructor has returned.
					GC.KeepAlive (p0);
					GC.KeepAlive (p1);
				}
			}
				/// <summary>
				/// Describes the Java builder class by its JNI name and serves every method and
				/// constructor lookup made by this wrapper.
				/// </summary>
				static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/SubscriberKit$Builder", typeof (Builder));

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// The runtime compares an instance's type against ThresholdClass and ThresholdType to
			/// decide how to dispatch calls made through _members.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

		}

		[global::Android.Runtime.Register ("com/opentok/android/SubscriberKit$CaptionsListener", DoNotGenerateAcw=true)]
		internal partial class ICaptionsListenerInvoker : global::Java.Lang.Object, global::OpenTok.Android.SubscriberKit.ICaptionsListener {
			/// <summary>
			/// Global reference to the concrete Java class of the wrapped listener. It is taken in
			/// the constructor, used to look up method IDs, and released in Dispose.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed peer for handle typed as the listener interface, creating a
			/// wrapper if needed according to transfer.
			/// </summary>
			public static new SubscriberKit.ICaptionsListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<SubscriberKit.ICaptionsListener> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor, so a handle whose object does not implement the
			/// Java captions listener interface throws InvalidCastException naming both classes,
			/// and no wrapper is built around it.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.SubscriberKit.CaptionsListener"));
				return handle;
			}

			/// <summary>
			/// Deletes the global class reference once and zeroes it, so a repeated Dispose skips
			/// the delete; base disposal follows.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public ICaptionsListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference that is valid only in the current JNI
				// frame. It is promoted to a global reference to outlive the frame, and the local
				// one is freed at once.
				IntPtr local_ref  = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/SubscriberKit$CaptionsListener", typeof (ICaptionsListenerInvoker));

			/// <summary>
			/// The interface class itself, used only for the instance check in Validate. Method
			/// lookups use the concrete class_ref instead.
			/// </summary>
			internal static IntPtr java_class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				// Returns the concrete class of the wrapped object rather than the interface
				// class.
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Delegate for Java's onCaptionText, created once by the handler method below.
			/// </summary>
			static Delegate? cb_onCaptionText_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_Z;
#pragma warning disable 0169
			static Delegate GetOnCaptionText_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_ZHandler ()
			{
				if (cb_onCaptionText_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_Z == null)
					cb_onCaptionText_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_OnCaptionText_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_Z);
				return cb_onCaptionText_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_Z;
			}

			/// <summary>
			/// Entry point from Java. It resolves the listener and subscriber peers without taking
			/// ownership and copies the Java string into a .NET string. The resolved listener's
			/// OnCaptionText then receives the boolean unchanged.
			/// </summary>
			static void n_OnCaptionText_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_subscriber, IntPtr native_text, bool isFinal)
			{
				global::OpenTok.Android.SubscriberKit.ICaptionsListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.ICaptionsListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.SubscriberKit subscriber = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_subscriber, JniHandleOwnership.DoNotTransfer)!;
				string? text = JNIEnv.GetString (native_text, JniHandleOwnership.DoNotTransfer);
				__this.OnCaptionText (subscriber, text!, isFinal);
			}
#pragma warning restore 0169

			/// <summary>
			/// Method ID cached per instance on first call; it stays zero until then.
			/// </summary>
			IntPtr id_onCaptionText_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_Z;
			public unsafe void OnCaptionText (global::OpenTok.Android.SubscriberKit? subscriber, string? text, bool isFinal)
			{
				// Looked up on class_ref with the exact JNI signature: subscriber, string,
				// boolean, returning void.
				if (id_onCaptionText_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_Z == IntPtr.Zero)
					id_onCaptionText_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_Z = JNIEnv.GetMethodID (class_ref, "onCaptionText", "(Lcom/opentok/android/SubscriberKit;Ljava/lang/String;Z)V");
				// NewString makes a local reference for the text. It is deleted right after the
				// call so repeated callbacks do not fill the local reference table.
				IntPtr native_text = JNIEnv.NewString (text);
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (subscriber);
				__args [1] = new JValue (native_text);
				__args [2] = new JValue (isFinal);
				// Calls the Java listener's onCaptionText on the wrapped object's handle with the
				// three packed arguments.
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onCaptionText_Lcom_opentok_android_SubscriberKit_Ljava_lang_String_Z, __args);
				JNIEnv.DeleteLocalRef (native_text);
			}

		}

		/// <summary>
		/// Holds the subscriber, caption text and final flag from one OnCaptionText call; the
		/// values are fixed at construction.
		/// </summary>
		public class CaptionsEventArgs : EventArgs
		{
			SubscriberKit subscriber;
			string text;
			bool isFinal;

			public CaptionsEventArgs (SubscriberKit subscriber, string text, bool isFinal)
			{
				this.subscriber = subscriber;
				this.text = text;
				this.isFinal = isFinal;
			}

			public SubscriberKit Subscriber
			{
				get { return subscriber; }
			}

			public string Text {
				get { return text; }
			}

			public bool IsFinal {
				get { return isFinal; }
			}
		}

		[global::Android.Runtime.RegisterAttribute ("mono/com/opentok/android/SubscriberKit_CaptionsListenerImplementor")]
		internal sealed partial class ICaptionsListenerImplementor : global::Java.Lang.Object, global::OpenTok.Android.SubscriberKit.ICaptionsListener {

			/// <summary>
			/// Passed as the sender of every captions Handler call.
			/// </summary>
			object sender;

			/// <summary>
			/// Same construction pattern as the audio stats implementor: it creates a Java object
			/// only when no handle exists yet, and then stores sender.
			/// </summary>
			public unsafe ICaptionsListenerImplementor (object sender) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;
				var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
				this.sender = sender;
			}

			/// <summary>
			/// Null while no captions listener is attached; __IsEmpty reports exactly this.
			/// </summary>
			public EventHandler<CaptionsEventArgs>? Handler;

#pragma warning disable 0169
			public void OnCaptionText (global::OpenTok.Android.SubscriberKit subscriber, string text, bool isFinal)
			{
				// The local copy guards against the handler being removed between the check and
				// the call.
				var __h = Handler;
				if (__h != null)
					__h (sender, new CaptionsEventArgs (subscriber, text, isFinal));
			}

			/// <summary>
			/// True only when Handler is null.
			/// </summary>
			internal static bool __IsEmpty (ICaptionsListenerImplementor value)
			{
				return value.Handler == null;
			}
#pragma warning restore 0169
		}

		[Register ("com/opentok/android/SubscriberKit$StreamListener", "", "OpenTok.Android.SubscriberKit/IStreamListenerInvoker")]
		public partial interface IStreamListener : IJavaObject, IJavaPeerable {
			/// <summary>
			/// Marks the Java interface type (isInterface: true); the default bodies of
			/// OnAudioDisabled and OnAudioEnabled call into Java through it.
			/// </summary>
			private static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/SubscriberKit$StreamListener", typeof (IStreamListener), isInterface: true);

			/// <summary>
			/// Delegate for Java's onAudioDisabled, created on first request and reused.
			/// </summary>
			private static Delegate? cb_onAudioDisabled_Lcom_opentok_android_SubscriberKit_;
#pragma warning disable 0169
			private static Delegate GetOnAudioDisabled_Lcom_opentok_android_SubscriberKit_Handler ()
			{
				if (cb_onAudioDisabled_Lcom_opentok_android_SubscriberKit_ == null)
					cb_onAudioDisabled_Lcom_opentok_android_SubscriberKit_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnAudioDisabled_Lcom_opentok_android_SubscriberKit_);
				return cb_onAudioDisabled_Lcom_opentok_android_SubscriberKit_;
			}

			/// <summary>
			/// Entry point from Java. The listener peer is resolved as the interface, so the call
			/// reaches the implementing type's OnAudioDisabled, or the default body below when the
			/// type has none.
			/// </summary>
			private static void n_OnAudioDisabled_Lcom_opentok_android_SubscriberKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_subscriber)
			{
				global::OpenTok.Android.SubscriberKit.IStreamListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.IStreamListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.SubscriberKit subscriber = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_subscriber, JniHandleOwnership.DoNotTransfer)!;
				__this.OnAudioDisabled (subscriber);
			}
#pragma warning restore 0169

			// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit.StreamListener']/method[@name='onAudioDisabled' and count(parameter)=1 and parameter[1][@type='com.opentok.android.SubscriberKit']]"
			[Register ("onAudioDisabled", "(Lcom/opentok/android/SubscriberKit;)V", "GetOnAudioDisabled_Lcom_opentok_android_SubscriberKit_Handler:OpenTok.Android.SubscriberKit/IStreamListener, Syrora.Maui.Vonage.Android")]
			unsafe void OnAudioDisabled (global::OpenTok.Android.SubscriberKit? subscriber)
			{
				// The key format is name, a dot, then JNI signature; InstanceMethods uses it to
				// find the Java method.
				const string __id = "onAudioDisabled.(Lcom/opentok/android/SubscriberKit;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null subscriber is passed to Java as a zero handle.
					__args [0] = new JniArgumentValue ((subscriber == null) ? IntPtr.Zero : ((global::Java.Lang.Object) subscriber).Handle);
					// Virtual call into the Java object's onAudioDisabled.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps the subscriber reachable for the duration of the Java call.
					GC.KeepAlive (subscriber);
				}
			}

			/// <summary>
			/// Delegate for Java's onAudioEnabled, created on first request and reused.
			/// </summary>
			private static Delegate? cb_onAudioEnabled_Lcom_opentok_android_SubscriberKit_;
#pragma warning disable 0169
			private static Delegate GetOnAudioEnabled_Lcom_opentok_android_SubscriberKit_Handler ()
			{
				if (cb_onAudioEnabled_Lcom_opentok_android_SubscriberKit_ == null)
					cb_onAudioEnabled_Lcom_opentok_android_SubscriberKit_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnAudioEnabled_Lcom_opentok_android_SubscriberKit_);
				return cb_onAudioEnabled_Lcom_opentok_android_SubscriberKit_;
			}

			/// <summary>
			/// Same path as the audio-disabled entry point: both peers are resolved without
			/// ownership, then the interface method is called.
			/// </summary>
			private static void n_OnAudioEnabled_Lcom_opentok_android_SubscriberKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_subscriber)
			{
				global::OpenTok.Android.SubscriberKit.IStreamListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.IStreamListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.SubscriberKit subscriber = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_subscriber, JniHandleOwnership.DoNotTransfer)!;
				__this.OnAudioEnabled (subscriber);
			}
#pragma warning restore 0169

			// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit.StreamListener']/method[@name='onAudioEnabled' and count(parameter)=1 and parameter[1][@type='com.opentok.android.SubscriberKit']]"
			[Register ("onAudioEnabled", "(Lcom/opentok/android/SubscriberKit;)V", "GetOnAudioEnabled_Lcom_opentok_android_SubscriberKit_Handler:OpenTok.Android.SubscriberKit/IStreamListener, Syrora.Maui.Vonage.Android")]
			unsafe void OnAudioEnabled (global::OpenTok.Android.SubscriberKit? subscriber)
			{
				// Key of name plus JNI signature for onAudioEnabled.
				const string __id = "onAudioEnabled.(Lcom/opentok/android/SubscriberKit;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((subscriber == null) ? IntPtr.Zero : ((global::Java.Lang.Object) subscriber).Handle);
					// The subscriber handle, or zero for null, is passed to the Java
					// implementation through a virtual call.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// The subscriber must stay alive until the Java call returns.
					GC.KeepAlive (subscriber);
				}
			}

			// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit.StreamListener']/method[@name='onDisconnected' and count(parameter)=1 and parameter[1][@type='com.opentok.android.SubscriberKit']]"
			[Register ("onDisconnected", "(Lcom/opentok/android/SubscriberKit;)V", "GetStreamDisconnected_Lcom_opentok_android_SubscriberKit_Handler:OpenTok.Android.SubscriberKit/IStreamListenerInvoker, Syrora.Maui.Vonage.Android")]
			void StreamDisconnected (global::OpenTok.Android.SubscriberKit? subscriber);

			// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit.StreamListener']/method[@name='onReconnected' and count(parameter)=1 and parameter[1][@type='com.opentok.android.SubscriberKit']]"
			[Register ("onReconnected", "(Lcom/opentok/android/SubscriberKit;)V", "GetOnReconnected_Lcom_opentok_android_SubscriberKit_Handler:OpenTok.Android.SubscriberKit/IStreamListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnReconnected (global::OpenTok.Android.SubscriberKit? subscriber);
		}

		[global::Android.Runtime.Register ("com/opentok/android/SubscriberKit$StreamListener", DoNotGenerateAcw=true)]
		internal partial class IStreamListenerInvoker : global::Java.Lang.Object, global::OpenTok.Android.SubscriberKit.IStreamListener {
			/// <summary>
			/// Global reference to the concrete class of the wrapped stream listener; the same
			/// lifetime rules apply as in the captions invoker.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the managed peer for handle typed as the stream listener interface.
			/// </summary>
			public static new SubscriberKit.IStreamListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<SubscriberKit.IStreamListener> (handle, transfer);
			}

			/// <summary>
			/// Rejects handles whose object does not implement the Java stream listener interface,
			/// before the base constructor adopts them.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.SubscriberKit.StreamListener"));
				return handle;
			}

			/// <summary>
			/// Releases the global class reference once and clears it before base disposal.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Promotes the object's class to a global reference and frees the temporary local one.
			/// </summary>
			public IStreamListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref  = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// JNI description of the stream listener interface, bound to this invoker type.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/SubscriberKit$StreamListener", typeof (IStreamListenerInvoker));

			/// <summary>
			/// Interface class used by Validate; method IDs come from class_ref instead.
			/// </summary>
			internal static IntPtr java_class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Exposes the interface description to the runtime for calls made through this peer.
			/// </summary>
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Dispatch threshold is the wrapped object's concrete class.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Delegate for Java's onDisconnected, which maps to the managed StreamDisconnected.
			/// </summary>
			static Delegate? cb_onDisconnected_Lcom_opentok_android_SubscriberKit_;
#pragma warning disable 0169
			/// <summary>
			/// Named in the Register attribute on StreamDisconnected, so the runtime uses it to
			/// route Java onDisconnected calls to managed code.
			/// </summary>
			static Delegate GetStreamDisconnected_Lcom_opentok_android_SubscriberKit_Handler ()
			{
				if (cb_onDisconnected_Lcom_opentok_android_SubscriberKit_ == null)
					cb_onDisconnected_Lcom_opentok_android_SubscriberKit_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_StreamDisconnected_Lcom_opentok_android_SubscriberKit_);
				return cb_onDisconnected_Lcom_opentok_android_SubscriberKit_;
			}

			/// <summary>
			/// Resolves both peers without ownership and calls StreamDisconnected on the managed
			/// listener.
			/// </summary>
			static void n_StreamDisconnected_Lcom_opentok_android_SubscriberKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_subscriber)
			{
				global::OpenTok.Android.SubscriberKit.IStreamListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.IStreamListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.SubscriberKit subscriber = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_subscriber, JniHandleOwnership.DoNotTransfer)!;
				__this.StreamDisconnected (subscriber);
			}
#pragma warning restore 0169

			/// <summary>
			/// Method ID for onDisconnected, looked up on first call and kept per instance.
			/// </summary>
			IntPtr id_onDisconnected_Lcom_opentok_android_SubscriberKit_;
			public unsafe void StreamDisconnected (global::OpenTok.Android.SubscriberKit? subscriber)
			{
				// Looked up by the Java name onDisconnected even though the managed method is
				// StreamDisconnected.
				if (id_onDisconnected_Lcom_opentok_android_SubscriberKit_ == IntPtr.Zero)
					id_onDisconnected_Lcom_opentok_android_SubscriberKit_ = JNIEnv.GetMethodID (class_ref, "onDisconnected", "(Lcom/opentok/android/SubscriberKit;)V");
				JValue* __args = stackalloc JValue [1];
				// Only one argument is passed, the subscriber, and no local references are
				// created, so nothing needs freeing afterwards.
				__args [0] = new JValue (subscriber);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onDisconnected_Lcom_opentok_android_SubscriberKit_, __args);
			}

			/// <summary>
			/// Delegate for Java's onReconnected, created once by the handler method below.
			/// </summary>
			static Delegate? cb_onReconnected_Lcom_opentok_android_SubscriberKit_;
#pragma warning disable 0169
			/// <summary>
			/// Named in the Register attribute on the interface's OnReconnected, which lets the
			/// runtime find this entry point.
			/// </summary>
			static Delegate GetOnReconnected_Lcom_opentok_android_SubscriberKit_Handler ()
			{
				if (cb_onReconnected_Lcom_opentok_android_SubscriberKit_ == null)
					cb_onReconnected_Lcom_opentok_android_SubscriberKit_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnReconnected_Lcom_opentok_android_SubscriberKit_);
				return cb_onReconnected_Lcom_opentok_android_SubscriberKit_;
			}

			/// <summary>
			/// Entry point from Java that forwards to the managed OnReconnected of the resolved
			/// listener.
			/// </summary>
			static void n_OnReconnected_Lcom_opentok_android_SubscriberKit_ (IntPtr jnienv, IntPtr native__this, IntPtr native_subscriber)
			{
				global::OpenTok.Android.SubscriberKit.IStreamListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.IStreamListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.SubscriberKit subscriber = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (native_subscriber, JniHandleOwnership.DoNotTransfer)!;
				__this.OnReconnected (subscriber);
			}
#pragma warning restore 0169

			/// <summary>
			/// Cached method ID for onReconnected; zero until the first call.
			/// </summary>
			IntPtr id_onReconnected_Lcom_opentok_android_SubscriberKit_;
			public unsafe void OnReconnected (global::OpenTok.Android.SubscriberKit? subscriber)
			{
				// Looked up on the concrete class with signature (SubscriberKit) returning void.
				if (id_onReconnected_Lcom_opentok_android_SubscriberKit_ == IntPtr.Zero)
					id_onReconnected_Lcom_opentok_android_SubscriberKit_ = JNIEnv.GetMethodID (class_ref, "onReconnected", "(Lcom/opentok/android/SubscriberKit;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (subscriber);
				// Invokes the Java listener's onReconnected on the wrapped handle.
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onReconnected_Lcom_opentok_android_SubscriberKit_, __args);
			}

		}

		/// <summary>
		/// Carries the subscriber that reported an audio-disabled change.
		/// </summary>
		public class AudioDisabledEventArgs : EventArgs
		{
			SubscriberKit subscriber;

			public AudioDisabledEventArgs (SubscriberKit subscriber)
			{
				this.subscriber = subscriber;
			}

			public SubscriberKit Subscriber
			{
				get { return subscriber; }
			}
		}

		/// <summary>
		/// Carries the subscriber that reported an audio-enabled change.
		/// </summary>
		public class AudioEnabledEventArgs : EventArgs
		{
			SubscriberKit subscriber;

			public AudioEnabledEventArgs (SubscriberKit subscriber)
			{
				this.subscriber = subscriber;
			}

			public SubscriberKit Subscriber
			{
				get { return subscriber; }
			}
		}

		/// <summary>
		/// Carries the subscriber passed with a stream listener disconnect.
		/// </summary>
		public class StreamListenerDisconnectedEventArgs : EventArgs
		{
			SubscriberKit subscriber;

			public StreamListenerDisconnectedEventArgs (SubscriberKit subscriber)
			{
				this.subscriber = subscriber;
			}

			public SubscriberKit Subscriber
			{
				get { return subscriber; }
			}
		}

		/// <summary>
		/// Carries the subscriber passed with a reconnect callback.
		/// </summary>
		public class ReconnectedEventArgs : EventArgs
		{
			SubscriberKit subscriber;

			public ReconnectedEventArgs(SubscriberKit subscriber)
			{
				this.subscriber = subscriber;
			}

			public SubscriberKit Subscriber
			{
				get { return subscriber; }
			}
		}

		[global::Android.Runtime.RegisterAttribute ("mono/com/opentok/android/SubscriberKit_StreamListenerImplementor")]
		internal sealed partial class IStreamListenerImplementor : global::Java.Lang.Object, global::OpenTok.Android.SubscriberKit.IStreamListener {

			/// <summary>
			/// Sender object kept for the stream listener handlers below.
			/// </summary>
			object sender;

			/// <summary>
			/// One handler slot for each stream callback; any of them may be null.
			/// </summary>
			public EventHandler<AudioDisabledEventArgs>? OnAudioDisabledHandler;
			public EventHandler<AudioEnabledEventArgs>? OnAudioEnabledHandler;
			public EventHandler<StreamListenerDisconnectedEventArgs>? StreamDisconnectedHandler;
			public EventHandler<ReconnectedEventArgs>? OnReconnectedHandler;
		}
	}
}
