/*
 * Binds a Java interface whose single method, CreateNativeNetworkStatePredictorFactory, takes no
 * arguments and returns a Java long, per its "()J" signature.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/NetworkStatePredictorFactoryFactory", "", "Vonage.WebRtc.INetworkStatePredictorFactoryFactoryInvoker")]
	public interface INetworkStatePredictorFactoryFactory : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("createNativeNetworkStatePredictorFactory", "()J", "GetCreateNativeNetworkStatePredictorFactoryHandler:Vonage.WebRtc.INetworkStatePredictorFactoryFactoryInvoker, Syrora.Maui.Vonage.Android")]
		long CreateNativeNetworkStatePredictorFactory();
	}
}
