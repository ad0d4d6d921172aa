/*
 * Draws a straight line from the centre of its layout box to a speaker position that is given as
 * fractions of the box's width and height. ArrangeOverride computes and caches the line geometry
 * and an inset rectangle, and DefiningGeometry returns that line whenever the rectangle is not
 * empty. OnRender draws the cached geometry with the Fill and a pen built from the Shape stroke
 * properties. The pen is cached and dropped whenever a stroke property changes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Syrora.SoundStudio.UI.Pages.Settings.Calibration
{
    public class SoundRadiusShape : Shape
    {
        /// <summary>
        /// Changing the location re-runs measure, arrange and render, which rebuilds the line.
        /// </summary>
        public static readonly DependencyProperty SpeakerLocationProperty = DependencyProperty.Register(
            "SpeakerLocation",
            typeof(Point),
            typeof(SoundRadiusShape),
            new FrameworkPropertyMetadata(new Point(),
                                          FrameworkPropertyMetadataOptions.AffectsMeasure
                                        | FrameworkPropertyMetadataOptions.AffectsArrange
                                        | FrameworkPropertyMetadataOptions.AffectsRender));

        private Pen pen;
        private Rect rect;
        private Geometry geometry;


        /// <summary>
        /// Identity is returned, so the line drawn is exactly the one built in arrange coordinates,
        /// with no stretch transform applied to it.
        /// </summary>
        public override Transform GeometryTransform => Transform.Identity;

        protected override Geometry DefiningGeometry
        {
            get
            {
                if (!rect.IsEmpty)
                {
                    return geometry;
                }

                return Geometry.Empty;
            }
        }

        public Point SpeakerLocation
        {
            get => (Point)GetValue(SpeakerLocationProperty);
            set => SetValue(SpeakerLocationProperty, value);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The origin point is treated as "no location", and the previously cached geometry is
            // kept.
            if (SpeakerLocation == new Point())
            {
                return arrangeBounds;
            }

            // The location is scaled by the arranged size. For example, (0.25, 1.0) in a 200x100
            // box gives an end point of (50, 100), and the start point is the centre, (100, 50).
            var x = SpeakerLocation.X * arrangeBounds.Width;
            var y = SpeakerLocation.Y * arrangeBounds.Height;

            // A negative StrokeThickness is used by its magnitude, so the inset is never negative.
            double strokeThickness = Math.Max(Math.Abs(StrokeThickness), 0.0);
            double halfThickness = strokeThickness / 2;

            // The rectangle is inset by half the stroke on each side and clamped to zero size. It
            // serves only as the emptiness test in DefiningGeometry.
            rect = new Rect(
                halfThickness,
                halfThickness,
                Math.Max(0.0, arrangeBounds.Width - strokeThickness),
                Math.Max(0.0, arrangeBounds.Height - strokeThickness));

            var start = new Point(arrangeBounds.Width / 2, arrangeBounds.Height / 2);
            var end = new Point(x, y);
            geometry = new LineGeometry(start, end);

            return arrangeBounds;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The desired size is the stroke thickness in both directions, so the shape asks for
            // almost no space and takes its real size from arrange.
            double halfSharpDimension = Math.Max(Math.Abs(StrokeThickness), 0.0);
            return new Size(halfSharpDimension, halfSharpDimension);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(Fill, GetPen(), geometry);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Each of these properties feeds a field of the cached pen, so any change forces
            // GetPen to build a new one.
            if (e.Property == StrokeProperty
             || e.Property == StrokeThicknessProperty
             || e.Property == StrokeStartLineCapProperty
             || e.Property == StrokeEndLineCapProperty
             || e.Property == StrokeDashCapProperty
             || e.Property == StrokeLineJoinProperty
             || e.Property == StrokeMiterLimitProperty
             || e.Property == StrokeDashOffsetProperty
             || e.Property == StrokeDashArrayProperty)
            {
                pen = null;
            }

            base.OnPropertyChanged(e);
        }

        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
        private Pen GetPen()
        {
            // With no brush or a NaN or zero thickness, a null pen is returned and DrawGeometry
            // draws only the fill.
            if (Stroke == null || double.IsNaN(StrokeThickness) || StrokeThickness == 0.0)
            {
                return null;
            }

            if (pen == null)
            {
                double strokeThickness = Math.Abs(StrokeThickness);
                // The dash array is cloned, so the pen does not share the collection held by the
                // dependency property.
                DoubleCollection dashArray = StrokeDashArray.Clone();
                pen = new Pen
                {
                    Thickness = strokeThickness,
                    Brush = Stroke,
                    StartLineCap = StrokeStartLineCap,
                    EndLineCap = StrokeEndLineCap,
                    DashCap = StrokeDashCap,
                    LineJoin = StrokeLineJoin,
                    MiterLimit = StrokeMiterLimit
                };

                double offset = StrokeDashOffset;
                // A DashStyle is created only when there is a dash array or a non-zero offset;
                // otherwise the pen keeps its default solid style.
                if (dashArray != null || offset != 0.0)
                {
                    pen.DashStyle = new DashStyle(dashArray, offset);
                }
            }

            return pen;
        }
    }
}
