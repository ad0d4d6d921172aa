/*
 * ContentControl with four scaling properties and no behaviour of its own; whatever styles or
 * templates bind to them decide what they do.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class IllustrationImageControl : ContentControl
    {
        /// <summary>
        /// The metadata gives no default, so both bool properties start at the type default, false.
        /// </summary>
        public static readonly DependencyProperty ScalingAvailableDependencyProperty =
            DependencyProperty.Register("ScalingAvailable", typeof(bool), typeof(IllustrationImageControl), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ScalingEnabledDependencyProperty =
            DependencyProperty.Register("ScalingEnabled", typeof(bool), typeof(IllustrationImageControl), new FrameworkPropertyMetadata());

        /// <summary>
        /// The metadata gives no default, so both nullable doubles start as null, meaning no scale
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty ScaleToProperty =
            DependencyProperty.Register("ScaleTo", typeof(double?), typeof(IllustrationImageControl), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ScaleToCenterProperty =
            DependencyProperty.Register("ScaleToCenter", typeof(double?), typeof(IllustrationImageControl), new FrameworkPropertyMetadata());

        /// <summary>
        /// The field name ends in "DependencyProperty", but XAML and bindings use the registered
        /// name "ScalingAvailable".
        /// </summary>
        public bool ScalingAvailable
        {
            get => (bool)GetValue(ScalingAvailableDependencyProperty);
            set => SetValue(ScalingAvailableDependencyProperty, value);
        }

        public bool ScalingEnabled
        {
            get => (bool)GetValue(ScalingEnabledDependencyProperty);
            set => SetValue(ScalingEnabledDependencyProperty, value);
        }

        /// <summary>
        /// A null value passes through the cast unchanged.
        /// </summary>
        public double? ScaleTo
        {
            get => (double?)GetValue(ScaleToProperty);
            set => SetValue(ScaleToProperty, value);
        }

        public double? ScaleToCenter
        {
            get => (double?)GetValue(ScaleToCenterProperty);
            set => SetValue(ScaleToCenterProperty, value);
        }
    }
}
