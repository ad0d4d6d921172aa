using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Defines the display mode settings that can be set on elements.
    /// </summary>
    public class DisplayModeDefinition : DependencyObject
    {
        /// <summary>
        /// Dependency property indicating whether the pediatric display mode is used. The value is inherited by child elements.
        /// </summary>
        public static readonly DependencyProperty IsPediatricDisplayModeProperty =
            DependencyProperty.Register(
                "IsPediatricDisplayMode",
                typeof(bool),
                typeof(DisplayModeDefinition),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// An access method for the dependency property if callers want to use the imperative style. This method is 
        /// called when in the element tag in the XAML markup you want to get or set this DependencyProperty. 
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <param name="value">boolean input</param>
        public static void SetIsPediatricDisplayMode(DependencyObject obj, bool value)
        {
            // IsPediatricDisplayMode is registered as a plain property, but it inherits like an
            // attached one. Any descendant reads the nearest value set above it, or false when
            // none is set.
            obj.SetValue(IsPediatricDisplayModeProperty, value);
        }

        /// <summary>
        /// An access method for the dependency property if callers want to use the imperative style.
        /// This method is called when in the element tag in the XAML markup you want to get or set this DependencyProperty.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <returns>boolean input</returns>
        public static bool GetIsPediatricDisplayMode(DependencyObject obj)
        {
            // Descendants that never set the value get the inherited one, not the default.
            return (bool)obj.GetValue(IsPediatricDisplayModeProperty);
        }
    }
}
