/*
 * Binds Java subscriber methods into one partial piece of SubscriberKit. Each bound Java method
 * gets three pieces: a public virtual managed method that calls into Java through _members, a
 * static n_ callback through which Java reaches managed overrides, and a static Get...Handler that
 * builds the delegate for that callback once and caches it. Strings cross as temporary JNI local
 * references, and Java peer objects cross as their Handle. The events at the end give .NET event
 * syntax to the listener setters: a shared implementor object is installed on first subscription
 * and the Java listener is cleared once no handlers remain.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace OpenTok.Android {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.opentok.android']/class[@name='SubscriberKit']"
	public partial class SubscriberKit : global::Java.Lang.Object, global::Java.Util.IObserver {
		/// <summary>
		/// The Register attribute ties this method to the Java name and JNI signature, which here
		/// is one String argument and a void return. Its third argument must spell the handler
		/// getter's name exactly, because the runtime uses that name to find the callback for
		/// Java-side overrides.
		/// </summary>
		[Register ("onVideoEnabled", "(Ljava/lang/String;)V", "GetOnVideoEnabled_Ljava_lang_String_Handler")]
		protected virtual unsafe void OnVideoEnabled (string? p0)
		{
			// The key is the Java method name, a dot, then the JNI signature. _members uses it to
			// look up and cache the Java method ID, so it must match the Java declaration
			// character for character.
			const string __id = "onVideoEnabled.(Ljava/lang/String;)V";
			// Java cannot read a managed string directly, so a new Java string is made as a local
			// reference. That reference belongs to this method and must be released below.
			IntPtr native_p0 = JNIEnv.NewString ((string?)p0);
			try {
				// One argument slot is allocated on the stack for the single parameter. The slot
				// count must equal the number of parameters in the signature.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				// A virtual invocation is used, so a Java subclass override of onVideoEnabled runs
				// instead of the base Java method.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// The local reference is deleted in finally so it is freed even when the Java call
				// throws. Without this, repeated calls on a long-lived native thread could exhaust
				// the JNI local reference table.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// The runtime calls this getter when registering the Java native method named in the
		/// Register attribute. It returns the delegate Java uses to reach
		/// n_SetAudioLevelListener_....
		/// </summary>
		static Delegate GetSetAudioLevelListener_Lcom_opentok_android_SubscriberKit_AudioLevelListener_Handler ()
		{
			// The delegate is created on the first call and reused afterwards. The cached field
			// keeps it reachable, so the garbage collector cannot reclaim a delegate Java still
			// points at.
			if (cb_setAudioLevelListener_Lcom_opentok_android_SubscriberKit_AudioLevelListener_ == null)
				cb_setAudioLevelListener_Lcom_opentok_android_SubscriberKit_AudioLevelListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAudioLevelListener_Lcom_opentok_android_SubscriberKit_AudioLevelListener_);
			return cb_setAudioLevelListener_Lcom_opentok_android_SubscriberKit_AudioLevelListener_;
		}

		/// <summary>
		/// Java calls this when a Java-side call to setAudioLevelListener must reach managed code.
		/// It turns the raw handles back into managed objects, then calls the virtual method.
		/// </summary>
		static void n_SetAudioLevelListener_Lcom_opentok_android_SubscriberKit_AudioLevelListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// DoNotTransfer is used because the JNI references passed in belong to the caller, and
			// the wrapper must not delete them. The lookup finds or creates the managed peer for
			// the Java object.
			global::OpenTok.Android.SubscriberKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// When Java passed null, native_p0 is zero and p0 comes back null. That null reaches
			// SetAudioLevelListener unchanged.
			global::OpenTok.Android.SubscriberKit.IAudioLevelListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.IAudioLevelListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Dispatching through the virtual method lets a managed subclass override intercept
			// listener changes made from Java.
			__this.SetAudioLevelListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// The JNI signature names the nested Java type with a $, which is how nested classes are
		/// written in JNI type descriptors.
		/// </summary>
		[Register ("setAudioLevelListener", "(Lcom/opentok/android/SubscriberKit$AudioLevelListener;)V", "GetSetAudioLevelListener_Lcom_opentok_android_SubscriberKit_AudioLevelListener_Handler")]
		public virtual unsafe void SetAudioLevelListener (global::OpenTok.Android.SubscriberKit.IAudioLevelListener? p0)
		{
			const string __id = "setAudioLevelListener.(Lcom/opentok/android/SubscriberKit$AudioLevelListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null listener is sent as a zero handle, so Java receives null. Any other
				// listener is cast to Java.Lang.Object to get the handle of its Java peer.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// The call reaches the Java setter with the listener's handle as its only
				// argument.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// KeepAlive holds p0 reachable until after the Java call returns. Otherwise the
				// managed peer could be collected and its handle released while Java is still
				// using it.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Handler getter for setAudioStatsListener. It follows the same lazy create-and-cache
		/// pattern as the audio level one.
		/// </summary>
		static Delegate GetSetAudioStatsListener_Lcom_opentok_android_SubscriberKit_AudioStatsListener_Handler ()
		{
			if (cb_setAudioStatsListener_Lcom_opentok_android_SubscriberKit_AudioStatsListener_ == null)
				cb_setAudioStatsListener_Lcom_opentok_android_SubscriberKit_AudioStatsListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAudioStatsListener_Lcom_opentok_android_SubscriberKit_AudioStatsListener_);
			return cb_setAudioStatsListener_Lcom_opentok_android_SubscriberKit_AudioStatsListener_;
		}

		/// <summary>
		/// Java-to-managed entry for setAudioStatsListener. It resolves the peer and the listener
		/// without taking ownership of either handle.
		/// </summary>
		static void n_SetAudioStatsListener_Lcom_opentok_android_SubscriberKit_AudioStatsListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.SubscriberKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A null Java listener yields null here and is passed on as is.
			global::OpenTok.Android.SubscriberKit.IAudioStatsListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.IAudioStatsListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetAudioStatsListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// The Register third argument must match the getter name declared just above.
		/// </summary>
		[Register ("setAudioStatsListener", "(Lcom/opentok/android/SubscriberKit$AudioStatsListener;)V", "GetSetAudioStatsListener_Lcom_opentok_android_SubscriberKit_AudioStatsListener_Handler")]
		public virtual unsafe void SetAudioStatsListener (global::OpenTok.Android.SubscriberKit.IAudioStatsListener? p0)
		{
			const string __id = "setAudioStatsListener.(Lcom/opentok/android/SubscriberKit$AudioStatsListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Null becomes a zero handle; otherwise the peer's handle is used.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the listener peer alive for the duration of the Java call.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Lazily builds and caches the callback delegate for setCaptionsListener.
		/// </summary>
		static Delegate GetSetCaptionsListener_Lcom_opentok_android_SubscriberKit_CaptionsListener_Handler ()
		{
			if (cb_setCaptionsListener_Lcom_opentok_android_SubscriberKit_CaptionsListener_ == null)
				cb_setCaptionsListener_Lcom_opentok_android_SubscriberKit_CaptionsListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetCaptionsListener_Lcom_opentok_android_SubscriberKit_CaptionsListener_);
			return cb_setCaptionsListener_Lcom_opentok_android_SubscriberKit_CaptionsListener_;
		}

		/// <summary>
		/// Converts the JNI handles for setCaptionsListener and forwards them to the virtual
		/// method, so managed overrides see Java-initiated calls.
		/// </summary>
		static void n_SetCaptionsListener_Lcom_opentok_android_SubscriberKit_CaptionsListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.SubscriberKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::OpenTok.Android.SubscriberKit.ICaptionsListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.ICaptionsListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetCaptionsListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Binds SetCaptionsListener to the Java setter with a CaptionsListener parameter and void
		/// return.
		/// </summary>
		[Register ("setCaptionsListener", "(Lcom/opentok/android/SubscriberKit$CaptionsListener;)V", "GetSetCaptionsListener_Lcom_opentok_android_SubscriberKit_CaptionsListener_Handler")]
		public virtual unsafe void SetCaptionsListener (global::OpenTok.Android.SubscriberKit.ICaptionsListener? p0)
		{
			const string __id = "setCaptionsListener.(Lcom/opentok/android/SubscriberKit$CaptionsListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Same null-to-zero-handle rule as the other listener setters.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Lazily builds and caches the callback delegate for setRtcStatsReportListener.
		/// </summary>
		static Delegate GetSetRtcStatsReportListener_Lcom_opentok_android_SubscriberKit_SubscriberRtcStatsReportListener_Handler ()
		{
			if (cb_setRtcStatsReportListener_Lcom_opentok_android_SubscriberKit_SubscriberRtcStatsReportListener_ == null)
				cb_setRtcStatsReportListener_Lcom_opentok_android_SubscriberKit_SubscriberRtcStatsReportListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetRtcStatsReportListener_Lcom_opentok_android_SubscriberKit_SubscriberRtcStatsReportListener_);
			return cb_setRtcStatsReportListener_Lcom_opentok_android_SubscriberKit_SubscriberRtcStatsReportListener_;
		}

		/// <summary>
		/// Java-to-managed entry for setRtcStatsReportListener. Ownership of both handles stays
		/// with the JNI caller.
		/// </summary>
		static void n_SetRtcStatsReportListener_Lcom_opentok_android_SubscriberKit_SubscriberRtcStatsReportListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.SubscriberKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetRtcStatsReportListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// The Java parameter type is the nested SubscriberRtcStatsReportListener, so the managed
		/// parameter uses the matching ISubscriberRtcStatsReportListener interface.
		/// </summary>
		[Register ("setRtcStatsReportListener", "(Lcom/opentok/android/SubscriberKit$SubscriberRtcStatsReportListener;)V", "GetSetRtcStatsReportListener_Lcom_opentok_android_SubscriberKit_SubscriberRtcStatsReportListener_Handler")]
		public virtual unsafe void SetRtcStatsReportListener (global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListener? p0)
		{
			const string __id = "setRtcStatsReportListener.(Lcom/opentok/android/SubscriberKit$SubscriberRtcStatsReportListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Lazily builds and caches the callback delegate for setStreamListener.
		/// </summary>
		static Delegate GetSetStreamListener_Lcom_opentok_android_SubscriberKit_StreamListener_Handler ()
		{
			if (cb_setStreamListener_Lcom_opentok_android_SubscriberKit_StreamListener_ == null)
				cb_setStreamListener_Lcom_opentok_android_SubscriberKit_StreamListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetStreamListener_Lcom_opentok_android_SubscriberKit_StreamListener_);
			return cb_setStreamListener_Lcom_opentok_android_SubscriberKit_StreamListener_;
		}

		/// <summary>
		/// Java-to-managed entry for setStreamListener. The AudioDisabled event below installs its
		/// implementor through the virtual method this reaches.
		/// </summary>
		static void n_SetStreamListener_Lcom_opentok_android_SubscriberKit_StreamListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.SubscriberKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::OpenTok.Android.SubscriberKit.IStreamListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.IStreamListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetStreamListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Binds the Java stream listener setter. Passing null sends a zero handle, which the
		/// AudioDisabled event's remove path relies on to detach its implementor.
		/// </summary>
		[Register ("setStreamListener", "(Lcom/opentok/android/SubscriberKit$StreamListener;)V", "GetSetStreamListener_Lcom_opentok_android_SubscriberKit_StreamListener_Handler")]
		public virtual unsafe void SetStreamListener (global::OpenTok.Android.SubscriberKit.IStreamListener? p0)
		{
			const string __id = "setStreamListener.(Lcom/opentok/android/SubscriberKit$StreamListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// The cast uses a marshal delegate type whose shape matches the callback: two reference
		/// arguments after the environment and instance pointers.
		/// </summary>
		static Delegate GetSetStyle_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_setStyle_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_setStyle_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_SetStyle_Ljava_lang_String_Ljava_lang_String_);
			return cb_setStyle_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed entry for setStyle. It receives two string handles in addition to the
		/// environment and instance.
		/// </summary>
		static void n_SetStyle_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::OpenTok.Android.SubscriberKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Each Java string is copied into a managed string. DoNotTransfer leaves the JNI
			// references to the caller, so nothing is deleted here.
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer)!;
			__this.SetStyle (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Binds SetStyle to the Java setStyle method, which takes two String arguments and returns
		/// void.
		/// </summary>
		[Register ("setStyle", "(Ljava/lang/String;Ljava/lang/String;)V", "GetSetStyle_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void SetStyle (string? p0, string? p1)
		{
			const string __id = "setStyle.(Ljava/lang/String;Ljava/lang/String;)V";
			// Both strings are converted before the try block, and each local reference is freed
			// in finally. The order of p0 and p1 here matches their order in the signature.
			IntPtr native_p0 = JNIEnv.NewString ((string?)p0);
			IntPtr native_p1 = JNIEnv.NewString ((string?)p1);
			try {
				// Two slots, one per String parameter. Slot 0 holds p0 and slot 1 holds p1.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Both local references are released even when the Java call throws, so two are
				// freed per call.
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Lazily builds and caches the callback delegate for setSubscriberListener.
		/// </summary>
		static Delegate GetSetSubscriberListener_Lcom_opentok_android_SubscriberKit_SubscriberListener_Handler ()
		{
			if (cb_setSubscriberListener_Lcom_opentok_android_SubscriberKit_SubscriberListener_ == null)
				cb_setSubscriberListener_Lcom_opentok_android_SubscriberKit_SubscriberListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSubscriberListener_Lcom_opentok_android_SubscriberKit_SubscriberListener_);
			return cb_setSubscriberListener_Lcom_opentok_android_SubscriberKit_SubscriberListener_;
		}

		/// <summary>
		/// Java-to-managed entry for setSubscriberListener. A null Java listener arrives as a null
		/// managed listener.
		/// </summary>
		static void n_SetSubscriberListener_Lcom_opentok_android_SubscriberKit_SubscriberListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.SubscriberKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::OpenTok.Android.SubscriberKit.ISubscriberListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.ISubscriberListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetSubscriberListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Binds the subscriber listener setter. No event in this partial wraps it, so callers use
		/// this method directly.
		/// </summary>
		[Register ("setSubscriberListener", "(Lcom/opentok/android/SubscriberKit$SubscriberListener;)V", "GetSetSubscriberListener_Lcom_opentok_android_SubscriberKit_SubscriberListener_Handler")]
		public virtual unsafe void SetSubscriberListener (global::OpenTok.Android.SubscriberKit.ISubscriberListener? p0)
		{
			const string __id = "setSubscriberListener.(Lcom/opentok/android/SubscriberKit$SubscriberListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Lazily builds and caches the callback delegate for setVideoListener.
		/// </summary>
		static Delegate GetSetVideoListener_Lcom_opentok_android_SubscriberKit_VideoListener_Handler ()
		{
			if (cb_setVideoListener_Lcom_opentok_android_SubscriberKit_VideoListener_ == null)
				cb_setVideoListener_Lcom_opentok_android_SubscriberKit_VideoListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetVideoListener_Lcom_opentok_android_SubscriberKit_VideoListener_);
			return cb_setVideoListener_Lcom_opentok_android_SubscriberKit_VideoListener_;
		}

		/// <summary>
		/// Java-to-managed entry for setVideoListener, forwarding to the virtual setter.
		/// </summary>
		static void n_SetVideoListener_Lcom_opentok_android_SubscriberKit_VideoListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.SubscriberKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::OpenTok.Android.SubscriberKit.IVideoListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.IVideoListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Binds the video listener setter to the Java method with a VideoListener parameter.
		/// </summary>
		[Register ("setVideoListener", "(Lcom/opentok/android/SubscriberKit$VideoListener;)V", "GetSetVideoListener_Lcom_opentok_android_SubscriberKit_VideoListener_Handler")]
		public virtual unsafe void SetVideoListener (global::OpenTok.Android.SubscriberKit.IVideoListener? p0)
		{
			const string __id = "setVideoListener.(Lcom/opentok/android/SubscriberKit$VideoListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Lazily builds and caches the callback delegate for setVideoStatsListener.
		/// </summary>
		static Delegate GetSetVideoStatsListener_Lcom_opentok_android_SubscriberKit_VideoStatsListener_Handler ()
		{
			if (cb_setVideoStatsListener_Lcom_opentok_android_SubscriberKit_VideoStatsListener_ == null)
				cb_setVideoStatsListener_Lcom_opentok_android_SubscriberKit_VideoStatsListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetVideoStatsListener_Lcom_opentok_android_SubscriberKit_VideoStatsListener_);
			return cb_setVideoStatsListener_Lcom_opentok_android_SubscriberKit_VideoStatsListener_;
		}

		/// <summary>
		/// Java-to-managed entry for setVideoStatsListener, forwarding to the virtual setter.
		/// </summary>
		static void n_SetVideoStatsListener_Lcom_opentok_android_SubscriberKit_VideoStatsListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::OpenTok.Android.SubscriberKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::OpenTok.Android.SubscriberKit.IVideoStatsListener? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit.IVideoStatsListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoStatsListener (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Binds the video stats listener setter. Null clears the listener by sending a zero
		/// handle.
		/// </summary>
		[Register ("setVideoStatsListener", "(Lcom/opentok/android/SubscriberKit$VideoStatsListener;)V", "GetSetVideoStatsListener_Lcom_opentok_android_SubscriberKit_VideoStatsListener_Handler")]
		public virtual unsafe void SetVideoStatsListener (global::OpenTok.Android.SubscriberKit.IVideoStatsListener? p0)
		{
			const string __id = "setVideoStatsListener.(Lcom/opentok/android/SubscriberKit$VideoStatsListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Handler getter for update, the one method here that comes from the java.util.Observer
		/// interface the class implements. Without it, Java calls to update on this object would
		/// not reach a managed override.
		/// </summary>
		static Delegate GetUpdate_Ljava_util_Observable_Ljava_lang_Object_Handler ()
		{
			if (cb_update_Ljava_util_Observable_Ljava_lang_Object_ == null)
				cb_update_Ljava_util_Observable_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_Update_Ljava_util_Observable_Ljava_lang_Object_);
			return cb_update_Ljava_util_Observable_Ljava_lang_Object_;
		}

		/// <summary>
		/// Java calls this when an Observable notifies this object. It resolves the observable and
		/// the argument object, either of which may be null.
		/// </summary>
		static void n_Update_Ljava_util_Observable_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::OpenTok.Android.SubscriberKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.SubscriberKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The observable is resolved as a Java.Util.Observable peer without taking ownership
			// of the handle.
			global::Java.Util.Observable? p0 = global::Java.Lang.Object.GetObject<global::Java.Util.Observable> (native_p0, JniHandleOwnership.DoNotTransfer);
			// The notification argument is resolved as a plain Java.Lang.Object, since the Java
			// signature allows any object.
			global::Java.Lang.Object? p1 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.Update (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// The Register signature matches Observer.update, with an Observable and an Object
		/// argument and a void return.
		/// </summary>
		[Register ("update", "(Ljava/util/Observable;Ljava/lang/Object;)V", "GetUpdate_Ljava_util_Observable_Ljava_lang_Object_Handler")]
		public virtual unsafe void Update (global::Java.Util.Observable? p0, global::Java.Lang.Object? p1)
		{
			const string __id = "update.(Ljava/util/Observable;Ljava/lang/Object;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// p0 is cast to Java.Lang.Object to read its Handle. Null becomes a zero handle.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// p1 is already a Java.Lang.Object, so its Handle is read without a cast.
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : p1.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Both arguments are kept alive until the Java call returns, since Java holds only
				// their raw handles during it.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

		/// <summary>
		/// Exposes setAudioLevelListener as a .NET event, so several handlers can share one Java
		/// listener object.
		/// </summary>
		public event EventHandler<global::OpenTok.Android.SubscriberKit.AudioLevelEventArgs> AudioLevel {
			add {
				// The helper reuses the implementor held in weak_implementor_SetAudioLevelListener
				// while it is still alive. Otherwise it creates one through
				// __CreateIAudioLevelListenerImplementor, installs it with SetAudioLevelListener,
				// and then adds the handler to that implementor.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.SubscriberKit.IAudioLevelListener, global::OpenTok.Android.SubscriberKit.IAudioLevelListenerImplementor> (
						ref weak_implementor_SetAudioLevelListener,
						__CreateIAudioLevelListenerImplementor,
						SetAudioLevelListener,
						__h => __h.Handler += value);
			}
			// Detaches a handler from the shared audio level implementor.
			remove {
				// The handler is removed first, then __IsEmpty is checked. For example, with two
				// handlers subscribed, the first removal leaves the listener installed, and the
				// second leaves the implementor empty, so SetAudioLevelListener(null) clears the
				// Java listener.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.SubscriberKit.IAudioLevelListener, global::OpenTok.Android.SubscriberKit.IAudioLevelListenerImplementor>(
						ref weak_implementor_SetAudioLevelListener,
						global::OpenTok.Android.SubscriberKit.IAudioLevelListenerImplementor.__IsEmpty,
						__v => SetAudioLevelListener (null),
						__h => __h.Handler -= value);
			}
		}

		/// <summary>
		/// The implementor is built with this SubscriberKit. Handlers therefore receive this
		/// instance rather than the implementor.
		/// </summary>
		global::OpenTok.Android.SubscriberKit.IAudioLevelListenerImplementor __CreateIAudioLevelListenerImplementor ()
		{
			return new global::OpenTok.Android.SubscriberKit.IAudioLevelListenerImplementor (this);
		}

		/// <summary>
		/// Wraps setAudioStatsListener as an event, following the same shared-implementor pattern
		/// as AudioLevel.
		/// </summary>
		public event EventHandler<global::OpenTok.Android.SubscriberKit.AudioStatsEventArgs> AudioStats {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.SubscriberKit.IAudioStatsListener, global::OpenTok.Android.SubscriberKit.IAudioStatsListenerImplementor> (
						ref weak_implementor_SetAudioStatsListener,
						__CreateIAudioStatsListenerImplementor,
						SetAudioStatsListener,
						__h => __h.Handler += value);
			}
			// When the last AudioStats handler goes away, SetAudioStatsListener(null) detaches the
			// Java listener.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.SubscriberKit.IAudioStatsListener, global::OpenTok.Android.SubscriberKit.IAudioStatsListenerImplementor>(
						ref weak_implementor_SetAudioStatsListener,
						global::OpenTok.Android.SubscriberKit.IAudioStatsListenerImplementor.__IsEmpty,
						__v => SetAudioStatsListener (null),
						__h => __h.Handler -= value);
			}
		}

		global::OpenTok.Android.SubscriberKit.IAudioStatsListenerImplementor __CreateIAudioStatsListenerImplementor ()
		{
			return new global::OpenTok.Android.SubscriberKit.IAudioStatsListenerImplementor (this);
		}

		/// <summary>
		/// Wraps setCaptionsListener as an event. A direct call to SetCaptionsListener passes a
		/// different object to the same Java setter this event uses.
		/// </summary>
		public event EventHandler<global::OpenTok.Android.SubscriberKit.CaptionsEventArgs> Captions {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.SubscriberKit.ICaptionsListener, global::OpenTok.Android.SubscriberKit.ICaptionsListenerImplementor> (
						ref weak_implementor_SetCaptionsListener,
						__CreateICaptionsListenerImplementor,
						SetCaptionsListener,
						__h => __h.Handler += value);
			}
			// Clears the Java captions listener once the implementor reports no handlers remain.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.SubscriberKit.ICaptionsListener, global::OpenTok.Android.SubscriberKit.ICaptionsListenerImplementor>(
						ref weak_implementor_SetCaptionsListener,
						global::OpenTok.Android.SubscriberKit.ICaptionsListenerImplementor.__IsEmpty,
						__v => SetCaptionsListener (null),
						__h => __h.Handler -= value);
			}
		}

		global::OpenTok.Android.SubscriberKit.ICaptionsListenerImplementor __CreateICaptionsListenerImplementor ()
		{
			return new global::OpenTok.Android.SubscriberKit.ICaptionsListenerImplementor (this);
		}

		/// <summary>
		/// Wraps setRtcStatsReportListener as an event backed by one shared
		/// ISubscriberRtcStatsReportListenerImplementor.
		/// </summary>
		public event EventHandler<global::OpenTok.Android.SubscriberKit.SubscriberRtcStatsReportEventArgs> RtcStatsReport {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListener, global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListenerImplementor> (
						ref weak_implementor_SetRtcStatsReportListener,
						__CreateISubscriberRtcStatsReportListenerImplementor,
						SetRtcStatsReportListener,
						__h => __h.Handler += value);
			}
			// Clears the Java RTC stats listener once its implementor reports empty.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListener, global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListenerImplementor>(
						ref weak_implementor_SetRtcStatsReportListener,
						global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListenerImplementor.__IsEmpty,
						__v => SetRtcStatsReportListener (null),
						__h => __h.Handler -= value);
			}
		}

		global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListenerImplementor __CreateISubscriberRtcStatsReportListenerImplementor ()
		{
			return new global::OpenTok.Android.SubscriberKit.ISubscriberRtcStatsReportListenerImplementor (this);
		}

		/// <summary>
		/// Exposes only the audio-disabled callback of the stream listener. The handler is attached
		/// to OnAudioDisabledHandler on the shared stream listener implementor.
		/// </summary>
		public event EventHandler<global::OpenTok.Android.SubscriberKit.AudioDisabledEventArgs> AudioDisabled {
			add {
				// The implementor is cached in weak_implementor_SetStreamListener and installed
				// through SetStreamListener. Other handlers attached to the same implementor share
				// that one Java listener.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.SubscriberKit.IStreamListener, global::OpenTok.Android.SubscriberKit.IStreamListenerImplementor> (
						ref weak_implementor_SetStreamListener,
						__CreateIStreamListenerImplementor,
						SetStreamListener,
						__h => __h.OnAudioDisabledHandler += value);
			}
			// Removes the audio-disabled handler from the shared stream listener implementor.
			remove {
				// SetStreamListener(null) runs only when __IsEmpty reports that the implementor
				// has no handlers left. While any handler remains, the Java stream listener stays
				// installed.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.SubscriberKit.IStreamListener, global::OpenTok.Android.SubscriberKit.IStreamListenerImplementor>(
						ref weak_implementor_SetStreamListener,
						global::OpenTok.Android.SubscriberKit.IStreamListenerImplementor.__IsEmpty,
						__v => SetStreamListener (null),
						__h => __h.OnAudioDisabledHandler -= value);
			}
		}
	}
}
