/*
 * Shows a help bubble over an element through a single ContentPresenter whose content is the
 * adorner itself. Its data template can therefore bind to the adorner's own properties, such as
 * header, text, border position and column width. Changing AdornerTemplate swaps the presenter's
 * template. The arrange pass places the presenter at the shift offsets and applies the render
 * transform. Changes to IsHelpOpen are passed on through the IsHelpOpenChanged event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Syrora.SoundStudio.UI.Enums;

namespace Syrora.SoundStudio.UI.Controls
{
    /// <summary>
    /// The help bubble drawn over an element: its template is shown with the adorner itself as content.
    /// </summary>
    public class HelpAdorner : Adorner
    {
        /// <summary>
        /// The change callback copies each new template onto the presenter, so the template is
        /// never read at measure time.
        /// </summary>
        public static readonly DependencyProperty AdornerTemplateProperty =
            DependencyProperty.Register(nameof(AdornerTemplate), typeof(DataTemplate), typeof(HelpAdorner), new PropertyMetadata(null, OnTemplateChanged));

        public static readonly DependencyProperty HelpTextBorderPositionProperty =
            DependencyProperty.Register(nameof(HelpTextBorderPosition), typeof(HelpTextBorderPosition), typeof(HelpAdorner), new PropertyMetadata(HelpTextBorderPosition.TopLeft));

        public static readonly DependencyProperty HelpHeaderProperty =
            DependencyProperty.Register(nameof(HelpHeader), typeof(object), typeof(HelpAdorner), new PropertyMetadata(null));

        public static readonly DependencyProperty HelpTextProperty =
            DependencyProperty.Register(nameof(HelpText), typeof(object), typeof(HelpAdorner), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to NaN, the value WPF treats as Auto when it is given to a Width.
        /// </summary>
        public static readonly DependencyProperty TextColumnWidthProperty =
            DependencyProperty.Register(nameof(TextColumnWidth), typeof(double), typeof(HelpAdorner), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Identity by default, so the bubble is not transformed until a transform is set.
        /// </summary>
        public static readonly DependencyProperty AdornerRenderTransformProperty =
            DependencyProperty.Register(nameof(AdornerRenderTransform), typeof(Transform), typeof(HelpAdorner), new PropertyMetadata(Transform.Identity));

        /// <summary>
        /// The two shift values only offset the presenter inside the adorner. They are read in
        /// ArrangeOverride, so a new value takes effect on the next arrange pass.
        /// </summary>
        public static readonly DependencyProperty HorizontalShiftProperty =
            DependencyProperty.Register(nameof(HorizontalShift), typeof(double), typeof(HelpAdorner), new PropertyMetadata(0.0));

        public static readonly DependencyProperty VerticalShiftProperty =
            DependencyProperty.Register(nameof(VerticalShift), typeof(double), typeof(HelpAdorner), new PropertyMetadata(0.0));

        /// <summary>
        /// The change callback raises IsHelpOpenChanged for every change of this value, whether it
        /// opens or closes the help.
        /// </summary>
        public static readonly DependencyProperty IsHelpOpenProperty =
            DependencyProperty.Register(nameof(IsHelpOpen), typeof(bool), typeof(HelpAdorner), new PropertyMetadata(false, OnIsHelpOpenChanged));

        private readonly ContentPresenter presenter = new ContentPresenter();

        public HelpAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // With the adorner as the content, the template's bindings resolve against HelpHeader,
            // HelpText and the other properties declared here.
            presenter.Content = this;
            // Without this call the presenter would not be part of the visual tree, so it would
            // neither render nor take part in hit testing.
            AddVisualChild(presenter);
        }

        public event EventHandler IsHelpOpenChanged;

        public DataTemplate AdornerTemplate
        {
            get { return (DataTemplate)GetValue(AdornerTemplateProperty); }
            set { SetValue(AdornerTemplateProperty, value); }
        }

        public HelpTextBorderPosition HelpTextBorderPosition
        {
            get { return (HelpTextBorderPosition)GetValue(HelpTextBorderPositionProperty); }
            set { SetValue(HelpTextBorderPositionProperty, value); }
        }

        public object HelpHeader
        {
            get { return GetValue(HelpHeaderProperty); }
            set { SetValue(HelpHeaderProperty, value); }
        }

        public object HelpText
        {
            get { return GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }

        public double TextColumnWidth
        {
            get { return (double)GetValue(TextColumnWidthProperty); }
            set { SetValue(TextColumnWidthProperty, value); }
        }

        public Transform AdornerRenderTransform
        {
            get { return (Transform)GetValue(AdornerRenderTransformProperty); }
            set { SetValue(AdornerRenderTransformProperty, value); }
        }

        public double HorizontalShift
        {
            get { return (double)GetValue(HorizontalShiftProperty); }
            set { SetValue(HorizontalShiftProperty, value); }
        }

        public double VerticalShift
        {
            get { return (double)GetValue(VerticalShiftProperty); }
            set { SetValue(VerticalShiftProperty, value); }
        }

        public bool IsHelpOpen
        {
            get { return (bool)GetValue(IsHelpOpenProperty); }
            set { SetValue(IsHelpOpenProperty, value); }
        }

        protected override int VisualChildrenCount => 1;

        /// <summary>
        /// The index is ignored, since the count of 1 means only index 0 is ever asked for.
        /// </summary>
        protected override Visual GetVisualChild(int index) => presenter;

        protected override Size MeasureOverride(Size constraint)
        {
            // The bubble asks for exactly what its template needs within the constraint.
            presenter.Measure(constraint);
            return presenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The presenter keeps its desired size and is moved by the shifts. For example, shifts
            // of 10 and -5 put its top left corner 10 right of and 5 above the adorner's origin.
            presenter.Arrange(new Rect(new Point(HorizontalShift, VerticalShift), presenter.DesiredSize));
            presenter.RenderTransform = AdornerRenderTransform;
            // The adorner reports the full final size, whatever the presenter's size.
            return finalSize;
        }

        private static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HelpAdorner)d).presenter.ContentTemplate = (DataTemplate)e.NewValue;
        }

        /// <summary>
        /// The sender is the adorner that changed, and the event carries no data.
        /// </summary>
        private static void OnIsHelpOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HelpAdorner)d).IsHelpOpenChanged?.Invoke(d, EventArgs.Empty);
        }
    }
}
