/*
 * Receives results from Java code for two operations, create and set, each with its own success
 * and failure callback.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/SdpObserver", "", "Vonage.WebRtc.ISdpObserverInvoker")]
	public interface ISdpObserver : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// Both failure callbacks, OnCreateFailure and OnSetFailure, receive their message as a
		/// java.lang.String surfaced as a .NET string.
		/// </summary>
		[global::Android.Runtime.Register("onCreateFailure", "(Ljava/lang/String;)V", "GetOnCreateFailure_Ljava_lang_String_Handler:Vonage.WebRtc.ISdpObserverInvoker, Syrora.Maui.Vonage.Android")]
		void OnCreateFailure(string p0);

		/// <summary>
		/// Only the create success carries data, in the form of a SessionDescription wrapper;
		/// OnSetSuccess below takes no arguments.
		/// </summary>
		[global::Android.Runtime.Register("onCreateSuccess", "(Lcom/vonage/webrtc/SessionDescription;)V", "GetOnCreateSuccess_Lcom_vonage_webrtc_SessionDescription_Handler:Vonage.WebRtc.ISdpObserverInvoker, Syrora.Maui.Vonage.Android")]
		void OnCreateSuccess(global::Vonage.WebRtc.SessionDescription p0);

		[global::Android.Runtime.Register("onSetFailure", "(Ljava/lang/String;)V", "GetOnSetFailure_Ljava_lang_String_Handler:Vonage.WebRtc.ISdpObserverInvoker, Syrora.Maui.Vonage.Android")]
		void OnSetFailure(string p0);

		[global::Android.Runtime.Register("onSetSuccess", "()V", "GetOnSetSuccessHandler:Vonage.WebRtc.ISdpObserverInvoker, Syrora.Maui.Vonage.Android")]
		void OnSetSuccess();
	}
}
