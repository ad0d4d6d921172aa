/*
 * Receives capturer events from Java code. A started notice carries one boolean, a stopped notice
 * carries no data, and each captured frame arrives as a VideoFrame wrapper.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/CapturerObserver", "", "Vonage.WebRtc.ICapturerObserverInvoker")]
	public interface ICapturerObserver : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("onCapturerStarted", "(Z)V", "GetOnCapturerStarted_ZHandler:Vonage.WebRtc.ICapturerObserverInvoker, Syrora.Maui.Vonage.Android")]
		void OnCapturerStarted(bool p0);

		[global::Android.Runtime.Register("onCapturerStopped", "()V", "GetOnCapturerStoppedHandler:Vonage.WebRtc.ICapturerObserverInvoker, Syrora.Maui.Vonage.Android")]
		void OnCapturerStopped();

		/// <summary>
		/// The frame crosses JNI as a reference to the Java VideoFrame class and is handed to the
		/// implementation as the managed VideoFrame type.
		/// </summary>
		[global::Android.Runtime.Register("onFrameCaptured", "(Lcom/vonage/webrtc/VideoFrame;)V", "GetOnFrameCaptured_Lcom_vonage_webrtc_VideoFrame_Handler:Vonage.WebRtc.ICapturerObserverInvoker, Syrora.Maui.Vonage.Android")]
		void OnFrameCaptured(global::Vonage.WebRtc.VideoFrame p0);
	}
}
