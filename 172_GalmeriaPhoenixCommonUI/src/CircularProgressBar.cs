using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A progress bar drawn as a ring: the part of the ring from the top, clockwise, shows how far
    /// <see cref="RangeBase.Value"/> is between <see cref="RangeBase.Minimum"/> and <see cref="RangeBase.Maximum"/>.
    /// The ring is drawn in <see cref="System.Windows.Controls.Control.Foreground"/> over a track in
    /// <see cref="System.Windows.Controls.Control.Background"/>.
    /// </summary>
    public class CircularProgressBar : RangeBase
    {
        static CircularProgressBar()
        {
            MaximumProperty.OverrideMetadata(typeof(CircularProgressBar), new FrameworkPropertyMetadata(100.0));
            ForegroundProperty.OverrideMetadata(typeof(CircularProgressBar),
                new FrameworkPropertyMetadata(SystemColors.HighlightBrush, FrameworkPropertyMetadataOptions.AffectsRender));
            BackgroundProperty.OverrideMetadata(typeof(CircularProgressBar),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            InvalidateVisual();
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            InvalidateVisual();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            InvalidateVisual();
        }

        /// <summary>
        /// The share of the ring that is filled, 0 to 1.
        /// </summary>
        internal double Fraction
        {
            get
            {
                var range = Maximum - Minimum;
                return range <= 0 ? 0 : Math.Max(0, Math.Min(1, (Value - Minimum) / range));
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            var diameter = Math.Min(ActualWidth, ActualHeight);
            if (diameter <= 0)
            {
                return;
            }

            // The ring is a tenth of the diameter wide and lies inside the control.
            var thickness = diameter / 10;
            var radius = (diameter - thickness) / 2;
            var center = new Point(ActualWidth / 2, ActualHeight / 2);

            if (Background != null)
            {
                drawingContext.DrawEllipse(null, new Pen(Background, thickness), center, radius, radius);
            }

            var fraction = Fraction;
            if (fraction <= 0)
            {
                return;
            }

            var pen = new Pen(Foreground, thickness);
            if (fraction >= 1)
            {
                drawingContext.DrawEllipse(null, pen, center, radius, radius);
                return;
            }

            var angle = fraction * 2 * Math.PI;
            var start = new Point(center.X, center.Y - radius);
            var end = new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle));
            var figure = new PathFigure { StartPoint = start, IsClosed = false };
            figure.Segments.Add(new ArcSegment(end, new Size(radius, radius), 0, fraction > 0.5, SweepDirection.Clockwise, true));
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            drawingContext.DrawGeometry(null, pen, geometry);
        }
    }
}
