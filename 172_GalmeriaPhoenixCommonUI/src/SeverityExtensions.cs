using System.Windows;
using System.Windows.Media;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Provides extensions for the framework elements to decorate the object with a <see cref="Severity"/> property.
    /// </summary>
    public class SeverityExtensions : DependencyObject
    {
        /// <summary>
        /// Inherits, so setting it on a container applies it to all descendants that do not set
        /// their own value; null means no severity.
        /// </summary>
        public static readonly DependencyProperty SeverityProperty = DependencyProperty.RegisterAttached(
          "Severity", typeof(Severity?), typeof(SeverityExtensions),
          new FrameworkPropertyMetadata(null,
                                        FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Defines the Severity property for a framework element.
        /// </summary>
        /// <param name="element">The framework element to decorate.</param>
        /// <param name="value">The value to set.</param>
        public static void SetSeverity(DependencyObject element, Severity? value)
        {
            element.SetValue(SeverityProperty, value);
        }

        /// <summary>
        /// Gets the Severity value from a framework element.
        /// </summary>
        /// <param name="element">The framework element.</param>
        /// <returns>The value of the Severity property.</returns>
        public static Severity? GetSeverity(DependencyObject element)
        {
            // Null when neither the element nor any ancestor sets a severity.
            var severity = (Severity?)element.GetValue(SeverityProperty);
            return severity;
        }

        /// <summary>
        /// Inherits down the element tree; null unless set on the element or an ancestor.
        /// </summary>
        public static readonly DependencyProperty AttentionBrushProperty = DependencyProperty.RegisterAttached(
            "AttentionBrush", typeof(Brush), typeof(SeverityExtensions),
            new FrameworkPropertyMetadata(null,
                                          FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Defines the AttentionBrush property for a framework element.
        /// </summary>
        /// <param name="element">The framework element to decorate.</param>
        /// <param name="value">The value to set.</param>
        public static void SetAttentionBrush(DependencyObject element, Brush value)
        {
            element.SetValue(AttentionBrushProperty, value);
        }

        /// <summary>
        /// Gets the AttentionBrush value from a framework element.
        /// </summary>
        /// <param name="element">The framework element.</param>
        /// <returns>The value of the AttentionBrush property.</returns>
        public static Brush GetAttentionBrush(DependencyObject element)
        {
            // Null when no brush is set on the element or its ancestors.
            return (Brush)element.GetValue(AttentionBrushProperty);
        }

        /// <summary>
        /// Inherits down the element tree like AttentionBrush; defaults to null.
        /// </summary>
        public static readonly DependencyProperty SuccessBrushProperty = DependencyProperty.RegisterAttached(
            "SuccessBrush", typeof(Brush), typeof(SeverityExtensions),
            new FrameworkPropertyMetadata(null,
                                          FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Defines the SuccessBrush property for a framework element.
        /// </summary>
        /// <param name="element">The framework element to decorate.</param>
        /// <param name="value">The value to set.</param>
        public static void SetSuccessBrush(DependencyObject element, Brush value)
        {
            element.SetValue(SuccessBrushProperty, value);
        }

        /// <summary>
        /// Gets the SuccessBrush value from a framework element.
        /// </summary>
        /// <param name="element">The framework element.</param>
        /// <returns>The value of the SuccessBrush property.</returns>
        public static Brush GetSuccessBrush(DependencyObject element)
        {
            // Null when no brush is set on the element or its ancestors.
            return (Brush)element.GetValue(SuccessBrushProperty);
        }
    }
}
