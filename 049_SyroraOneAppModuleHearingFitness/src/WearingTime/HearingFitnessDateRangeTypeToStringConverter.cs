/*
 * Turns a DateRangeType into one of four abbreviation strings set as properties in XAML, for
 * one-way bindings. The class also serves as its own markup extension, so it can be declared
 * inline.
 */
using System.Globalization;
using Syrora.OneApp.Lib.UI.Core.Enums;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.HearingFitness.UI.WearingTime;

public sealed class HearingFitnessDateRangeTypeToStringConverter : IValueConverter, IMarkupExtension<HearingFitnessDateRangeTypeToStringConverter>
{
    /// <summary>
    /// The abbreviations default to an empty string, so an unset property gives an empty label.
    /// </summary>
    public string DayAbbrev { get; set; } = string.Empty;

    public string WeekAbbrev { get; set; } = string.Empty;

    public string MonthAbbrev { get; set; } = string.Empty;

    public string YearAbbrev { get; set; } = string.Empty;

    /// <summary>
    /// A value that is not a DateRangeType, such as null, or an unlisted enum value falls back to
    /// DayAbbrev; Week, for example, returns WeekAbbrev.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is DateRangeType dateRangeType
        ? dateRangeType switch
        {
            DateRangeType.Day => DayAbbrev,
            DateRangeType.Week => WeekAbbrev,
            DateRangeType.Month => MonthAbbrev,
            DateRangeType.Year => YearAbbrev,
            _ => DayAbbrev
        }
        : DayAbbrev;

    /// <summary>
    /// ConvertBack always throws, so this converter only works in one-way bindings.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException("One way converter");

    /// <summary>
    /// Returns this instance, so the abbreviations set in XAML are the ones Convert uses.
    /// </summary>
    public HearingFitnessDateRangeTypeToStringConverter ProvideValue(IServiceProvider serviceProvider) => this;
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
