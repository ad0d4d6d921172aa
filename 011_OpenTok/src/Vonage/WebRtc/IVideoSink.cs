using Android.Runtime;
using System;

namespace Vonage.WebRtc {
	/// <java-name>
	/// com/vonage/webrtc/VideoSink
	/// </java-name>
	[global::Android.Runtime.Register ("com/vonage/webrtc/VideoSink", "", "Vonage.WebRtc.IVideoSinkInvoker")]
	public interface IVideoSink : global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable {
		/// <java-name>
		/// onFrame
		/// </java-name>
		[global::Android.Runtime.Register ("onFrame", "(Lcom/vonage/webrtc/VideoFrame;)V", "GetOnFrame_Lcom_vonage_webrtc_VideoFrame_Handler:Vonage.WebRtc.IVideoSinkInvoker, Syrora.Maui.Vonage.Android")]
		void OnFrame (global::Vonage.WebRtc.VideoFrame p0);
		
	}
}
