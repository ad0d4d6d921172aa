// Stand-in for OxyPlot.Wpf (not served here): the render context drawing OxyPlot's primitives as WPF shapes on a canvas.
namespace OxyPlot.Wpf
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Render context that adds a WPF shape to its canvas for every primitive it is asked to draw.
    /// </summary>
    public class CanvasRenderContext : RenderContextBase
    {
        private Rect? clip;

        public CanvasRenderContext(Canvas canvas)
        {
            this.Canvas = canvas;
            this.RendersToScreen = true;
        }

        /// <summary>Gets the canvas the context draws on.</summary>
        public Canvas Canvas { get; }

        /// <summary>Adds an element to the canvas at the given position (clipped to the current clipping rectangle).</summary>
        public void Add(UIElement element, double left, double top)
        {
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
            if (this.clip.HasValue)
            {
                element.Clip = new RectangleGeometry(new Rect(this.clip.Value.X - left, this.clip.Value.Y - top, this.clip.Value.Width, this.clip.Value.Height));
            }

            this.Canvas.Children.Add(element);
        }

        /// <summary>
        /// The aliased flag is ignored in this stub, so lines keep WPF's default anti-aliased
        /// edges. OxyPlot.Wpf's canvas context sets aliased edge rendering on the shape when the
        /// flag is true.
        /// </summary>
        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
            var polyline = new Polyline { Points = new PointCollection(points.Select(p => new Point(p.X, p.Y))) };
            this.SetStroke(polyline, stroke, thickness, dashArray, lineJoin);
            this.Add(polyline, 0, 0);
        }

        /// <summary>
        /// As in DrawLine, aliased is ignored here, whereas OxyPlot.Wpf's context switches the
        /// polygon to aliased edges when it is set.
        /// </summary>
        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased)
        {
            var polygon = new Polygon { Points = new PointCollection(points.Select(p => new Point(p.X, p.Y))), Fill = fill.ToBrush() };
            this.SetStroke(polygon, stroke, thickness, dashArray, lineJoin);
            this.Add(polygon, 0, 0);
        }

        public override void DrawEllipse(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness)
        {
            var ellipse = new Ellipse { Width = rect.Width, Height = rect.Height, Fill = fill.ToBrush() };
            this.SetStroke(ellipse, stroke, thickness, null, LineJoin.Miter);
            this.Add(ellipse, rect.Left, rect.Top);
        }

        public override void DrawRectangle(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness)
        {
            var rectangle = new Rectangle { Width = rect.Width, Height = rect.Height, Fill = fill.ToBrush() };
            this.SetStroke(rectangle, stroke, thickness, null, LineJoin.Miter);
            this.Add(rectangle, rect.Left, rect.Top);
        }

        /// <summary>
        /// maxSize is ignored in this stub, so text is never clipped to it. OxyPlot.Wpf's context
        /// limits the drawn text block to that size.
        /// </summary>
        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate, OxyPlot.HorizontalAlignment halign, OxyPlot.VerticalAlignment valign, OxySize? maxSize)
        {
            var textBlock = new TextBlock { Text = text, Foreground = fill.ToBrush() };
            if (fontFamily != null)
            {
                textBlock.FontFamily = new FontFamily(fontFamily);
            }

            if (fontSize > 0)
            {
                textBlock.FontSize = fontSize;
            }

            textBlock.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight((int)fontWeight);
            var size = this.MeasureText(text, fontFamily, fontSize, fontWeight);
            double dx = halign == OxyPlot.HorizontalAlignment.Center ? -size.Width / 2 : halign == OxyPlot.HorizontalAlignment.Right ? -size.Width : 0;
            double dy = valign == OxyPlot.VerticalAlignment.Middle ? -size.Height / 2 : valign == OxyPlot.VerticalAlignment.Bottom ? -size.Height : 0;
            var transform = new TransformGroup();
            transform.Children.Add(new TranslateTransform(dx, dy));
            transform.Children.Add(new RotateTransform(rotate));
            textBlock.RenderTransform = transform;
            this.Add(textBlock, p.X, p.Y);
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text))
            {
                return OxySize.Empty;
            }

            var formatted = new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(new FontFamily(fontFamily ?? "Segoe UI"), FontStyles.Normal, System.Windows.FontWeight.FromOpenTypeWeight((int)fontWeight), FontStretches.Normal),
                fontSize > 0 ? fontSize : 12,
                Brushes.Black,
                1.0);
            return new OxySize(formatted.Width, formatted.Height);
        }

        public override bool SetClip(OxyRect rect)
        {
            this.clip = new Rect(rect.Left, rect.Top, rect.Width, rect.Height);
            return true;
        }

        public override void ResetClip()
        {
            this.clip = null;
        }

        private void SetStroke(Shape shape, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin)
        {
            shape.Stroke = stroke.ToBrush();
            shape.StrokeThickness = thickness;
            shape.StrokeLineJoin = lineJoin == LineJoin.Round ? PenLineJoin.Round : lineJoin == LineJoin.Bevel ? PenLineJoin.Bevel : PenLineJoin.Miter;
            if (dashArray != null && thickness > 0)
            {
                shape.StrokeDashArray = new DoubleCollection(dashArray.Select(d => d / thickness));
            }
        }
    }
}
