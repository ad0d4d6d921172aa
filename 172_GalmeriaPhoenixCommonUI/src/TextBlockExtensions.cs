/*
 * Turns a tagged markup string into WPF inline elements and reports whether a TextBlock's text is
 * visibly cut off. Setting FormattedText, HyperlinkCommand, FormattedTextInlineBaseStyle or
 * InlineStyles on a TextBlock or Span calls UpdateInlines. UpdateInlines replaces the element's
 * Inlines with the result of Traverse, which splits the string with SplitIntoSections and
 * GetTokenInfo and recurses into each tag's content. Tags can use angle or square brackets, and
 * style-id tags are resolved against an InlineStyles collection. Separately,
 * ShouldDetectTextTrimming subscribes a TextBlock to weak SizeChanged and TargetUpdated handlers.
 * Those handlers recompute the read-only IsTextTrimmed by measuring text with FormattedText.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Every member is static; the class serves as owner type for the attached properties it
    /// registers and for the parsing and measuring helpers those properties share.
    /// </summary>
    public class TextBlockExtensions : DependencyObject
    {
        #region Constants

        /// <summary>
        /// Because this constant is also a case label in Traverse, "&lt;br/&gt;" produces a
        /// LineBreak; it ends with "/&gt;", so GetTokenInfo treats it as self-closing.
        /// </summary>
        public const string NewLine = "<br/>"; // Galmeria line break format character
        /// <summary>
        /// A token that contains this prefix and matches no switch case in Traverse goes to
        /// SetStyle; for example, "&lt;StyleId.Title&gt;x&lt;/StyleId.Title&gt;" wraps "x" in the
        /// style whose Id is "Title".
        /// </summary>
        public const string StyleIdPrefix = "StyleId."; // Galmeria TextBlockExtensions styling prefix

        /// <summary>
        /// One unit of slack, used in two ways: it is added to every measuring width so text wraps
        /// slightly later, and it is allowed as a difference when a measured size is compared with
        /// the available size.
        /// </summary>
        private const double TrimTolerance = 1;

        #endregion

        #region IsTextTrimmed

        /// <summary>
        /// The read-only key is the only way to write IsTextTrimmed; in this file that happens in
        /// OnShouldDetectTextTrimmingChanged and TryTrimText.
        /// </summary>
        public static readonly DependencyPropertyKey IsTextTrimmedKey =
            DependencyProperty.RegisterAttachedReadOnly("IsTextTrimmed", typeof(bool), typeof(TextBlockExtensions),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsTextTrimmedProperty = IsTextTrimmedKey.DependencyProperty;

        /// <summary>
        /// There is no matching setter; the value only changes while ShouldDetectTextTrimming is
        /// true on the TextBlock.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(TextBlock))]
        public static bool GetIsTextTrimmed(DependencyObject obj) { return (bool)obj.GetValue(IsTextTrimmedProperty); }

        /// <summary>
        /// Chooses one of two ways to measure. If FormattedText holds '[' or '&lt;', even when the
        /// bracket does not form a valid tag, the rendered lines are inspected. Otherwise the whole
        /// string is measured by height.
        /// </summary>
        private static bool IsTextBlockTrimmingText(TextBlock textBlock)
        {
            // A collapsed block shows nothing, and a block with TextTrimming.None never shows an
            // ellipsis, so neither counts as trimmed.
            if (textBlock.Visibility == Visibility.Collapsed || textBlock.TextTrimming == TextTrimming.None)
            {
                return false;
            }

            var text = textBlock.Text;
            var formattedTextString = GetFormattedText(textBlock);
            var hasTextString = !string.IsNullOrEmpty(text);
            var hasFormattedTextString = !string.IsNullOrEmpty(formattedTextString);
            if (!hasTextString && !hasFormattedTextString)
            {
                return false;
            }

            // For example, FormattedText "a[b]c" takes the line-by-line path. "abc" takes the
            // plain path, which measures FormattedText in preference to Text whenever
            // FormattedText is not empty.
            if (hasFormattedTextString && (formattedTextString.Contains("[") || formattedTextString.Contains("<")))
            {
                return IsTextBlockTrimmingTextForContainingFormattedText(textBlock, text, formattedTextString, hasFormattedTextString);
            }
            else
            {
                return IsTextBlockTrimmingTextForPlainText(textBlock, text, formattedTextString, hasFormattedTextString);
            }
        }

        #endregion

        #region ShouldDetectTextTrimming

        /// <summary>
        /// Because of the Inherits option, setting this on a container also reaches descendant
        /// TextBlocks, and each of them runs the changed callback; elements that are not TextBlocks
        /// ignore it.
        /// </summary>
        public static readonly DependencyProperty ShouldDetectTextTrimmingProperty =
            DependencyProperty.RegisterAttached("ShouldDetectTextTrimming", typeof(bool), typeof(TextBlockExtensions),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, OnShouldDetectTextTrimmingChanged));

        public static bool GetShouldDetectTextTrimming(DependencyObject obj) { return (bool)obj.GetValue(ShouldDetectTextTrimmingProperty); }
        public static void SetShouldDetectTextTrimming(DependencyObject obj, bool value) { obj.SetValue(ShouldDetectTextTrimmingProperty, value); }

        private static void OnShouldDetectTextTrimmingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is TextBlock textBlock)
            {
                if ((bool)e.NewValue)
                {
                    // The value is computed at once, so it is correct before the first resize or
                    // binding update happens.
                    textBlock.SetValue(IsTextTrimmedKey, IsTextBlockTrimmingText(textBlock));

                    // Removing each handler before adding it keeps at most one subscription per
                    // TextBlock, even if the callback runs for the same element more than once.
                    // The WeakEventManager does not keep the TextBlock alive.
                    WeakEventManager<FrameworkElement, SizeChangedEventArgs>.RemoveHandler(textBlock, nameof(textBlock.SizeChanged), OnTextBlockSizeChanged);
                    WeakEventManager<FrameworkElement, SizeChangedEventArgs>.AddHandler(textBlock, nameof(textBlock.SizeChanged), OnTextBlockSizeChanged);

                    WeakEventManager<FrameworkElement, DataTransferEventArgs>.RemoveHandler(textBlock, nameof(textBlock.TargetUpdated), OnTextBlockTargetUpdated);
                    WeakEventManager<FrameworkElement, DataTransferEventArgs>.AddHandler(textBlock, nameof(textBlock.TargetUpdated), OnTextBlockTargetUpdated);
                }
                else
                {
                    // Handlers exist only if the previous value was true, so there is nothing to
                    // remove in any other case.
                    if ((bool)e.OldValue)
                    {
                        WeakEventManager<FrameworkElement, SizeChangedEventArgs>.RemoveHandler(textBlock, nameof(textBlock.SizeChanged), OnTextBlockSizeChanged);
                        WeakEventManager<FrameworkElement, DataTransferEventArgs>.RemoveHandler(textBlock, nameof(textBlock.TargetUpdated), OnTextBlockTargetUpdated);
                    }
                }
            }
        }

        /// <summary>
        /// Despite its name, this changes no text; it only recomputes IsTextTrimmed for TextBlocks
        /// and ignores other senders.
        /// </summary>
        private static void TryTrimText(object obj)
        {
            if (obj is TextBlock textBlock)
            {
                textBlock.SetValue(IsTextTrimmedKey, IsTextBlockTrimmingText(textBlock));
            }
        }

        /// <summary>
        /// A new size changes both the width available per line and the height available for all
        /// lines, so the trimming state has to be recomputed.
        /// </summary>
        private static void OnTextBlockSizeChanged(object obj, SizeChangedEventArgs e)
        {
            TryTrimText(obj);
        }

        /// <summary>
        /// WPF raises TargetUpdated only for bindings that set NotifyOnTargetUpdated, so a bound
        /// text change is seen here only in that case.
        /// </summary>
        private static void OnTextBlockTargetUpdated(object obj, DataTransferEventArgs e)
        {
            TryTrimText(obj);
        }

        #endregion

        #region Format properties

        #region FormattedText

        /// <summary>
        /// Besides the changed callback, a coerce callback is registered so that setting the same
        /// string again still rebuilds the inlines.
        /// </summary>
        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.RegisterAttached("FormattedText", typeof(string), typeof(TextBlockExtensions),
                new PropertyMetadata(null, OnFormattedTextChanged, CoerceFormattedText));

        public static string GetFormattedText(DependencyObject obj) { return (string)obj.GetValue(FormattedTextProperty); }
        public static void SetFormattedText(DependencyObject obj, string value) { obj.SetValue(FormattedTextProperty, value); }

        private static void OnFormattedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateInlines(d, true);
        }

        /// <summary>
        /// WPF coerces on every SetValue but skips the changed callback when the value is equal.
        /// Re-setting an unchanged string therefore rebuilds the inlines here instead.
        /// </summary>
        private static object CoerceFormattedText(DependencyObject d, object value)
        {
            if (Equals(value, d.GetValue(FormattedTextProperty)))
            {
                UpdateInlines(d, true);
            }

            return value;
        }

        #endregion

        #region FormattedTextInlineBaseStyle

        /// <summary>
        /// AffectsRender makes a new base style invalidate rendering. The style reaches only the
        /// SemiBold, Bold and Italic spans that Traverse creates.
        /// </summary>
        public static readonly DependencyProperty FormattedTextInlineBaseStyleProperty =
            DependencyProperty.RegisterAttached("FormattedTextInlineBaseStyle", typeof(Style), typeof(TextBlockExtensions),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnFormattedTextInlineBaseStyleChanged));

        public static Style GetFormattedTextInlineBaseStyle(DependencyObject obj) { return (Style)obj.GetValue(FormattedTextInlineBaseStyleProperty); }
        public static void SetFormattedTextInlineBaseStyle(DependencyObject obj, Style value) { obj.SetValue(FormattedTextInlineBaseStyleProperty, value); }

        /// <summary>
        /// Passing false means the inlines are rebuilt only when FormattedText or HyperlinkCommand
        /// is set. A TextBlock whose inlines were filled another way keeps them when only the style
        /// changes.
        /// </summary>
        private static void OnFormattedTextInlineBaseStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateInlines(d, false);
        }

        #endregion

        #region HyperlinkCommand

        /// <summary>
        /// Traverse assigns this command to every Hyperlink it creates; when the value is null,
        /// hyperlinks have no command.
        /// </summary>
        public static readonly DependencyProperty HyperlinkCommandProperty =
            DependencyProperty.RegisterAttached("HyperlinkCommand", typeof(UICommand), typeof(TextBlockExtensions),
                new PropertyMetadata(null, OnHyperlinkCommandChanged));

        public static UICommand GetHyperlinkCommand(DependencyObject obj) { return (UICommand)obj.GetValue(HyperlinkCommandProperty); }
        public static void SetHyperlinkCommand(DependencyObject obj, UICommand value) { obj.SetValue(HyperlinkCommandProperty, value); }

        /// <summary>
        /// Passing true rebuilds the inlines even when the command is cleared, so existing
        /// hyperlinks drop the old command.
        /// </summary>
        private static void OnHyperlinkCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateInlines(d, true);
        }

        #endregion

        #region InlineStyles

        /// <summary>
        /// The styles that style-id tags refer to; SetStyle reads them from the same object that
        /// carries FormattedText.
        /// </summary>
        public static readonly DependencyProperty InlineStylesProperty =
            DependencyProperty.RegisterAttached("InlineStyles", typeof(InlineStyles), typeof(TextBlockExtensions),
                new PropertyMetadata(null, OnInlineStylesChanged));

        public static InlineStyles GetInlineStyles(DependencyObject obj) { return (InlineStyles)obj.GetValue(InlineStylesProperty); }
        public static void SetInlineStyles(DependencyObject obj, InlineStyles value) { obj.SetValue(InlineStylesProperty, value); }

        /// <summary>
        /// Changing the collection object rebuilds the inlines so that style-id tags are resolved
        /// again. This does not happen when items are added to the existing Styles collection.
        /// </summary>
        private static void OnInlineStylesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateInlines(d, false);
        }

        #endregion

        /// <summary>
        /// Works for TextBlock and Span alike and ignores any other object. When FormattedText is
        /// null and formattedTextChanged is true, Traverse returns an empty Span, so the old
        /// content is cleared.
        /// </summary>
        private static void UpdateInlines(DependencyObject d, bool formattedTextChanged)
        {
            var textBlock = d as TextBlock;
            var span = d as Span;

            if (textBlock == null && span == null)
            {
                return;
            }

            var inlines = textBlock?.Inlines ?? span.Inlines;
            var formattedText = GetFormattedText(d);
            var hyperlinkCommand = GetHyperlinkCommand(d);
            // The existing inlines are cleared only when there is something to regenerate, or when
            // the text itself changed. A style-only change with no FormattedText and no command
            // leaves them untouched.
            if (formattedTextChanged || formattedText != null || hyperlinkCommand != null)
            {
                inlines.Clear();
                inlines.Add(Traverse(d, formattedText, hyperlinkCommand));
            }
        }

        #endregion

        public static void SetTextMaxWidth(DependencyObject element, double value)
        {
            element.SetValue(TextMaxWidthProperty, value);
        }

        public static double GetTextMaxWidth(DependencyObject element)
        {
            return (double)element.GetValue(TextMaxWidthProperty);
        }

        /// <summary>
        /// An inherited double that defaults to positive infinity, so a value set on a container
        /// applies to all descendants that do not override it.
        /// </summary>
        public static readonly DependencyProperty TextMaxWidthProperty =
        DependencyProperty.RegisterAttached("TextMaxWidth", typeof(double), typeof(TextBlockExtensions),
             new FrameworkPropertyMetadata(double.PositiveInfinity, FrameworkPropertyMetadataOptions.Inherits));

        #region Supporting methods

        /// <summary>
        /// Takes a string, as parameter, having tokens.
        /// Applies the token structure of the given string and returns an Inline instance.
        /// When the string holds several sections, their inlines are combined into a single Span.
        /// </summary>
        /// <param name="targetObject">The object whose attached properties supply the styles.</param>
        /// <param name="value">String with the appropriate tokens.</param>
        /// <param name="command">The command assigned to hyperlinks.</param>
        /// <returns>Returns an instance of the Inline object.</returns>
        public static Inline Traverse(DependencyObject targetObject, string value, UICommand command = null)
        {
            // When the string is null or empty, sections is empty, so the single-section branch is
            // skipped and an empty Span is returned.
            var sections = SplitIntoSections(value);

            if (sections.Length == 1)
            {
                var content = sections[0];
                if (GetTokenInfo(content, out var token, out var startIndex, out var endIndex))
                {
                    // The start and end of a self-closing token span exactly its length, so it has
                    // no inner value. Otherwise the opening token and the closing token, which is
                    // one character longer because of its '/', are removed. For example, with
                    // "<b>hi</b>" the token length is 3 and the content length is 9, so
                    // Substring(3, 2) gives "hi".
                    var innerValue = token.Length.Equals(endIndex - startIndex) ? null : content.Substring(token.Length, content.Length - (1 + token.Length * 2));
                    // The base style is applied only to the SemiBold, Bold and Italic spans below;
                    // the other inline kinds keep their default look.
                    var style = GetFormattedTextInlineBaseStyle(targetObject);

                    // Switch matching is ordinal and case-sensitive. "<B>" matches no case and,
                    // lacking a style id, becomes a Run that shows the tags as literal text.
                    switch (token)
                    {
                        case "[SemiBold]":
                        case "<SemiBold>":
                        case "<sb>":
                        case "[sb]":
                            var spanSemiBold = new Span(Traverse(targetObject, innerValue, command))
                            { FontWeight = FontWeights.SemiBold };
                            spanSemiBold.Style = style;
                            return spanSemiBold;

                        case "[strong]":
                        case "<strong>":
                        case "<b>":
                        case "[b]":
                        case "[Bold]":
                        case "<Bold>":
                            var bold = new Bold(Traverse(targetObject, innerValue, command));
                            bold.Style = style;
                            return bold;

                        case "<i>":
                        case "[i]":
                        case "<em>":
                        case "[em]":
                        case "<Italic>":
                        case "[Italic]":
                            var italic = new Italic(Traverse(targetObject, innerValue, command));
                            italic.Style = style;
                            return italic;

                        case "<u>":
                        case "[u]":
                        case "<Underline>":
                        case "[Underline]":
                            return new Underline(Traverse(targetObject, innerValue, command));

                        case "<Superscript>":
                        case "[Superscript]":
                        case "<sup>":
                        case "[sup]":
                            return new Superscript(Traverse(targetObject, innerValue, command));

                        case "<Subscript>":
                        case "[Subscript]":
                        case "<sub>":
                        case "[sub]":
                            return new Subscript(Traverse(targetObject, innerValue, command));

                        case "<LineBreak/>":
                        case "[LineBreak/]":
                        case NewLine:
                        case "[br/]":
                            return new LineBreak();

                        case "[bullet/]":
                            // The bullet is padded with two non-breaking spaces on each side, so
                            // line wrapping cannot separate it from its neighbours.
                            return new Run("\u00A0\u00A0•\u00A0\u00A0");

                        case "<Space/>":
                        case "[Space/]":
                        case "<nbsp/>":
                        case "[nbsp/]":
                            return new Run("\u00A0");
                        case "<h>":
                        case "<Hyperlink>":
                        case "[hyperlink]":
                            var hyperlink = new Hyperlink(Traverse(targetObject, innerValue, command));
                            // Without a command, the hyperlink still renders but gets no Command
                            // assigned.
                            if (command != null)
                            {
                                hyperlink.Command = command;
                            }

                            return hyperlink;
                    }

                    // A style-id token is checked only after all fixed tags, so a fixed tag name
                    // always wins.
                    if (token.Contains(StyleIdPrefix))
                    {
                        return SetStyle(targetObject, Traverse(targetObject, innerValue, command), token);
                    }
                }

                // Reached for plain text and for a complete element whose token is not recognised;
                // in the second case the brackets appear in the output.
                return new Run(content);
            }

            // For several sections, each one is traversed on its own and the results are placed
            // side by side in one Span, which keeps the order of the source string.
            var span = new Span();
            foreach (var section in sections)
            {
                span.Inlines.Add(Traverse(targetObject, section, command));
            }

            return span;
        }

        /// <summary>
        /// Finds the first token in the given string, either in angle brackets or in square brackets,
        /// and determines where the element it opens ends.
        /// </summary>
        /// <param name="value">The string to be searched.</param>
        /// <param name="token">Returns the opening token including its brackets.</param>
        /// <param name="startIndex">Returns startIndex of the token in the string.</param>
        /// <param name="endIndex">Returns the index just after the end of the element in the string.</param>
        /// <returns>Returns true if a complete token element was found; otherwise false.</returns>
        private static bool GetTokenInfo(string value, out string token, out int startIndex, out int endIndex)
        {
            // Both bracket kinds are looked up once. A square bracket wins when no '<' exists or
            // when '[' comes first, and then the closing ']' and the "/]" self-closing suffix
            // apply instead.
            token = null;
            endIndex = -1;
            startIndex = value.IndexOf("<", StringComparison.Ordinal);
            var startEndIndex = value.IndexOf(">", StringComparison.Ordinal);
            string expectedFollow = "/>";

            // Expected in the string
            var bracketStartIndex = value.IndexOf("[", StringComparison.Ordinal);
            if (startIndex < 0 || (bracketStartIndex >= 0 && bracketStartIndex < startIndex))
            {
                startIndex = bracketStartIndex;
                startEndIndex = value.IndexOf("]", StringComparison.Ordinal);
                expectedFollow = "/]";
            }

            if (startIndex < 0)
            {
                return false;
            }

            // The closer is the first one in the whole string, not the first after the opener. For
            // "a>b<c>" it sits before the opener, so the string is treated as plain text.
            if (startEndIndex < 0 || startEndIndex <= startIndex)
            { // End token not found
                return false;
            }

            token = value.Substring(startIndex, (startEndIndex - startIndex) + 1);

            // For example, "<br/>" or "[bullet/]" is a whole element by itself, and the element
            // ends right after the token.
            if (token.EndsWith(expectedFollow, StringComparison.Ordinal))
            { // Self closing marker
                endIndex = startIndex + token.Length;
                return true;
            }

            // The closing token is the opener with '/' after its first character: "<b>" becomes
            // "</b>", and "[sb]" becomes "[/sb]".
            var closingEndElementToken = token.Insert(1, "/");
            var deltaTokenCount = 0;
            var searchIndex = 0;
            // Counts nested openers against closers of the same tag until they balance. For
            // "<b>x<b>y</b></b>", openers at 0 and 4 raise the count to 2, closers at 8 and 12
            // lower it to 0, and endIndex becomes 16, the string's length.
            do
            {
                var startElementTokenIndex = value.IndexOf(token, searchIndex, StringComparison.Ordinal);
                var endElementTokenIndex = value.IndexOf(closingEndElementToken, searchIndex, StringComparison.Ordinal);
                // When no closer exists at all, endElementTokenIndex is -1, so an opener never
                // wins here and the element is rejected below.
                if (startElementTokenIndex >= 0 && startElementTokenIndex < endElementTokenIndex)
                { // If start element exists and is before the end element
                    deltaTokenCount++;
                    searchIndex = startElementTokenIndex + token.Length;
                }
                else if (endElementTokenIndex >= 0 && deltaTokenCount > 0)
                { // Check that a proper end element exists
                    deltaTokenCount--;
                    searchIndex = endElementTokenIndex + closingEndElementToken.Length;
                }
                else
                { // No end element exists treat the start element as a non control item
                    return false;
                }
            } while (deltaTokenCount > 0);

            // searchIndex now points just past the closer that balanced the count.
            endIndex = searchIndex;
            return true;
        }

        /// <summary>
        /// Splits the value string, based on the previously defined tokens. For each token, enter
        /// a new element in the returned array.
        /// </summary>
        /// <param name="value">String to be split.</param>
        /// <returns>Returns specified array of string.</returns>
        private static string[] SplitIntoSections(string value)
        {
            // Produces plain-text runs and complete tagged elements in source order. For example,
            // "Hi <b>there</b>!" gives "Hi ", "<b>there</b>" and "!".
            var sections = new System.Collections.Generic.List<string>();
            while (!string.IsNullOrEmpty(value))
            {
                // Once a search fails, the whole remainder becomes one plain section. With "<x>a
                // [b]c[/b]", the unclosed "<x>" makes the later "[b]" element literal text as
                // well.
                if (GetTokenInfo(value, out _, out var startIndex, out var endIndex))
                {
                    if (startIndex > 0)
                    {
                        sections.Add(value.Substring(0, startIndex));
                    }

                    // The element section always starts with its token, which is what the
                    // inner-value arithmetic in Traverse relies on.
                    sections.Add(value.Substring(startIndex, endIndex - startIndex));

                    value = value.Substring(endIndex);
                }
                else
                {
                    sections.Add(value);
                    value = null;
                }
            }

            return sections.ToArray();
        }

        /// <summary>
        /// Finds an appropriate style of an Inline and sets it to the desired text.
        /// </summary>
        /// <param name="targetObject">Defines the DependencyObject.</param>
        /// <param name="content">The Inline to be styled.</param>
        /// <param name="token">Defines the appropriate tag to set the desired style.</param>
        /// <returns>Returns a styled Span wrapping the content, or the content itself if no style was found.</returns>
        private static Inline SetStyle(DependencyObject targetObject, Inline content, string token)
        {
            // The id ends at the first '/', ']' or '>' after position 0. For "<StyleId.Title>",
            // the id starts at 1 + 8 = 9 and ends at 14, giving "Title".
            var styleIdStart = token.IndexOf(StyleIdPrefix, StringComparison.Ordinal) + StyleIdPrefix.Length;
            var styleIdEnd = new[]
            {
                token.IndexOf("/", StringComparison.Ordinal),
                token.IndexOf("]", StringComparison.Ordinal),
                token.IndexOf(">", StringComparison.Ordinal)
            }.Where(index => index > 0).Min();

            var styleId = token.Substring(styleIdStart, styleIdEnd - styleIdStart);

            // Ids are compared with ordinal, case-sensitive equality, and the first match wins.
            // Without an InlineStyles value or a matching Id, the content is returned unwrapped.
            var style = GetInlineStyles(targetObject)?.Styles.FirstOrDefault(inlineStyle => inlineStyle.Id == styleId)?.Style;

            if (style == null)
            {
                return content;
            }

            var span = new Span(content);
            span.Style = style;
            return span;
        }

        /// <summary>
        /// Raises the text to the top of the line and scales the font to three quarters of the
        /// FontSize the new span reports when constructed, for example 12 to 9.
        /// </summary>
        private class Superscript : Span
        {
            public Superscript(Inline childInline) : base(childInline)
            {
                BaselineAlignment = BaselineAlignment.TextTop;
                FontSize = 3 * FontSize / 4;
            }
        }

        /// <summary>
        /// Same scaling as Superscript, but the text is lowered to the subscript baseline.
        /// </summary>
        private class Subscript : Span
        {
            public Subscript(Inline childInline) : base(childInline)
            {
                BaselineAlignment = BaselineAlignment.Subscript;
                FontSize = 3 * FontSize / 4;
            }
        }
        #region Trim Logic

        /// <summary>
        /// Determines whether plain text is trimmed by comparing the height it needs with the available height.
        /// </summary>
        private static bool IsTextBlockTrimmingTextForPlainText(TextBlock textBlock, string text, string formattedTextString, bool hasFormattedTextString)
        {
            // The content box is the actual size minus padding, rounded first when the TextBlock
            // uses layout rounding and clamped to zero so that large padding cannot give a
            // negative size.
            var definedSize = new Size()
            {
                Width = Math.Max(0, (textBlock.UseLayoutRounding ? Math.Round(textBlock.ActualWidth) : textBlock.ActualWidth) - textBlock.Padding.Left - textBlock.Padding.Right),
                Height = Math.Max(0, (textBlock.UseLayoutRounding ? Math.Round(textBlock.ActualHeight) : textBlock.ActualHeight) - textBlock.Padding.Top - textBlock.Padding.Bottom)
            };

            // The string is measured with the TextBlock's own font and wrapped one unit wider than
            // the content box. A line that is too long therefore wraps and shows up as extra
            // height, even when the TextBlock itself does not wrap.
            var sizeNeeded = new FormattedText(
                hasFormattedTextString ? formattedTextString : text,
                System.Globalization.CultureInfo.CurrentCulture,
                textBlock.FlowDirection,
                new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                textBlock.FontSize,
                textBlock.Foreground,
                VisualTreeHelper.GetDpi(textBlock).PixelsPerDip)
            {
                Trimming = TextTrimming.None,
                LineHeight = textBlock.LineHeight,
                TextAlignment = textBlock.TextAlignment,
                MaxTextWidth = definedSize.Width + TrimTolerance
            };

            double currentHeight = textBlock.UseLayoutRounding ? Math.Round(sizeNeeded.Height) : sizeNeeded.Height;

            // For example, with an available height of 40 and three 16-unit lines needing 48, the
            // text does not fit and the check continues.
            if (definedSize.Height > currentHeight)
            { // Text fits comfortably inside the designated space.
                return false;
            }

            // Continuing the example, 48 - 40 = 8 exceeds the tolerance, so the text counts as
            // trimmed; a needed height of 41 would give 1 and would not.
            var heightDelta = currentHeight - definedSize.Height;
            return Math.Abs(heightDelta) > TrimTolerance;
        }

        /// <summary>
        /// Determines whether the text is trimmed, considering special formatting tags (e.g., sup, sub),
        /// by checking each rendered line and the line height restrictions.
        /// </summary>
        private static bool IsTextBlockTrimmingTextForContainingFormattedText(TextBlock textBlock, string text, string formattedTextString, bool hasFormattedTextString)
        {
            // GetLineStartPosition(0) gives the start of the first rendered line; when it returns
            // null, no line information is available and the text is reported as not trimmed.
            var currentLineStart = textBlock.ContentStart;
            var nextLineStart = currentLineStart.GetLineStartPosition(0);
            if (nextLineStart == null)
            {
                return false;
            }

            var lineIndex = 1;
            var followingLineStart = currentLineStart.GetLineStartPosition(lineIndex);
            var typeFace = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
            var ppd = VisualTreeHelper.GetDpi(textBlock).PixelsPerDip;

            // Check all lines to make sure we set IsTextTrimmed properly.
            // There are cases when IsTextTrimmed should be true but is not.
            while (true)
            {
                // Each rendered line runs from its start to the next line's start, or to
                // ContentEnd for the last line, with trailing whitespace removed before its width
                // is measured.
                var lines = new TextRange(nextLineStart, followingLineStart ?? textBlock.ContentEnd).Text.TrimEnd();
                if (IsTrimmed(lines, textBlock, typeFace, ppd))
                {
                    return true;
                }

                if (followingLineStart == null)
                {
                    break;
                }

                ++lineIndex;
                nextLineStart = followingLineStart;
                followingLineStart = currentLineStart.GetLineStartPosition(lineIndex);
            }

            // lineIndex only exceeds 1 when at least two lines were found. When every line fits by
            // width, a multi-line block is still checked for a total height beyond the available
            // height.
            return lineIndex > 1 && IsTextCapped(textBlock, typeFace, ppd);
        }

        /// <summary>
        /// Determines whether the given text line exceeds the allowed width.
        /// </summary>
        private static bool IsTrimmed(string line, TextBlock textBlock, Typeface typeFace, double ppd)
        {
            // The line is measured unwrapped with the TextBlock's typeface and size, not with
            // those of the inlines it contains, such as bold or scaled spans.
            var lineText = new FormattedText(
                line,
                System.Globalization.CultureInfo.CurrentCulture,
                textBlock.FlowDirection,
                typeFace,
                textBlock.FontSize,
                textBlock.Foreground,
                ppd)
            {
                Trimming = TextTrimming.None,
                LineHeight = textBlock.LineHeight
            };

            var textWidth = textBlock.UseLayoutRounding ? Math.Round(lineText.Width) : lineText.Width;
            var containerWidth = textBlock.UseLayoutRounding ? Math.Round(textBlock.ActualWidth) : textBlock.ActualWidth;

            // For example, with a content width of 100, a 100.8-wide line still fits within the
            // tolerance, while a 101.5-wide line counts as trimmed.
            return !IsSizeSmallerOrEqual(containerWidth - textBlock.Padding.Left - textBlock.Padding.Right, textWidth);
        }

        /// <summary>
        /// Determines whether the text is capped by checking if the full text height exceeds the allowed height.
        /// </summary>
        private static bool IsTextCapped(TextBlock textBlock, Typeface typeFace, double ppd)
        {
            // Measures the TextBlock's Text wrapped to the content width plus tolerance. Unlike
            // the height, the width is not rounded here.
            var fullTextSize = new FormattedText(
                textBlock.Text,
                System.Globalization.CultureInfo.CurrentCulture,
                textBlock.FlowDirection,
                typeFace,
                textBlock.FontSize,
                textBlock.Foreground,
                ppd)
            {
                Trimming = TextTrimming.None,
                LineHeight = textBlock.LineHeight,
                MaxTextWidth = Math.Max(0, textBlock.ActualWidth - textBlock.Padding.Left - textBlock.Padding.Right) + TrimTolerance
            };

            var containerSize = textBlock.UseLayoutRounding
                ? Math.Round(textBlock.ActualHeight)
                : textBlock.ActualHeight;

            var containerSizeWithoutPadding = containerSize - textBlock.Padding.Top - textBlock.Padding.Bottom;

            var sizeToCheck = textBlock.UseLayoutRounding
                ? Math.Round(fullTextSize.Height)
                : fullTextSize.Height;

            // Reports capping when the wrapped text is more than one unit taller than the content
            // height.
            return !IsSizeSmallerOrEqual(containerSizeWithoutPadding, sizeToCheck);
        }

        /// <summary>
        /// Checks if container size is within acceptable range of the size to compare with.
        /// 
        /// This check does not use Math.Floor since already using Math.Round for containerSize and sizeToCheck
        /// in IsTextTrimmed property, which will be causing issue.
        /// For instance, containerSize = 64.6, Math.Round(containerSize) = 65, Math.Floor(containerSize) = 64.
        /// For this purpose, we need to regard containerSize as 65, otherwise calculations will be thrown off.
        /// </summary>
        /// <param name="containerSize">Container size.</param>
        /// <param name="sizeToCheck">Size to be checked against the container size.</param>
        /// <returns>true, if container size is greater than or equal to the given size.</returns>
        internal static bool IsSizeSmallerOrEqual(double containerSize, double sizeToCheck)
        {
            // Returns true when the container is strictly larger, or when the two sizes differ by
            // at most TrimTolerance in either direction. For example, 64 against 65 passes, and
            // 63.5 against 65 fails.
            if (containerSize > sizeToCheck)
            {
                return true;
            }

            return Math.Abs(containerSize - sizeToCheck) <= TrimTolerance;
        }
        #endregion
    }

    #endregion

    #region Inline Styles

    /// <summary>
    /// Because Styles is the content property, InlineStyle items can be listed directly inside an
    /// InlineStyles element in XAML. The collection is created once and cannot be replaced.
    /// </summary>
    [ContentProperty("Styles")]
    public class InlineStyles : DependencyObject
    {
        public Collection<InlineStyle> Styles { get; } = new Collection<InlineStyle>();
    }

    /// <summary>
    /// Because Style is the content property, a Style can be placed directly inside the element,
    /// and Id names it for the style-id tags.
    /// </summary>
    [ContentProperty(nameof(Style))]
    public class InlineStyle : DependencyObject
    {
        /// <summary>
        /// SetStyle compares this Id with the text after "StyleId." in a token, using ordinal,
        /// case-sensitive equality.
        /// </summary>
        public static readonly DependencyProperty IdProperty =
            DependencyProperty.Register(nameof(Id), typeof(string), typeof(InlineStyle));
        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        /// <summary>
        /// The style assigned to the Span that SetStyle wraps around the tagged content.
        /// </summary>
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.Register(nameof(Style), typeof(Style), typeof(InlineStyle));
        public Style Style
        {
            get { return (Style)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }
    }

    #endregion
}
