/*
 * Returns the configured Return string when the bound value's text equals Match's text, and null
 * otherwise. Both properties must be set before any conversion, or Convert throws. An unset value
 * passes through so the binding keeps its fallback, and ConvertBack leaves the source unchanged.
 */
#region

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace Galmeria.Phoenix.CommonUI;

/// <summary>
///     A simple switch converter that returns a different value if the data is a match or not
/// </summary>
public class CaseConverter : IValueConverter
{
    public string? Return { get; set; }

    public object? Match { get; set; }

    #region

    public object? Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        if (Return == null)
        {
            throw new ArgumentException("Return value must be defined");
        }

        if (Match == null)
        {
            throw new ArgumentException("Match value must be defined");
        }

        // Unset is checked after the Return and Match checks, so a missing setting throws even
        // while the binding is unresolved.
        if (value == DependencyProperty.UnsetValue)
        {
            return DependencyProperty.UnsetValue;
        }

        if (value == null)
        {
            return null;
        }

        // Values are compared as text, so the int 5 matches a Match of "5", and an enum value
        // matches its name.
        var valueString = value.ToString();
        var matchString = Match.ToString();
        if (valueString == matchString)
        {
            return Return;
        }

        return null;
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) { return Binding.DoNothing; }

    #endregion
}
