/*
 * OnComplete receives a StatsReport[] array. This matches the "([L…StatsReport;)V" signature,
 * where "[L" denotes an array of Java object references.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/StatsObserver", "", "Vonage.WebRtc.IStatsObserverInvoker")]
	public interface IStatsObserver : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("onComplete", "([Lcom/vonage/webrtc/StatsReport;)V", "GetOnComplete_arrayLcom_vonage_webrtc_StatsReport_Handler:Vonage.WebRtc.IStatsObserverInvoker, Syrora.Maui.Vonage.Android")]
		void OnComplete(global::Vonage.WebRtc.StatsReport[] p0);
	}
}
