/*
 * Holds three bindable values for a control template to show, with no logic of its own: a flag
 * that defaults to false and two strings that default to null. The class only declares dependency
 * properties, so any rendering or reaction to a change has to come from the template or from
 * bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class NoiseReductionTransitionVisualizer : Control
    {
        #region Dependency properties
        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        /// <summary>
        /// Registered under the CLR property name through nameof, so renaming the property keeps
        /// the registration and XAML bindings in step.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register(nameof(Enabled), typeof(bool),
                typeof(NoiseReductionTransitionVisualizer), new PropertyMetadata(false));

        public string NoiseReductionTransitionValue
        {
            get => (string)GetValue(NoiseReductionTransitionValueProperty);
            set => SetValue(NoiseReductionTransitionValueProperty, value);
        }

        public static readonly DependencyProperty NoiseReductionTransitionValueProperty =
            DependencyProperty.Register(nameof(NoiseReductionTransitionValue), typeof(string),
                typeof(NoiseReductionTransitionVisualizer), new PropertyMetadata(null));

        public string HighestProfileAvailable
        {
            get => (string)GetValue(HighestProfileAvailableProperty);
            set => SetValue(HighestProfileAvailableProperty, value);
        }

        /// <summary>
        /// The null default means a template bound to this text shows nothing until a value is set.
        /// </summary>
        public static readonly DependencyProperty HighestProfileAvailableProperty =
            DependencyProperty.Register(nameof(HighestProfileAvailable), typeof(string),
                typeof(NoiseReductionTransitionVisualizer), new PropertyMetadata(null));
        #endregion
    }
}
