using Microsoft.Maui.Controls;
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;


namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public abstract partial class CommandExecutingLabelBase<T> : Label
{
    #region props

    /// <summary>
    /// Command bindable property.
    /// </summary>
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CommandExecutingLabelBase<T>), null,
            BindingMode.TwoWay);

    /// <summary>
    /// Commands array bindable property.
    /// </summary>
    public static readonly BindableProperty CommandsProperty =
        BindableProperty.Create(nameof(Commands), typeof(ICommand[]), typeof(CommandExecutingLabelBase<T>), null,
            BindingMode.TwoWay);

    /// <summary>
    /// HyperlinkStyle bindable property.
    /// </summary>
    public static readonly BindableProperty HyperlinkStyleProperty =
        BindableProperty.Create(nameof(HyperlinkStyle), typeof(Style), typeof(CommandExecutingLabelBase<T>), null,
            BindingMode.TwoWay);

    /// <summary>
    /// Format bindable property.
    /// </summary>
    public static readonly BindableProperty FormatProperty =
        BindableProperty.Create(nameof(Format), typeof(string), typeof(CommandExecutingLabelBase<T>), null,
            BindingMode.TwoWay);

    /// <summary>
    /// Command to invoke when link is tapped.
    /// </summary>
    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

    /// <summary>
    /// <see cref="ICommand"/> array to invoke when link is tapped.
    /// <remarks>
    /// When link does not have a proper <see cref="Command"/> it will try to find a <see cref="ICommand"/> from this array.
    /// The more appropriate name for the hyperlink is (http://example.com)[0]
    /// It also allows for the <see cref="Command"/> overriding.
    /// </remarks>
    /// </summary>
    public ICommand[] Commands { get => (ICommand[])GetValue(CommandsProperty); set => SetValue(CommandsProperty, value); }

    /// <summary>
    /// Style to use for hyperlink text that is found in the <see cref="Format"/> text.
    /// </summary>
    public Style? HyperlinkStyle { get => (Style)GetValue(HyperlinkStyleProperty); set => SetValue(HyperlinkStyleProperty, value); }

    /// <summary>
    /// Format text to parse.
    /// </summary>
    public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }

    #endregion

    /// <summary>
    /// Parse text to be displayed by the <see cref="Label"/>
    /// </summary>
    /// <param name="text">Text to parse.</param>
    private FormattedString ParseText(string text)
    {
        // With no link markup, the text is shown as it is and gets no tap handling.
        var matches = FindMatchingRegex(text);
        if (matches.Count <= 0)
        {
            return text;
        }
        return CreateFormattedText(matches, text);
    }

    /// <summary>
    /// Matches "(text)[param]": text may not contain brackets or parentheses and param may not
    /// contain whitespace. For "(Help)[0]" text is "Help" and param is "0".
    /// </summary>
    [GeneratedRegex(@"\((?<text>[^\(\)\[\]]+)\)\[(?<param>[^\]\s]+)\]")]
    private static partial Regex LinkRegex();

    private MatchCollection FindMatchingRegex(string text)
    {
        return LinkRegex().Matches(text);
    }

    /// <summary>
    /// Converts text and regex match into <see cref="FormattedString"/>.
    /// </summary>
    /// <param name="match">Matched <see cref="Regex"/> object with named capture groups 'text' and 'param'.</param>
    /// <param name="output">Output formatted string used to construct the <see cref="Label.FormattedText"/> property.</param>
    private FormattedString SpanFormattedTextWithPlainText(string plainText, Match match, FormattedString output)
    {
        // Skipped when two links touch or a link opens the text, so no empty spans are added.
        if (plainText.Length > 0)
        {
            output.Spans?.Add(CreateSpan(plainText));
        }
        output.Spans?.Add(CreateSpan(match.Groups["text"].Value, match.Groups["param"].Value));
        return output;
    }

    /// <summary>
    /// Parse text to be displayed by the <see cref="Label"/>
    /// </summary>
    /// <param name="matches">Matched <see cref="Regex"/> capture groups 'text' and 'param'.</param>
    /// <param name="text">Text to parse.</param>
    private FormattedString CreateFormattedText(MatchCollection matches, string text)
    {
        FormattedString result = new();
        var cursor = 0;

        // Matches come back in order and do not overlap, so the cursor only moves forward and
        // Substring lengths are never negative.
        foreach (Match match in matches)
        {
            // For "Go (here)[0]!" the first pass adds "Go " and the link "here", then the cursor
            // moves to 13.
            result = SpanFormattedTextWithPlainText(text.Substring(cursor, match.Index - cursor), match, result);
            cursor = match.Index + match.Length;
        }
        // Adds the text after the last link, "!" in the example above.
        if (cursor != text.Length)
        {
            result.Spans?.Add(CreateSpan(text.Substring(cursor, text.Length - cursor)));
        }
        return result;
    }

    private Span CreateSpan(string hyperlinkText, string commandParameter)
    {
        Span span = new()
        {
            Text = hyperlinkText,
        };
        span.GestureRecognizers.Add(new TapGestureRecognizer()
        {
            Command = GetProperCommand(commandParameter),
            CommandParameter = ConvertCommandParameter(commandParameter),
        });
        // Links without a HyperlinkStyle look like the rest of the label.
        span.Style = HyperlinkStyle ?? Style;
        return span;
    }

    private Span CreateSpan(string plainText)
    {
        return new()
        {
            Text = plainText,
            Style = Style
        };
    }

    /// <summary>
    /// Gets the command that should be invoked when link is taped.
    /// <remarks>
    /// When link does not have a proper <see cref="Command"/> it will try to find a <see cref="ICommand"/> from this array.
    /// The more appropriate name for the hyperlink is (http://example.com)[0]
    /// It also allows for the <see cref="Command"/> overriding.
    /// </remarks>
    /// </summary>
    /// <param name="commandParameter">Possible index of the command from the <see cref="Commands"/> array.</param>
    /// <returns>Proper <see cref="ICommand"/> to execute when link is selected.</returns>
    private ICommand? GetProperCommand(string commandParameter)
    {
        // A set Command takes priority for every link, whatever its parameter.
        if (Command != null)
        {
            return Command;
        }
        // Only a non-negative whole number below the Commands length selects an entry; a null
        // Commands array or an out-of-range index gives a link that does nothing on tap.
        if (uint.TryParse(commandParameter, out uint command) && command < Commands?.Length)
        {
            return Commands?[command];
        }

        return null;
    }

    /// <summary>
    /// Convert objectParam to command parameter.
    /// </summary>
    /// <param name="objectParam">object value to convert.</param>
    /// <returns>Command parameter to pass to the <see cref="Command"/></returns>
    protected abstract T ConvertCommandParameter(string objectParam);

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        // Change notices without a property name are dropped, including the base class handling.
        if (propertyName is null)
        {
            return;
        }
        base.OnPropertyChanged(propertyName);

        // Spans copy the style and command values at build time, so any of these changes rebuilds
        // the whole FormattedText.
        if (propertyName == FormatProperty.PropertyName ||
            propertyName == StyleProperty.PropertyName ||
            propertyName == HyperlinkStyleProperty.PropertyName ||
            propertyName == CommandProperty.PropertyName ||
            propertyName == CommandsProperty.PropertyName)
        {
            // An empty or null Format clears FormattedText instead of leaving old spans.
            if (string.IsNullOrEmpty(Format))
            {
                FormattedText = null;
            }
            else
            {
                FormattedText = ParseText(Format);
            }
        }


    }


}
