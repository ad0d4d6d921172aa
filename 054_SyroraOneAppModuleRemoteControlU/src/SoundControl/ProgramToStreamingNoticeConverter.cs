/*
 * Formats a notice from a bound HearingAidProgram by placing its name into StreamingWarningText.
 * It works one way only, and as a markup extension it hands XAML this same instance.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Microsoft.Maui.Controls.Xaml;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace Syrora.OneApp.Module.RemoteControl.UI.SoundControl;

public class ProgramToStreamingNoticeConverter : IValueConverter, IMarkupExtension
{
    public string StreamingWarningText { get; set; } = string.Empty;


    public object? Convert(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
    {
        if (value is HearingAidProgram program)
        {
            // The program name fills placeholder {0}; a text that uses {1} or higher makes
            // string.Format throw a FormatException.
            return string.Format(StreamingWarningText, program.Name);
        }

        return null;
    }

    public object ConvertBack(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture) => throw new NotSupportedException();

    public object ProvideValue(IServiceProvider serviceProvider) => this;
}
