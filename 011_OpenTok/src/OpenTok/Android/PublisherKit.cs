/*
 * Bridges the Java publisher class and its .NET subclass in both directions. The public and
 * protected properties and methods call the Java object through _members.InstanceMethods, naming
 * each target by a "name.(signature)return" string. The static n_* callbacks let Java call back
 * into the managed peer. Each Register attribute names a Get...Handler method; that method wraps
 * the matching n_* callback in a delegate the first time it is asked for and caches it. The n_*
 * callbacks then find the managed instance, convert the arguments and call the virtual member, so
 * a managed override runs in place of the Java body. Object arguments are kept alive with
 * GC.KeepAlive until each JNI call returns, and local references created here are released in
 * finally blocks.
 */
using System;
using Android.Runtime;
using Android.Views;
using Java.Interop;
using Java.Lang;
using Java.Util;
namespace OpenTok.Android
{
	public partial class PublisherKit : global::Java.Lang.Object, global::Java.Util.IObserver
	{

#pragma warning disable 0169
			/// <summary>
			/// Builds the delegate only on the first request and returns the cached one after that.
			/// The _JniMarshal_PP_Z cast fixes the native shape as environment pointer, object
			/// pointer and a boolean result, which has to match the "()Z" signature the getter is
			/// registered with.
			/// </summary>
			static Delegate GetGetPublishAudioHandler ()
			{
				if (cb_getPublishAudio == null)
					cb_getPublishAudio = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_GetPublishAudio);
				return cb_getPublishAudio;
			}

			/// <summary>
			/// Runs when Java calls getPublishAudio on an object that has a managed peer. Reading
			/// the virtual property means a subclass override supplies the answer; the base getter
			/// goes back to Java instead.
			/// </summary>
			static bool n_GetPublishAudio (IntPtr jnienv, IntPtr native__this)
			{
				// DoNotTransfer leaves the incoming local reference owned by the JNI frame, so
				// nothing here deletes it. The ! only asserts that a peer exists for this handle.
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return __this.PublishAudio;
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// _JniMarshal_PPZ_V describes one boolean argument and no result, matching the "(Z)V"
			/// setter signature. The delegate is created once and cached for later lookups.
			/// </summary>
			static Delegate GetSetPublishAudio_ZHandler ()
			{
				if (cb_setPublishAudio_Z == null)
					cb_setPublishAudio_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetPublishAudio_Z);
				return cb_setPublishAudio_Z;
			}

