/*
 * Exposes one read-only property, NativeFrameEncryptor. It is bound to the Java getter
 * getNativeFrameEncryptor, and its "()J" signature makes the value a 64-bit long.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/FrameEncryptor", "", "Vonage.WebRtc.IFrameEncryptorInvoker")]
	public interface IFrameEncryptor : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		long NativeFrameEncryptor
		{
			[global::Android.Runtime.Register("getNativeFrameEncryptor", "()J", "GetGetNativeFrameEncryptorHandler:Vonage.WebRtc.IFrameEncryptorInvoker, Syrora.Maui.Vonage.Android")]
			get;
		}
	}
}
