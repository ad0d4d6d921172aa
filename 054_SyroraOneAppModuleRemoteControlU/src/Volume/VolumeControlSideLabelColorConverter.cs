/*
 * Turns three bound values (the available width, the label width and a volume control state, in
 * that order) into a boolean. It also works as a XAML markup extension that returns itself, so it
 * can be declared inline in a multi-binding.
 */
namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

public class VolumeControlSideLabelColorConverter : global::Microsoft.Maui.Controls.IMultiValueConverter, global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<VolumeControlSideLabelColorConverter>
{
    public object Convert(object[] values, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
    {
        // A null array, a count other than three, or any value of the wrong type returns null
        // instead of false.
        if (values == null || values.Length != 3 || !(values[0] is double availableWidth) || !(values[1] is double labelWidth) || !(values[2] is global::Syrora.OneApp.Module.RemoteControl.Core.Volume.VolumeControlState controlState))
        {
            return null;
        }

        // True only for a Ready state whose label takes more than half the width; for example,
        // width 100 with label 60 gives true, and label 50 gives false.
        return controlState == global::Syrora.OneApp.Module.RemoteControl.Core.Volume.VolumeControlState.Ready && 2 * labelWidth > availableWidth;
    }

    public object[] ConvertBack(object value, global::System.Type[] targetTypes, object parameter, global::System.Globalization.CultureInfo culture)
    {
        // Binding back is not supported, so the multi-binding must stay one-way.
        throw new global::System.NotSupportedException();
    }

    public VolumeControlSideLabelColorConverter ProvideValue(global::System.IServiceProvider serviceProvider)
    {
        return this;
    }

    object global::Microsoft.Maui.Controls.Xaml.IMarkupExtension.ProvideValue(global::System.IServiceProvider serviceProvider)
    {
        return ProvideValue(serviceProvider);
    }
}
