namespace Galmeria.Phoenix.CommonUI
{
    using System.Windows;
    
    /// <summary>
    /// Extensions for the toggle switch.
    /// </summary>
    public class ToggleSwitchExtensions : DependencyObject
    {
        /// <summary>
        /// The checked bullet left margin property.
        /// </summary>
        public static readonly DependencyProperty CheckedBulletLeftMarginProperty =
            DependencyProperty.RegisterAttached(
                "CheckedBulletLeftMargin",
                typeof(double),
                typeof(ToggleSwitchExtensions),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// The unchecked when disabled property.
        /// </summary>
        public static readonly DependencyProperty UncheckedWhenDisabledProperty =
            DependencyProperty.RegisterAttached(
                "UncheckedWhenDisabled",
                typeof(bool),
                typeof(ToggleSwitchExtensions),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// Gets the checked bullet left margin.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>Result of the operation.</returns>
        public static double GetCheckedBulletLeftMargin(DependencyObject obj)
        {
            // No default is given, so this reads 0.0 until set. The value is a single left offset,
            // not a Thickness.
            return (double)obj.GetValue(CheckedBulletLeftMarginProperty);
        }

        /// <summary>
        /// Sets the checked bullet left margin.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">The value.</param>
        public static void SetCheckedBulletLeftMargin(DependencyObject obj, double value)
        {
            // The class derives from DependencyObject, but these accessors are static and store
            // the value on the target element, not on an instance of this class.
            obj.SetValue(CheckedBulletLeftMarginProperty, value);
        }

        /// <summary>
        /// Gets the unchecked when disabled.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>Result of the operation.</returns>
        public static bool GetUncheckedWhenDisabled(DependencyObject obj)
        {
            // The default is false. Neither property here has a change callback, so both act only
            // where a style or template reads them.
            return (bool)obj.GetValue(UncheckedWhenDisabledProperty);
        }

        /// <summary>
        /// Sets the unchecked when disabled.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">The value.</param>
        public static void SetUncheckedWhenDisabled(DependencyObject obj, bool value)
        {
            obj.SetValue(UncheckedWhenDisabledProperty, value);
        }
    }
}
