/*
 * Draws one character from a symbol font bundled with the application, centred in its arranged
 * area, with the character chosen by the Symbol value. Measuring clears the cached typeface and
 * text and rebuilds them at SymbolSize, then sizes to the text capped to the offered space.
 * Rendering reuses that cache and draws the character centred and clipped.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Syrora.SoundStudio.UI.Controls
{
    [ExcludeFromCodeCoverage]
    public class SymbolIcon : IconElement
    {
        public static readonly DependencyProperty SymbolProperty =
            DependencyProperty.Register(
                "Symbol",
                typeof(Symbol),
                typeof(SymbolIcon),
                new FrameworkPropertyMetadata(
                    Symbol.AccountSecurity,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The default size is 20. A size of zero or less produces no text, so the icon measures to
        /// zero.
        /// </summary>
        public static readonly DependencyProperty SymbolSizeProperty = DependencyProperty.Register(
            "SymbolSize",
            typeof(double),
            typeof(SymbolIcon),
            new FrameworkPropertyMetadata(
                20.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the symbol to display in the control.
        /// </summary>
        public Symbol Symbol
        {
            get { return (Symbol)GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }

        public double SymbolSize
        {
            get { return (double)GetValue(SymbolSizeProperty); }
            set { SetValue(SymbolSizeProperty, value); }
        }

        private const double Tolerance = 0.0001;

        /// <summary>
        /// The font family is created once on first use and kept for the life of the element;
        /// clearing the caches never resets it.
        /// </summary>
        private FontFamily fontFamilyCache;

        private Typeface typefaceCache;
        private FormattedText formattedTextCache;

        protected override Size MeasureOverride(Size availableSize)
        {
            ClearFormattedTextCache();
            EnsureFormattedTextCache();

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

            EnsureFormattedTextCache();

            if (formattedTextCache == null)
            {
                return;
            }

            double horizontalOffset = formattedTextCache.Width;
            double verticalOffset = formattedTextCache.Height;

            // Centred as in FontIcon: in a 30 by 30 area, text of 20 by 26 starts at (5, 2). Text
            // larger than the area gets negative offsets and is trimmed by the clip.
            Point point = new Point((width - horizontalOffset) / 2, (height - verticalOffset) / 2);
            Rect bounds = new Rect(0, 0, width, height);

            dc.PushClip(new RectangleGeometry(bounds));

            dc.DrawRectangle(Brushes.Transparent, null, bounds);
            dc.DrawText(formattedTextCache, point);

            dc.Pop();
        }

        private void ClearFormattedTextCache()
        {
            formattedTextCache = null;
            typefaceCache = null;
        }

        /// <summary>
        /// The cache counts as built once the typeface exists, even if the text could not be made.
        /// After a measure with a non-positive size, render finds the typeface, returns early and
        /// draws nothing until the next measure clears the caches.
        /// </summary>
        private void EnsureFormattedTextCache()
        {
            if (typefaceCache != null)
            {
                return;
            }

            if (fontFamilyCache == null)
            {
                // The family is loaded by pack URI from the application's font resources and names
                // a family inside the fonts folder.
                fontFamilyCache = new FontFamily(new Uri("pack://application:,,,/SoundStudio.UI;component/Resources/Fonts/"),
                    "./#app-sost-symbols");
            }

            typefaceCache = new Typeface(
                fontFamilyCache,
                System.Windows.FontStyles.Normal,
                FontWeights.Normal,
                FontStretches.Normal);

            Symbol symbol = Symbol;
            double fontSize = SymbolSize;
            Brush foreground = Foreground;

            if (fontSize <= 0)
            {
                return;
            }

            // The enum's numeric value is used directly as the character code, so each Symbol
            // member selects the glyph at that code point in the bundled font. Invariant culture
            // and left-to-right flow keep the layout independent of the user's locale.
            formattedTextCache = new FormattedText(
                new String((char)symbol, 1),
                CultureInfo.InvariantCulture,
                FlowDirection.LeftToRight,
                typefaceCache,
                fontSize,
                foreground,
                null,
                TextFormattingMode.Ideal);
        }
    }
}
