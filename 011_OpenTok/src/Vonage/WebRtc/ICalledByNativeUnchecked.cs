/*
 * Binds a second Java annotation type shaped exactly like ICalledByNative. Its one String element
 * is read through Value() under the same "()Ljava/lang/String;" signature.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/CalledByNativeUnchecked", "", "Vonage.WebRtc.ICalledByNativeUncheckedInvoker")]
	public interface ICalledByNativeUnchecked : global::Java.Lang.Annotation.IAnnotation, IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("value", "()Ljava/lang/String;", "GetValueHandler:Vonage.WebRtc.ICalledByNativeUncheckedInvoker, Syrora.Maui.Vonage.Android")]
		string Value();
	}
}
