/*
 * Exposes one read-only property, NativeFrameDecryptor. It is bound to the Java getter
 * getNativeFrameDecryptor, and its "()J" signature makes the value a 64-bit long.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/FrameDecryptor", "", "Vonage.WebRtc.IFrameDecryptorInvoker")]
	public interface IFrameDecryptor : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		long NativeFrameDecryptor
		{
			[global::Android.Runtime.Register("getNativeFrameDecryptor", "()J", "GetGetNativeFrameDecryptorHandler:Vonage.WebRtc.IFrameDecryptorInvoker, Syrora.Maui.Vonage.Android")]
			get;
		}
	}
}
