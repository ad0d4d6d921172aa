/*
 * Lets Java log output reach a .NET implementation. OnLogMessage receives two strings with a
 * Logging.Severity value between them, in the order the JNI signature lists them.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/Loggable", "", "Vonage.WebRtc.ILoggableInvoker")]
	public interface ILoggable : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("onLogMessage", "(Ljava/lang/String;Lcom/vonage/webrtc/Logging$Severity;Ljava/lang/String;)V", "GetOnLogMessage_Ljava_lang_String_Lcom_vonage_webrtc_Logging_Severity_Ljava_lang_String_Handler:Vonage.WebRtc.ILoggableInvoker, Syrora.Maui.Vonage.Android")]
		void OnLogMessage(string p0, global::Vonage.WebRtc.Logging.Severity p1, string p2);
	}
}
