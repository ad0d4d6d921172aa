/*
 * Binds a Java video capturer that a caller wires up with Initialize, then starts, reformats and
 * stops capture, and finally disposes. IsScreencast reports a read-only flag through a "()Z"
 * getter. The interface itself enforces no call order; any checking of order happens in the
 * implementation.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/VideoCapturer", "", "Vonage.WebRtc.IVideoCapturerInvoker")]
	public interface IVideoCapturer : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		bool IsScreencast
		{
			[global::Android.Runtime.Register("isScreencast", "()Z", "GetIsScreencastHandler:Vonage.WebRtc.IVideoCapturerInvoker, Syrora.Maui.Vonage.Android")]
			get;
		}

		/// <summary>
		/// ChangeCaptureFormat and StartCapture share the "(III)V" signature: three ints in,
		/// nothing back, passed in the order p0, p1, p2.
		/// </summary>
		[global::Android.Runtime.Register("changeCaptureFormat", "(III)V", "GetChangeCaptureFormat_IIIHandler:Vonage.WebRtc.IVideoCapturerInvoker, Syrora.Maui.Vonage.Android")]
		void ChangeCaptureFormat(int p0, int p1, int p2);

		/// <summary>
		/// This Dispose has its own Register entry binding it to the Java dispose method.
		/// </summary>
		[global::Android.Runtime.Register("dispose", "()V", "GetDisposeHandler:Vonage.WebRtc.IVideoCapturerInvoker, Syrora.Maui.Vonage.Android")]
		void Dispose();

		/// <summary>
		/// Initialize takes a SurfaceTextureHelper, an Android Context and an ICapturerObserver,
		/// matching the three object references in its JNI signature.
		/// </summary>
		[global::Android.Runtime.Register("initialize", "(Lcom/vonage/webrtc/SurfaceTextureHelper;Landroid/content/Context;Lcom/vonage/webrtc/CapturerObserver;)V", "GetInitialize_Lcom_vonage_webrtc_SurfaceTextureHelper_Landroid_content_Context_Lcom_vonage_webrtc_CapturerObserver_Handler:Vonage.WebRtc.IVideoCapturerInvoker, Syrora.Maui.Vonage.Android")]
		void Initialize(global::Vonage.WebRtc.SurfaceTextureHelper p0, global::Android.Content.Context p1, global::Vonage.WebRtc.ICapturerObserver p2);

		[global::Android.Runtime.Register("startCapture", "(III)V", "GetStartCapture_IIIHandler:Vonage.WebRtc.IVideoCapturerInvoker, Syrora.Maui.Vonage.Android")]
		void StartCapture(int p0, int p1, int p2);

		[global::Android.Runtime.Register("stopCapture", "()V", "GetStopCaptureHandler:Vonage.WebRtc.IVideoCapturerInvoker, Syrora.Maui.Vonage.Android")]
		void StopCapture();
	}
}
