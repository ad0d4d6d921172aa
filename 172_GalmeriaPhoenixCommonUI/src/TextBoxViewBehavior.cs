namespace Galmeria.Phoenix.CommonUI
{
    using Microsoft.Xaml.Behaviors;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Provides a behavior that applies a margin to the content element within a <see cref="ContentControl"/>.
    /// </summary>
    public class TextBoxViewBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The margin property.
        /// </summary>
        public static readonly DependencyProperty MarginProperty =
            DependencyProperty.Register(
                "Margin",
                typeof(Thickness),
                typeof(TextBoxViewBehavior),
                new PropertyMetadata(default(Thickness)));

        /// <summary>
        /// Gets or sets the margin.
        /// </summary>
        /// <value>
        /// The margin.
        /// </value>
        public Thickness Margin
        {
            get => (Thickness)GetValue(MarginProperty);
            set => SetValue(MarginProperty, value);
        }

        /// <summary>
        /// Called when attached to the AssociatedObject.
        /// </summary>
        protected override void OnAttached()
        {
            // The weak event manager subscribes to Loaded without letting the element's event hold
            // a strong reference to this behaviour.
            base.OnAttached();

            // Subscribe to the Loaded event to apply the margin once the view is loaded
            WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(base.AssociatedObject, "Loaded", this.OnLoaded);
        }

        /// <summary>
        /// Called when loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, for example when the element is removed and re-added
            // to the tree, so the margin is reapplied each time.
            FrameworkElement contentHolder = this.GetTextBoxViewElement();
            if (contentHolder != null)
            {
                // The margin is copied only on Loaded. A later change to Margin is not pushed to
                // the content until the element loads again.
                contentHolder.Margin = this.Margin;
            }
        }

        /// <summary>
        /// Gets the text box view element.
        /// </summary>
        /// <returns>The content element if present, otherwise null.</returns>
        private FrameworkElement? GetTextBoxViewElement()
        {
            // Returns null when the associated object is not a ContentControl, or when its Content
            // is not a FrameworkElement (for example a data object). In that case no margin is
            // set.
            return (this.AssociatedObject as ContentControl)?.Content as FrameworkElement;
        }
    }
}
