/*
 * Reports whether two bound hearing-aid programs share the same Id, optionally negated, and hands
 * itself back as a markup extension so XAML can create it inline.
 */
using System.Globalization;

namespace Syrora.OneApp.Module.RemoteControl.UI.Program.Picker;

[Microsoft.Maui.Controls.Xaml.AcceptEmptyServiceProvider]
public sealed class IsSameProgramConverter : IMultiValueConverter,
    Microsoft.Maui.Controls.Xaml.IMarkupExtension<IsSameProgramConverter>,
    Microsoft.Maui.Controls.Xaml.IMarkupExtension
{
    public bool IsReverse { get; set; }

    public IsSameProgramConverter ProvideValue(IServiceProvider serviceProvider) => this;

    object Microsoft.Maui.Controls.Xaml.IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        => ProvideValue(serviceProvider);

    public object Convert(object[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Anything but exactly two values, or a non-program value below, returns false even when
        // IsReverse is set.
        if (values is not { Length: 2 })
            return false;

        if (values[0] is not Lib.Hal.RemoteControl.Contracts.Program.HearingAidProgram programByName)
            return false;

        if (values[1] is not Lib.Hal.RemoteControl.Contracts.Program.HearingAidProgram selectedProgram)
            return false;

        // Only the Ids are compared, so programs with Id 3 and Id 3 match and yield true, or false
        // with IsReverse.
        var isSub = programByName.Id == selectedProgram.Id;

        return IsReverse ? !isSub : isSub;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object? parameter, CultureInfo culture)
    {
        // The binding is one-way, so converting back always throws.
        throw new NotSupportedException();
    }
}
