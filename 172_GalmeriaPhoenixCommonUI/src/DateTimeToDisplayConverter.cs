#region

using System;
using System.Globalization;
using System.Windows.Data;

#endregion

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
///     This value converter formats a date time string as a short date, if the time is midnight the time
///     is not displayed
/// </summary>
[ValueConversion(typeof(DateTime), typeof(string))]
public class DateTimeToDisplayConverter : IValueConverter
{
    /// <summary>
    /// Lazy so the provider is resolved only at the first conversion, not when XAML creates the
    /// converter.
    /// </summary>
    private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;

    #region

    /// <summary>
    /// XAML needs a parameterless constructor, so the provider comes from the service locator.
    /// </summary>
    public DateTimeToDisplayConverter()
        : this(LazyServiceLocator.GetInstance<IDisplayDateTimeProvider>())
    {
    }

    public DateTimeToDisplayConverter(
        Lazy<IDisplayDateTimeProvider> displayDateTimeProvider)
    {
        // A null argument leaves the field null, and Convert then throws a NullReferenceException.
        if (displayDateTimeProvider is not null)
        {
            this.displayDateTimeProvider = displayDateTimeProvider;
        }
    }

    #endregion

    /// <summary>
    /// When true the short time is appended after the short date.
    /// </summary>
    public bool IncludeTime { get; set; }

    #region IValueConverter Members

    /// <summary>
    ///     Converts the specified value.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="targetType">Type of the target.</param>
    /// <param name="parameter">The parameter.</param>
    /// <param name="culture">The culture information.</param>
    /// <returns>
    ///     A converted value. If the method returns null, the valid null value is used.
    /// </returns>
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) { return displayDateTimeProvider.Value.Convert(value, targetType, parameter, culture, IncludeTime); }

    /// <summary>
    ///     Converts the back.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="targetType">Type of the target.</param>
    /// <param name="parameter">The parameter.</param>
    /// <param name="culture">The culture.</param>
    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) { return displayDateTimeProvider.Value.ConvertBack(value, targetType, parameter, culture, IncludeTime); }

    #endregion IValueConverter Members
}
