/*
 * Presents a chart marker and carries the values its template needs. Series, Stroke,
 * StrokeThickness and Fill are attached properties that inherit down the element tree, so any
 * element inside the marker can read them from the nearest ancestor that sets them. The instance
 * properties with the same names read and write them on the presenter itself. Hotspot is not
 * inherited: setting it on an element shifts that element so the chosen point, rather than its
 * top-left corner, sits at the layout position.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    public class MarkerPresenter : ContentPresenter
    {
        /// <summary>
        /// The Inherits option lets template parts reach the owning series through GetSeries
        /// without a binding path back to the presenter.
        /// </summary>
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.RegisterAttached("Series", typeof(MarkerSeries), typeof(MarkerPresenter),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.RegisterAttached("Stroke", typeof(Brush), typeof(MarkerPresenter),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Defaults to 0 when neither the presenter nor any ancestor sets it.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.RegisterAttached("StrokeThickness", typeof(double), typeof(MarkerPresenter),
            new FrameworkPropertyMetadata(0.0d, FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty FillProperty =
            DependencyProperty.RegisterAttached("Fill", typeof(Brush), typeof(MarkerPresenter),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Set on each element separately and not inherited, and OnHotspotChanged acts only on the
        /// element it is set on.
        /// </summary>
        public static readonly DependencyProperty HotspotProperty =
            DependencyProperty.RegisterAttached("Hotspot", typeof(Point?), typeof(MarkerPresenter),
            new FrameworkPropertyMetadata(null, OnHotspotChanged));

        public static void SetSeries(DependencyObject element, MarkerSeries value)
        {
            element.SetValue(SeriesProperty, value);
        }

        public static MarkerSeries GetSeries(DependencyObject element)
        {
            return (MarkerSeries)element.GetValue(SeriesProperty);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0119:Enforce namespace match of 'using' directives", Justification = "just... leave...")]
        public MarkerSeries Series
        {
            // Reads the attached value through the static accessor, so a value inherited from an
            // ancestor is returned as well.
            get { return GetSeries(this); }
            set { SetSeries(this, value); }
        }

        public static void SetStroke(DependencyObject element, System.Windows.Media.Brush value)
        {
            element.SetValue(StrokeProperty, value);
        }

        public static Brush GetStroke(DependencyObject element)
        {
            return (Brush)element.GetValue(StrokeProperty);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0119:Enforce namespace match of 'using' directives", Justification = "just... leave...")]
        public Brush Stroke
        {
            get { return GetStroke(this); }
            set { SetStroke(this, value); }
        }

        public static void SetStrokeThickness(DependencyObject element, double value)
        {
            element.SetValue(StrokeThicknessProperty, value);
        }

        public static double GetStrokeThickness(DependencyObject element)
        {
            return (double)element.GetValue(StrokeThicknessProperty);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0119:Enforce namespace match of 'using' directives", Justification = "just... leave...")]
        public double StrokeThickness
        {
            get { return GetStrokeThickness(this); }
            set { SetStrokeThickness(this, value); }
        }

        public static void SetFill(DependencyObject element, Brush value)
        {
            element.SetValue(FillProperty, value);
        }

        public static Brush GetFill(DependencyObject element)
        {
            return (Brush)element.GetValue(FillProperty);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0119:Enforce namespace match of 'using' directives", Justification = "just... leave...")]
        public Brush Fill
        {
            get { return GetFill(this); }
            set { SetFill(this, value); }
        }

        public static Point? GetHotspot(DependencyObject obj)
        {
            return (Point?)obj.GetValue(HotspotProperty);
        }

        public static void SetHotspot(DependencyObject obj, Point? value)
        {
            obj.SetValue(HotspotProperty, value);
        }

        private static void OnHotspotChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast needs a FrameworkElement, so setting Hotspot on any other DependencyObject
            // throws InvalidCastException.
            var markerPart = (FrameworkElement)d;
            double offsetX = 0;
            double offsetY = 0;
            Point? hotspot = (Point?)e.NewValue;
            // A null hotspot leaves both offsets at 0, which cancels any earlier shift.
            if (hotspot.HasValue)
            {
                offsetX = -hotspot.Value.X;
                offsetY = -hotspot.Value.Y;
            }

            // The offset is the negated hotspot: a hotspot of (6, 4) translates by (-6, -4), which
            // moves that point of the element onto its layout origin. This assignment replaces
            // whatever RenderTransform the element had before.
            markerPart.RenderTransform = new TranslateTransform(offsetX, offsetY);
        }
    }
}
