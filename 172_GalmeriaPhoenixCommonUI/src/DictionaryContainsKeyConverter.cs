/*
 * Reports as a boolean whether the bound dictionary holds the key given as the converter
 * parameter. The non-generic IDictionary is tried first, then any type passing the
 * ImplementsRawGenericInterface check for IDictionary<,>. An unset value passes through, while a
 * null key, a null dictionary or a value that is not a dictionary throws.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

#endregion

namespace Galmeria.Phoenix.CommonUI;

/// <inheritdoc />
/// <summary>
///     A converter to check if a dictionary contains a key
/// </summary>
public class DictionaryContainsKeyConverter : IValueConverter
{
    #region

    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        // The key is checked before UnsetValue, so a missing parameter throws even while the
        // binding is unresolved.
        if (parameter == null)
        {
            throw new ArgumentNullException(
                "parameter",
                "You must specify the key value.");
        }

        if (value == DependencyProperty.UnsetValue)
        {
            return DependencyProperty.UnsetValue;
        }

        if (value == null)
        {
            throw new ArgumentNullException(
                "value",
                "You must supply a dictionary of values to search");
        }

        if (value is System.Collections.IDictionary dictionary)
        {
            return dictionary.Contains(parameter);
        }

        // The dynamic call binds ContainsKey at run time, so a key of the wrong type, such as the
        // string "1" against int keys, fails there.
        if (value.GetType().ImplementsRawGenericInterface(typeof(IDictionary<,>)))
        {
            dynamic? dict = value;
            dynamic k = parameter;
            return dict.ContainsKey(k);
        }

        throw new ArgumentException(
            "The value being converted must be the dictionary of values to search",
            "value");
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) { throw new NotImplementedException(); }

    #endregion
}
