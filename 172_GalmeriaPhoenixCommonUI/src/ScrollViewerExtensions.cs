/*
 * Holds attached properties that templates and styles can set on scroll viewers and their parts.
 * Only SetPaddingOnChild acts on its own, through its change callback. The other properties just
 * store values with their defaults, and nothing in this class reads them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    public static class ScrollViewerExtensions
    {
        /// <summary>
        /// Defaults to true; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty HideScrollBarOnMouseLeaveProperty = DependencyProperty.RegisterAttached("HideScrollBarOnMouseLeave", typeof(bool), typeof(ScrollViewerExtensions), new PropertyMetadata(true));

        public static bool GetHideScrollBarOnMouseLeave(DependencyObject obj)
        {
            return (bool)obj.GetValue(HideScrollBarOnMouseLeaveProperty);
        }

        public static void SetHideScrollBarOnMouseLeave(DependencyObject obj, bool value)
        {
            obj.SetValue(HideScrollBarOnMouseLeaveProperty, value);
        }

        /// <summary>
        /// The brush to use to paint the background of the panel containing the scroll thumb.  Equivalent to resource pht_ScrollBarTrackFill.  Set this attached value as appropriate in ScrollViewer subclasses to tailor the thumb to the ScrollViewer's background.
        /// </summary>
        public static readonly DependencyProperty ScrollBarTrackFillProperty = DependencyProperty.RegisterAttached("ScrollBarTrackFill", typeof(Brush), typeof(ScrollViewerExtensions), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Because the property inherits, setting it on a ScrollViewer also passes the brush to
        /// every element inside that does not set its own.
        /// </summary>
        public static Brush GetScrollBarTrackFill(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ScrollBarTrackFillProperty);
        }

        public static void SetScrollBarTrackFill(DependencyObject obj, Brush value)
        {
            obj.SetValue(ScrollBarTrackFillProperty, value);
        }

        /// <summary>
        /// Defaults to true and is only stored here.
        /// </summary>
        public static readonly DependencyProperty AreInnerShadowsEnabledProperty = DependencyProperty.RegisterAttached("AreInnerShadowsEnabled", typeof(bool), typeof(ScrollViewerExtensions), new FrameworkPropertyMetadata(true));

        public static bool GetAreInnerShadowsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(AreInnerShadowsEnabledProperty);
        }

        public static void SetAreInnerShadowsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(AreInnerShadowsEnabledProperty, value);
        }

        /// <summary>
        /// Stores a ScrollBarVisibility, Auto by default; nothing here applies it to a
        /// ScrollViewer.
        /// </summary>
        public static readonly DependencyProperty ShowVerticalScrollBarProperty = DependencyProperty.RegisterAttached("ShowVerticalScrollBar", typeof(ScrollBarVisibility), typeof(ScrollViewerExtensions), new FrameworkPropertyMetadata(ScrollBarVisibility.Auto));

        public static ScrollBarVisibility GetShowVerticalScrollBar(DependencyObject obj)
        {
            return (ScrollBarVisibility)obj.GetValue(ShowVerticalScrollBarProperty);
        }

        public static void SetShowVerticalScrollBar(DependencyObject obj, ScrollBarVisibility value)
        {
            obj.SetValue(ShowVerticalScrollBarProperty, value);
        }

        /// <summary>
        /// Nullable, so an unset value (null) differs from a zero thickness; the change callback
        /// does the work.
        /// </summary>
        public static readonly DependencyProperty SetPaddingOnChildProperty = DependencyProperty.RegisterAttached("SetPaddingOnChild", typeof(Thickness?), typeof(ScrollViewerExtensions), new FrameworkPropertyMetadata(null, OnSetPaddingOnChildChanged));

        public static Thickness? GetSetPaddingOnChild(DependencyObject obj)
        {
            return (Thickness?)obj.GetValue(SetPaddingOnChildProperty);
        }

        public static void SetSetPaddingOnChild(DependencyObject obj, Thickness? value)
        {
            obj.SetValue(SetPaddingOnChildProperty, value);
        }

        // Based on solution from http://stackoverflow.com/a/5500527
        [RQM(37667, "https://workitems.example/ccm/auth/authrequired#action=com.ibm.team.workitem.viewWorkItem&id=37667")]
        private static void OnSetPaddingOnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting the value back to null returns early, so any margin applied earlier stays in
            // place.
            if (e.NewValue == null)
            {
                return;
            }

            // Only a ScrollContentPresenter is handled; on any other element the value is stored
            // with no effect.
            if (d is not ScrollContentPresenter scrollContentPresenter)
            {
                return;
            }

            // Content is matched by its runtime type name. For a TextBoxView, the thickness goes
            // on the content itself and the presenter's margin is zeroed, so the inset is applied
            // only once. Example: 4,2 on a presenter hosting a TextBoxView gives the view a margin
            // of 4,2 and the presenter 0.
            if (scrollContentPresenter.Content?.GetType().Name == "TextBoxView")
            {
                (scrollContentPresenter.Content as FrameworkElement).Margin = (Thickness)e.NewValue;
                scrollContentPresenter.Margin = new Thickness(0);

                return;
            }

            // For any other content, the presenter itself takes the thickness as its margin, which
            // insets the content.
            scrollContentPresenter.Margin = (Thickness)e.NewValue;
        }
    }
}
