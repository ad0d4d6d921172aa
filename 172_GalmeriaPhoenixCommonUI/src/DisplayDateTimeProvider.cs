/*
 * Formats DateTime values for display and parses them back, using the short date and time patterns
 * and the culture from an injected OS provider, not the binding's culture. The provider is lazy
 * and is resolved on the first read of its Value. In design mode the methods use the current
 * culture's short formats or the binding culture instead. Values at or below
 * DateConstants.Unspecified count as no date: they format as an empty string, and an empty string
 * parses back to Unspecified.
 */
#region

using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.Composition;

#endregion

namespace Galmeria.Phoenix.CommonUI;

[Export(typeof(IDisplayDateTimeProvider), IsSingleton = true)]
public class DisplayDateTimeProvider : IDisplayDateTimeProvider
{
    private readonly Lazy<IOSCultureInfoProvider> defaultOSCultureInfoProvider;

    /// <summary>
    /// The composition container calls this constructor and supplies the lazy OS culture provider.
    /// </summary>
    [ImportingConstructor]
    public DisplayDateTimeProvider(Lazy<IOSCultureInfoProvider> osCultureInfoProvider)
    {
        defaultOSCultureInfoProvider = osCultureInfoProvider;
    }

    public object Convert(object value,
        Type targetType,
        object parameter,
        CultureInfo culture,
        bool includeTime)
    {
        // Input that is not a DateTime, including null, shows as an empty string instead of
        // throwing.
        if (value == null ||
            (value is not DateTime))
        {
            return string.Empty;
        }

        var dateTime = (DateTime)value;
        if (dateTime <= DateConstants.Unspecified)
        {
            return string.Empty;
        }

        if (DesignerPropertiesHelper.IsInDesignMode)
        {
            if (includeTime)
            {
                return dateTime.ToShortDateString() + " " + dateTime.ToShortTimeString();
            }

            return dateTime.ToShortDateString();
        }

        var defaultOSate = defaultOSCultureInfoProvider.Value;
        // With includeTime, the date and the time are each formatted by their own OS pattern and
        // joined by a single space.
        if (includeTime)
        {
            return dateTime.ToString(
                defaultOSate.ShortDatePattern,
                defaultOSate.CultureInfo)
                 + " "
                 + dateTime.ToString(defaultOSate.ShortTimePattern, defaultOSate.CultureInfo);
        }

        return dateTime.ToString(
            defaultOSate.ShortDatePattern,
            defaultOSate.CultureInfo);
    }

    public object ConvertBack(object value,
        Type targetType,
        object parameter,
        CultureInfo culture,
        bool includeTime)
    {
        var dateStr = value as string;

        // Empty or non-string input maps back to the Unspecified sentinel, mirroring how Convert
        // shows it as blank.
        if (string.IsNullOrEmpty(dateStr))
        {
            return DateConstants.Unspecified;
        }

        CultureInfo cultureInfo;
        if (DesignerPropertiesHelper.IsInDesignMode)
        {
            cultureInfo = culture;
        }
        else
        {
            cultureInfo = defaultOSCultureInfoProvider.Value.CultureInfo;
        }

        // Text that fails to parse returns UnsetValue, which leaves the source unchanged.
        if (DateTime.TryParse(
            dateStr,
            cultureInfo,
            DateTimeStyles.AllowWhiteSpaces,
            out var dateTime))
        {
            // A DateTime parameter sets an exclusive lower bound; without one the bound is
            // Unspecified.
            DateTime dateComparisonValue = DateConstants.Unspecified;
            if (parameter is DateTime)
            {
                var minDateTime = (DateTime)parameter;
                dateComparisonValue = minDateTime;
            }

            // The test is strictly greater, so text equal to the parameter's date gives
            // UnsetValue.
            return dateTime > dateComparisonValue
                ? dateTime
                : DependencyProperty.UnsetValue;
        }

        return DependencyProperty.UnsetValue;
    }

    public string ToTimeString(DateTime value)
    {
        // The provider is resolved before the design-mode check; if it yields null, the current
        // culture's short time format is used.
        var defaultOSState = defaultOSCultureInfoProvider.Value;
        if (DesignerPropertiesHelper.IsInDesignMode)
        {
            return value.ToShortTimeString();
        }

        if (defaultOSState is null)
        {
            return value.ToShortTimeString();
        }

        return value.ToString(defaultOSState.ShortTimePattern, defaultOSState.CultureInfo);
    }

    public string ToShortDateString(DateTime value, bool includeTime = false, bool shouldIncludeCentury = true)
    {
        // A short date with a two-digit year: the OS pattern's four-digit year written with two digits
        if (!shouldIncludeCentury && value > DateConstants.Unspecified && !DesignerPropertiesHelper.IsInDesignMode)
        {
            var osState = defaultOSCultureInfoProvider.Value;
            // A pattern without the exact text yyyy keeps its year as it is.
            var date = value.ToString(osState.ShortDatePattern.Replace("yyyy", "yy"), osState.CultureInfo);
            return includeTime ? date + " " + value.ToString(osState.ShortTimePattern, osState.CultureInfo) : date;
        }

        // Unspecified dates and design mode go through Convert, with no parameter or culture, so
        // they follow its blank and fallback rules.
        return (string)Convert(value, typeof(string), null, null, includeTime);
    }
}
