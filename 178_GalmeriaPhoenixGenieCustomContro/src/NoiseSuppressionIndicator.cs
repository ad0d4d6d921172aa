/*
 * Declares the bindable state of a noise-suppression indicator: two display strings plus
 * directionality, transition, side and phone program side. The last four have the same types as
 * the four inputs NoiseSuppressionEnvironmentItemScaleConverter reads, and their defaults are
 * values that converter handles. There are no change callbacks, so the class only holds values and
 * leaves all rendering and derived values to the template and its bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieCustomControls
{
    public class NoiseSuppressionIndicator : Control
    {
        #region Dependency properties
        public string BeamFormerPatternValue
        {
            get => (string)GetValue(BeamFormerPatternValueProperty);
            set => SetValue(BeamFormerPatternValueProperty, value);
        }

        public static readonly DependencyProperty BeamFormerPatternValueProperty =
            DependencyProperty.Register(nameof(BeamFormerPatternValue), typeof(string),
                typeof(NoiseSuppressionIndicator), new PropertyMetadata(null));

        public string NoiseReductionTransitionValue
        {
            get => (string)GetValue(NoiseReductionTransitionValueProperty);
            set => SetValue(NoiseReductionTransitionValueProperty, value);
        }

        public static readonly DependencyProperty NoiseReductionTransitionValueProperty =
            DependencyProperty.Register(nameof(NoiseReductionTransitionValue), typeof(string),
                typeof(NoiseSuppressionIndicator), new PropertyMetadata(null));

        public NoiseSuppressionDirectionality Directionality
        {
            get => (NoiseSuppressionDirectionality)GetValue(DirectionalityProperty);
            set => SetValue(DirectionalityProperty, value);
        }

        /// <summary>
        /// The default Off is none of the directionalities the scale converter tests first, so it
        /// reaches the phone-or-side branch.
        /// </summary>
        public static readonly DependencyProperty DirectionalityProperty =
            DependencyProperty.Register(nameof(Directionality), typeof(NoiseSuppressionDirectionality),
                typeof(NoiseSuppressionIndicator), new PropertyMetadata(NoiseSuppressionDirectionality.Off));

        public NoiseSuppressionTransition Transition
        {
            get => (NoiseSuppressionTransition)GetValue(TransitionProperty);
            set => SetValue(TransitionProperty, value);
        }

        /// <summary>
        /// In the scale converter, transition affects the result only when directionality is Auto
        /// or AutoMedium, so this default matters only there.
        /// </summary>
        public static readonly DependencyProperty TransitionProperty =
            DependencyProperty.Register(nameof(Transition), typeof(NoiseSuppressionTransition),
                typeof(NoiseSuppressionIndicator), new PropertyMetadata(NoiseSuppressionTransition.VeryLow));

        public string Side
        {
            get => (string)GetValue(SideProperty);
            set => SetValue(SideProperty, value);
        }

        /// <summary>
        /// The default "Both" is one of the three side keys the scale converter maps, so an unset
        /// side does not make its lookup throw.
        /// </summary>
        public static readonly DependencyProperty SideProperty =
            DependencyProperty.Register(nameof(Side), typeof(string),
                typeof(NoiseSuppressionIndicator), new PropertyMetadata("Both"));

        public string PhoneProgramSide
        {
            get => (string)GetValue(PhoneProgramSideProperty);
            set => SetValue(PhoneProgramSideProperty, value);
        }

        /// <summary>
        /// The default "None" is the exact text the scale converter treats as no phone program, so
        /// it falls back to the plain side factor.
        /// </summary>
        public static readonly DependencyProperty PhoneProgramSideProperty =
            DependencyProperty.Register(nameof(PhoneProgramSide), typeof(string),
                typeof(NoiseSuppressionIndicator), new PropertyMetadata("None"));
        #endregion
    }
}
