/*
 * Binds a Java interface whose single method, CreateNativeNetEqFactory, takes no arguments and
 * returns a 64-bit long.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/NetEqFactoryFactory", "", "Vonage.WebRtc.INetEqFactoryFactoryInvoker")]
	public interface INetEqFactoryFactory : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("createNativeNetEqFactory", "()J", "GetCreateNativeNetEqFactoryHandler:Vonage.WebRtc.INetEqFactoryFactoryInvoker, Syrora.Maui.Vonage.Android")]
		long CreateNativeNetEqFactory();
	}
}
