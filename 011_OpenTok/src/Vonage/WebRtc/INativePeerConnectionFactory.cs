/*
 * Binds a Java interface whose single method, CreateNativePeerConnection, takes no arguments and
 * returns a Java long, per its "()J" signature.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/NativePeerConnectionFactory", "", "Vonage.WebRtc.INativePeerConnectionFactoryInvoker")]
	public interface INativePeerConnectionFactory : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("createNativePeerConnection", "()J", "GetCreateNativePeerConnectionHandler:Vonage.WebRtc.INativePeerConnectionFactoryInvoker, Syrora.Maui.Vonage.Android")]
		long CreateNativePeerConnection();
	}
}