			/// <summary>
			/// Java's setPublishAudio lands here. Assigning the virtual property routes the value
			/// to any managed override.
			/// </summary>
			static void n_SetPublishAudio_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.PublishAudio = p0;
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Same lazy create-and-cache step as the audio getter, here for the captions flag.
			/// </summary>
			static Delegate GetGetPublishCaptionsHandler ()
			{
				if (cb_getPublishCaptions == null)
					cb_getPublishCaptions = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_GetPublishCaptions);
				return cb_getPublishCaptions;
			}

			/// <summary>
			/// Java's getPublishCaptions lands here and is answered by the virtual PublishCaptions
			/// getter.
			/// </summary>
			static bool n_GetPublishCaptions (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return __this.PublishCaptions;
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Caches the setter delegate for the captions flag, using the same boolean-in,
			/// void-out shape as the audio setter.
			/// </summary>
			static Delegate GetSetPublishCaptions_ZHandler ()
			{
				if (cb_setPublishCaptions_Z == null)
					cb_setPublishCaptions_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetPublishCaptions_Z);
				return cb_setPublishCaptions_Z;
			}

			/// <summary>
			/// Forwards Java's setPublishCaptions value to the virtual property.
			/// </summary>
			static void n_SetPublishCaptions_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.PublishCaptions = p0;
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Lazily creates and caches the delegate that serves getPublishVideo.
			/// </summary>
			static Delegate GetGetPublishVideoHandler ()
			{
				if (cb_getPublishVideo == null)
					cb_getPublishVideo = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_GetPublishVideo);
				return cb_getPublishVideo;
			}

			/// <summary>
			/// Returns the managed PublishVideo value to Java as a JNI boolean.
			/// </summary>
			static bool n_GetPublishVideo (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return __this.PublishVideo;
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Caches the setter delegate for the video flag.
			/// </summary>
			static Delegate GetSetPublishVideo_ZHandler ()
			{
				if (cb_setPublishVideo_Z == null)
					cb_setPublishVideo_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetPublishVideo_Z);
				return cb_setPublishVideo_Z;
			}

			/// <summary>
			/// Forwards Java's setPublishVideo value to the virtual property.
			/// </summary>
			static void n_SetPublishVideo_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.PublishVideo = p0;
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// _JniMarshal_PP_L returns an object handle, an IntPtr, and not a primitive.
			/// </summary>
			static Delegate GetGetPublisherVideoTypeHandler ()
			{
				if (cb_getPublisherVideoType == null)
					cb_getPublisherVideoType = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetPublisherVideoType);
				return cb_getPublisherVideoType;
			}

			/// <summary>
			/// Java's getPublisherVideoType lands here when the call reaches the managed peer.
			/// </summary>
			static IntPtr n_GetPublisherVideoType (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// ToLocalJniHandle hands Java a fresh local reference for the managed result, so
				// Java's reference does not depend on the managed wrapper's handle.
				return JNIEnv.ToLocalJniHandle (__this.PublisherVideoType);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// _JniMarshal_PPL_V takes one object handle and returns nothing. The delegate is
			/// cached in the same way as the getters.
			/// </summary>
			static Delegate GetSetPublisherVideoType_Lcom_opentok_android_PublisherKit_PublisherKitVideoType_Handler ()
			{
				if (cb_setPublisherVideoType_Lcom_opentok_android_PublisherKit_PublisherKitVideoType_ == null)
					cb_setPublisherVideoType_Lcom_opentok_android_PublisherKit_PublisherKitVideoType_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetPublisherVideoType_Lcom_opentok_android_PublisherKit_PublisherKitVideoType_);
				return cb_setPublisherVideoType_Lcom_opentok_android_PublisherKit_PublisherKitVideoType_;
			}

			/// <summary>
			/// native_p0 is the Java video-type object Java passed in. Its handle is borrowed and
			/// never freed here.
			/// </summary>
			static void n_SetPublisherVideoType_Lcom_opentok_android_PublisherKit_PublisherKitVideoType_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// p0 is nullable: a null Java argument reaches the property setter as null.
				global::OpenTok.Android.PublisherKit.PublisherKitVideoType? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.PublisherKitVideoType> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.PublisherVideoType = p0;
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Lazily creates the delegate that serves getRenderer.
			/// </summary>
			static Delegate GetGetRendererHandler ()
			{
				if (cb_getRenderer == null)
					cb_getRenderer = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetRenderer);
				return cb_getRenderer;
			}

			/// <summary>
			/// Returns the renderer to Java as a new local reference.
			/// </summary>
			static IntPtr n_GetRenderer (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Renderer);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Caches the setter delegate that accepts a renderer handle.
			/// </summary>
			static Delegate GetSetRenderer_Lcom_opentok_android_BaseVideoRenderer_Handler ()
			{
				if (cb_setRenderer_Lcom_opentok_android_BaseVideoRenderer_ == null)
					cb_setRenderer_Lcom_opentok_android_BaseVideoRenderer_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetRenderer_Lcom_opentok_android_BaseVideoRenderer_);
				return cb_setRenderer_Lcom_opentok_android_BaseVideoRenderer_;
			}

			/// <summary>
			/// Wraps the incoming renderer handle in its managed type and assigns it through the
			/// virtual Renderer property.
			/// </summary>
			static void n_SetRenderer_Lcom_opentok_android_BaseVideoRenderer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.BaseVideoRenderer? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoRenderer> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.Renderer = p0;
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Session is read-only in this binding, so it has a getter handler only.
			/// </summary>
			static Delegate GetGetSessionHandler ()
			{
				if (cb_getSession == null)
					cb_getSession = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSession);
				return cb_getSession;
			}

			/// <summary>
			/// Converts the managed Session result to a local reference for Java.
			/// </summary>
			static IntPtr n_GetSession (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Session);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Stream is read-only as well and has a getter handler only.
			/// </summary>
			static Delegate GetGetStreamHandler ()
			{
				if (cb_getStream == null)
					cb_getStream = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetStream);
				return cb_getStream;
			}

			/// <summary>
			/// Converts the managed Stream result to a local reference for Java.
			/// </summary>
			static IntPtr n_GetStream (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Stream);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Lazily creates the delegate that serves getView.
			/// </summary>
			static Delegate GetGetViewHandler ()
			{
				if (cb_getView == null)
					cb_getView = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetView);
				return cb_getView;
			}

			/// <summary>
			/// Converts the managed View result to a local reference for Java.
			/// </summary>
			static IntPtr n_GetView (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.View);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// _JniMarshal_PP_V describes a call with no arguments and no result.
			/// </summary>
			static Delegate GetDestroyHandler ()
			{
				if (cb_destroy == null)
					cb_destroy = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Destroy);
				return cb_destroy;
			}

			/// <summary>
			/// Java's destroy lands here and is routed to the virtual Destroy, so an override can
			/// run its own teardown.
			/// </summary>
			static void n_Destroy (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.Destroy ();
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Caches the delegate for the argument-free getRtcStatsReport call.
			/// </summary>
			static Delegate GetGetRtcStatsReportHandler ()
			{
				if (cb_getRtcStatsReport == null)
					cb_getRtcStatsReport = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_GetRtcStatsReport);
				return cb_getRtcStatsReport;
			}

			/// <summary>
			/// Routes Java's getRtcStatsReport call to the virtual managed method. The method
			/// returns nothing to Java.
			/// </summary>
			static void n_GetRtcStatsReport (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.GetRtcStatsReport ();
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// _JniMarshal_PPF_V carries a single float argument.
			/// </summary>
			static Delegate GetOnAudioLevelUpdated_FHandler ()
			{
				if (cb_onAudioLevelUpdated_F == null)
					cb_onAudioLevelUpdated_F = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPF_V) n_OnAudioLevelUpdated_F);
				return cb_onAudioLevelUpdated_F;
			}

			/// <summary>
			/// Passes the float from Java unchanged to the protected OnAudioLevelUpdated.
			/// </summary>
			static void n_OnAudioLevelUpdated_F (IntPtr jnienv, IntPtr native__this, float p0)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnAudioLevelUpdated (p0);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Caches the delegate for onError, which takes one object argument.
			/// </summary>
			static Delegate GetOnError_Lcom_opentok_android_OpentokError_Handler ()
			{
				if (cb_onError_Lcom_opentok_android_OpentokError_ == null)
					cb_onError_Lcom_opentok_android_OpentokError_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnError_Lcom_opentok_android_OpentokError_);
				return cb_onError_Lcom_opentok_android_OpentokError_;
			}

			/// <summary>
			/// Borrows the error handle from Java. The local reference stays with the JNI frame.
			/// </summary>
			static void n_OnError_Lcom_opentok_android_OpentokError_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.OpentokError? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.OpentokError> (native_p0, JniHandleOwnership.DoNotTransfer);
				// The ! only silences the nullable warning: if Java passes null, OnError still
				// receives null.
				__this.OnError (p0!);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Caches the delegate for the argument-free onMuteForced callback.
			/// </summary>
			static Delegate GetOnMuteForcedHandler ()
			{
				if (cb_onMuteForced == null)
					cb_onMuteForced = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnMuteForced);
				return cb_onMuteForced;
			}

			/// <summary>
			/// Routes onMuteForced to the protected virtual so a subclass can react.
			/// </summary>
			static void n_OnMuteForced (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnMuteForced ();
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Caches the delegate for onPause.
			/// </summary>
			static Delegate GetOnPauseHandler ()
			{
				if (cb_onPause == null)
					cb_onPause = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnPause);
				return cb_onPause;
			}

			/// <summary>
			/// Routes Java's onPause to the managed OnPause override.
			/// </summary>
			static void n_OnPause (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnPause ();
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Caches the delegate for onRestart.
			/// </summary>
			static Delegate GetOnRestartHandler ()
			{
				if (cb_onRestart == null)
					cb_onRestart = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnRestart);
				return cb_onRestart;
			}

			/// <summary>
			/// Routes Java's onRestart to the managed OnRestart override.
			/// </summary>
			static void n_OnRestart (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnRestart ();
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Caches the delegate for onResume.
			/// </summary>
			static Delegate GetOnResumeHandler ()
			{
				if (cb_onResume == null)
					cb_onResume = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnResume);
				return cb_onResume;
			}

			/// <summary>
			/// Routes Java's onResume to the managed OnResume override.
			/// </summary>
			static void n_OnResume (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnResume ();
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// The array callback uses the same one-handle shape as other object arguments; the
			/// array conversion happens in the callback body.
			/// </summary>
			static Delegate GetOnRtcStatsReport_arrayLcom_opentok_android_PublisherKit_PublisherRtcStats_Handler ()
			{
				if (cb_onRtcStatsReport_arrayLcom_opentok_android_PublisherKit_PublisherRtcStats_ == null)
					cb_onRtcStatsReport_arrayLcom_opentok_android_PublisherKit_PublisherRtcStats_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnRtcStatsReport_arrayLcom_opentok_android_PublisherKit_PublisherRtcStats_);
				return cb_onRtcStatsReport_arrayLcom_opentok_android_PublisherKit_PublisherRtcStats_;
			}

			/// <summary>
			/// native_p0 is a Java array of stats objects, borrowed from the JNI frame.
			/// </summary>
			static void n_OnRtcStatsReport_arrayLcom_opentok_android_PublisherKit_PublisherRtcStats_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// GetArray builds a managed array holding a wrapper for each Java element, or null
				// when the Java array is null.
				global::OpenTok.Android.PublisherKit.PublisherRtcStats[]? p0 = (global::OpenTok.Android.PublisherKit.PublisherRtcStats[]?) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (global::OpenTok.Android.PublisherKit.PublisherRtcStats));
				__this.OnRtcStatsReport (p0!);
				// After the override runs, CopyArray writes any element slots it replaced back
				// into the Java array. This step is skipped when there was no array.
				if (p0 != null)
					JNIEnv.CopyArray (p0, native_p0);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Caches the delegate for onStop.
			/// </summary>
			static Delegate GetOnStopHandler ()
			{
				if (cb_onStop == null)
					cb_onStop = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnStop);
				return cb_onStop;
			}

			/// <summary>
			/// Routes Java's onStop to the managed OnStop override.
			/// </summary>
			static void n_OnStop (IntPtr jnienv, IntPtr native__this)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.OnStop ();
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Caches the delegate for onStreamCreated, which carries one stream handle.
			/// </summary>
			static Delegate GetOnStreamCreated_Lcom_opentok_android_Stream_Handler ()
			{
				if (cb_onStreamCreated_Lcom_opentok_android_Stream_ == null)
					cb_onStreamCreated_Lcom_opentok_android_Stream_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnStreamCreated_Lcom_opentok_android_Stream_);
				return cb_onStreamCreated_Lcom_opentok_android_Stream_;
			}

			/// <summary>
			/// Wraps the Java stream handle in its managed type before calling the protected
			/// virtual.
			/// </summary>
			static void n_OnStreamCreated_Lcom_opentok_android_Stream_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::OpenTok.Android.Stream? p0 = global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (native_p0, JniHandleOwnership.DoNotTransfer);
				// A null stream from Java still reaches OnStreamCreated as null; the ! does not
				// check the value.
				__this.OnStreamCreated (p0!);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Java's setName lands here; the Java string is copied into a managed string before it
			/// is assigned.
			/// </summary>
			static void n_SetName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::OpenTok.Android.PublisherKit __this = global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// GetString with DoNotTransfer reads the characters without releasing Java's
				// reference.
				string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.Name = p0;
			}
