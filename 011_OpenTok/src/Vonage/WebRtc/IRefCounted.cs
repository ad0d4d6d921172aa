/*
 * Binds a Java interface with Retain and Release, both "()V" methods with no arguments and no
 * result. The interface holds no count itself; any counting lives in the implementation.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/RefCounted", "", "Vonage.WebRtc.IRefCountedInvoker")]
	public interface IRefCounted : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("release", "()V", "GetReleaseHandler:Vonage.WebRtc.IRefCountedInvoker, Syrora.Maui.Vonage.Android")]
		void Release();

		[global::Android.Runtime.Register("retain", "()V", "GetRetainHandler:Vonage.WebRtc.IRefCountedInvoker, Syrora.Maui.Vonage.Android")]
		void Retain();
	}
}
