/*
 * Binds a Java annotation type. Value() reads the annotation's single String element, which the
 * "()Ljava/lang/String;" signature returns as a .NET string.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/CalledByNative", "", "Vonage.WebRtc.ICalledByNativeInvoker")]
	public interface ICalledByNative : global::Java.Lang.Annotation.IAnnotation, IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("value", "()Ljava/lang/String;", "GetValueHandler:Vonage.WebRtc.ICalledByNativeInvoker, Syrora.Maui.Vonage.Android")]
		string Value();
	}
}
