using System.Windows;
using System.Windows.Media.Animation;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Double animation extensions.
	/// </summary>
	public class DoubleAnimationExtensions : DependencyObject
	{
		/// <summary>
		/// Gets the animated value.
		/// </summary>
		/// <param name="obj">The dependency object.</param>
		public static double GetAnimatedValue(DependencyObject obj)
		{
			// Unboxes to double. The registration's metadata gives the type default, 0.0, when
			// nothing is set.
			return (double)obj.GetValue(AnimatedValueProperty);
		}

		/// <summary>
		/// Sets the animated value.
		/// </summary>
		/// <param name="obj">The dependency object.</param>
		/// <param name="value">double input</param>
		public static void SetAnimatedValue(DependencyObject obj, double value)
		{
			obj.SetValue(AnimatedValueProperty, value);
		}

		/// <summary>
		/// The double animated value dependency property (AnimatedValueProperty).
		/// </summary>
		public static readonly DependencyProperty AnimatedValueProperty = 
			DependencyProperty.RegisterAttached("AnimatedValue", typeof(double), typeof(DoubleAnimationExtensions), new FrameworkPropertyMetadata());
	}
}
