/*
 * Picks a proximity label for a hearing aid from a binding pair, where values[0] is a signal
 * strength and values[1] a connection flag. A false flag or a null strength gives the disconnected
 * text; otherwise the strength is bucketed into very near, near or far. It returns itself as a
 * markup extension.
 */
using System.Globalization;
using JetBrains.Annotations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syrora.OneApp.Lib.UI.Translations;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids;

[UsedImplicitly]
[AcceptEmptyServiceProvider]
public sealed class RssiToLabelMultiConverter : IMultiValueConverter, IMarkupExtension
{
    public object? Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values == null || values.Length < 2) return null;

        var isConnected = values[1];

        // A flag that is not a bool is ignored, and the signal strength decides the label.
        if (isConnected is bool connected && !connected)
        {
            return Strings.HearingAids_FindMyHearingAids_Disconnected;
        }

        // For example, -55 is very near, -60 is near and -81 is far; a strength that is not an int
        // counts as far.
        return values[0] switch
        {
            int rssi when rssi >= -55 => Strings.HearingAids_FindMyHearingAids_VeryNear,
            int rssi when rssi >= -80 => Strings.HearingAids_FindMyHearingAids_Near,
            int rssi when rssi < -80 => Strings.HearingAids_FindMyHearingAids_Far,
            null => Strings.HearingAids_FindMyHearingAids_Disconnected,
            _ => Strings.HearingAids_FindMyHearingAids_Far
        };
    }

    public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException("One way converter");
    }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
