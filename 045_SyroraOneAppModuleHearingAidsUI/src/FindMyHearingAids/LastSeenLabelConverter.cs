/*
 * Turns a hearing aid's details into a last-seen label for XAML bindings. While the aid is
 * connected it returns the settable LabelNow text, otherwise the local time of its timestamp, and
 * null for any other input. It returns itself as a markup extension, so XAML can use it inline.
 */
using System.Globalization;
using JetBrains.Annotations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids;

[UsedImplicitly]
[AcceptEmptyServiceProvider]
public sealed class LastSeenLabelConverter : IValueConverter, IMarkupExtension
{
    public string LabelNow { get; set; } = string.Empty;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is Module.HearingAids.Core.FindMyHearingAids.Maps.HiDetails HiDetails)
        {
            if (HiDetails.State == Core.FindMyHearingAids.Maps.HAOnMapConnectionState.Connected) return LabelNow;

            // A missing timestamp yields null, which leaves the label empty.
            return HiDetails.TimeStamp is { } datetime ? datetime.ToLocalTime().ToString(CultureInfo.CurrentCulture) : null;
        }

        return null;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException("One way converter");
    }

    public object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
