/*
 * Annotation type with four int constants ranked upward: VeryLow 0, Low 1, Medium 2 and High 3, so
 * a larger value means a higher priority.
 */
using Android.Runtime;

namespace Vonage.WebRtc
{
	[global::Android.Runtime.Register("com/vonage/webrtc/Priority", "", "Vonage.WebRtc.IPriorityInvoker")]
	public interface IPriority : global::Java.Lang.Annotation.IAnnotation, IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// Register ties each constant to its Java field name; for example, High binds to HIGH.
		/// </summary>
		[global::Android.Runtime.Register("HIGH")]
		public const int High = 3;

		[global::Android.Runtime.Register("LOW")]
		public const int Low = 1;

		[global::Android.Runtime.Register("MEDIUM")]
		public const int Medium = 2;

		[global::Android.Runtime.Register("VERY_LOW")]
		public const int VeryLow = 0;
	}
}
