/*
 * Draws a WPF decorator shaped as a rounded box with a triangular pointer on its top or bottom
 * edge, near the left or right end, and places its single child inside that box. Measure and
 * arrange reserve the border thickness and the pointer's 10-unit height, and put the child below
 * the pointer when the pointer is on top. OnRender traces the outline clockwise into a frozen
 * StreamGeometry and caches it. Redraw clears that cache whenever a property, the size or the
 * visibility changes, and MeasureOverride clears it when the width drifts. PlacementOffset is
 * recomputed on every read and gives the shift that puts the pointer tip under the horizontal
 * centre of PlacementTarget.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// CalloutBorder provides new style of border
    /// It draws Border with Callout point
    /// </summary>
    public class CalloutBorder : Decorator
    {
        #region Private Types

        /// <summary>
        /// Corner radii adjusted for half the border thickness on each side. Each corner gets a
        /// horizontal and a vertical extent, so that unequal side thicknesses can still meet the
        /// straight edges cleanly.
        /// </summary>
        private struct Radii
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="radii"></param>
            /// <param name="borders"></param>
            /// <param name="borderOnOutside"></param>
            internal Radii(CornerRadius radii, Thickness borders, bool borderOnOutside)
            {
                // Half of each side's thickness is used because a WPF pen stroke is centred on the
                // path, so only half the stroke lies on either side of it.
                var left = 0.5 * borders.Left;
                var top = 0.5 * borders.Top;
                var right = 0.5 * borders.Right;
                var bottom = 0.5 * borders.Bottom;

                // Outside: a non-zero radius grows by the half thickness. A zero radius stays zero
                // so that a square corner remains square.
                if (borderOnOutside)
                {
                    if (IsZero(radii.TopLeft))
                        LeftTop = TopLeft = 0.0;
                    else
                    {
                        LeftTop = radii.TopLeft + left;
                        TopLeft = radii.TopLeft + top;
                    }
                    if (IsZero(radii.TopRight))
                        TopRight = RightTop = 0.0;
                    else
                    {
                        TopRight = radii.TopRight + top;
                        RightTop = radii.TopRight + right;
                    }
                    if (IsZero(radii.BottomRight))
                        RightBottom = BottomRight = 0.0;
                    else
                    {
                        RightBottom = radii.BottomRight + right;
                        BottomRight = radii.BottomRight + bottom;
                    }
                    if (IsZero(radii.BottomLeft))
                        BottomLeft = LeftBottom = 0.0;
                    else
                    {
                        BottomLeft = radii.BottomLeft + bottom;
                        LeftBottom = radii.BottomLeft + left;
                    }
                }
                else
                {
                    // Inside: the radius shrinks by the half thickness and is clamped at zero.
                    // With radius 5 and border 1 this gives 4.5, and with radius 0.3 and border 1
                    // it gives max(0, -0.2) = 0.
                    LeftTop = Math.Max(0.0, radii.TopLeft - left);
                    TopLeft = Math.Max(0.0, radii.TopLeft - top);
                    TopRight = Math.Max(0.0, radii.TopRight - top);
                    RightTop = Math.Max(0.0, radii.TopRight - right);
                    RightBottom = Math.Max(0.0, radii.BottomRight - right);
                    BottomRight = Math.Max(0.0, radii.BottomRight - bottom);
                    BottomLeft = Math.Max(0.0, radii.BottomLeft - bottom);
                    LeftBottom = Math.Max(0.0, radii.BottomLeft - left);
                }
            }

            /// <summary>
            /// Check if value equal zero with epsilon tolerance
            /// </summary>
            /// <param name="value"></param>
            /// <returns></returns>
            private static bool IsZero(double value)
            {
               // True only for exactly 0, or for values smaller in magnitude than the smallest
               // positive double.
               return Math.Abs(value) < Double.Epsilon;
            }

            /// <summary>
            /// Names that start with Left or Right are horizontal distances from the side, shifted
            /// by the left or right half thickness. Names that start with Top or Bottom are
            /// vertical distances, shifted by the top or bottom half thickness. OnRender uses, for
            /// example, LeftTop as the x offset of the start point and TopLeft as the y offset of
            /// the left edge's top end.
            /// </summary>
            internal readonly double LeftTop;
            internal readonly double TopLeft;
            internal readonly double TopRight;
            internal readonly double RightTop;
            internal readonly double RightBottom;
            internal readonly double BottomRight;
            internal readonly double BottomLeft;
            internal readonly double LeftBottom;
        };

        /// <summary>
        /// The Top or Bottom part picks the edge that carries the pointer and whether the child is
        /// pushed down by the pointer height. The Left or Right part picks which end of that edge
        /// the pointer sits at, 20 units from the corner.
        /// </summary>
        public enum CalloutPosition
        {
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Callout position like top-left, top-right, bottom-left, bottom-right
        /// </summary>
        public static readonly DependencyProperty CalloutPointPositionProperty =
               DependencyProperty.Register("CalloutPointPosition", typeof(CalloutPosition), typeof(CalloutBorder),
               new PropertyMetadata(CalloutPosition.TopLeft, (calloutBorder, args) => Redraw(calloutBorder as CalloutBorder)));

        /// <summary>
        /// Placementtaget is used to coumpute Placement Offset
        /// </summary>
        public static readonly DependencyProperty PlacementTargetProperty =
               DependencyProperty.Register("PlacementTarget", typeof(UIElement), typeof(CalloutBorder),
               new PropertyMetadata(null, (calloutBorder, args) => Redraw(calloutBorder as CalloutBorder)));

        /// <summary>
        /// Used to change calloutpoint placement.
        /// TopLeft - (0,-10)
        /// TopRight - (0,-10)
        /// BottomLeft - (0,+10)
        /// BottomRight - (0,+10)
        /// </summary>
        public static readonly DependencyProperty AdditionalPlacementOffsetProperty =
               DependencyProperty.Register("AdditionalPlacementOffset", typeof(Point), typeof(CalloutBorder),
               new PropertyMetadata(new Point(0, 0), (calloutBorder, args) => Redraw(calloutBorder as CalloutBorder)));

        /// <summary>
        /// Every property registered here calls Redraw on change, because each one feeds the cached
        /// geometry or the pen used to draw it.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
               DependencyProperty.Register("Fill", typeof(Brush), typeof(CalloutBorder),
               new PropertyMetadata(Brushes.White, (calloutBorder, args) => Redraw(calloutBorder as CalloutBorder)));

        public static readonly DependencyProperty BorderBrushProperty =
               DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(CalloutBorder),
               new PropertyMetadata(new SolidColorBrush(Color.FromRgb(230, 230, 230)),
                   (calloutBorder, args) => Redraw(calloutBorder as CalloutBorder)));

        public static readonly DependencyProperty CornerRadiusProperty =
               DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(CalloutBorder),
               new PropertyMetadata(new CornerRadius(5), (calloutBorder, args) => Redraw(calloutBorder as CalloutBorder)));

        /// <summary>
        /// A single double, so all four sides share one thickness. MeasureOverride reserves it
        /// twice on each axis, and OnRender halves it for the stroke centre line.
        /// </summary>
        public static readonly DependencyProperty BorderThicknessProperty =
               DependencyProperty.Register("BorderThickness", typeof(double), typeof(CalloutBorder),
               new PropertyMetadata(1d, (calloutBorder, args) => Redraw(calloutBorder as CalloutBorder)));

        #endregion

        /// <summary>
        /// Gap from the box's left edge to the pointer base on left positions, and from the pointer
        /// base to the right edge on right positions. With a 20-wide pointer, the tip is at x = 30
        /// or at x = width - 30.
        /// </summary>
        private const double MarginsBetweenWidthAndCalloutPoint = 20;

        /// <summary>
        /// Outline built by OnRender and reused until Redraw or MeasureOverride sets it to null.
        /// </summary>
        private StreamGeometry cachedStreamGeometry;

        /// <summary>
        /// Written only by CalculatePlacementOffset, so it is current only just after the
        /// PlacementOffset getter runs.
        /// </summary>
        private Rect placementOffset;

        /// <summary>
        /// The outline depends on RenderSize, so a size change must drop the cached geometry. A
        /// visibility change also forces a fresh path.
        /// </summary>
        public CalloutBorder()
        {
            SizeChanged += (s, e) => Redraw(this);
            IsVisibleChanged += (s, e) => Redraw(this);
        }

        /// <summary>
        /// Callout piont position.
        /// </summary>
        public CalloutPosition CalloutPointPosition
        {
            get => (CalloutPosition)GetValue(CalloutPointPositionProperty);
            set => SetValue(CalloutPointPositionProperty, value);
        }

        /// <summary>
        /// Owner element
        /// </summary>
        public UIElement PlacementTarget
        {
            get => (UIElement) GetValue(PlacementTargetProperty);
            set => SetValue(PlacementTargetProperty, value);
        }

        /// <summary>
        /// Placement Offset use PlacementTarget as base position. CalloutPoint with bind into target element 
        /// </summary>
        public Rect PlacementOffset
        {
            // Recomputed on each read from the current RenderSize and PlacementTarget, so it is an
            // empty Rect before the first layout.
            get
            {
                CalculatePlacementOffset();
                return placementOffset;
            }
        }

        /// <summary>
        /// Using for extending offset of calloutpoint position. For example topleft: Point(0, -10),bottomright:Point(0,10)
        /// </summary>
        public Point AdditionalPlacementOffset
        {
            get => (Point)GetValue(AdditionalPlacementOffsetProperty);
            set => SetValue(AdditionalPlacementOffsetProperty, value);
        }

        /// <summary>
        /// Gets or sets a brush with which to paint the border background
        /// <see cref="Border.Background"/>
        /// </summary>
        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        /// <summary>
        /// Gets or sets a brush with which to paint the border.
        /// <see cref="Border.BorderBrush"/>
        /// </summary>
        public Brush BorderBrush
        {
            get => (Brush)GetValue(BorderBrushProperty);
            set => SetValue(BorderBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating the radii of the corners of the border
        /// <see cref="Border.CornerRadius"/>
        /// </summary>
        /// 
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public double BorderThickness
        {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        /// <summary>
        /// The property callbacks pass the sender through an as cast, hence the null check.
        /// InvalidateVisual schedules an OnRender, which rebuilds the path because the cache is now
        /// null.
        /// </summary>
        private static void Redraw(CalloutBorder calloutBorder)
        {
            if (calloutBorder != null)
            {
                calloutBorder.cachedStreamGeometry = null;
                calloutBorder.InvalidateVisual();
            }
        }

        /// <summary>
        /// Fixed CalloutPoint Size. CalloutArrow height will be automatically calculated
        /// </summary>
        private static Size CalloutPointSize { get => new(20, 10); }

        /// <summary>
        /// Returns the child's desired size plus the border on both sides and the pointer height.
        /// Child 100x40 with BorderThickness 1 gives 102 wide and 40 + 2 + 10 = 52 high, rounded to
        /// whole units.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var borderSize = new Size(BorderThickness * 2, BorderThickness * 2);

            // Without a child only the border is reserved, not the pointer height.
            if (Child is null)
                return borderSize;

            // The child is offered the constraint minus the border only. The pointer height is
            // added afterwards, so the child is not squeezed by it.
            var size = new Size(constraint.Width - borderSize.Width, constraint.Height - borderSize.Height);
            Child.Measure(size);

            var actualWidth = Math.Round(Child.DesiredSize.Width + borderSize.Width);
            var actualHeight = Math.Round(Child.DesiredSize.Height + borderSize.Height + CalloutPointSize.Height);

            var pixelTolerance = BorderThickness;

            // The cache is dropped when the measured width differs from the cached path's width by
            // more than one border thickness. For example, a cached width of 199 against a new
            // width of 200 with BorderThickness 1 differs by 1, which is not above the tolerance,
            // so the path is kept.
            if (cachedStreamGeometry != null && (Math.Abs(actualWidth - cachedStreamGeometry.Bounds.Width) > pixelTolerance))
            {
                cachedStreamGeometry = null;
                InvalidateVisual();
            }

            return (new Size(actualWidth, actualHeight));
        }

        /// <summary>
        /// The child gets exactly its desired size rather than arrangeSize, offset by the border
        /// and, for top pointers, by the pointer height.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (Child is null)
                return arrangeSize;

            double yOffset = 0;

            // Top pointers take the upper 10 units, so the child starts below them. Bottom
            // pointers take space below the child, so no shift is needed.
            switch (CalloutPointPosition)
            {
                case CalloutPosition.TopLeft:
                case CalloutPosition.TopRight:
                    yOffset = CalloutPointSize.Height;
                    break;
                default:
                    break;
            }

            var rect = new Rect(new Point(BorderThickness, BorderThickness + yOffset),
                new Size(Child.DesiredSize.Width, Child.DesiredSize.Height));

            Child.Arrange(rect);

            return arrangeSize;
        }

        /// <summary>
        /// Compute calloutpoint position. PlacementTarget is a owner
        /// </summary>
        private void CalculatePlacementOffset()
        {
            // If the DoubleComparer built with 3 reports either render dimension equal to 0, no
            // layout has happened and the offset is reset to an empty Rect.
            DoubleComparer doubleComparer = new(3);
            if (doubleComparer.Equals(this.RenderSize.Width, 0) || doubleComparer.Equals(this.RenderSize.Height, 0))
            {
                this.placementOffset = new();
                return;
            }

            // Same half-thickness bounds and pointer points as in OnRender, so the offset matches
            // the drawn tip.
            var borderThickness = BorderThickness * 0.5;
            var bounds = new Rect(new Point(borderThickness, borderThickness),
                new Size(RenderSize.Width - borderThickness, RenderSize.Height - borderThickness));

            double yOffsetTop = 0;
            double yOffsetBottom = 0;

            if (this.CalloutPointPosition == CalloutPosition.TopLeft || this.CalloutPointPosition == CalloutPosition.TopRight)
            {
                yOffsetTop = CalloutPointSize.Height;
            }
            else
            {
                yOffsetBottom = CalloutPointSize.Height;
            }

            Point leftArrowPoint = new Point(MarginsBetweenWidthAndCalloutPoint, borderThickness + yOffsetTop);
            // The pointer tip, centred on its 20-wide base, at x = 20 + 10 = 30 and y = 0.
            Point topArrowPoint = new Point(MarginsBetweenWidthAndCalloutPoint + CalloutPointSize.Width * 0.5, 0);


            // The result is a zero-size Rect whose location carries the shift. X moves the tip
            // onto the target's horizontal centre. For example, with a target 80 wide and 24 high
            // and an additional offset of (0, -10), this gives X = -30 + 40 = 10 and Y = 24 - 10 =
            // 14.
            if (this.CalloutPointPosition == CalloutPosition.TopLeft)
            {
                placementOffset = PlacementTarget == null ? new Rect() : new Rect(topArrowPoint.X * -1 + PlacementTarget.RenderSize.Width * .5 + AdditionalPlacementOffset.X, PlacementTarget.RenderSize.Height + AdditionalPlacementOffset.Y, 0, 0);
            }
            if (this.CalloutPointPosition == CalloutPosition.TopRight)
            {
                // Moves the pointer from the left end to the right end. For a width of 200, the
                // shift is 200 - 40 - 20 = 140, which puts the tip at x = 170.
                var arrowOffsetBottomRight = new Point(this.RenderSize.Width - leftArrowPoint.X * 2 - CalloutPointSize.Width, 0);
                placementOffset = PlacementTarget == null ? new Rect() : new Rect(AddPoints(topArrowPoint, arrowOffsetBottomRight).X * -1 + PlacementTarget.RenderSize.Width * .5 + AdditionalPlacementOffset.X, PlacementTarget.RenderSize.Height + AdditionalPlacementOffset.Y, 0, 0);
            }

            if (this.CalloutPointPosition == CalloutPosition.BottomRight)
            {
                var arrowOffsetBottomRight = new Point(this.RenderSize.Width - leftArrowPoint.X * 2 - CalloutPointSize.Width,
                    bounds.Height - yOffsetBottom - borderThickness);
                var destinationPoint = AddPoints(AddPoints(topArrowPoint, arrowOffsetBottomRight),
                    new Point(0, CalloutPointSize.Height));

                // For bottom pointers, Y is only the additional offset and does not include the
                // target's height.
                placementOffset = PlacementTarget == null ? new Rect() : new Rect(destinationPoint.X * -1 + PlacementTarget.RenderSize.Width * .5 + AdditionalPlacementOffset.X, AdditionalPlacementOffset.Y, 0, 0);
            }

            if (this.CalloutPointPosition == CalloutPosition.BottomLeft)
            {
                // The pointer stays at the left end, and only its vertical position moves to the
                // bottom edge.
                Point arrowOffsetBottomLeft = new Point(0, bounds.Height - yOffsetBottom - borderThickness);
                Point destinationPoint = AddPoints(AddPoints(topArrowPoint, arrowOffsetBottomLeft), new Point(0, CalloutPointSize.Height));

                placementOffset = PlacementTarget == null ? new Rect() : new Rect(destinationPoint.X * -1 + PlacementTarget.RenderSize.Width * .5 + AdditionalPlacementOffset.X, AdditionalPlacementOffset.Y, 0, 0);

            }
        }

        /// <summary>
        /// Draw callout shape as stream of points and fill its
        /// More details: https://docs.microsoft.com/en-us/dotnet/api/system.windows.media.streamgeometrycontext
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The path runs on the stroke centre line, half a border inside the element. With
            // width 200, height 60 and thickness 1, the bounds start at (0.5, 0.5) and are 199.5
            // by 59.5.
            double borderThickness = BorderThickness * 0.5;
            var bounds = new Rect(new Point(borderThickness, borderThickness),
                new Size(RenderSize.Width - borderThickness, RenderSize.Height - borderThickness));

            double yOffsetTop = 0;
            double yOffsetBottom = 0;

            if (this.CalloutPointPosition == CalloutPosition.TopLeft || this.CalloutPointPosition == CalloutPosition.TopRight)
            {
                yOffsetTop = CalloutPointSize.Height;
            }
            else
            {
                yOffsetBottom = CalloutPointSize.Height;
            }

            // Inner radii: with CornerRadius 5 and thickness 1, every extent becomes 4.5.
            var radii = new Radii(CornerRadius, new Thickness(BorderThickness), false);

            // The figure starts on the top edge just right of the top-left arc. In the 200x60
            // top-pointer example this is (5, 10.5).
            Point startPoint = new Point(radii.LeftTop + borderThickness, borderThickness + yOffsetTop);

            Point leftTopArrowPoint = new Point(MarginsBetweenWidthAndCalloutPoint, borderThickness + yOffsetTop);
            Point topArrowPoint = new Point(MarginsBetweenWidthAndCalloutPoint + CalloutPointSize.Width * 0.5, 0);
            Point rightTopArrowPoint = new Point(MarginsBetweenWidthAndCalloutPoint + CalloutPointSize.Width, borderThickness + yOffsetTop);

            Point topRight = new Point(bounds.Width - radii.RightTop, borderThickness + yOffsetTop);
            Point rightTop = new Point(bounds.Width, radii.TopRight + yOffsetTop + borderThickness);

            Point rightBottom = new Point(bounds.Width, bounds.Height - radii.BottomRight - yOffsetBottom);
            Point bottomRight = new Point(bounds.Width - radii.RightBottom, bounds.Height - yOffsetBottom);

            Point bottomLeft = new Point(radii.LeftBottom + borderThickness, bounds.Height - yOffsetBottom);
            Point leftBottom = new Point(borderThickness, bounds.Height - radii.BottomLeft - yOffsetBottom);

            // In the example, the remaining corner points are topRight (195, 10.5), rightTop
            // (199.5, 15), rightBottom (199.5, 55), bottomRight (195, 59.5), bottomLeft (5, 59.5),
            // leftBottom (0.5, 55) and leftTop (0.5, 15).
            Point leftTop = new Point(borderThickness, radii.TopLeft + yOffsetTop + borderThickness);


            // Moves the pointer points from the top-left position to the right end and, for
            // BottomRight, down to the bottom edge. The y shift brings the base from the top edge
            // to y = bounds.Height - yOffsetBottom. The tip is then pushed a further 10 units
            // below that.
            Point arrowOffsetBottomRight = new Point(this.RenderSize.Width - leftTopArrowPoint.X * 2 - CalloutPointSize.Width,
                bounds.Height - yOffsetBottom - borderThickness);
            Point arrowOffsetTopRight = new Point(this.RenderSize.Width - leftTopArrowPoint.X * 2 - CalloutPointSize.Width, 0);

            // The path is built only when the cache is empty. Later renders just redraw the frozen
            // geometry with the current brushes.
            if (cachedStreamGeometry == null)
            {
                cachedStreamGeometry = new StreamGeometry();
                StreamGeometryContext ctx = cachedStreamGeometry.Open();
                // The figure is filled and closed, and the outline is traced clockwise: top edge,
                // right side, bottom edge, left side.
                ctx.BeginFigure(startPoint, true, true);

                // The top pointer is drawn as part of the top edge while moving right: base at x =
                // 20, tip at (30, 0), base at x = 40.
                if (this.CalloutPointPosition == CalloutPosition.TopLeft)
                {
                    ctx.LineTo(leftTopArrowPoint, true, false);
                    ctx.LineTo(topArrowPoint, true, false);
                    ctx.LineTo(rightTopArrowPoint, true, false);
                }

                if (this.CalloutPointPosition == CalloutPosition.TopRight)
                {
                    ctx.LineTo(AddPoints(leftTopArrowPoint, arrowOffsetTopRight), true, false);
                    ctx.LineTo(AddPoints(topArrowPoint, arrowOffsetTopRight), true, false);
                    ctx.LineTo(AddPoints(rightTopArrowPoint, arrowOffsetTopRight), true, false);
                }

                ctx.LineTo(topRight, true, false);

                // The arc radius is the smaller of the horizontal and vertical room at the corner,
                // so the arc fits even when the two extents differ. In the example this is min(200
                // - 195, 15 - 0.5 - 10) = 4.5.
                var actualWidth = Math.Max(0, bounds.TopRight.X - topRight.X);
                var actualHeight = Math.Max(0, rightTop.Y - bounds.TopRight.Y - yOffsetTop);
                var cornerRadius = Math.Min(actualWidth, actualHeight);

                ctx.ArcTo(rightTop,
                    new Size(cornerRadius, cornerRadius), 0, false, SweepDirection.Clockwise, true, false);


                ctx.LineTo(rightBottom, true, false);

                actualWidth = Math.Max(0, bounds.BottomRight.X - bottomRight.X);
                actualHeight = Math.Max(0, bounds.BottomRight.Y - rightBottom.Y - yOffsetBottom);
                cornerRadius = Math.Min(actualWidth, actualHeight);

                ctx.ArcTo(bottomRight,
                    new Size(cornerRadius, cornerRadius), 0, false, SweepDirection.Clockwise, true, false);

                // The bottom edge is traced right to left, so the pointer's right base point comes
                // first, then the tip, then the left base point.
                if (this.CalloutPointPosition == CalloutPosition.BottomRight)
                {
                    ctx.LineTo(AddPoints(rightTopArrowPoint, arrowOffsetBottomRight), true, true);
                    var bottom = AddPoints(AddPoints(topArrowPoint, arrowOffsetBottomRight),
                        new Point(0, CalloutPointSize.Height));
                    ctx.LineTo(bottom, true, true);
                    ctx.LineTo(AddPoints(leftTopArrowPoint, arrowOffsetBottomRight), true, true);
                }

                // On the bottom-left position the pointer keeps its x of 20 to 40 and only moves
                // down onto the bottom edge.
                if (this.CalloutPointPosition == CalloutPosition.BottomLeft)
                {
                    Point arrowOffsetBottomLeft = new Point(0, bounds.Height - yOffsetBottom - borderThickness);
                    ctx.LineTo(AddPoints(rightTopArrowPoint, arrowOffsetBottomLeft), true, false);
                    var bottom = AddPoints(AddPoints(topArrowPoint, arrowOffsetBottomLeft), new Point(0, CalloutPointSize.Height));
                    ctx.LineTo(bottom, true, false);
                    ctx.LineTo(AddPoints(leftTopArrowPoint, arrowOffsetBottomLeft), true, false);
                }

                ctx.LineTo(bottomLeft, true, false);

                actualWidth = Math.Max(0, bottomLeft.X - bounds.BottomLeft.X);
                actualHeight = Math.Max(0, bounds.BottomLeft.Y - leftBottom.Y - yOffsetBottom);
                cornerRadius = Math.Min(actualWidth, actualHeight);

                ctx.ArcTo(leftBottom,
                    new Size(cornerRadius, cornerRadius), 0, false, SweepDirection.Clockwise, true, false);

                ctx.LineTo(leftTop, true, false);

                actualWidth = Math.Max(0, startPoint.X - bounds.TopLeft.X);
                actualHeight = Math.Max(0, leftTop.Y - bounds.TopLeft.Y - yOffsetTop);
                cornerRadius = Math.Min(actualWidth, actualHeight);

                ctx.ArcTo(startPoint,
                    new Size(cornerRadius, cornerRadius), 0, false, SweepDirection.Clockwise, true, false);

                // Closing the context commits the figure. Freezing makes the cached geometry
                // unmodifiable, so it can be reused across renders.
                ctx.Close();
                cachedStreamGeometry?.Freeze();
            }
            // A new pen is made on every render, so changes to BorderBrush or BorderThickness show
            // up even when the cached path is reused.
            drawingContext.DrawGeometry(Fill, new Pen(BorderBrush, BorderThickness), cachedStreamGeometry);
        }

        /// <summary>
        /// Adds two points component-wise. The pointer offsets use it to shift the base pointer
        /// points into place.
        /// </summary>
        private static Point AddPoints(Point p1, Point p2)
        {
            return new Point(p1.X + p2.X, p1.Y + p2.Y);
        }
    }
}
