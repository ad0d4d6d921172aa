using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// CalloutService provides service for adorner usability
    /// It activates Adorner and loads Callout content
    /// </summary>
    public class CalloutService : FrameworkElement
    {
        #region Attached Properties

        /// <summary>
        /// Changing this on the service element shows or hides the adorner. Changes made before
        /// Loaded are applied when the adorner is created.
        /// </summary>
        public static readonly DependencyProperty AdornerVisibilityProperty =
            DependencyProperty.RegisterAttached("AdornerVisibility", typeof(Visibility), typeof(CalloutService),
                new FrameworkPropertyMetadata(Visibility.Collapsed, OnAdornerVisibilityChanged));

        /// <summary>
        /// This is the content shown in the adorner. It is read once, on Loaded, so later changes
        /// do not reach an adorner that has already been created.
        /// </summary>
        public static readonly DependencyProperty CalloutProperty =
               DependencyProperty.RegisterAttached("Callout", typeof(object), typeof(CalloutService), new FrameworkPropertyMetadata((object)null));

        #endregion

        private FrameworkElement parentElement;
        private FrameworkElement thisElement;
        private ContentPresenterAdorner calloutAdorner; // the callout adorner is 172's ContentPresenterAdorner (the callout as its content)

        public CalloutService()
        {
            Loaded += OnCalloutServiceLoaded;
            Unloaded += (s, e) => RemoveCalloutAdorner();
        }

        private void RemoveCalloutAdorner()
        {
            if (this.calloutAdorner != null)
                (VisualTreeHelper.GetParent(this.calloutAdorner) as AdornerLayer)?.Remove(this.calloutAdorner);
        }

        /// <summary>
        /// The adorner attaches to the logical parent, so the service element has to be placed
        /// inside a FrameworkElement. The cast throws otherwise.
        /// </summary>
        private void OnCalloutServiceLoaded(object sender, RoutedEventArgs e)
        {
            RemoveCalloutAdorner();
            this.thisElement = (FrameworkElement)sender;
            this.parentElement = (FrameworkElement)this.thisElement.Parent;

            this.calloutAdorner = new ContentPresenterAdorner(this.parentElement)
            {
                Content = GetCallout(this.thisElement),
                Visibility = GetAdornerVisibility(this.thisElement)
            };
            // If there is no adorner layer above the parent, the adorner is created but never
            // added, so it never shows.
            AdornerLayer.GetAdornerLayer(this.parentElement)?.Add(this.calloutAdorner);
        }

        /// <summary>
        /// Open and close adorner if AdornerVisibility in element was changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnAdornerVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This cast assumes the attached property is set on a CalloutService. On any other
            // element, the cast throws.
            var calloutService = (CalloutService)d;

            // Before Loaded there is no adorner yet; the value is applied when it is created.
            if (calloutService.calloutAdorner != null)
                calloutService.calloutAdorner.Visibility = (Visibility)e.NewValue;
        }

        public static Visibility GetAdornerVisibility(DependencyObject d)
        {
            return (Visibility) d.GetValue(AdornerVisibilityProperty);
        }

        public static void SetAdornerVisibility(DependencyObject d, Visibility value)
        {
            d.SetValue(AdornerVisibilityProperty, value);
        }

        public static object GetCallout(DependencyObject d)
        {
            return d.GetValue(CalloutProperty);
        }

        public static void SetCallout(DependencyObject d, object value)
        {
            d.SetValue(CalloutProperty, value);
        }
    }
}
