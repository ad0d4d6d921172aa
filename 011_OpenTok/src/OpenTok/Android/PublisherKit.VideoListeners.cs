/*
 * Gives managed code access to the Java publisher's callback interfaces and its video transformer
 * class, with calls bridged over JNI in both directions. Each listener interface carries Register
 * attributes that bind a managed method to a Java method name, a JNI signature and a static
 * connector on an invoker class. Invoker classes wrap a Java object that implements an interface:
 * managed calls reach Java through cached method IDs, and static n_ methods route Java calls back
 * into the managed implementation. Implementor classes are Java-visible peers that turn each Java
 * callback into a .NET event raised with a stored sender. The VideoTransformer constructors create
 * the Java object directly from their arguments.
 */
using System;

using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']"
	public partial class PublisherKit : global::Java.Lang.Object, global::Java.Util.IObserver {
		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='AudioLevelListener']"
		[Register ("com/opentok/android/PublisherKit$AudioLevelListener", "", "OpenTok.Android.PublisherKit/IAudioLevelListenerInvoker")]
		public partial interface IAudioLevelListener : IJavaObject, IDisposable, IJavaPeerable {

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='AudioLevelListener']/method[@name='onAudioLevelUpdated' and count(parameter)=2 and parameter[1][@type='com.opentok.android.PublisherKit'] and parameter[2][@type='float']]"
			[Register ("onAudioLevelUpdated", "(Lcom/opentok/android/PublisherKit;F)V", "GetOnAudioLevelUpdated_Lcom_opentok_android_PublisherKit_FHandler:OpenTok.Android.PublisherKit/IAudioLevelListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnAudioLevelUpdated (global::OpenTok.Android.PublisherKit publisher, float audioLevel);
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='AudioStatsListener']"
		[Register ("com/opentok/android/PublisherKit$AudioStatsListener", "", "OpenTok.Android.PublisherKit/IAudioStatsListenerInvoker")]
		public partial interface IAudioStatsListener : IJavaObject, IDisposable, IJavaPeerable {

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='AudioStatsListener']/method[@name='onAudioStats' and count(parameter)=2 and parameter[1][@type='com.opentok.android.PublisherKit'] and parameter[2][@type='com.opentok.android.PublisherKit.PublisherAudioStats[]']]"
			[Register ("onAudioStats", "(Lcom/opentok/android/PublisherKit;[Lcom/opentok/android/PublisherKit$PublisherAudioStats;)V", "GetOnAudioStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherAudioStats_Handler:OpenTok.Android.PublisherKit/IAudioStatsListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnAudioStats (global::OpenTok.Android.PublisherKit publisher, global::OpenTok.Android.PublisherKit.PublisherAudioStats[] stats);
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='CustomAudioTransformer']"
		[Register ("com/opentok/android/PublisherKit$CustomAudioTransformer", "", "OpenTok.Android.PublisherKit/ICustomAudioTransformerInvoker")]
		public partial interface ICustomAudioTransformer : IJavaObject, IDisposable, IJavaPeerable {

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='CustomAudioTransformer']/method[@name='onTransform' and count(parameter)=1 and parameter[1][@type='com.opentok.android.AudioData']]"
			[Register ("onTransform", "(Lcom/opentok/android/AudioData;)V", "GetOnTransform_Lcom_opentok_android_AudioData_Handler:OpenTok.Android.PublisherKit/ICustomAudioTransformerInvoker, Syrora.Maui.Vonage.Android")]
			void OnTransform (global::OpenTok.Android.AudioData p0);
		}

		[Register ("com/opentok/android/PublisherKit$CustomVideoTransformer", "", "OpenTok.Android.PublisherKit/ICustomVideoTransformerInvoker")]
		public partial interface ICustomVideoTransformer : IJavaObject, IDisposable, IJavaPeerable {

			/// <summary>
			/// The signature declares one parameter of the nested Java Frame type and a void
			/// return, which must match the Java onTransform exactly or method lookup fails.
			/// </summary>
			[Register ("onTransform", "(Lcom/opentok/android/BaseVideoRenderer$Frame;)V", "GetOnTransform_Lcom_opentok_android_BaseVideoRenderer_Frame_Handler:OpenTok.Android.PublisherKit/ICustomVideoTransformerInvoker, Syrora.Maui.Vonage.Android")]
			void OnTransform (global::OpenTok.Android.BaseVideoRenderer.Frame p0);
		}

		public partial class VideoDisableWarningEventArgs : global::System.EventArgs {

			/// <summary>
			/// Only stores the publisher that raised the warning; these arguments have no other
			/// state and cannot be changed after construction.
			/// </summary>
			public VideoDisableWarningEventArgs (global::OpenTok.Android.PublisherKit p0)
			{
				this.p0 = p0;
			}

			/// <summary>
			/// The field is set once in the constructor, and the getter below exposes it read-only.
			/// </summary>
			global::OpenTok.Android.PublisherKit p0;
			public global::OpenTok.Android.PublisherKit P0 {
				get { return p0; }
			}
		}

		public partial class VideoDisableWarningLiftedEventArgs : global::System.EventArgs {

			/// <summary>
			/// Same shape as the warning arguments, but for the callback that reports the warning
			/// has been lifted.
			/// </summary>
			public VideoDisableWarningLiftedEventArgs (global::OpenTok.Android.PublisherKit p0)
			{
				this.p0 = p0;
			}

			global::OpenTok.Android.PublisherKit p0;
			public global::OpenTok.Android.PublisherKit P0 {
				get { return p0; }
			}
		}

		public partial class VideoDisabledEventArgs : global::System.EventArgs {

			/// <summary>
			/// Holds both values the Java onVideoDisabled callback passes: the publisher and a
			/// string, stored unchanged, so null stays null.
			/// </summary>
			public VideoDisabledEventArgs (global::OpenTok.Android.PublisherKit p0, string p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}

			global::OpenTok.Android.PublisherKit p0;
			public global::OpenTok.Android.PublisherKit P0 {
				get { return p0; }
			}

			/// <summary>
			/// The string arrives converted from a Java string by the invoker's native-callback
			/// path, or directly from a managed caller.
			/// </summary>
			string p1;
			public string P1 {
				get { return p1; }
			}
		}

		public partial class VideoEnabledEventArgs : global::System.EventArgs {

			/// <summary>
			/// Mirrors the disabled arguments for the onVideoEnabled callback, with the same
			/// publisher-plus-string pair.
			/// </summary>
			public VideoEnabledEventArgs (global::OpenTok.Android.PublisherKit p0, string p1)
			{
				this.p0 = p0;
				this.p1 = p1;
			}

			global::OpenTok.Android.PublisherKit p0;
			public global::OpenTok.Android.PublisherKit P0 {
				get { return p0; }
			}

			string p1;
			public string P1 {
				get { return p1; }
			}
		}

		[global::Android.Runtime.Register ("mono/com/opentok/android/PublisherKit_VideoListenerImplementor")]
		internal sealed partial class IVideoListenerImplementor : global::Java.Lang.Object, IVideoListener {

			/// <summary>
			/// Passed as the sender argument to every handler this listener raises. It is assigned
			/// only at the end of the constructor, so an instance that takes the early-return path
			/// keeps it null.
			/// </summary>
			object sender;

			/// <summary>
			/// The base call starts with no handle. If the runtime has already attached one, the
			/// Java side created this object, so no second Java instance is made. Otherwise
			/// StartCreateInstance builds the registered Java class via its no-argument
			/// constructor, SetHandle takes over that local reference, and FinishCreateInstance
			/// completes the pairing of the two objects.
			/// </summary>
			public unsafe IVideoListenerImplementor (object sender)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;
				var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
				this.sender = sender;
			}

			/// <summary>
			/// Copying the delegate into a local first means a handler removed on another thread
			/// between the null check and the call cannot cause a NullReferenceException. With no
			/// subscribers the callback does nothing and no arguments object is created.
			/// </summary>
			public void OnVideoDisableWarning (global::OpenTok.Android.PublisherKit p0)
			{
				var __h = OnVideoDisableWarningHandler;
				if (__h != null)
					__h (sender, new global::OpenTok.Android.PublisherKit.VideoDisableWarningEventArgs (p0));
			}
#pragma warning restore 0169

			/// <summary>
			/// A public multicast delegate rather than an event, so callers combine handlers with
			/// += and -=. A single Java callback invokes every attached handler in order.
			/// </summary>
			public System.EventHandler<global::OpenTok.Android.PublisherKit.VideoDisableWarningEventArgs> OnVideoDisableWarningHandler;

			/// <summary>
			/// Uses the same snapshot-then-invoke pattern, raising a new arguments object per
			/// callback.
			/// </summary>
			public void OnVideoDisableWarningLifted (global::OpenTok.Android.PublisherKit p0)
			{
				var __h = OnVideoDisableWarningLiftedHandler;
				if (__h != null)
					__h (sender, new global::OpenTok.Android.PublisherKit.VideoDisableWarningLiftedEventArgs (p0));
			}
#pragma warning restore 0169

			public System.EventHandler<global::OpenTok.Android.PublisherKit.VideoDisableWarningLiftedEventArgs> OnVideoDisableWarningLiftedHandler;

			/// <summary>
			/// Forwards both Java values unchanged into a fresh arguments object, so handlers see
			/// the same string the Java side sent.
			/// </summary>
			public void OnVideoDisabled (global::OpenTok.Android.PublisherKit p0, string p1)
			{
				var __h = OnVideoDisabledHandler;
				if (__h != null)
					__h (sender, new global::OpenTok.Android.PublisherKit.VideoDisabledEventArgs (p0, p1));
			}
#pragma warning restore 0169

			public System.EventHandler<global::OpenTok.Android.PublisherKit.VideoDisabledEventArgs> OnVideoDisabledHandler;

			/// <summary>
			/// Same shape as the disabled path, but for the enabled callback and its own handler
			/// field.
			/// </summary>
			public void OnVideoEnabled (global::OpenTok.Android.PublisherKit p0, string p1)
			{
				var __h = OnVideoEnabledHandler;
				if (__h != null)
					__h (sender, new global::OpenTok.Android.PublisherKit.VideoEnabledEventArgs (p0, p1));
			}
#pragma warning restore 0169

			public System.EventHandler<global::OpenTok.Android.PublisherKit.VideoEnabledEventArgs> OnVideoEnabledHandler;

			/// <summary>
			/// Returns true only when all four handler fields are null; one attached handler of any
			/// kind makes it false.
			/// </summary>
			internal static bool __IsEmpty (IVideoListenerImplementor value)
			{
				return value.OnVideoDisableWarningHandler == null && value.OnVideoDisableWarningLiftedHandler == null && value.OnVideoDisabledHandler == null && value.OnVideoEnabledHandler == null;
			}
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='MuteListener']"
		[Register ("com/opentok/android/PublisherKit$MuteListener", "", "OpenTok.Android.PublisherKit/IMuteListenerInvoker")]
		public partial interface IMuteListener : IJavaObject, IDisposable, IJavaPeerable {

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='MuteListener']/method[@name='onMuteForced' and count(parameter)=1 and parameter[1][@type='com.opentok.android.PublisherKit']]"
			[Register ("onMuteForced", "(Lcom/opentok/android/PublisherKit;)V", "GetOnMuteForced_Lcom_opentok_android_PublisherKit_Handler:OpenTok.Android.PublisherKit/IMuteListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnMuteForced (global::OpenTok.Android.PublisherKit publisher);
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='PublisherListener']"
		[Register ("com/opentok/android/PublisherKit$PublisherListener", "", "OpenTok.Android.PublisherKit/IPublisherListenerInvoker")]
		public partial interface IPublisherListener : IJavaObject, IDisposable, IJavaPeerable {

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='PublisherListener']/method[@name='onError' and count(parameter)=2 and parameter[1][@type='com.opentok.android.PublisherKit'] and parameter[2][@type='com.opentok.android.OpentokError']]"
			[Register ("onError", "(Lcom/opentok/android/PublisherKit;Lcom/opentok/android/OpentokError;)V", "GetOnError_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_OpentokError_Handler:OpenTok.Android.PublisherKit/IPublisherListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnError (global::OpenTok.Android.PublisherKit publisher, global::OpenTok.Android.OpentokError error);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='PublisherListener']/method[@name='onStreamCreated' and count(parameter)=2 and parameter[1][@type='com.opentok.android.PublisherKit'] and parameter[2][@type='com.opentok.android.Stream']]"
			[Register ("onStreamCreated", "(Lcom/opentok/android/PublisherKit;Lcom/opentok/android/Stream;)V", "GetOnStreamCreated_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_Handler:OpenTok.Android.PublisherKit/IPublisherListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnStreamCreated (global::OpenTok.Android.PublisherKit publisher, global::OpenTok.Android.Stream stream);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='PublisherListener']/method[@name='onStreamDestroyed' and count(parameter)=2 and parameter[1][@type='com.opentok.android.PublisherKit'] and parameter[2][@type='com.opentok.android.Stream']]"
			[Register ("onStreamDestroyed", "(Lcom/opentok/android/PublisherKit;Lcom/opentok/android/Stream;)V", "GetOnStreamDestroyed_Lcom_opentok_android_PublisherKit_Lcom_opentok_android_Stream_Handler:OpenTok.Android.PublisherKit/IPublisherListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnStreamDestroyed (global::OpenTok.Android.PublisherKit publisher, global::OpenTok.Android.Stream stream);
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='PublisherRtcStatsReportListener']"
		[Register ("com/opentok/android/PublisherKit$PublisherRtcStatsReportListener", "", "OpenTok.Android.PublisherKit/IPublisherRtcStatsReportListenerInvoker")]
		public partial interface IPublisherRtcStatsReportListener : IJavaObject, IDisposable, IJavaPeerable {

			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='PublisherRtcStatsReportListener']/method[@name='onRtcStatsReport' and count(parameter)=2 and parameter[1][@type='com.opentok.android.PublisherKit'] and parameter[2][@type='com.opentok.android.PublisherKit.PublisherRtcStats[]']]"
			[Register ("onRtcStatsReport", "(Lcom/opentok/android/PublisherKit;[Lcom/opentok/android/PublisherKit$PublisherRtcStats;)V", "GetOnRtcStatsReport_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherRtcStats_Handler:OpenTok.Android.PublisherKit/IPublisherRtcStatsReportListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnRtcStatsReport (global::OpenTok.Android.PublisherKit publisher, global::OpenTok.Android.PublisherKit.PublisherRtcStats[] stats);
		}

		internal partial class IVideoListenerInvoker : global::Java.Lang.Object, IVideoListener {

			/// <summary>
			/// Looks up the Java method ID on the first call and caches it for later calls. The
			/// string is copied into a new Java local reference, a null publisher is sent as a Java
			/// null, and the local string reference is deleted after the call returns.
			/// </summary>
			public unsafe void OnVideoDisabled (global::OpenTok.Android.PublisherKit p0, string p1)
			{
				if (id_onVideoDisabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_ == IntPtr.Zero)
					id_onVideoDisabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onVideoDisabled", "(Lcom/opentok/android/PublisherKit;Ljava/lang/String;)V");
				IntPtr native_p1 = JNIEnv.NewString (p1);
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JValue (native_p1);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onVideoDisabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_, __args);
				JNIEnv.DeleteLocalRef (native_p1);
			}

#pragma warning disable 0169
			/// <summary>
			/// Builds the native-callable delegate once and caches it in a static field, so every
			/// later registration of this Java method reuses the same delegate. The cast picks the
			/// delegate type whose four pointer parameters and void return match the n_ method
			/// below.
			/// </summary>
			static Delegate GetOnVideoEnabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_Handler ()
			{
				if (cb_onVideoEnabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_ == null)
					cb_onVideoEnabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnVideoEnabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_);
				return cb_onVideoEnabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_;
			}

			/// <summary>
			/// Entry point for Java calls. It finds the managed object behind the Java receiver,
			/// for example an implementor that raises events, and converts the publisher and string
			/// arguments. DoNotTransfer is used because the JNI caller still owns those local
			/// references. It then dispatches to the interface method.
			/// </summary>
			static void n_OnVideoEnabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
			{
				global::OpenTok.Android.PublisherKit.IVideoListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IVideoListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::OpenTok.Android.PublisherKit p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (native_p0, JniHandleOwnership.DoNotTransfer);
				string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
				__this.OnVideoEnabled (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Managed-to-Java path for the enabled callback. It resolves and caches the method ID
			/// in the same way, passes a freshly created Java string, and deletes that string's
			/// local reference after the call.
			/// </summary>
			public unsafe void OnVideoEnabled (global::OpenTok.Android.PublisherKit p0, string p1)
			{
				if (id_onVideoEnabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_ == IntPtr.Zero)
					id_onVideoEnabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onVideoEnabled", "(Lcom/opentok/android/PublisherKit;Ljava/lang/String;)V");
				IntPtr native_p1 = JNIEnv.NewString (p1);
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JValue (native_p1);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onVideoEnabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_, __args);
				JNIEnv.DeleteLocalRef (native_p1);
			}

			/// <summary>
			/// Ties this invoker to the Java interface name, which is where its static JNI type
			/// information comes from.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/PublisherKit$VideoListener", typeof (IVideoListenerInvoker));
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/interface[@name='VideoListener']"
		[Register ("com/opentok/android/PublisherKit$VideoListener", "", "OpenTok.Android.PublisherKit/IVideoListenerInvoker")]
		public partial interface IVideoListener : IJavaObject, IDisposable, IJavaPeerable {
			[Register ("onVideoDisableWarning", "(Lcom/opentok/android/PublisherKit;)V", "GetOnVideoDisableWarning_Lcom_opentok_android_PublisherKit_Handler:OpenTok.Android.PublisherKit/IVideoListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnVideoDisableWarning (global::OpenTok.Android.PublisherKit p0);

			[Register ("onVideoDisableWarningLifted", "(Lcom/opentok/android/PublisherKit;)V", "GetOnVideoDisableWarningLifted_Lcom_opentok_android_PublisherKit_Handler:OpenTok.Android.PublisherKit/IVideoListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnVideoDisableWarningLifted (global::OpenTok.Android.PublisherKit p0);

			[Register ("onVideoDisabled", "(Lcom/opentok/android/PublisherKit;Ljava/lang/String;)V", "GetOnVideoDisabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_Handler:OpenTok.Android.PublisherKit/IVideoListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnVideoDisabled (global::OpenTok.Android.PublisherKit p0, string p1);

			[Register ("onVideoEnabled", "(Lcom/opentok/android/PublisherKit;Ljava/lang/String;)V", "GetOnVideoEnabled_Lcom_opentok_android_PublisherKit_Ljava_lang_String_Handler:OpenTok.Android.PublisherKit/IVideoListenerInvoker, Syrora.Maui.Vonage.Android")]
			void OnVideoEnabled (global::OpenTok.Android.PublisherKit p0, string p1);
		}

		public partial class VideoStatsEventArgs : global::System.EventArgs {

			public VideoStatsEventArgs (global::OpenTok.Android.PublisherKit publisher, global::OpenTok.Android.PublisherKit.PublisherVideoStats[] stats)
			{
				this.publisher = publisher;
				this.stats = stats;
			}

			global::OpenTok.Android.PublisherKit publisher;
			public global::OpenTok.Android.PublisherKit Publisher {
				get { return publisher; }
			}

			global::OpenTok.Android.PublisherKit.PublisherVideoStats[] stats;
			public global::OpenTok.Android.PublisherKit.PublisherVideoStats[] Stats {
				get { return stats; }
			}
		}

		[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$VideoStatsListener", DoNotGenerateAcw=true)]
		internal partial class IVideoStatsListenerInvoker : global::Java.Lang.Object, IVideoStatsListener {
			/// <summary>
			/// Holds a global reference to the wrapped object's concrete runtime class, one per
			/// invoker. Method IDs are resolved against it, and Dispose releases it.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Returns the Java interface type itself, not the concrete class, so Validate can test
			/// whether a handle implements the interface.
			/// </summary>
			static IntPtr java_class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Lets the runtime use this invoker's peer member table for the Java interface.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get {
					return _members;
				}
			}

			/// <summary>
			/// Reports the concrete class held in class_ref as the class that Java-side method
			/// resolution is measured against.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get {
					return class_ref;
				}
			}

			/// <summary>
			/// Reports the managed invoker type as the matching managed side of the threshold.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get {
					return _members.ManagedPeerType;
				}
			}

			/// <summary>
			/// Returns the managed wrapper the runtime maps to this handle. The transfer value
			/// tells the runtime whether it now owns the reference.
			/// </summary>
			public static global::OpenTok.Android.PublisherKit.IVideoStatsListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IVideoStatsListener> (handle, transfer);
			}

			/// <summary>
			/// Runs inside the base constructor call, before any wrapper state exists. If the
			/// handle is not an instance of the Java interface it throws InvalidCastException
			/// naming the actual Java class; otherwise it returns the handle unchanged.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.opentok.android.PublisherKit.VideoStatsListener"));
				return handle;
			}

			/// <summary>
			/// The global class reference is deleted at most once, because the field is zeroed
			/// afterwards and a repeated Dispose skips the delete. Base disposal then releases the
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
			/// GetObjectClass returns a local reference that is valid only in the current JNI
			/// frame. It is promoted to a global reference so later calls on any thread can use it,
			/// and the local one is freed right away.
			/// </summary>
			public IVideoStatsListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// A static cache shared by all invoker instances. It stays null until the connector
			/// below first runs.
			/// </summary>
			static Delegate cb_onVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_;
#pragma warning disable 0169
			/// <summary>
			/// Creates the native-callable wrapper around the n_ method once and returns the cached
			/// delegate on every later call.
			/// </summary>
			static Delegate GetOnVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_Handler ()
			{
				if (cb_onVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_ == null)
					cb_onVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_);
				return cb_onVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_;
			}

			/// <summary>
			/// Converts the Java stats array into a managed array, then calls the managed listener.
			/// After that call, a non-null array is copied back into the Java array, so any element
			/// a handler replaced is visible to Java when the callback returns.
			/// </summary>
			static void n_OnVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_ (IntPtr jnienv, IntPtr native__this, IntPtr native_publisher, IntPtr native_stats)
			{
				global::OpenTok.Android.PublisherKit.IVideoStatsListener __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IVideoStatsListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::OpenTok.Android.PublisherKit publisher = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (native_publisher, JniHandleOwnership.DoNotTransfer);
				global::OpenTok.Android.PublisherKit.PublisherVideoStats[] stats = (global::OpenTok.Android.PublisherKit.PublisherVideoStats[]) JNIEnv.GetArray (native_stats, JniHandleOwnership.DoNotTransfer, typeof (global::OpenTok.Android.PublisherKit.PublisherVideoStats));
				__this.OnVideoStats (publisher, stats);
				if (stats != null)
					JNIEnv.CopyArray (stats, native_stats);
			}
#pragma warning restore 0169

			/// <summary>
			/// A per-instance cache, because method IDs are resolved against this instance's
			/// class_ref. IntPtr.Zero means not yet looked up.
			/// </summary>
			IntPtr id_onVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_;
			/// <summary>
			/// Copies the managed array into a new Java array before the call. After the call it
			/// copies the Java contents back into the caller's array and frees the local reference,
			/// but only when stats was non-null; a null array is passed as-is.
			/// </summary>
			public unsafe void OnVideoStats (global::OpenTok.Android.PublisherKit publisher, global::OpenTok.Android.PublisherKit.PublisherVideoStats[] stats)
			{
				if (id_onVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_ == IntPtr.Zero)
					id_onVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_ = JNIEnv.GetMethodID (class_ref, "onVideoStats", "(Lcom/opentok/android/PublisherKit;[Lcom/opentok/android/PublisherKit$PublisherVideoStats;)V");
				IntPtr native_stats = JNIEnv.NewArray (stats);
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (publisher == null ? IntPtr.Zero : ((global::Java.Lang.Object) publisher).Handle);
				__args [1] = new JValue (native_stats);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_onVideoStats_Lcom_opentok_android_PublisherKit_arrayLcom_opentok_android_PublisherKit_PublisherVideoStats_, __args);
				if (stats != null) {
					JNIEnv.CopyArray (native_stats, stats);
					JNIEnv.DeleteLocalRef (native_stats);
				}
			}

			/// <summary>
			/// Binds this invoker to the Java VideoStatsListener interface name for type lookups
			/// and for Validate.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/PublisherKit$VideoStatsListener", typeof (IVideoStatsListenerInvoker));
		}

		[global::Android.Runtime.Register ("mono/com/opentok/android/PublisherKit_VideoStatsListenerImplementor")]
		internal sealed partial class IVideoStatsListenerImplementor : global::Java.Lang.Object, IVideoStatsListener {

			/// <summary>
			/// The object handed to Handler as sender. It stays null if the constructor returns
			/// early because the Java side already supplied the handle.
			/// </summary>
			object sender;

			/// <summary>
			/// Follows the same creation sequence as the video listener implementor: it skips
			/// creation when a handle already exists, and otherwise creates the registered Java
			/// class with its no-argument constructor and takes ownership of the returned local
			/// reference.
			/// </summary>
			public unsafe IVideoStatsListenerImplementor (object sender)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;
				var __r = JniPeerMembers.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				JniPeerMembers.InstanceMethods.FinishCreateInstance ("()V", this, null);
				this.sender = sender;
			}

			/// <summary>
			/// Passes the stats array reference straight into the event arguments. In the
			/// native-callback path, anything handlers write into that array is copied back to Java
			/// afterwards.
			/// </summary>
			public void OnVideoStats (global::OpenTok.Android.PublisherKit publisher, global::OpenTok.Android.PublisherKit.PublisherVideoStats[] stats)
			{
				var __h = Handler;
				if (__h != null)
					__h (sender, new global::OpenTok.Android.PublisherKit.VideoStatsEventArgs (publisher, stats));
			}
#pragma warning restore 0169

			/// <summary>
			/// A single multicast delegate covers the one stats callback, and it is left null when
			/// nothing is attached.
			/// </summary>
			public System.EventHandler<global::OpenTok.Android.PublisherKit.VideoStatsEventArgs> Handler;

			/// <summary>
			/// Returns true only when no handler is attached.
			/// </summary>
			internal static bool __IsEmpty (IVideoStatsListenerImplementor value)
			{
				return value.Handler == null;
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit$VideoTransformer']"
		[global::Android.Runtime.Register ("com/opentok/android/PublisherKit$VideoTransformer", DoNotGenerateAcw=true)]
		public partial class VideoTransformer : global::Java.Lang.Object {
			/// <summary>
			/// The new modifier hides the inherited member of the same name. The value always comes
			/// from the static peer members for the Java VideoTransformer class, not from a
			/// particular instance.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get {
					return _members;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get {
					// Unlike the invoker, the threshold here is the static class of this type,
					// since no per-instance class reference is kept.
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get {
					return _members.ManagedPeerType;
				}
			}

			/// <summary>
			/// Wraps an existing Java reference without creating a new Java object; the transfer
			/// value says who owns that reference.
			/// </summary>
			protected VideoTransformer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/class[@name='VideoTransformer']/constructor[@name='PublisherKit.VideoTransformer' and count(parameter)=3 and parameter[1][@type='com.opentok.android.PublisherKit'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='com.opentok.android.PublisherKit.CustomVideoTransformer']]"
			[Register (".ctor", "(Lcom/opentok/android/PublisherKit;Ljava/lang/String;Lcom/opentok/android/PublisherKit$CustomVideoTransformer;)V", "")]
			public unsafe VideoTransformer (global::OpenTok.Android.PublisherKit __self, string p0, global::OpenTok.Android.PublisherKit.ICustomVideoTransformer p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// The constructor signature's first parameter is the enclosing publisher, whose
				// JNI name comes from the declaring type. For the publisher class registered as
				// com/opentok/android/PublisherKit, this gives the same descriptor as the Register
				// attribute above.
				string __id = "(L" + global::Android.Runtime.JNIEnv.GetJniName (GetType ().DeclaringType) + ";Ljava/lang/String;Lcom/opentok/android/PublisherKit$CustomVideoTransformer;)V";

				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;

				// The Java string is created before the try block, and the finally block deletes
				// its local reference whether or not instance creation throws.
				global::System.IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [3];
					// A null publisher or transformer is passed as a Java null, represented by
					// IntPtr.Zero.
					__args [0] = new JniArgumentValue (__self == null ? IntPtr.Zero : ((global::Java.Lang.Object) __self).Handle);
					__args [1] = new JniArgumentValue (native_p0);
					__args [2] = new JniArgumentValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
					// Keeps the managed wrappers reachable until after the JNI calls, so their
					// Java handles cannot be released while Java is still reading the arguments.
					GC.KeepAlive (__self);
					GC.KeepAlive (p1);
				}
			}

			/// <summary>
			/// Supplies the static JNI type information for the Java VideoTransformer class; both
			/// constructors and the threshold properties use it.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/opentok/android/PublisherKit$VideoTransformer", typeof (global::OpenTok.Android.PublisherKit.VideoTransformer));

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/class[@name='VideoTransformer']/constructor[@name='PublisherKit.VideoTransformer' and count(parameter)=3 and parameter[1][@type='com.opentok.android.PublisherKit'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
			[Register (".ctor", "(Lcom/opentok/android/PublisherKit;Ljava/lang/String;Ljava/lang/String;)V", "")]
			public unsafe VideoTransformer (global::OpenTok.Android.PublisherKit __self, string p0, string p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Same signature-building rule as the other constructor, except the third
				// parameter is a second string.
				string __id = "(L" + global::Android.Runtime.JNIEnv.GetJniName (GetType ().DeclaringType) + ";Ljava/lang/String;Ljava/lang/String;)V";

				if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
					return;

				// Each string gets its own Java local reference, and both are freed in the finally
				// block. Only the publisher needs GC.KeepAlive here, because the strings have
				// already been copied into Java objects.
				global::System.IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
				global::System.IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [3];
					__args [0] = new JniArgumentValue (__self == null ? IntPtr.Zero : ((global::Java.Lang.Object) __self).Handle);
					__args [1] = new JniArgumentValue (native_p0);
					__args [2] = new JniArgumentValue (native_p1);
					var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
					JNIEnv.DeleteLocalRef (native_p1);
					GC.KeepAlive (__self);
				}
			}

		}
	}
}
