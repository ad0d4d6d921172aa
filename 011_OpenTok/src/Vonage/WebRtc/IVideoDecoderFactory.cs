/*
 * Exposes a Java decoder-factory interface to C#. A managed call to GetSupportedCodecs goes
 * through the cached peer members to the Java virtual method, and the returned reference becomes a
 * managed array. Calls from Java into a managed implementation arrive at n_GetSupportedCodecs,
 * found through the handler name in the Register attribute. CreateDecoder has no body here, so its
 * handler is looked up on the invoker type.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Vonage.WebRtc;

[global::Android.Runtime.RegisterAttribute ("com/vonage/webrtc/VideoDecoderFactory", "", "Vonage.WebRtc.IVideoDecoderFactoryInvoker")]
public partial interface IVideoDecoderFactory : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {

	private static readonly JniPeerMembers _members = new XAPeerMembers ("com/vonage/webrtc/VideoDecoderFactory", typeof (IVideoDecoderFactory), isInterface: true);

	private static global::System.Delegate cb_getSupportedCodecs;
	/// <summary>
	/// Builds the JNI-wrapped delegate on first request and returns the cached one afterwards.
	/// </summary>
	private static global::System.Delegate GetGetSupportedCodecsHandler ()
	{
		if (cb_getSupportedCodecs == null)
			cb_getSupportedCodecs = global::Android.Runtime.JNINativeWrapper.CreateDelegate ((global::System.Delegate) new _JniMarshal_PP_L (n_GetSupportedCodecs));
		return cb_getSupportedCodecs;
	}

	private static IntPtr n_GetSupportedCodecs (IntPtr jnienv, IntPtr native__this)
	{
		// DoNotTransfer leaves the handle owned by the caller's JNI frame.
		global::Vonage.WebRtc.IVideoDecoderFactory __this = global::Java.Lang.Object.GetObject<global::Vonage.WebRtc.IVideoDecoderFactory> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
		// Converts the managed result into a new Java array handle for the Java caller.
		return JNIEnv.NewArray<global::Vonage.WebRtc.VideoCodecInfo> (__this.GetSupportedCodecs ());
	}

	[Register ("getSupportedCodecs", "()[Lcom/vonage/webrtc/VideoCodecInfo;", "GetGetSupportedCodecsHandler:Vonage.WebRtc.IVideoDecoderFactory, Syrora.Maui.Vonage.Android")]
	public unsafe global::Vonage.WebRtc.VideoCodecInfo[] GetSupportedCodecs ()
	{
		const string __id = "getSupportedCodecs.()[Lcom/vonage/webrtc/VideoCodecInfo;";

		var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
		// TransferLocalRef hands the call's local reference to the conversion to release.
		return (global::Vonage.WebRtc.VideoCodecInfo[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Vonage.WebRtc.VideoCodecInfo));
	}

	[Register ("createDecoder", "(Lcom/vonage/webrtc/VideoCodecInfo;)Lcom/vonage/webrtc/VideoDecoder;", "GetCreateDecoder_Lcom_vonage_webrtc_VideoCodecInfo_Handler:Vonage.WebRtc.IVideoDecoderFactoryInvoker, Syrora.Maui.Vonage.Android")]
	global::Vonage.WebRtc.IVideoDecoder CreateDecoder (global::Vonage.WebRtc.VideoCodecInfo? p0);

}
