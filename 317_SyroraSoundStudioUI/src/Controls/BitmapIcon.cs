/*
 * Displays an ImageSource as an icon at its natural size. Measuring asks for the image's width and
 * height, capped to the space offered. Rendering draws the image from the top-left corner, clipped
 * to the arranged size.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Syrora.SoundStudio.UI.Controls
{
    [ExcludeFromCodeCoverage]
    public class BitmapIcon : IconElement
    {
        /// <summary>
        /// A new image invalidates measure, arrange and render, so the new image's size is picked
        /// up before it is drawn.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(BitmapIcon), new FrameworkPropertyMetadata((ImageSource)null,
                                                FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                FrameworkPropertyMetadataOptions.AffectsArrange |
                                                FrameworkPropertyMetadataOptions.AffectsRender));

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private const double Tolerance = 0.00001;

        /// <summary>
        /// A null image measures to zero. Otherwise each dimension is the smaller of the offer and
        /// the image, so an offer of 16 by infinity with a 32 by 24 image yields 16 by 24.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            ImageSource source = Source;
            if (source == null)
            {
                return new Size(0, 0);
            }
            
            return new Size(Math.Min(availableSize.Width, source.Width),
                            Math.Min(availableSize.Height, source.Height));
        }
        
        protected override void OnRender(DrawingContext dc)
        {
            ImageSource source = Source;
            if (source == null)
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

            // The transparent fill makes the whole arranged area respond to hit testing, not just
            // the image's pixels.
            dc.DrawRectangle(Brushes.Transparent, null, bounds);
            dc.DrawImage(source, new Rect(0, 0, source.Width, source.Height));

            dc.Pop();
        }
    }
}
