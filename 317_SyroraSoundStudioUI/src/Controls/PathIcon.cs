/*
 * Draws a geometry filled with the foreground brush as an icon. The geometry keeps its own
 * coordinates with no scaling and is clipped to the arranged size.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Syrora.SoundStudio.UI.Controls
{
    [ExcludeFromCodeCoverage]
    public class PathIcon : IconElement
    {
        /// <summary>
        /// A new geometry invalidates measure, arrange and render, so the size and the drawing
        /// follow it.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Geometry), typeof(PathIcon),
                                                    new FrameworkPropertyMetadata((Geometry)null,
                                                                                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                    FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                                    FrameworkPropertyMetadataOptions.AffectsRender));

        public Geometry Data
        {
            get { return (Geometry)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        private const double Tolerance = 0.00001;

        /// <summary>
        /// Sizes to the geometry's right and bottom edges rather than its width and height, so
        /// space between the origin and the shape counts. A shape spanning 4 to 20 on both axes
        /// asks for 20 by 20, capped by the space offered. A null or empty geometry measures to
        /// zero.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Geometry data = Data;
            if (data == null || data.IsEmpty())
            {
                return new Size(0, 0);
            }

            return new Size(Math.Min(availableSize.Width, data.Bounds.Right),
                            Math.Min(availableSize.Height, data.Bounds.Bottom));
        }

        protected override void OnRender(DrawingContext dc)
        {
            Geometry data = Data;
            if (data == null || data.IsEmpty())
            {
                return;
            }

            double width = ActualWidth;
            double height = ActualHeight;

            if (width < Tolerance || height < Tolerance)
            {
                return;
            }

            Rect bounds = new Rect(0, 0, width, height);
            dc.PushClip(new RectangleGeometry(bounds));

            dc.DrawRectangle(Brushes.Transparent, null, bounds);
            // No pen is passed, so only the fill is drawn; a null foreground would leave the shape
            // invisible.
            dc.DrawGeometry(Foreground, null, data);

            dc.Pop();
        }
    }
}
