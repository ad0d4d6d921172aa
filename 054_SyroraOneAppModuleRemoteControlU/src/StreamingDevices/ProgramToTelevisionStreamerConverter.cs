/*
 * Tells XAML bindings, as a boxed boolean, whether the bound program is a television streamer. It
 * works one way only and returns this same instance as its markup value.
 */
using Syrora.OneApp.Module.RemoteControl.Core.Program;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.RemoteControl.UI.StreamingDevices;

public class ProgramToTelevisionStreamerConverter : Microsoft.Maui.Controls.IValueConverter, IMarkupExtension
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
        value is HearingAidProgramUiModel { ProgramCategory: Lib.Hal.RemoteControl.Contracts.Program.ProgramCategory.TelevisionStreamer };

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        => throw new NotSupportedException("One way converter");

    public object ProvideValue(IServiceProvider serviceProvider) => this;
}
