/*
 * Declares the .NET view of a Java audio device module. Through it, managed code reads a value
 * from the Java object as a 64-bit long, releases the object, and mutes or unmutes the microphone
 * and speaker. Each member's Register attribute fixes the Java method name and JNI signature it
 * binds to.
 */
using Android.Runtime;

namespace Com.Vonage.Webrtc.Audio
{
	[global::Android.Runtime.Register("com/vonage/webrtc/audio/AudioDeviceModule", "", "Com.Vonage.Webrtc.Audio.IAudioDeviceModuleInvoker")]
	public interface IAudioDeviceModule : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		long NativeAudioDeviceModulePointer
		{
			[global::Android.Runtime.Register("getNativeAudioDeviceModulePointer", "()J", "GetGetNativeAudioDeviceModulePointerHandler:Com.Vonage.Webrtc.Audio.IAudioDeviceModuleInvoker, Syrora.Maui.Vonage.Android")]
			get;
		}

		[global::Android.Runtime.Register("release", "()V", "GetReleaseHandler:Com.Vonage.Webrtc.Audio.IAudioDeviceModuleInvoker, Syrora.Maui.Vonage.Android")]
		void Release();

		/// <summary>
		/// The "(Z)V" signature means p0 crosses as a Java boolean and nothing comes back;
		/// SetSpeakerMute has the same shape.
		/// </summary>
		[global::Android.Runtime.Register("setMicrophoneMute", "(Z)V", "GetSetMicrophoneMute_ZHandler:Com.Vonage.Webrtc.Audio.IAudioDeviceModuleInvoker, Syrora.Maui.Vonage.Android")]
		void SetMicrophoneMute(bool p0);

		[global::Android.Runtime.Register("setSpeakerMute", "(Z)V", "GetSetSpeakerMute_ZHandler:Com.Vonage.Webrtc.Audio.IAudioDeviceModuleInvoker, Syrora.Maui.Vonage.Android")]
		void SetSpeakerMute(bool p0);
	}
}
