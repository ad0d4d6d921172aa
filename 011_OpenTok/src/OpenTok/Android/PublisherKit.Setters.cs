/*
 * Lets .NET code call a set of Java instance methods on the bound publisher object, and lets Java
 * call back into .NET overrides of those same methods. Each Java method follows the same pattern.
 * A public or protected virtual wrapper packs its arguments into JNI values and invokes the Java
 * method through the shared `_members` cache. A static `n_` method receives calls coming from
 * Java, rebuilds managed objects from the raw handles and calls the virtual wrapper. A
 * `Get…Handler` connector, named in the `Register` attribute, builds and caches the delegate for
 * that `n_` method. The events at the end turn .NET handler lists into a single Java listener
 * object per listener kind, installed or cleared through the matching setter.
 */
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Util;
using System;
using System.Collections.Generic;
namespace OpenTok.Android
{
	public partial class PublisherKit : global::Java.Lang.Object, global::Java.Util.IObserver
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='onStreamDestroyed' and count(parameter)=1 and parameter[1][@type='com.opentok.android.Stream']]"
		[Register ("onStreamDestroyed", "(Lcom/opentok/android/Stream;)V", "GetOnStreamDestroyed_Lcom_opentok_android_Stream_Handler")]
		protected virtual unsafe void OnStreamDestroyed (global::OpenTok.Android.Stream? p0)
		{
			// The id is the Java method name, a dot, then its JNI signature, so
			// `(Lcom/opentok/android/Stream;)V` means one Stream argument and a void return.
			// `_members` resolves the Java method from this exact string, so it must match the
			// signature in the `Register` attribute above.
			const string __id = "onStreamDestroyed.(Lcom/opentok/android/Stream;)V";
			try {
				// One `JniArgumentValue` slot per Java parameter, allocated on the stack, so it
				// lasts only as long as this call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null argument becomes `IntPtr.Zero`, which Java receives as null. Otherwise
				// the peer's JNI handle is passed, not the .NET object itself.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Invoked as a virtual Java call on this instance's Java peer, using the id above
				// to find the method.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Only the raw handle of `p0` was placed in the argument array. Without this call,
				// the .NET wrapper, and through it the Java reference it holds, could be collected
				// while Java is still running the method.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector named by the `Register` attribute. It is used when Java's native method for
		/// `onStreamDestroyed` must be bound to .NET, so that overrides of `OnStreamDestroyed`
		/// receive calls made from Java.
		/// </summary>
		static Delegate GetOnStreamDestroyed_Lcom_opentok_android_Stream_Handler ()
		{
			// The delegate is created on first request and kept in the static field, so later
			// requests return the same instance.
			if (cb_onStreamDestroyed_Lcom_opentok_android_Stream_ is null)
				cb_onStreamDestroyed_Lcom_opentok_android_Stream_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnStreamDestroyed_Lcom_opentok_android_Stream_);
			return cb_onStreamDestroyed_Lcom_opentok_android_Stream_;
		}

		/// <summary>
		/// Entry point Java reaches through the delegate: `jnienv` is the JNI environment,
		/// `native__this` the Java object being called and `native_p0` the Stream argument, all as
		/// raw handles.
		/// </summary>
		static void n_OnStreamDestroyed_Lcom_opentok_android_Stream_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// `DoNotTransfer` leaves ownership of the incoming references with the JNI call frame,
			// so the managed side does not delete them. `GetObject` maps the Java object back to
			// its .NET `PublisherKit` peer.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The `!` only silences nullable analysis; no null check is made, so a null Stream
			// from Java reaches `OnStreamDestroyed` as null.
			var p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Calls through the virtual method, so a .NET subclass that overrides
			// `OnStreamDestroyed` receives the Java-side call.
			__this.OnStreamDestroyed (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setAudioLevelListener' and count(parameter)=1 and parameter[1][@type='com.opentok.android.PublisherKit.AudioLevelListener']]"
		[Register ("setAudioLevelListener", "(Lcom/opentok/android/PublisherKit$AudioLevelListener;)V", "GetSetAudioLevelListener_Lcom_opentok_android_PublisherKit_AudioLevelListener_Handler")]
		public virtual unsafe void SetAudioLevelListener (global::OpenTok.Android.PublisherKit.IAudioLevelListener? p0)
		{
			const string __id = "setAudioLevelListener.(Lcom/opentok/android/PublisherKit$AudioLevelListener;)V";
			// The same pack, invoke and keep-alive sequence as `OnStreamDestroyed`, with the
			// listener's peer handle, or zero for null, as the single argument.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null listener reaches Java as null. The `remove` accessor of `AudioLevel`
				// relies on this when it clears the Java listener.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the listener's .NET wrapper reachable until Java has taken the handle.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector for `setAudioLevelListener`, caching its delegate in a static field on first
		/// use, like the other connectors here.
		/// </summary>
		static Delegate GetSetAudioLevelListener_Lcom_opentok_android_PublisherKit_AudioLevelListener_Handler ()
		{
			if (cb_setAudioLevelListener_Lcom_opentok_android_PublisherKit_AudioLevelListener_ is null)
				cb_setAudioLevelListener_Lcom_opentok_android_PublisherKit_AudioLevelListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAudioLevelListener_Lcom_opentok_android_PublisherKit_AudioLevelListener_);
			return cb_setAudioLevelListener_Lcom_opentok_android_PublisherKit_AudioLevelListener_;
		}

		static void n_SetAudioLevelListener_Lcom_opentok_android_PublisherKit_AudioLevelListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Resolves the Java instance to its .NET peer without taking ownership of the incoming
			// reference.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Unlike the Stream argument above, this result is not marked with `!`, matching the
			// nullable parameter of `SetAudioLevelListener`.
			var p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IAudioLevelListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetAudioLevelListener (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setAudioStatsListener' and count(parameter)=1 and parameter[1][@type='com.opentok.android.PublisherKit.AudioStatsListener']]"
		[Register ("setAudioStatsListener", "(Lcom/opentok/android/PublisherKit$AudioStatsListener;)V", "GetSetAudioStatsListener_Lcom_opentok_android_PublisherKit_AudioStatsListener_Handler")]
		public virtual unsafe void SetAudioStatsListener (global::OpenTok.Android.PublisherKit.IAudioStatsListener? p0)
		{
			const string __id = "setAudioStatsListener.(Lcom/opentok/android/PublisherKit$AudioStatsListener;)V";
			// Same marshalling as the audio level setter: the listener's handle, or zero, is
			// passed as the only argument.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps `p0` alive across the JNI call so its handle stays valid.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector for `setAudioStatsListener`; the delegate is built once and then reused.
		/// </summary>
		static Delegate GetSetAudioStatsListener_Lcom_opentok_android_PublisherKit_AudioStatsListener_Handler ()
		{
			if (cb_setAudioStatsListener_Lcom_opentok_android_PublisherKit_AudioStatsListener_ is null)
				cb_setAudioStatsListener_Lcom_opentok_android_PublisherKit_AudioStatsListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAudioStatsListener_Lcom_opentok_android_PublisherKit_AudioStatsListener_);
			return cb_setAudioStatsListener_Lcom_opentok_android_PublisherKit_AudioStatsListener_;
		}

		static void n_SetAudioStatsListener_Lcom_opentok_android_PublisherKit_AudioStatsListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Recovers the .NET peer for the Java instance; the reference stays owned by the JNI
			// frame.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Java listener is mapped to the .NET `IAudioStatsListener` interface and may be
			// null.
			var p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IAudioStatsListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetAudioStatsListener (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setAudioTransformers' and count(parameter)=1 and parameter[1][@type='java.util.ArrayList']]"
		[Register ("setAudioTransformers", "(Ljava/util/ArrayList;)V", "GetSetAudioTransformers_Ljava_util_ArrayList_Handler")]
		public virtual unsafe void SetAudioTransformers (global::System.Collections.Generic.IList<global::OpenTok.Android.PublisherKit.AudioTransformer?>? p0)
		{
			const string __id = "setAudioTransformers.(Ljava/util/ArrayList;)V";
			// The .NET list is turned into a local JNI reference usable as a Java `ArrayList`
			// before the call. It must exist before the argument array is filled, because the Java
			// method receives this handle rather than the .NET list.
			IntPtr native_p0 = global::Android.Runtime.JavaList<global::OpenTok.Android.PublisherKit.AudioTransformer>.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The list handle is passed directly; `ToLocalJniHandle` has already taken care of
				// the list-to-Java step.
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// The local reference is deleted only after the Java call returns, because Java
				// reads the list during the call. Deleting it keeps repeated calls from piling up
				// entries in the thread's JNI local reference table.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				// Keeps the original .NET list reachable until the finally block runs.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector for `setAudioTransformers`, creating and caching its delegate on first use.
		/// </summary>
		static Delegate GetSetAudioTransformers_Ljava_util_ArrayList_Handler ()
		{
			if (cb_setAudioTransformers_Ljava_util_ArrayList_ is null)
				cb_setAudioTransformers_Ljava_util_ArrayList_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetAudioTransformers_Ljava_util_ArrayList_);
			return cb_setAudioTransformers_Ljava_util_ArrayList_;
		}

		static void n_SetAudioTransformers_Ljava_util_ArrayList_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Maps the called Java instance to its .NET peer.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the incoming Java list as an `IList` of `AudioTransformer` so a .NET override
			// sees a .NET collection. `DoNotTransfer` leaves the list reference owned by the
			// caller.
			var p0 = global::Android.Runtime.JavaList<global::OpenTok.Android.PublisherKit.AudioTransformer>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetAudioTransformers (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setMuteListener' and count(parameter)=1 and parameter[1][@type='com.opentok.android.PublisherKit.MuteListener']]"
		[Register ("setMuteListener", "(Lcom/opentok/android/PublisherKit$MuteListener;)V", "GetSetMuteListener_Lcom_opentok_android_PublisherKit_MuteListener_Handler")]
		public virtual unsafe void SetMuteListener (global::OpenTok.Android.PublisherKit.IMuteListener? p0)
		{
			const string __id = "setMuteListener.(Lcom/opentok/android/PublisherKit$MuteListener;)V";
			// Packs the mute listener's handle, or zero for null, and calls the Java setter.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The `Mute` event's `remove` accessor passes null here to detach the Java
				// listener once no handlers remain.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the listener wrapper alive through the JNI call.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector for `setMuteListener`; the first call creates the delegate and later calls
		/// return the cached one.
		/// </summary>
		static Delegate GetSetMuteListener_Lcom_opentok_android_PublisherKit_MuteListener_Handler ()
		{
			if (cb_setMuteListener_Lcom_opentok_android_PublisherKit_MuteListener_ is null)
				cb_setMuteListener_Lcom_opentok_android_PublisherKit_MuteListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetMuteListener_Lcom_opentok_android_PublisherKit_MuteListener_);
			return cb_setMuteListener_Lcom_opentok_android_PublisherKit_MuteListener_;
		}

		static void n_SetMuteListener_Lcom_opentok_android_PublisherKit_MuteListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Resolves the Java instance to its .NET peer.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the Java mute listener to the .NET interface; null stays null.
			var p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IMuteListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetMuteListener (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setPublisherListener' and count(parameter)=1 and parameter[1][@type='com.opentok.android.PublisherKit.PublisherListener']]"
		[Register ("setPublisherListener", "(Lcom/opentok/android/PublisherKit$PublisherListener;)V", "GetSetPublisherListener_Lcom_opentok_android_PublisherKit_PublisherListener_Handler")]
		public virtual unsafe void SetPublisherListener (global::OpenTok.Android.PublisherKit.IPublisherListener? p0)
		{
			const string __id = "setPublisherListener.(Lcom/opentok/android/PublisherKit$PublisherListener;)V";
			// Same single-listener marshalling, used by the `Error` event when it installs or
			// clears the publisher listener.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the publisher listener wrapper alive until the call returns.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector for `setPublisherListener`, returning the cached delegate after the first
		/// call.
		/// </summary>
		static Delegate GetSetPublisherListener_Lcom_opentok_android_PublisherKit_PublisherListener_Handler ()
		{
			if (cb_setPublisherListener_Lcom_opentok_android_PublisherKit_PublisherListener_ is null)
				cb_setPublisherListener_Lcom_opentok_android_PublisherKit_PublisherListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetPublisherListener_Lcom_opentok_android_PublisherKit_PublisherListener_);
			return cb_setPublisherListener_Lcom_opentok_android_PublisherKit_PublisherListener_;
		}

		static void n_SetPublisherListener_Lcom_opentok_android_PublisherKit_PublisherListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Recovers the .NET peer of the Java instance.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Java listener becomes an `IPublisherListener`, or null.
			var p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IPublisherListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetPublisherListener (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setRtcStatsReportListener' and count(parameter)=1 and parameter[1][@type='com.opentok.android.PublisherKit.PublisherRtcStatsReportListener']]"
		[Register ("setRtcStatsReportListener", "(Lcom/opentok/android/PublisherKit$PublisherRtcStatsReportListener;)V", "GetSetRtcStatsReportListener_Lcom_opentok_android_PublisherKit_PublisherRtcStatsReportListener_Handler")]
		public virtual unsafe void SetRtcStatsReportListener (global::OpenTok.Android.PublisherKit.IPublisherRtcStatsReportListener p0)
		{
			// The parameter is declared non-nullable here, but the next lines still accept null
			// and pass it to Java as a zero handle.
			const string __id = "setRtcStatsReportListener.(Lcom/opentok/android/PublisherKit$PublisherRtcStatsReportListener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null listener becomes `IntPtr.Zero`; otherwise the peer handle is passed.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the listener wrapper reachable across the JNI call.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector for `setRtcStatsReportListener`, creating the delegate once and caching it.
		/// </summary>
		static Delegate GetSetRtcStatsReportListener_Lcom_opentok_android_PublisherKit_PublisherRtcStatsReportListener_Handler ()
		{
			if (cb_setRtcStatsReportListener_Lcom_opentok_android_PublisherKit_PublisherRtcStatsReportListener_ is null)
				cb_setRtcStatsReportListener_Lcom_opentok_android_PublisherKit_PublisherRtcStatsReportListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetRtcStatsReportListener_Lcom_opentok_android_PublisherKit_PublisherRtcStatsReportListener_);
			return cb_setRtcStatsReportListener_Lcom_opentok_android_PublisherKit_PublisherRtcStatsReportListener_;
		}

		static void n_SetRtcStatsReportListener_Lcom_opentok_android_PublisherKit_PublisherRtcStatsReportListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Maps the called Java object to its .NET peer.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The `!` matches the non-nullable parameter but performs no check.
			var p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IPublisherRtcStatsReportListener> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.SetRtcStatsReportListener (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setStyle' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("setStyle", "(Ljava/lang/String;Ljava/lang/String;)V", "GetSetStyle_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void SetStyle (string p0, string p1)
		{
			// Two-argument signature: both parameters are Java strings and the return is void.
			const string __id = "setStyle.(Ljava/lang/String;Ljava/lang/String;)V";
			// Both .NET strings are turned into new Java string local references before the call.
			// Each must be deleted afterwards, which the finally block does.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// Two slots, one per Java string argument, in parameter order.
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Both local references are released after Java returns, in creation order. Unlike
				// the object setters, no `KeepAlive` is needed because Java receives its own
				// string objects, not handles owned by .NET wrappers.
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector for `setStyle`. It uses `_JniMarshal_PPLL_V` because the native callback takes
		/// two reference arguments besides the environment and instance.
		/// </summary>
		static Delegate GetSetStyle_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_setStyle_Ljava_lang_String_Ljava_lang_String_ is null)
				cb_setStyle_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_SetStyle_Ljava_lang_String_Ljava_lang_String_);
			return cb_setStyle_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Receives the Java instance and both string arguments as raw handles.
		/// </summary>
		static void n_SetStyle_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Each Java string is read into a .NET string. The `!` assumes non-null but nothing
			// here enforces it.
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			var p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer)!;
			// Virtual dispatch lets a .NET override of `SetStyle` handle the Java call.
			__this.SetStyle (p0, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setVideoListener' and count(parameter)=1 and parameter[1][@type='com.opentok.android.PublisherKit.VideoListener']]"
		[Register ("setVideoListener", "(Lcom/opentok/android/PublisherKit$VideoListener;)V", "GetSetVideoListener_Lcom_opentok_android_PublisherKit_VideoListener_Handler")]
		public virtual unsafe void SetVideoListener (global::OpenTok.Android.PublisherKit.IVideoListener? p0)
		{
			const string __id = "setVideoListener.(Lcom/opentok/android/PublisherKit$VideoListener;)V";
			// Packs the video listener's handle, or zero for null, and calls the Java setter.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps `p0` reachable until after the JNI call.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector for `setVideoListener`; the delegate is created lazily and cached.
		/// </summary>
		static Delegate GetSetVideoListener_Lcom_opentok_android_PublisherKit_VideoListener_Handler ()
		{
			if (cb_setVideoListener_Lcom_opentok_android_PublisherKit_VideoListener_ is null)
				cb_setVideoListener_Lcom_opentok_android_PublisherKit_VideoListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetVideoListener_Lcom_opentok_android_PublisherKit_VideoListener_);
			return cb_setVideoListener_Lcom_opentok_android_PublisherKit_VideoListener_;
		}

		static void n_SetVideoListener_Lcom_opentok_android_PublisherKit_VideoListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Resolves the Java instance to its .NET peer.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Maps the Java listener to `IVideoListener`; null is allowed.
			var p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IVideoListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoListener (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setVideoStatsListener' and count(parameter)=1 and parameter[1][@type='com.opentok.android.PublisherKit.VideoStatsListener']]"
		[Register ("setVideoStatsListener", "(Lcom/opentok/android/PublisherKit$VideoStatsListener;)V", "GetSetVideoStatsListener_Lcom_opentok_android_PublisherKit_VideoStatsListener_Handler")]
		public virtual unsafe void SetVideoStatsListener (global::OpenTok.Android.PublisherKit.IVideoStatsListener? p0)
		{
			const string __id = "setVideoStatsListener.(Lcom/opentok/android/PublisherKit$VideoStatsListener;)V";
			// Same single-listener pattern for video statistics.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the stats listener wrapper alive through the call.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector for `setVideoStatsListener`, cached in its static delegate field.
		/// </summary>
		static Delegate GetSetVideoStatsListener_Lcom_opentok_android_PublisherKit_VideoStatsListener_Handler ()
		{
			if (cb_setVideoStatsListener_Lcom_opentok_android_PublisherKit_VideoStatsListener_ is null)
				cb_setVideoStatsListener_Lcom_opentok_android_PublisherKit_VideoStatsListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetVideoStatsListener_Lcom_opentok_android_PublisherKit_VideoStatsListener_);
			return cb_setVideoStatsListener_Lcom_opentok_android_PublisherKit_VideoStatsListener_;
		}

		static void n_SetVideoStatsListener_Lcom_opentok_android_PublisherKit_VideoStatsListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Maps the called Java object to its .NET peer.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the Java listener to `IVideoStatsListener`, allowing null.
			var p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.IVideoStatsListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoStatsListener (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setVideoTransformers' and count(parameter)=1 and parameter[1][@type='java.util.ArrayList']]"
		[Register ("setVideoTransformers", "(Ljava/util/ArrayList;)V", "GetSetVideoTransformers_Ljava_util_ArrayList_Handler")]
		public virtual unsafe void SetVideoTransformers (global::System.Collections.Generic.IList<global::OpenTok.Android.PublisherKit.VideoTransformer?>? p0)
		{
			const string __id = "setVideoTransformers.(Ljava/util/ArrayList;)V";
			// Turns the .NET list of video transformers into a local JNI reference usable as a
			// Java `ArrayList`, in the same way as the audio transformers.
			IntPtr native_p0 = global::Android.Runtime.JavaList<global::OpenTok.Android.PublisherKit.VideoTransformer>.ToLocalJniHandle (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Deletes the local list reference only after Java has used it.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				// Keeps the .NET list reachable until the finally block runs.
				global::System.GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector for `setVideoTransformers`, building its delegate once.
		/// </summary>
		static Delegate GetSetVideoTransformers_Ljava_util_ArrayList_Handler ()
		{
			if (cb_setVideoTransformers_Ljava_util_ArrayList_ is null)
				cb_setVideoTransformers_Ljava_util_ArrayList_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetVideoTransformers_Ljava_util_ArrayList_);
			return cb_setVideoTransformers_Ljava_util_ArrayList_;
		}

		static void n_SetVideoTransformers_Ljava_util_ArrayList_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Recovers the .NET peer for the Java instance.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the incoming Java list as an `IList` for the .NET method; the reference is not
			// taken over.
			var p0 = global::Android.Runtime.JavaList<global::OpenTok.Android.PublisherKit.VideoTransformer>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoTransformers (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='update' and count(parameter)=2 and parameter[1][@type='java.util.Observable'] and parameter[2][@type='java.lang.Object']]"
		[Register ("update", "(Ljava/util/Observable;Ljava/lang/Object;)V", "GetUpdate_Ljava_util_Observable_Ljava_lang_Object_Handler")]
		public virtual unsafe void Update (global::Java.Util.Observable? p0, global::Java.Lang.Object? p1)
		{
			// This is the `update` method of `java.util.Observer`, which this class implements
			// through `IObserver`. A Java `Observable` it is registered with calls it with itself
			// and an optional argument.
			const string __id = "update.(Ljava/util/Observable;Ljava/lang/Object;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// Each argument is null-mapped on its own, so the observable, the payload or both
				// may reach Java as null.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Both arguments are kept alive because only their handles were stored.
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p1);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Connector for `update`; it uses the two-reference marshal delegate type.
		/// </summary>
		static Delegate GetUpdate_Ljava_util_Observable_Ljava_lang_Object_Handler ()
		{
			if (cb_update_Ljava_util_Observable_Ljava_lang_Object_ is null)
				cb_update_Ljava_util_Observable_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_Update_Ljava_util_Observable_Ljava_lang_Object_);
			return cb_update_Ljava_util_Observable_Ljava_lang_Object_;
		}

		static void n_Update_Ljava_util_Observable_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			// Maps the Java instance to its .NET peer.
			var __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Both arguments are resolved without taking ownership. The `!` marks them non-null
			// without checking, although `Update` accepts nulls.
			var p0 = global::Java.Lang.Object.GetObject<global::Java.Util.Observable> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			var p1 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p1, JniHandleOwnership.DoNotTransfer)!;
			// Routes the Java callback to the virtual `Update`, so a .NET override receives it.
			__this.Update (p0, p1);
		}
#pragma warning restore 0169

		/// <summary>
		/// Exposes the Java audio level listener as a .NET event. One implementor object collects
		/// all subscribed handlers and is installed on the Java side as the single listener.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.PublisherKit.AudioLevelEventArgs>? AudioLevel {
			add {
				// If the weak reference holds no live implementor, `AddEventHandler` creates one
				// with the factory and installs it through `SetAudioLevelListener`. It then adds
				// this handler. Later subscriptions reuse the same implementor.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IAudioLevelListener, global::OpenTok.Android.PublisherKit.IAudioLevelListenerImplementor> (
						ref weak_implementor_SetAudioLevelListener,
						__CreateIAudioLevelListenerImplementor,
						SetAudioLevelListener,
						(__h) => __h.Handler += value);
			}
			// Removing the last handler also detaches the Java listener.
			remove {
				// The handler is removed from the implementor. When `__IsEmpty` reports that no
				// handlers remain, the setter is called with null so Java stops calling an
				// implementor that has no handlers.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.PublisherKit.IAudioLevelListener, global::OpenTok.Android.PublisherKit.IAudioLevelListenerImplementor> (
						ref weak_implementor_SetAudioLevelListener,
						global::OpenTok.Android.PublisherKit.IAudioLevelListenerImplementor.__IsEmpty,
						(__v) => SetAudioLevelListener (null),
						(__h) => __h.Handler -= value);
			}
		}

		/// <summary>
		/// Factory passed to `AddEventHandler`. It is invoked only when no live implementor is
		/// found, and it binds the new implementor to this publisher.
		/// </summary>
		private global::OpenTok.Android.PublisherKit.IAudioLevelListenerImplementor __CreateIAudioLevelListenerImplementor ()
		{
			return new global::OpenTok.Android.PublisherKit.IAudioLevelListenerImplementor (this);
		}

		/// <summary>
		/// The same single-implementor event scheme for audio statistics, backed by its own weak
		/// reference field and `SetAudioStatsListener`.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.PublisherKit.AudioStatsEventArgs>? AudioStats {
			add {
				// Creates and installs an implementor only when none is alive, then adds the
				// handler.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IAudioStatsListener, global::OpenTok.Android.PublisherKit.IAudioStatsListenerImplementor> (
						ref weak_implementor_SetAudioStatsListener,
						__CreateIAudioStatsListenerImplementor,
						SetAudioStatsListener,
						(__h) => __h.Handler += value);
			}
			// Detaches the Java listener once the implementor is empty.
			remove {
				// The handler is removed first; the null setter call follows only if `__IsEmpty`
				// then holds.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.PublisherKit.IAudioStatsListener, global::OpenTok.Android.PublisherKit.IAudioStatsListenerImplementor> (
						ref weak_implementor_SetAudioStatsListener,
						global::OpenTok.Android.PublisherKit.IAudioStatsListenerImplementor.__IsEmpty,
						(__v) => SetAudioStatsListener (null),
						(__h) => __h.Handler -= value);
			}
		}

		/// <summary>
		/// Factory used only when the audio stats implementor must be created or recreated.
		/// </summary>
		private global::OpenTok.Android.PublisherKit.IAudioStatsListenerImplementor __CreateIAudioStatsListenerImplementor ()
		{
			return new global::OpenTok.Android.PublisherKit.IAudioStatsListenerImplementor (this);
		}

		/// <summary>
		/// Mute notifications as a .NET event, backed by one mute listener implementor installed
		/// through `SetMuteListener`.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.PublisherKit.MuteEventArgs>? Mute {
			add {
				// The first subscription, or the first after the implementor has been collected,
				// creates and installs a new implementor; later ones only add handlers.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IMuteListener, global::OpenTok.Android.PublisherKit.IMuteListenerImplementor> (
						ref weak_implementor_SetMuteListener,
						__CreateIMuteListenerImplementor,
						SetMuteListener,
						(__h) => __h.Handler += value);
			}
			// Clears the Java mute listener when no handlers are left.
			remove {
				// Subscribers attach to the implementor, so `__IsEmpty` decides whether
				// `SetMuteListener(null)` is called.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.PublisherKit.IMuteListener, global::OpenTok.Android.PublisherKit.IMuteListenerImplementor> (
						ref weak_implementor_SetMuteListener,
						global::OpenTok.Android.PublisherKit.IMuteListenerImplementor.__IsEmpty,
						(__v) => SetMuteListener (null),
						(__h) => __h.Handler -= value);
			}
		}

		/// <summary>
		/// Creates the mute implementor for this publisher when `AddEventHandler` needs one.
		/// </summary>
		private global::OpenTok.Android.PublisherKit.IMuteListenerImplementor __CreateIMuteListenerImplementor ()
		{
			return new global::OpenTok.Android.PublisherKit.IMuteListenerImplementor (this);
		}

		/// <summary>
		/// Attaches only to the implementor's `OnErrorHandler`. The Java listener is installed
		/// through `SetPublisherListener`, so a direct call to that setter and this event both set
		/// the same Java listener.
		/// </summary>
		public event global::System.EventHandler<global::OpenTok.Android.PublisherKit.ErrorEventArgs>? Error {
			add {
				// Creates and installs a publisher listener implementor if none is alive, then
				// adds this handler to its error handlers.
				global::Java.Interop.EventHelper.AddEventHandler<global::OpenTok.Android.PublisherKit.IPublisherListener, global::OpenTok.Android.PublisherKit.IPublisherListenerImplementor> (
						ref weak_implementor_SetPublisherListener,
						__CreateIPublisherListenerImplementor,
						SetPublisherListener,
						(__h) => __h.OnErrorHandler += value);
			}
			// Removing the last error handler clears the Java publisher listener only if
			// `__IsEmpty` reports the implementor is empty.
			remove {
				// `__IsEmpty` is checked after the handler is removed, and the null setter call
				// depends on that result.
				global::Java.Interop.EventHelper.RemoveEventHandler<global::OpenTok.Android.PublisherKit.IPublisherListener, global::OpenTok.Android.PublisherKit.IPublisherListenerImplementor> (
						ref weak_implementor_SetPublisherListener,
						global::OpenTok.Android.PublisherKit.IPublisherListenerImplementor.__IsEmpty,
						(__v) => SetPublisherListener (null),
						(__h) => __h.OnErrorHandler -= value);
			}
		}
	}
}
