/*
 * Renders a single text string in a chosen font as an icon, centred in its arranged area.
 * Measuring throws away the cached typeface and formatted text and rebuilds them from the current
 * font, size, style, weight, glyph, foreground and culture. The measured size is that text's size,
 * capped to the space offered. Rendering reuses whatever measuring built and builds it only if
 * nothing is cached, then draws the text centred and clipped. Every property here affects measure,
 * so any change passes through measure and refreshes the cache before the next render.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Syrora.SoundStudio.UI.Controls
{
    [ExcludeFromCodeCoverage]
    public class FontIcon : IconElement
    {
        /// <summary>
        /// Defaults come from the system message font, so an unset icon uses the same family,
        /// style, weight and size as system message text.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(FontIcon),
                                                    new FrameworkPropertyMetadata(SystemFonts.MessageFontFamily,
                                                                                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(FontIcon),
                                                    new FrameworkPropertyMetadata(SystemFonts.MessageFontStyle,
                                                                                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(FontIcon),
                                                    new FrameworkPropertyMetadata(SystemFonts.MessageFontWeight,
                                                                                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// A size of zero or less leaves the icon blank and zero-sized, because
        /// EnsureFormattedTextCache will not build text for it.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(FontIcon),
                                                    new FrameworkPropertyMetadata(SystemFonts.MessageFontSize,
                                                                                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MirroredWhenRightToLeftProperty = DependencyProperty.Register("MirroredWhenRightToLeft", typeof(bool), typeof(FontIcon),
                                                    new FrameworkPropertyMetadata(false,
                                                                                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// A null or empty glyph also yields no text and a zero-sized icon.
        /// </summary>
        public static readonly DependencyProperty GlyphProperty = DependencyProperty.Register("Glyph", typeof(string), typeof(FontIcon),
                                                    new FrameworkPropertyMetadata(null,
                                                                                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                    FrameworkPropertyMetadataOptions.AffectsRender));
        
        public static readonly DependencyProperty IsTextScaleFactorEnabledProperty = DependencyProperty.Register("IsTextScaleFactorEnabled", typeof(bool), typeof(FontIcon),
                                                    new FrameworkPropertyMetadata(false,
                                                                                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                    FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CultureProperty = DependencyProperty.Register("Culture", typeof(CultureInfo), typeof(FontIcon),
                                                    new FrameworkPropertyMetadata(null,
                                                                                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the font used to display the text in the <see cref="FontIcon"/>.
        /// </summary>
        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        /// <summary>
        /// The converter lets markup give the size as a string, such as a number with a unit, and
        /// turns it into device-independent pixels.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// String to be rendered in font icon.
        /// </summary>
        public string Glyph
        {
            get { return (string)GetValue(GlyphProperty); }
            set { SetValue(GlyphProperty, value); }
        }

        public bool IsTextScaleFactorEnabled
        {
            get { return (bool)GetValue(IsTextScaleFactorEnabledProperty); }
            set { SetValue(IsTextScaleFactorEnabledProperty, value); }
        }

        public bool MirroredWhenRightToLeft
        {
            get { return (bool)GetValue(MirroredWhenRightToLeftProperty); }
            set { SetValue(MirroredWhenRightToLeftProperty, value); }
        }

        public CultureInfo Culture
        {
            get { return (CultureInfo)GetValue(CultureProperty); }
            set { SetValue(CultureProperty, value); }
        }

        /// <summary>
        /// Widths or heights below this count as zero, so nothing is drawn for a collapsed element
        /// or for text with no extent.
        /// </summary>
        private const double Tolerance = 0.0001;

        /// <summary>
        /// Both caches are filled together by EnsureFormattedTextCache and cleared together at the
        /// start of each measure. A non-null formatted text is what marks the cache as built.
        /// </summary>
        private Typeface typefaceCache;
        private FormattedText formattedTextCache;

        /// <summary>
        /// Clearing first is needed because the cache check only looks for existing text; without
        /// it a changed glyph, font or brush would keep the old text. Example: an offer of 10 by
        /// infinity with text of 16 by 21 gives 10 by 21.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            ClearFormattedTextCache();
            EnsureFormattedTextCache();

            // Missing font, size, glyph or brush leaves the cache null, and the icon
            // measures to zero.
            if (formattedTextCache == null)
            {
                return new Size(0, 0);
            }

            return new Size(Math.Min(availableSize.Width, formattedTextCache.Width),
                            Math.Min(availableSize.Height, formattedTextCache.Height));
        }

        protected override void OnRender(DrawingContext dc)
        {
            double width = ActualWidth;
            double height = ActualHeight;

            if (width < Tolerance || height < Tolerance)
            {
                return;
            }

            // This usually does nothing, because measure has just built the text; it only builds
            // here if the cache is still empty.
            EnsureFormattedTextCache();

            if (formattedTextCache == null)
            {
                return;
            }

            double horizontalOffset = formattedTextCache.Width;
            double verticalOffset = formattedTextCache.Height;

            // Text whose measured width or height is effectively zero has nothing to centre or
            // draw.
            if (Math.Abs(horizontalOffset) < Tolerance || Math.Abs(verticalOffset) < Tolerance)
            {
                return;
            }

            // Centres the text: in a 40 by 40 area, text of 16 by 21 starts at (12, 9.5). If the
            // text is larger than the area the offsets go negative, and the clip below trims the
            // overflow.
            Point point = new Point((width - horizontalOffset) / 2, (height - verticalOffset) / 2);
            Rect bounds = new Rect(0, 0, width, height);

            // The clip keeps drawing inside the arranged bounds. It is popped after drawing so
            // later content on this context is not clipped.
            dc.PushClip(new RectangleGeometry(bounds));

            // Filling the bounds with a transparent brush makes the whole area respond to hit
            // testing, not just the glyph strokes.
            dc.DrawRectangle(Brushes.Transparent, null, bounds);
            dc.DrawText(formattedTextCache, point);

            dc.Pop();
        }

        /// <summary>
        /// Resets both caches so the next EnsureFormattedTextCache rebuilds from the current
        /// property values.
        /// </summary>
        private void ClearFormattedTextCache()
        {
            typefaceCache = null;
            formattedTextCache = null;
        }

        /// <summary>
        /// Builds the typeface and formatted text only when no text is cached, reading each input
        /// once into locals. If a required input is missing it returns with the text still null,
        /// which callers treat as nothing to size or draw. The text is always laid out left to
        /// right.
        /// </summary>
        private void EnsureFormattedTextCache()
        {
            if (formattedTextCache != null)
            {
                return;
            }

            FontFamily fontFamily = FontFamily;
            double fontSize = FontSize;
            FontStyle fontStyle = FontStyle;
            FontWeight fontWeight = FontWeight;
            string glyph = Glyph;
            Brush foreground = Foreground;
            CultureInfo culture = Culture ?? CultureInfo.CurrentUICulture;

            // Culture has no default, so the current UI culture is used when it is not set.
            if (fontFamily == null ||
                fontSize <= 0 ||
                string.IsNullOrEmpty(glyph) ||
                foreground == null ||
                culture == null)
            {
                return;
            }
            
            // Family, style and weight come from the properties; stretch is always normal.
            typefaceCache = new Typeface(fontFamily: fontFamily,
                                            style: fontStyle,
                                            weight: fontWeight,
                                            stretch: FontStretches.Normal);

            // The foreground brush is baked into the formatted text. A brush change therefore
            // shows only after the text is rebuilt, which the measure triggered by Foreground
            // provides.
            formattedTextCache = new FormattedText(
                                    textToFormat: glyph,
                                    culture: culture,
                                    flowDirection: FlowDirection.LeftToRight,
                                    typeface: typefaceCache,
                                    emSize: fontSize,
                                    foreground: foreground);
        }
    }
}
