/*
 * Maps a volume source enum value to one of three styles set from XAML. It also serves as a markup
 * extension that returns itself.
 */
namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

public class VolumeSourceTypeToStyleConverter : global::Microsoft.Maui.Controls.IValueConverter, global::Microsoft.Maui.Controls.Xaml.IMarkupExtension
{
    public global::Microsoft.Maui.Controls.Style StreamingStyle { get; set; }
    
    public global::Microsoft.Maui.Controls.Style MaskerStyle { get; set; }
    
    public global::Microsoft.Maui.Controls.Style SurroundingsStyle { get; set; }
    
    public object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
    {
        // Main gives SurroundingsStyle and Tinnitus gives MaskerStyle. A null value, any other
        // source, or an unset style property all yield null.
        return value switch
        {
            global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource.Main => SurroundingsStyle,
            global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource.Streaming => StreamingStyle,
            global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource.Tinnitus => MaskerStyle,
            _ => null,
        };
    }

    public object ConvertBack(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
    {
        // Only source-to-style conversion is supported, so binding back throws.
        throw new global::System.NotSupportedException();
    }

    /// <summary>
    /// Returning this lets XAML create and configure the converter inline.
    /// </summary>
    public object ProvideValue(global::System.IServiceProvider serviceProvider)
    {
        return this;
    }
}
