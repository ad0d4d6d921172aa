namespace Galmeria.Phoenix.CommonUI
{
    using System.Windows;

    /// <summary>
    /// Extensions for <see cref="Galmeria.Phoenix.CommonUI.Trimmer"/>.
    /// </summary>
    public class TrimmerExtensions : DependencyObject
    {
        /// <summary>
        /// The left label property.
        /// </summary>
        public static readonly DependencyProperty LeftLabelProperty =
            DependencyProperty.RegisterAttached(
                "LeftLabel",
                typeof(string),
                typeof(TrimmerExtensions),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The right label property.
        /// </summary>
        public static readonly DependencyProperty RightLabelProperty =
            DependencyProperty.RegisterAttached(
                "RightLabel",
                typeof(string),
                typeof(TrimmerExtensions),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The left graphic key property.
        /// </summary>
        public static readonly DependencyProperty LeftGraphicKeyProperty =
            DependencyProperty.RegisterAttached(
                "LeftGraphicKey",
                typeof(string),
                typeof(TrimmerExtensions),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The right graphic key property.
        /// </summary>
        public static readonly DependencyProperty RightGraphicKeyProperty =
            DependencyProperty.RegisterAttached(
                "RightGraphicKey",
                typeof(string),
                typeof(TrimmerExtensions),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The graphic key property.
        /// </summary>
        public static readonly DependencyProperty GraphicKeyProperty =
            DependencyProperty.RegisterAttached(
                "GraphicKey",
                typeof(string),
                typeof(TrimmerExtensions),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The label property.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.RegisterAttached(
                "Label",
                typeof(string),
                typeof(TrimmerExtensions),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The side item data template property.
        /// </summary>
        public static readonly DependencyProperty SideItemDataTemplateProperty =
            DependencyProperty.RegisterAttached(
                "SideItemDataTemplate",
                typeof(DataTemplate),
                typeof(TrimmerExtensions),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Sets the Label text on the left side of the horizontal <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetLeftLabel(DependencyObject element, string value)
        {
            // None of these properties inherit, all default to null, and none has a change
            // callback. Each value is read only from the element it is set on. The class derives
            // from DependencyObject, but values live on the target element, not on an instance of
            // this class.
            element.SetValue(LeftLabelProperty, value);
        }

        /// <summary>
        /// Gets the Label text on the left side of the horizontal Trimmer control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The corresponding value.</returns>
        public static string GetLeftLabel(DependencyObject element)
        {
            // Returns null when no left label is set.
            return (string)element.GetValue(LeftLabelProperty);
        }

        /// <summary>
        /// Sets the Label text on the right side of the horizontal <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetRightLabel(DependencyObject element, string value)
        {
            element.SetValue(RightLabelProperty, value);
        }

        /// <summary>
        /// Gets the Label text on the right side of the horizontal <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The corresponding value.</returns>
        public static string GetRightLabel(DependencyObject element)
        {
            return (string)element.GetValue(RightLabelProperty);
        }

        /// <summary>
        /// Sets the graphic label on the left side of the horizontal <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetLeftGraphicKey(DependencyObject element, string value)
        {
            // The key is stored as a plain string and is not resolved or checked here, so an
            // unknown key goes undetected at this point.
            element.SetValue(LeftGraphicKeyProperty, value);
        }

        /// <summary>
        /// Gets the reference string label on the left of the horizontal <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The corresponding value.</returns>
        public static string GetLeftGraphicKey(DependencyObject element)
        {
            return (string)element.GetValue(LeftGraphicKeyProperty);
        }

        /// <summary>
        /// Sets the reference string label on the right of the horizontal <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetRightGraphicKey(DependencyObject element, string value)
        {
            // Setting the right key leaves the left key and GraphicKey untouched, because each key
            // is a separate property.
            element.SetValue(RightGraphicKeyProperty, value);
        }

        /// <summary>
        /// Gets the reference string label on the right of the horizontal <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The corresponding value.</returns>
        public static string GetRightGraphicKey(DependencyObject element)
        {
            return (string)element.GetValue(RightGraphicKeyProperty);
        }

        /// <summary>
        /// Sets the the column orientation Graphic label (referencestring) of the <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetGraphicKey(DependencyObject element, string value)
        {
            // GraphicKey is independent of LeftGraphicKey and RightGraphicKey. Setting it does not
            // clear either of them, and this class does not choose between them.
            element.SetValue(GraphicKeyProperty, value);
        }

        /// <summary>
        /// Gets the column orientation graphic label (reference string) of the <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The corresponding value.</returns>
        public static string GetGraphicKey(DependencyObject element)
        {
            return (string)element.GetValue(GraphicKeyProperty);
        }

        /// <summary>
        /// Sets the the column orientation label text (reference string) of the <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetLabel(DependencyObject element, string value)
        {
            // This Label is registered on TrimmerExtensions, so it is a different property from
            // TextBoxExtensions.Label despite the same name. Unlike that one it does not inherit,
            // and XAML must qualify it with this owner type.
            element.SetValue(LabelProperty, value);
        }

        /// <summary>
        /// Gets the column orientation label text (reference string) of the <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The corresponding value.</returns>
        public static string GetLabel(DependencyObject element)
        {
            return (string)element.GetValue(LabelProperty);
        }

        /// <summary>
        /// Sets the sideitem datatemplate for the <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetSideItemDataTemplate(DependencyObject element, DataTemplate value)
        {
            // The template is stored as given. Null (the default) leaves no side item template set
            // here.
            element.SetValue(SideItemDataTemplateProperty, value);
        }

        /// <summary>
        /// Gets the sideitem datatempate of the <see cref="Trimmer"/> control.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The corresponding value.</returns>
        public static DataTemplate GetSideItemDataTemplate(DependencyObject element)
        {
            return (DataTemplate)element.GetValue(SideItemDataTemplateProperty);
        }
    }
}
