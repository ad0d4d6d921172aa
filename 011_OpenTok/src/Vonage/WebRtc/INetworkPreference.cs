/*
 * Java annotation type carrying two int constants: NotPreferred is -1, one below Neutral at 0.
 * Each Register name maps a constant to its Java field.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/NetworkPreference", "", "Vonage.WebRtc.INetworkPreferenceInvoker")]
	public interface INetworkPreference : global::Java.Lang.Annotation.IAnnotation, IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		[global::Android.Runtime.Register("NEUTRAL")]
		public const int Neutral = 0;

		[global::Android.Runtime.Register("NOT_PREFERRED")]
		public const int NotPreferred = -1;
	}
}
