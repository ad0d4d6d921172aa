/*
 * Callback pair that Java code invokes to report the outcome of an add operation. OnAddSuccess
 * carries no data, while OnAddFailure carries a string.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/AddIceObserver", "", "Vonage.WebRtc.IAddIceObserverInvoker")]
	public interface IAddIceObserver : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// Per the "(Ljava/lang/String;)V" signature, p0 arrives as a java.lang.String that is
		/// surfaced as a .NET string.
		/// </summary>
		[global::Android.Runtime.Register("onAddFailure", "(Ljava/lang/String;)V", "GetOnAddFailure_Ljava_lang_String_Handler:Vonage.WebRtc.IAddIceObserverInvoker, Syrora.Maui.Vonage.Android")]
		void OnAddFailure(string p0);

		[global::Android.Runtime.Register("onAddSuccess", "()V", "GetOnAddSuccessHandler:Vonage.WebRtc.IAddIceObserverInvoker, Syrora.Maui.Vonage.Android")]
		void OnAddSuccess();
	}
}
