/*
 * Binds a Java interface whose single method, CreateNativeNetworkControllerFactory, takes no
 * arguments and returns a Java long, as the "()J" signature states.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/NetworkControllerFactoryFactory", "", "Vonage.WebRtc.INetworkControllerFactoryFactoryInvoker")]
	public interface INetworkControllerFactoryFactory : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("createNativeNetworkControllerFactory", "()J", "GetCreateNativeNetworkControllerFactoryHandler:Vonage.WebRtc.INetworkControllerFactoryFactoryInvoker, Syrora.Maui.Vonage.Android")]
		long CreateNativeNetworkControllerFactory();
	}
}
