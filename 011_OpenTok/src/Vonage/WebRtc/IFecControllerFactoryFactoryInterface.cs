/*
 * Binds a Java interface whose one method, CreateNative, takes no arguments and returns a Java
 * long, per its "()J" signature.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/FecControllerFactoryFactoryInterface", "", "Vonage.WebRtc.IFecControllerFactoryFactoryInterfaceInvoker")]
	public interface IFecControllerFactoryFactoryInterface : IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("createNative", "()J", "GetCreateNativeHandler:Vonage.WebRtc.IFecControllerFactoryFactoryInterfaceInvoker, Syrora.Maui.Vonage.Android")]
		long CreateNative();
	}
}
