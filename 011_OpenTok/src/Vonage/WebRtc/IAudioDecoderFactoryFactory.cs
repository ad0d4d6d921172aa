/*
 * Binds a Java interface with a single method, CreateNativeAudioDecoderFactory. Its "()J"
 * signature means it takes no arguments and returns a Java long, seen here as a C# long.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/AudioDecoderFactoryFactory", "", "Vonage.WebRtc.IAudioDecoderFactoryFactoryInvoker")]
	public interface IAudioDecoderFactoryFactory : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("createNativeAudioDecoderFactory", "()J", "GetCreateNativeAudioDecoderFactoryHandler:Vonage.WebRtc.IAudioDecoderFactoryFactoryInvoker, Syrora.Maui.Vonage.Android")]
		long CreateNativeAudioDecoderFactory();
	}
}
