/*
 * Turns a bound Auracast source into one-way display text: its name, plus " - " and the selected
 * subgroup's name when that is set and not blank.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Globalization;

namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast.Converters;

/// <summary>
/// Convert a value containing a source to a string containing the name of this, including album if exist
/// </summary>
[AcceptEmptyServiceProvider]
public sealed class SourceToNameConverter : IValueConverter, IMarkupExtension<SourceToNameConverter>
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Non-source values, null included, give null rather than an empty string.
        if (value is not AuracastSource source)
            return null;

        var name = new System.Text.StringBuilder();
        name.Append(source.Name);
        // Blank subgroup names count as absent: "Hall" with subgroup "  " stays "Hall", while
        // "Stage" gives "Hall - Stage".
        if (source.SelectedSubgroup == null ||
            string.IsNullOrWhiteSpace(source.SelectedSubgroup.Name))
        {
            return name.ToString();
        }

        name.Append(" - ");
        name.Append(source.SelectedSubgroup?.Name);

        return name.ToString();
    }

    public object? ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    /// <summary>
    /// Returning itself lets XAML use the converter inline as a markup extension.
    /// </summary>
    public SourceToNameConverter ProvideValue(IServiceProvider serviceProvider) => this;
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
