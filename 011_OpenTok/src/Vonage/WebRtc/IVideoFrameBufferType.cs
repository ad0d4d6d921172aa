/*
 * Annotation type listing six int buffer-type codes from Native at 0 through Nv12 at 5, with I420
 * at 1, I420a at 2, I444 at 3 and I010 at 4.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/VideoFrameBufferType", "", "Vonage.WebRtc.IVideoFrameBufferTypeInvoker")]
	public interface IVideoFrameBufferType : global::Java.Lang.Annotation.IAnnotation, IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// Declaration order here is alphabetical, not numeric: I010, the first constant listed,
		/// has code 4.
		/// </summary>
		[global::Android.Runtime.Register("I010")]
		public const int I010 = 4;

		[global::Android.Runtime.Register("I420")]
		public const int I420 = 1;

		[global::Android.Runtime.Register("I420A")]
		public const int I420a = 2;

		[global::Android.Runtime.Register("I444")]
		public const int I444 = 3;

		[global::Android.Runtime.Register("NATIVE")]
		public const int Native = 0;

		[global::Android.Runtime.Register("NV12")]
		public const int Nv12 = 5;
	}
}
