/*
 * Binds a Java interface whose one method, CreateNative, takes no arguments and returns a Java
 * long, as its "()J" signature states.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/AudioProcessingFactory", "", "Vonage.WebRtc.IAudioProcessingFactoryInvoker")]
	public interface IAudioProcessingFactory : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("createNative", "()J", "GetCreateNativeHandler:Vonage.WebRtc.IAudioProcessingFactoryInvoker, Syrora.Maui.Vonage.Android")]
		long CreateNative();
	}
}
