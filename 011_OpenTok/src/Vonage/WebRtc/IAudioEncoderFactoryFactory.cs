/*
 * Binds a Java interface with a single method, CreateNativeAudioEncoderFactory. Its "()J"
 * signature means it takes no arguments and returns a Java long, seen here as a C# long.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/AudioEncoderFactoryFactory", "", "Vonage.WebRtc.IAudioEncoderFactoryFactoryInvoker")]
	public interface IAudioEncoderFactoryFactory : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("createNativeAudioEncoderFactory", "()J", "GetCreateNativeAudioEncoderFactoryHandler:Vonage.WebRtc.IAudioEncoderFactoryFactoryInvoker, Syrora.Maui.Vonage.Android")]
		long CreateNativeAudioEncoderFactory();
	}
}
