/*
 * Callback that Java code invokes once statistics are ready. OnStatsDelivered receives a single
 * RTCStatsReport wrapper and returns nothing, per its "(…RTCStatsReport;)V" signature.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/RTCStatsCollectorCallback", "", "Vonage.WebRtc.IRTCStatsCollectorCallbackInvoker")]
	public interface IRTCStatsCollectorCallback : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("onStatsDelivered", "(Lcom/vonage/webrtc/RTCStatsReport;)V", "GetOnStatsDelivered_Lcom_vonage_webrtc_RTCStatsReport_Handler:Vonage.WebRtc.IRTCStatsCollectorCallbackInvoker, Syrora.Maui.Vonage.Android")]
		void OnStatsDelivered(global::Vonage.WebRtc.RTCStatsReport p0);
	}
}
