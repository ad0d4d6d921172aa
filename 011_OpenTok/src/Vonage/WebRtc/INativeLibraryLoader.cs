/*
 * Bound to a Java load method with signature "(Ljava/lang/String;)Z". An implementation therefore
 * receives one string and answers with true or false.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/NativeLibraryLoader", "", "Vonage.WebRtc.INativeLibraryLoaderInvoker")]
	public interface INativeLibraryLoader : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("load", "(Ljava/lang/String;)Z", "GetLoad_Ljava_lang_String_Handler:Vonage.WebRtc.INativeLibraryLoaderInvoker, Syrora.Maui.Vonage.Android")]
		bool Load(string p0);
	}
}
