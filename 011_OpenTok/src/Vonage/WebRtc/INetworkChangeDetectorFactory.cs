/*
 * Factory whose Create method takes an observer and an Android Context and returns an
 * INetworkChangeDetector.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/NetworkChangeDetectorFactory", "", "Vonage.WebRtc.INetworkChangeDetectorFactoryInvoker")]
	public interface INetworkChangeDetectorFactory : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// The JNI signature names the nested Java type NetworkChangeDetector$Observer, which the
		/// binding exposes as INetworkChangeDetector.IObserver.
		/// </summary>
		[global::Android.Runtime.Register("create", "(Lcom/vonage/webrtc/NetworkChangeDetector$Observer;Landroid/content/Context;)Lcom/vonage/webrtc/NetworkChangeDetector;", "GetCreate_Lcom_vonage_webrtc_NetworkChangeDetector_Observer_Landroid_content_Context_Handler:Vonage.WebRtc.INetworkChangeDetectorFactoryInvoker, Syrora.Maui.Vonage.Android")]
		global::Vonage.WebRtc.INetworkChangeDetector Create(global::Vonage.WebRtc.INetworkChangeDetector.IObserver p0, global::Android.Content.Context p1);
	}
}
