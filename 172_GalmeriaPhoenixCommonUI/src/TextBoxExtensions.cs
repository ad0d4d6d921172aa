namespace Galmeria.Phoenix.CommonUI
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Provides attached extensions for TextBox.
    /// </summary>
    public static class TextBoxExtensions
    {
        /// <summary>
        /// The is read only property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.RegisterAttached(
                "IsReadOnly",
                typeof(bool),
                typeof(TextBoxExtensions),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The label property.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.RegisterAttached(
                "Label",
                typeof(string),
                typeof(TextBoxExtensions),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The placeholder text property.
        /// </summary>
        public static readonly DependencyProperty PlaceholderTextProperty =
            DependencyProperty.RegisterAttached(
                "PlaceholderText",
                typeof(string),
                typeof(TextBoxExtensions),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// The placeholder text context property.
        /// </summary>
        public static readonly DependencyProperty PlaceholderTextContextProperty =
            DependencyProperty.RegisterAttached(
                "PlaceholderTextContext",
                typeof(string),
                typeof(TextBoxExtensions),
                new FrameworkPropertyMetadata());

        /// <summary>
        /// The is placeholder visible XAML property.
        /// </summary>
        public static readonly DependencyProperty IsPlaceholderVisibleProperty =
            DependencyProperty.RegisterAttached(
                "IsPlaceholderVisible",
                typeof(bool),
                typeof(TextBoxExtensions),
                new PropertyMetadata(false));

        /// <summary>
        /// The side content property.
        /// </summary>
        public static readonly DependencyProperty SideContentProperty =
            DependencyProperty.RegisterAttached(
                "SideContent",
                typeof(object),
                typeof(TextBoxExtensions),
                new PropertyMetadata(null));

        /// <summary>
        /// The footer property.
        /// </summary>
        public static readonly DependencyProperty FooterProperty =
            DependencyProperty.RegisterAttached(
                "Footer",
                typeof(string),
                typeof(TextBoxExtensions),
                new PropertyMetadata(null));

        /// <summary>
        /// The footer foreground property.
        /// </summary>
        public static readonly DependencyProperty FooterForegroundProperty =
            DependencyProperty.RegisterAttached(
                "FooterForeground",
                typeof(Brush),
                typeof(TextBoxExtensions),
                new PropertyMetadata(null));

        /// <summary>
        /// The footer visibility property.
        /// </summary>
        public static readonly DependencyProperty FooterVisibilityProperty =
            DependencyProperty.RegisterAttached(
                "FooterVisibility",
                typeof(Visibility),
                typeof(TextBoxExtensions),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The footer textwrapping property.
        /// </summary>
        public static readonly DependencyProperty FooterTextWrappingProperty =
            DependencyProperty.RegisterAttached(
                "FooterTextWrapping",
                typeof(TextWrapping),
                typeof(TextBoxExtensions),
                new PropertyMetadata(TextWrapping.NoWrap));

        /// <summary>
        /// The manually highlight errors property.
        /// </summary>
        public static readonly DependencyProperty ManuallyHighlightErrorsProperty =
            DependencyProperty.RegisterAttached(
                "ManuallyHighlightErrors",
                typeof(bool),
                typeof(TextBoxExtensions),
                new PropertyMetadata(false));

        /// <summary>
        /// The manual error list property.
        /// </summary>
        public static readonly DependencyProperty ManualErrorListProperty =
            DependencyProperty.RegisterAttached(
                "ManualErrorList",
                typeof(UICollection<string>),
                typeof(TextBoxExtensions),
                new PropertyMetadata(null));

        /// <summary>
        /// The validation error property.
        /// </summary>
        public static readonly DependencyProperty ValidationErrorProperty =
            DependencyProperty.RegisterAttached(
                "ValidationError",
                typeof(bool),
                typeof(TextBoxExtensions),
                new PropertyMetadata(false));

        /// <summary>
        /// The validation error footer property.
        /// </summary>
        public static readonly DependencyProperty ValidationErrorFooterProperty =
            DependencyProperty.RegisterAttached(
                "ValidationErrorFooter",
                typeof(string),
                typeof(TextBoxExtensions),
                new PropertyMetadata(null));

        /// <summary>
        /// The validation success property.
        /// </summary>
        public static readonly DependencyProperty ValidationSuccessProperty =
            DependencyProperty.RegisterAttached(
                "ValidationSuccess",
                typeof(bool),
                typeof(TextBoxExtensions),
                new PropertyMetadata(false));

        /// <summary>
        /// The validation success footer property.
        /// </summary>
        public static readonly DependencyProperty ValidationSuccessFooterProperty =
            DependencyProperty.RegisterAttached(
                "ValidationSuccessFooter",
                typeof(string),
                typeof(TextBoxExtensions),
                new PropertyMetadata(null));

        /// <summary>
        /// The is required property.
        /// </summary>
        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.RegisterAttached(
                "IsRequired",
                typeof(bool),
                typeof(TextBoxExtensions),
                new PropertyMetadata(false));

        /// <summary>
        /// The animation size multiplier property.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Naming",
            "CA1720:IdentifiersShouldNotContainTypeNames",
            MessageId = "double",
            Justification = "This is the property name as defined by the WPF convention.")]
        public static readonly DependencyProperty AnimationSizeMultiplierProperty =
            DependencyProperty.RegisterAttached(
                "AnimationSizeMultiplier",
                typeof(double),
                typeof(TextBoxExtensions),
                new PropertyMetadata(default(double)));

        /// <summary>
        /// Gets the is read only.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>The result of the operation.</returns>
        public static bool GetIsReadOnly(DependencyObject obj)
        {
            // IsReadOnly is registered with Inherits, so a value set on a panel or window flows to
            // every descendant that has no value of its own. The unboxing cast cannot fail because
            // the default is false.
            return (bool)obj.GetValue(IsReadOnlyProperty);
        }

        /// <summary>
        /// Sets the is read only.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">The value.</param>
        public static void SetIsReadOnly(DependencyObject obj, bool value)
        {
            // No change callback is registered, so this flag does not change TextBox.IsReadOnly.
            // It has an effect only where a style or template reads it.
            obj.SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>The result of the operation.</returns>
        public static string GetLabel(DependencyObject obj)
        {
            // Label also inherits, so a label set on a container is returned for nested text boxes
            // unless they set their own. The result is null when nothing in the chain sets it.
            return (string)obj.GetValue(LabelProperty);
        }

        /// <summary>
        /// Sets the label.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">The value.</param>
        public static void SetLabel(DependencyObject obj, string value)
        {
            // Setting null stores a local null, which stops inheritance from an ancestor. Use
            // ClearValue to go back to the inherited label.
            obj.SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Gets the placeholder text.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>The result of the operation.</returns>
        public static string GetPlaceholderText(DependencyObject obj)
        {
            // The metadata gives no default, so this returns null until a value is set. Unlike
            // Label, it does not inherit.
            return (string)obj.GetValue(PlaceholderTextProperty);
        }

        /// <summary>
        /// Sets the placeholder text.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">The value.</param>
        public static void SetPlaceholderText(DependencyObject obj, string value)
        {
            obj.SetValue(PlaceholderTextProperty, value);
        }

        /// <summary>
        /// Gets the placeholder text context.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>The result of the operation.</returns>
        public static string GetPlaceholderTextContext(DependencyObject obj)
        {
            // This is stored independently of PlaceholderText, and nothing here links the two, so
            // either can be set without the other.
            return (string)obj.GetValue(PlaceholderTextContextProperty);
        }

        /// <summary>
        /// Sets the placeholder text context.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">The value.</param>
        public static void SetPlaceholderTextContext(DependencyObject obj, string value)
        {
            obj.SetValue(PlaceholderTextContextProperty, value);
        }

        /// <summary>
        /// Sets the is placeholder visible.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetIsPlaceholderVisible(DependencyObject element, bool value)
        {
            // This is a plain stored flag with no callback. Nothing here recomputes it from the
            // text, so whatever sets it must also reset it.
            element.SetValue(IsPlaceholderVisibleProperty, value);
        }

        /// <summary>
        /// Gets the is placeholder visible.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static bool GetIsPlaceholderVisible(DependencyObject element)
        {
            return (bool)element.GetValue(IsPlaceholderVisibleProperty);
        }

        /// <summary>
        /// Sets the side content.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetSideContent(DependencyObject element, object value)
        {
            element.SetValue(SideContentProperty, value);
        }

        /// <summary>
        /// Gets the side content.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static object GetSideContent(DependencyObject element)
        {
            return element.GetValue(SideContentProperty);
        }

        /// <summary>
        /// Sets the footer.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetFooter(DependencyObject element, string value)
        {
            element.SetValue(FooterProperty, value);
        }

        /// <summary>
        /// Gets the footer.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static string GetFooter(DependencyObject element)
        {
            // Footer is not inherited and defaults to null. FooterVisibility defaults to Visible,
            // so collapsing the footer needs an explicit value.
            return (string)element.GetValue(FooterProperty);
        }

        /// <summary>
        /// Sets the footer foreground.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetFooterForeground(DependencyObject element, Brush value)
        {
            element.SetValue(FooterForegroundProperty, value);
        }

        /// <summary>
        /// Gets the footer foreground.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static Brush GetFooterForeground(DependencyObject element)
        {
            // Returns null when no brush is set, because the metadata supplies no fallback brush.
            return (Brush)element.GetValue(FooterForegroundProperty);
        }

        /// <summary>
        /// Sets the footer visibility.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetFooterVisibility(DependencyObject element, Visibility value)
        {
            element.SetValue(FooterVisibilityProperty, value);
        }

        /// <summary>
        /// Gets the footer visibility.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static Visibility GetFooterVisibility(DependencyObject element)
        {
            // The default is Visibility.Visible, not Collapsed.
            return (Visibility)element.GetValue(FooterVisibilityProperty);
        }

        /// <summary>
        /// Gets the footer text wrapping.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>The result of the operation.</returns>
        public static TextWrapping GetFooterTextWrapping(DependencyObject obj)
        {
            // The default is TextWrapping.NoWrap, so long footer text stays on one line unless
            // Wrap or WrapWithOverflow is set.
            return (TextWrapping)obj.GetValue(FooterTextWrappingProperty);
        }

        /// <summary>
        /// Sets the footer text wrapping.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">The value.</param>
        public static void SetFooterTextWrapping(DependencyObject obj, TextWrapping value)
        {
            obj.SetValue(FooterTextWrappingProperty, value);
        }

        /// <summary>
        /// Sets the manually highlight errors.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetManuallyHighlightErrors(DependencyObject element, bool value)
        {
            // No change callback is registered, so toggling this flag does not by itself read or
            // alter the manual error list.
            element.SetValue(ManuallyHighlightErrorsProperty, value);
        }

        /// <summary>
        /// Gets the manually highlight errors.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static bool GetManuallyHighlightErrors(DependencyObject element)
        {
            return (bool)element.GetValue(ManuallyHighlightErrorsProperty);
        }

        /// <summary>
        /// Sets the manual error list.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetManualErrorList(DependencyObject element, UICollection<string> value)
        {
            // The property holds a reference only. Adding or removing items in the same
            // UICollection raises no property change here; only assigning a different instance
            // does.
            element.SetValue(ManualErrorListProperty, value);
        }

        /// <summary>
        /// Gets the manual error list.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static UICollection<string> GetManualErrorList(DependencyObject element)
        {
            // Returns null when no list is set, since the default is not an empty collection.
            // Check for null before enumerating.
            return (UICollection<string>)element.GetValue(ManualErrorListProperty);
        }

        /// <summary>
        /// Sets the validation error.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetValidationError(DependencyObject element, bool value)
        {
            element.SetValue(ValidationErrorProperty, value);
        }

        /// <summary>
        /// Gets the validation error.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static bool GetValidationError(DependencyObject element)
        {
            // ValidationError and ValidationSuccess are independent flags, and nothing in this
            // class keeps them from both being true at once.
            return (bool)element.GetValue(ValidationErrorProperty);
        }

        /// <summary>
        /// Sets the validation error footer.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetValidationErrorFooter(DependencyObject element, string value)
        {
            element.SetValue(ValidationErrorFooterProperty, value);
        }

        /// <summary>
        /// Gets the validation error footer.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static string GetValidationErrorFooter(DependencyObject element)
        {
            // Returns null when unset. This footer is stored separately from Footer and does not
            // overwrite it.
            return (string)element.GetValue(ValidationErrorFooterProperty);
        }

        /// <summary>
        /// Sets the validation success.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetValidationSuccess(DependencyObject element, bool value)
        {
            element.SetValue(ValidationSuccessProperty, value);
        }

        /// <summary>
        /// Gets the validation success.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static bool GetValidationSuccess(DependencyObject element)
        {
            return (bool)element.GetValue(ValidationSuccessProperty);
        }

        /// <summary>
        /// Sets the validation success footer.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetValidationSuccessFooter(DependencyObject element, string value)
        {
            element.SetValue(ValidationSuccessFooterProperty, value);
        }

        /// <summary>
        /// Gets the validation success footer.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static string GetValidationSuccessFooter(DependencyObject element)
        {
            // Returns null when unset. Like the error footer, it is held apart from Footer and
            // from the error footer.
            return (string)element.GetValue(ValidationSuccessFooterProperty);
        }

        /// <summary>
        /// Sets the is required.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetIsRequired(DependencyObject element, bool value)
        {
            element.SetValue(IsRequiredProperty, value);
        }

        /// <summary>
        /// Gets the is required.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The result of the operation.</returns>
        public static bool GetIsRequired(DependencyObject element)
        {
            // The default is false and there is no callback, so this flag triggers no validation
            // on its own.
            return (bool)element.GetValue(IsRequiredProperty);
        }

        /// <summary>
        /// Gets the animation size multiplier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>The result of the operation.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Naming",
            "CA1720:IdentifiersShouldNotContainTypeNames",
            MessageId = "double",
            Justification = "This is the property name as defined by the WPF convention.")]
        public static double GetAnimationSizeMultiplier(
            DependencyObject obj)
        {
            // The default is 0.0, not 1.0, so wherever this is used as a factor an unset
            // multiplier scales the size to zero.
            return (double)obj.GetValue(AnimationSizeMultiplierProperty);
        }

        /// <summary>
        /// Sets the animation size multiplier.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="value">The value.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Naming",
            "CA1720:IdentifiersShouldNotContainTypeNames",
            MessageId = "double",
            Justification = "This is the property name as defined by the WPF convention.")]
        public static void SetAnimationSizeMultiplier(DependencyObject obj, double value)
        {
            // This typed setter widens an int argument to double before storing it. Calling
            // DependencyObject.SetValue directly with a boxed int throws ArgumentException,
            // because the stored type must be double.
            obj.SetValue(AnimationSizeMultiplierProperty, value);
        }
    }
}
