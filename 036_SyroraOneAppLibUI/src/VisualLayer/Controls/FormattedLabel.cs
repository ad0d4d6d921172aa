using Microsoft.Maui.Controls;
using System.Text.RegularExpressions;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls
{
    /// <summary>
    /// Base for labels that show "[id]...[/id]" passages of Format with FormatStyle, where id is
    /// given by the subclass.
    /// </summary>
    public abstract class FormattedLabel : Label
    {

        #region bindable properties
        /// <summary>
        /// Style that should be applied to the formatted text.
        /// </summary>
        public static readonly BindableProperty FormatStyleProperty = 
            BindableProperty.Create(nameof(FormatStyle), typeof(Style), typeof(FormattedLabel), null, BindingMode.TwoWay,
                propertyChanged: (bindable, value, newValue) =>
                {
                    // A null FormatStyle does not rebuild, so spans keep the style they were built
                    // with.
                    if (bindable is FormattedLabel formattedLabel && newValue is Style style)
                    {
                        formattedLabel.OnTextChanged(formattedLabel.Format, style);
                    }
                });

        /// <summary>
        /// Text to format.
        /// </summary>
        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(string), typeof(FormattedLabel), null, BindingMode.TwoWay,
                propertyChanged: (bindable, value, newValue) =>
                {
                    // Setting Format to null does not rebuild, so the last formatted text stays
                    // shown.
                    if (bindable is FormattedLabel formattedLabel && newValue is string text)
                    {
                        formattedLabel.OnTextChanged(text, formattedLabel.FormatStyle);
                    }
                });
        #endregion

        protected FormattedLabel(string formatIdentifier) : base()
        {
            FormatIdentifier = formatIdentifier;
        }

        /// <summary>
        /// The HTML-like identifier of the formatting styles to use in the <see cref="Format"/> text.
        /// </summary>
        protected string FormatIdentifier { get; }

        /// <summary>
        /// Gets or sets <see cref="Style"/> to be applied to the formatted text.
        /// </summary>
        public Style FormatStyle { get => (Style)GetValue(FormatStyleProperty); set => SetValue(FormatStyleProperty, value); }

        /// <summary>
        /// Gets or sets the format text that should be applied.
        /// </summary>
        /// <remarks>
        /// The format uses HTML-like syntax:
        /// - [identifier]text[/identifier] - Is shown with the <see cref="FormatStyle"/>, while the rest of the string will stay as it is.
        /// - [n] - Is replaced by a line break.
        /// </remarks>
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }

        /// <summary>
        /// Processes the text input and formats it.
        /// </summary>
        protected void OnTextChanged(string text, Style style)
        {
            if (text is null)
            {
                return;
            }
            var formattedString = ParseText(text, style);
            FormattedText = formattedString;
        }

        /// <summary>
        /// Parses the text, extracts formatting identifiers, and creates a <see cref="FormattedString"/>.
        /// </summary>
        /// <param name="text">The input text to parse.</param>
        /// <param name="style">The style to apply to the matches instances.</param>
        /// <returns>The resulting <see cref="FormattedString"/> with applied styles.</returns>
        protected FormattedString ParseText(string text, Style style)
        {
            // Line-break markers are replaced before matching, so indexes refer to the text with
            // "\n" in it.
            text = text.Replace("[n]", "\n");

            FormattedString resultString = new();
            // The identifier is put into the pattern unescaped, so it must not contain regex
            // characters. The lazy group closes each passage at the nearest closing tag, and "."
            // does not cross "\n", so a passage spanning a "[n]" is not matched.
            MatchCollection mathcMatches = Regex.Matches(text, $@"\[{FormatIdentifier}\](?<text>(.*?))\[\/{FormatIdentifier}\]");
            if (mathcMatches.Count <= 0)
            {
                // Text with no tags becomes a single span in the label Style.
                resultString.Spans.Add(CreateSpan(text, Style));
                return resultString;
            }

            int lastIndex = 0;
            foreach (Match match in mathcMatches)
            {
                // Text between the previous passage and this one; it is empty when passages touch.
                string plainText = text.Substring(lastIndex, match.Index - lastIndex);
                if (plainText.Length > 0)
                {
                    resultString.Spans.Add(CreateSpan(plainText, Style));
                }
                // Only the inner text is shown; the tags themselves are dropped.
                resultString.Spans.Add(CreateFormattedSpan(match.Groups["text"].Value, style));
                lastIndex = match.Index + match.Length;
            }
            if (lastIndex != text.Length)
            {
                // For "a[b]x[/b]c" the last span is "c", from index 9.
                resultString.Spans.Add(CreateSpan(text.Substring(lastIndex, text.Length - lastIndex), Style));
            }

            return resultString;
        }


        /// <summary>
        /// Creates <see cref="Span"/> with the boldened text.
        /// </summary>
        /// <param name="boldText">Text to bold.</param>
        private Span CreateFormattedSpan(string boldText, Style? style)
        {
            // Without a format style the passage looks like plain text.
            return new()
            {
                Text = boldText,
                Style = style ?? Style
            };
        }

        /// <summary>
        /// Creates <see cref="Span"/> with the plain text.
        /// </summary>
        /// <param name="plainText">Plain text.</param>
        private static Span CreateSpan(string plainText, Style? style)
        {
            return new()
            {
                Text = plainText,
                Style = style ?? null
            };
        }
    }
}
