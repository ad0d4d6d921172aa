/*
 * Carries the values a template needs to draw a noise-reduction view: a flag, two quantities each
 * exposed both as display text and as a number, and three tooltip payloads. Nothing in the class
 * links the text form of a quantity to its numeric form, so whoever sets them has to keep each
 * pair consistent. No property has a change callback, so the control computes nothing and all
 * behaviour lives in the template and its bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class NoiseReductionVisualizer : Control
    {
        #region Dependency properties
        public bool NoiseManagementValue
        {
            get => (bool) GetValue(NoiseManagementValueProperty);
            set => SetValue(NoiseManagementValueProperty, value);
        }

        /// <summary>
        /// Defaults to false, so a control with nothing bound reads as off.
        /// </summary>
        public static readonly DependencyProperty NoiseManagementValueProperty =
            DependencyProperty.Register(nameof(NoiseManagementValue), typeof(bool), typeof(NoiseReductionVisualizer), new PropertyMetadata(false));

        public string NoiseReductionValue
        {
            get => (string) GetValue(NoiseReductionValueProperty);
            set => SetValue(NoiseReductionValueProperty, value);
        }

        public static readonly DependencyProperty NoiseReductionValueProperty =
            DependencyProperty.Register(nameof(NoiseReductionValue), typeof(string), typeof(NoiseReductionVisualizer), new PropertyMetadata(null));

        public string DynamicTargetLossValue
        {
            get => (string) GetValue(DynamicTargetLossValueProperty);
            set => SetValue(DynamicTargetLossValueProperty, value);
        }

        public static readonly DependencyProperty DynamicTargetLossValueProperty =
            DependencyProperty.Register(nameof(DynamicTargetLossValue), typeof(string), typeof(NoiseReductionVisualizer), new PropertyMetadata(null));

        /// <summary>
        /// The default is written as the double literal 0.0 because WPF rejects a default whose
        /// type differs from the property type, and a boxed int here would make registration throw.
        /// </summary>
        public double DynamicTargetLoss
        {
            get => (double) GetValue(DynamicTargetLossProperty);
            set => SetValue(DynamicTargetLossProperty, value);
        }

        public static readonly DependencyProperty DynamicTargetLossProperty =
            DependencyProperty.Register(nameof(DynamicTargetLoss), typeof(double), typeof(NoiseReductionVisualizer), new PropertyMetadata(0.0));

        public double NoiseReduction
        {
            get => (double) GetValue(NoiseReductionProperty);
            set => SetValue(NoiseReductionProperty, value);
        }

        public static readonly DependencyProperty NoiseReductionProperty =
            DependencyProperty.Register(nameof(NoiseReduction), typeof(double), typeof(NoiseReductionVisualizer), new PropertyMetadata(0.0));

        /// <summary>
        /// Typed as object so a tooltip can be plain text or any visual content the template can
        /// host.
        /// </summary>
        public object NoiseTooltip
        {
            get => GetValue(NoiseTooltipProperty);
            set => SetValue(NoiseTooltipProperty, value);
        }

        /// <summary>
        /// Registered with a string literal rather than nameof, as are the two tooltip properties
        /// below, so each literal must change together with its property name or XAML bindings to
        /// it stop resolving.
        /// </summary>
        public static readonly DependencyProperty NoiseTooltipProperty =
            DependencyProperty.Register("NoiseTooltip", typeof(object), typeof(NoiseReductionVisualizer), new PropertyMetadata(null));

        public object NoiseReductionTooltip
        {
            get => GetValue(NoiseReductionTooltipProperty);
            set => SetValue(NoiseReductionTooltipProperty, value);
        }

        public static readonly DependencyProperty NoiseReductionTooltipProperty =
            DependencyProperty.Register("NoiseReductionTooltip", typeof(object), typeof(NoiseReductionVisualizer), new PropertyMetadata(null));

        public object SpeechTooltip
        {
            get => GetValue(SpeechTooltipProperty);
            set => SetValue(SpeechTooltipProperty, value);
        }

        public static readonly DependencyProperty SpeechTooltipProperty =
            DependencyProperty.Register("SpeechTooltip", typeof(object), typeof(NoiseReductionVisualizer), new PropertyMetadata(null));
        #endregion
    }
}