#pragma warning restore 0169

		/// <summary>
		/// Name reads and writes the Java-side name through getName and setName.
		/// </summary>
		public virtual unsafe string? Name {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='getName' and count(parameter)=0]"
			[Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler")]
			get {
				// TransferLocalRef lets GetString take over and release the local reference that
				// getName returned. The ! asserts a non-null result even though a null Java string
				// would map to null.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getName.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setName", "(Ljava/lang/String;)V", "GetSetName_Ljava_lang_String_Handler")]
			set {
				// NewString creates a Java string as a local reference, which must be deleted once
				// setName has used it.
				IntPtr native_value = JNIEnv.NewString (value);
				// try/finally ensures the local string reference is deleted even if the Java call
				// throws.
				try {
					// A single stack-allocated argument slot avoids a heap array and is freed when
					// the setter returns.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setName.(Ljava/lang/String;)V", this, __args);
				} finally {
					// Deleting the local reference keeps repeated setter calls from filling the
					// JNI local reference table.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Each accessor passes a "name.(signature)" string; it must match the Java method exactly
		/// or the method lookup fails at run time.
		/// </summary>
		public virtual unsafe bool PublishAudio {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='getPublishAudio' and count(parameter)=0]"
			[Register ("getPublishAudio", "()Z", "GetGetPublishAudioHandler")]
			get {
				// "Z" is the JNI code for boolean, so the result comes back as a bool with no
				// reference to release.
				bool __ret = _members.InstanceMethods.InvokeVirtualBooleanMethod ("getPublishAudio.()Z", this, null);
				return __ret;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setPublishAudio' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setPublishAudio", "(Z)V", "GetSetPublishAudio_ZHandler")]
			set {
				// The boolean goes into one stack slot and is passed by value, so no cleanup is
				// needed.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setPublishAudio.(Z)V", this, __args);
			}
		}

		/// <summary>
		/// The captions flag follows the same get/set pattern as PublishAudio.
		/// </summary>
		public virtual unsafe bool PublishCaptions {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='getPublishCaptions' and count(parameter)=0]"
			[Register ("getPublishCaptions", "()Z", "GetGetPublishCaptionsHandler")]
			get {
				bool __ret = _members.InstanceMethods.InvokeVirtualBooleanMethod ("getPublishCaptions.()Z", this, null);
				return __ret;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setPublishCaptions' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setPublishCaptions", "(Z)V", "GetSetPublishCaptions_ZHandler")]
			set {
				// Packs the boolean into a single stack slot for setPublishCaptions.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setPublishCaptions.(Z)V", this, __args);
			}
		}

		/// <summary>
		/// The video flag follows the same get/set pattern as PublishAudio.
		/// </summary>
		public virtual unsafe bool PublishVideo {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='getPublishVideo' and count(parameter)=0]"
			[Register ("getPublishVideo", "()Z", "GetGetPublishVideoHandler")]
			get {
				bool __ret = _members.InstanceMethods.InvokeVirtualBooleanMethod ("getPublishVideo.()Z", this, null);
				return __ret;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setPublishVideo' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setPublishVideo", "(Z)V", "GetSetPublishVideo_ZHandler")]
			set {
				// Packs the boolean into a single stack slot for setPublishVideo.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setPublishVideo.(Z)V", this, __args);
			}
		}

		/// <summary>
		/// The getter wraps the returned reference, and the setter passes the wrapper's raw handle
		/// to Java.
		/// </summary>
		public virtual unsafe global::OpenTok.Android.PublisherKit.PublisherKitVideoType? PublisherVideoType {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='getPublisherVideoType' and count(parameter)=0]"
			[Register ("getPublisherVideoType", "()Lcom/opentok/android/PublisherKit$PublisherKitVideoType;", "GetGetPublisherVideoTypeHandler")]
			get {
				// TransferLocalRef gives the new wrapper ownership of the returned local
				// reference. A null result from Java yields a null property value.
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.PublisherKit.PublisherKitVideoType> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getPublisherVideoType.()Lcom/opentok/android/PublisherKit$PublisherKitVideoType;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setPublisherVideoType' and count(parameter)=1 and parameter[1][@type='com.opentok.android.PublisherKit.PublisherKitVideoType']]"
			[Register ("setPublisherVideoType", "(Lcom/opentok/android/PublisherKit$PublisherKitVideoType;)V", "GetSetPublisherVideoType_Lcom_opentok_android_PublisherKit_PublisherKitVideoType_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Casting to Java.Lang.Object before the null test turns a null value into a
					// zero handle, which Java receives as null.
					__args [0] = new JniArgumentValue (((global::Java.Lang.Object?) value) == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setPublisherVideoType.(Lcom/opentok/android/PublisherKit$PublisherKitVideoType;)V", this, __args);
				} finally {
					// KeepAlive keeps the wrapper, and so its handle, alive until
					// setPublisherVideoType has returned, because only the raw IntPtr was passed.
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Renderer uses the same wrap-on-get, handle-on-set pattern as PublisherVideoType.
		/// </summary>
		public virtual unsafe global::OpenTok.Android.BaseVideoRenderer? Renderer {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='getRenderer' and count(parameter)=0]"
			[Register ("getRenderer", "()Lcom/opentok/android/BaseVideoRenderer;", "GetGetRendererHandler")]
			get {
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.BaseVideoRenderer> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getRenderer.()Lcom/opentok/android/BaseVideoRenderer;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='setRenderer' and count(parameter)=1 and parameter[1][@type='com.opentok.android.BaseVideoRenderer']]"
			[Register ("setRenderer", "(Lcom/opentok/android/BaseVideoRenderer;)V", "GetSetRenderer_Lcom_opentok_android_BaseVideoRenderer_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null renderer is passed to Java as a zero handle.
					__args [0] = new JniArgumentValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setRenderer.(Lcom/opentok/android/BaseVideoRenderer;)V", this, __args);
				} finally {
					// Keeps the renderer wrapper reachable for the duration of the JNI call.
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Session has only a getter, which wraps the returned reference and takes ownership of it.
		/// </summary>
		public virtual unsafe global::OpenTok.Android.Session? Session {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='getSession' and count(parameter)=0]"
			[Register ("getSession", "()Lcom/opentok/android/Session;", "GetGetSessionHandler")]
			get {
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Session> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getSession.()Lcom/opentok/android/Session;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Stream has only a getter, which wraps the returned reference and takes ownership of it.
		/// </summary>
		public virtual unsafe global::OpenTok.Android.Stream? Stream {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='getStream' and count(parameter)=0]"
			[Register ("getStream", "()Lcom/opentok/android/Stream;", "GetGetStreamHandler")]
			get {
				return global::Java.Lang.Object.GetObject<global::OpenTok.Android.Stream> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getStream.()Lcom/opentok/android/Stream;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// View wraps the Android view the Java object returns, or null if it returns none.
		/// </summary>
		public virtual unsafe global::Android.Views.View? View {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='getView' and count(parameter)=0]"
			[Register ("getView", "()Landroid/view/View;", "GetGetViewHandler")]
			get {
				return global::Java.Lang.Object.GetObject<global::Android.Views.View> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getView.()Landroid/view/View;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='destroy' and count(parameter)=0]"
		[Register ("destroy", "()V", "GetDestroyHandler")]
		public virtual unsafe void Destroy ()
		{
			// Forwards to Java's destroy with no arguments.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("destroy.()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='getRtcStatsReport' and count(parameter)=0]"
		[Register ("getRtcStatsReport", "()V", "GetGetRtcStatsReportHandler")]
		public virtual unsafe void GetRtcStatsReport ()
		{
			// Forwards to Java's getRtcStatsReport. The call returns nothing, so any report has to
			// arrive by another path.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("getRtcStatsReport.()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='onAudioLevelUpdated' and count(parameter)=1 and parameter[1][@type='float']]"
		[Register ("onAudioLevelUpdated", "(F)V", "GetOnAudioLevelUpdated_FHandler")]
		protected virtual unsafe void OnAudioLevelUpdated (float p0)
		{
			// The float level is passed by value in one stack slot.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("onAudioLevelUpdated.(F)V", this, __args);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='com.opentok.android.OpentokError']]"
		[Register ("onError", "(Lcom/opentok/android/OpentokError;)V", "GetOnError_Lcom_opentok_android_OpentokError_Handler")]
		protected virtual unsafe void OnError (global::OpenTok.Android.OpentokError p0)
		{
			// The finally block runs GC.KeepAlive whether or not the Java call throws.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null error is sent to Java as a zero handle.
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onError.(Lcom/opentok/android/OpentokError;)V", this, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='onMuteForced' and count(parameter)=0]"
		[Register ("onMuteForced", "()V", "GetOnMuteForcedHandler")]
		protected virtual unsafe void OnMuteForced ()
		{
			// Forwards the argument-free onMuteForced call to Java.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("onMuteForced.()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='onPause' and count(parameter)=0]"
		[Register ("onPause", "()V", "GetOnPauseHandler")]
		public virtual unsafe void OnPause ()
		{
			// Forwards to Java's onPause.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("onPause.()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='onRestart' and count(parameter)=0]"
		[Register ("onRestart", "()V", "GetOnRestartHandler")]
		public virtual unsafe void OnRestart ()
		{
			// Forwards to Java's onRestart.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("onRestart.()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='onResume' and count(parameter)=0]"
		[Register ("onResume", "()V", "GetOnResumeHandler")]
		public virtual unsafe void OnResume ()
		{
			// Forwards to Java's onResume.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("onResume.()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='onRtcStatsReport' and count(parameter)=1 and parameter[1][@type='com.opentok.android.PublisherKit.PublisherRtcStats[]']]"
		[Register ("onRtcStatsReport", "([Lcom/opentok/android/PublisherKit$PublisherRtcStats;)V", "GetOnRtcStatsReport_arrayLcom_opentok_android_PublisherKit_PublisherRtcStats_Handler")]
		protected virtual unsafe void OnRtcStatsReport (global::OpenTok.Android.PublisherKit.PublisherRtcStats[]? p0)
		{
			// NewArray builds a Java array holding a reference to each element of p0.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onRtcStatsReport.([Lcom/opentok/android/PublisherKit$PublisherRtcStats;)V", this, __args);
			} finally {
				// The copy-back and the delete only happen when p0 was non-null, so a null
				// argument needs no cleanup here.
				if (p0 != null) {
					// Copies any element slots that Java replaced back into the managed array
					// before the local array reference is released.
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
				// Keeps the managed array and its element wrappers alive until after the JNI call
				// and the copy-back.
				GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='onStop' and count(parameter)=0]"
		[Register ("onStop", "()V", "GetOnStopHandler")]
		public virtual unsafe void OnStop ()
		{
			// Forwards to Java's onStop.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("onStop.()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.opentok.android']/class[@name='PublisherKit']/method[@name='onStreamCreated' and count(parameter)=1 and parameter[1][@type='com.opentok.android.Stream']]"
		[Register ("onStreamCreated", "(Lcom/opentok/android/Stream;)V", "GetOnStreamCreated_Lcom_opentok_android_Stream_Handler")]
		protected virtual unsafe void OnStreamCreated (global::OpenTok.Android.Stream p0)
		{
			// Uses the same pattern as OnError: a null stream becomes a zero handle, and the
			// argument is kept alive until the call returns.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onStreamCreated.(Lcom/opentok/android/Stream;)V", this, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}
	}
}
