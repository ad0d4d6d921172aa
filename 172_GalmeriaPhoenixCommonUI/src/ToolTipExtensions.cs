namespace Galmeria.Phoenix.CommonUI
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Provides attached extension properties for the <see cref="ToolTip"/> class.
    /// </summary>
    public static class ToolTipExtensions
    {
        /// <summary>
        /// The property to set the show duration on singular buttons.
        /// </summary>
        /// <remarks>
        /// Use this instead of ToolTipService.ShowDurationProperty.
        /// </remarks>
        public static readonly DependencyProperty ShowDurationProperty =
            DependencyProperty.RegisterAttached(
                "ShowDuration",
                typeof(int?),
                typeof(ToolTipExtensions),
                new PropertyMetadata(null, OnShowDurationChanged));

        /// <summary>
        /// The tool tip placement property.
        /// </summary>
        public static readonly DependencyProperty ToolTipPlacementProperty =
            DependencyProperty.RegisterAttached(
                "ToolTipPlacement",
                typeof(Direction),
                typeof(ToolTipExtensions),
                new FrameworkPropertyMetadata(Direction.Down, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Property: "ToolTipContentMaxWidth".
        /// Content max widths for tool tips. Default value is 350.
        /// </summary>
        public static readonly DependencyProperty ToolTipContentMaxWidthProperty =
            DependencyProperty.RegisterAttached(
                "ToolTipContentMaxWidth",
                typeof(double),
                typeof(ToolTipExtensions),
                new FrameworkPropertyMetadata(350.0, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Property: "ToolTipContentMaxHeight".
        /// Content max heights for tool tips. Default value is positive infinity.
        /// </summary>
        public static readonly DependencyProperty ToolTipContentMaxHeightProperty =
            DependencyProperty.RegisterAttached(
                "ToolTipContentMaxHeight",
                typeof(double),
                typeof(ToolTipExtensions),
                new FrameworkPropertyMetadata(double.PositiveInfinity, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Property to set the element, relative to which the ToolTip should be positioned.
        /// </summary>
        /// <seealso cref="ToolTipExtensions.ToolTipPlacementProperty"/>
        public static readonly DependencyProperty ToolTipEnclosingElementProperty =
            DependencyProperty.RegisterAttached(
                "ToolTipEnclosingElement",
                typeof(FrameworkElement),
                typeof(ToolTipExtensions),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The tool tip content property.
        /// </summary>
        public static readonly DependencyProperty ToolTipContentProperty =
            DependencyProperty.RegisterAttached(
                "ToolTipContent",
                typeof(object),
                typeof(ToolTipExtensions),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The tool tip content template property.
        /// </summary>
        public static readonly DependencyProperty ToolTipContentTemplateProperty =
            DependencyProperty.RegisterAttached(
                "ToolTipContentTemplate",
                typeof(DataTemplate),
                typeof(ToolTipExtensions),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The tool tip template.
        /// </summary>
        public static readonly DependencyProperty ToolTipTemplateProperty =
            DependencyProperty.RegisterAttached(
                "ToolTipTemplate",
                typeof(ControlTemplate),
                typeof(ToolTipExtensions),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The set show duration.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetShowDuration(DependencyObject element, int? value)
        {
            // Setting the same value again raises no change callback. Setting null after a value
            // clears the ToolTipService duration on the target.
            element.SetValue(ShowDurationProperty, value);
        }

        /// <summary>
        /// Gets the ShowDuration set on this element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The gotten element.</returns>
        public static int? GetShowDuration(DependencyObject element)
        {
            // Null means "not set"; the forwarding logic relies on this to tell an owner's own
            // value apart from no value.
            return (int?)element.GetValue(ShowDurationProperty);
        }

        /// <summary>
        /// The on show duration changed.
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <param name="eventArgs">The event args.</param>
        private static void OnShowDurationChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (dependencyObject == null)
            {
                return;
            }

            // NewValue is null when the property is cleared or set to null. That leads to
            // ToolTipService.ShowDuration being cleared below rather than set to zero.
            int? newValue = eventArgs.NewValue as int?;

            // When the element sits inside a ToolTip, the duration is moved to the tooltip's
            // owner, because ToolTipService reads ShowDuration from the owner element.
            ToolTip? toolTip = VisualTreeUtilities.FindVisualParent<ToolTip>(dependencyObject);
            if (toolTip != null)
            {
                // A value set directly on the owner wins, so the one from inside the tooltip is
                // forwarded only while the owner's own ShowDuration is null. If PlacementTarget is
                // null, nothing is set, and this callback does not apply the value later.
                UIElement? placementTarget = toolTip.PlacementTarget;

                // Check if showDuration was set on the owner
                if (placementTarget != null &&
                    !GetShowDuration(placementTarget).HasValue)
                {
                    // Set it
                    SetShowDurationOnToolTipService(placementTarget, newValue);
                }
            }
            else
            {
                // Set it on the ToolTipService directly
                SetShowDurationOnToolTipService(dependencyObject, newValue);
            }
        }

        /// <summary>
        /// Sets the show duration on tool tip service.
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <param name="value">The value.</param>
        private static void SetShowDurationOnToolTipService(DependencyObject dependencyObject, int? value)
        {
            // A null duration clears the local ToolTipService value so that a style value or the
            // service default applies again, instead of storing zero.
            if (value.HasValue)
            {
                // ToolTipService.ShowDuration is in milliseconds; for example, 5000 keeps the
                // tooltip open for five seconds.
                ToolTipService.SetShowDuration(dependencyObject, value.Value);
            }
            else
            {
                dependencyObject.ClearValue(ToolTipService.ShowDurationProperty);
            }
        }

        /// <summary>
        /// Sets the tool tip placement.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetToolTipPlacement(DependencyObject element, Direction value)
        {
            // Inherits, so a placement set on a container applies to every descendant without its
            // own value. The default is Direction.Down.
            element.SetValue(ToolTipPlacementProperty, value);
        }

        /// <summary>
        /// Gets the tool tip placement.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The gotten element.</returns>
        public static Direction GetToolTipPlacement(DependencyObject element)
        {
            return (Direction)element.GetValue(ToolTipPlacementProperty);
        }

        /// <summary>
        /// Sets the tool tip content max width.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetToolTipContentMaxWidth(DependencyObject element, double value)
        {
            // The default must be the double literal 350.0. WPF rejects a registration whose
            // default value does not match the property type, so 350 would throw when the class is
            // initialized.
            element.SetValue(ToolTipContentMaxWidthProperty, value);
        }

        /// <summary>
        /// Gets the tool tip content max width.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The gotten element.</returns>
        public static double GetToolTipContentMaxWidth(DependencyObject element)
        {
            return (double)element.GetValue(ToolTipContentMaxWidthProperty);
        }

        /// <summary>
        /// Sets the tool tip content max height.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetToolTipContentMaxHeight(DependencyObject element, double value)
        {
            // The default, PositiveInfinity, means no height limit. Like the width limit, it
            // inherits.
            element.SetValue(ToolTipContentMaxHeightProperty, value);
        }

        /// <summary>
        /// Gets the tool tip content max height.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The gotten element.</returns>
        public static double GetToolTipContentMaxHeight(DependencyObject element)
        {
            return (double)element.GetValue(ToolTipContentMaxHeightProperty);
        }

        /// <summary>
        /// Sets the tool tip enclosing element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetToolTipEnclosingElement(DependencyObject element, FrameworkElement value)
        {
            // Inherits, so one enclosing element set on a container is seen by all descendants.
            // This returns null when neither the element nor an ancestor sets it.
            element.SetValue(ToolTipEnclosingElementProperty, value);
        }

        /// <summary>
        /// Gets the tool tip enclosing element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The gotten element.</returns>
        public static FrameworkElement GetToolTipEnclosingElement(DependencyObject element)
        {
            return (FrameworkElement)element.GetValue(ToolTipEnclosingElementProperty);
        }

        /// <summary>
        /// Sets the tool tip content.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetToolTipContent(DependencyObject element, object value)
        {
            // Unlike the content template, the content does not inherit, so it must be set on each
            // element.
            element.SetValue(ToolTipContentProperty, value);
        }

        /// <summary>
        /// Gets the tool tip content.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The gotten element.</returns>
        public static object GetToolTipContent(DependencyObject element)
        {
            return element.GetValue(ToolTipContentProperty);
        }

        /// <summary>
        /// Sets the tool tip content template.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetToolTipContentTemplate(DependencyObject element, DataTemplate value)
        {
            element.SetValue(ToolTipContentTemplateProperty, value);
        }

        /// <summary>
        /// Gets the tool tip content template.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The gotten element.</returns>
        public static DataTemplate GetToolTipContentTemplate(DependencyObject element)
        {
            // Inherits, so a content template set once on a container is used by every descendant.
            // Returns null when unset anywhere in the chain.
            return (DataTemplate)element.GetValue(ToolTipContentTemplateProperty);
        }

        /// <summary>
        /// Sets the tool tip template.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetToolTipTemplate(DependencyObject element, ControlTemplate value)
        {
            element.SetValue(ToolTipTemplateProperty, value);
        }

        /// <summary>
        /// Gets the tool tip template.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The gotten element.</returns>
        public static ControlTemplate GetToolTipTemplate(DependencyObject element)
        {
            // Also inherits, and returns null when neither this element nor an ancestor sets it.
            return (ControlTemplate)element.GetValue(ToolTipTemplateProperty);
        }
    }
}
