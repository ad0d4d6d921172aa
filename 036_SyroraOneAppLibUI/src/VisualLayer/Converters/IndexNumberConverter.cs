using System;
using System.Collections;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

/// <summary>
/// This converter is used for getting item's index
/// for specified item of the specified collection. 
/// 
/// Usage :
/// ItemStackLayout's OnClickedCommand:
///    Command="{Binding RoleClickedCommand}" 
///    CommandParameter="{Binding Source={x:Reference roleLayout}, Converter={StaticResource CurrentIndexConverter}}"
/// </summary>
public sealed class IndexNumberConverter : IValueConverter, IMarkupExtension
{
    /// <summary>
    /// The result is the 1-based position of value in the layout's ItemsSource, found by Equals.
    /// The result is -1 when value is null, the parameter is not a Layout, there are no items, or
    /// no match is found.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        int index = 0;

        if (value != null &&
            parameter is Layout l)
        {
            IEnumerable? items = BindableLayout.GetItemsSource(l);

            if (items != null)
            {
                foreach (object item in items)
                {
                    // Incremented before the comparison, so the first item yields 1, not 0.
                    ++index;
                    // The first match wins when the collection holds duplicates. A null item
                    // throws here.
                    if (item.Equals(value))
                        return index;
                }
            }
        }

        return -1;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // One way converter
        throw new NotSupportedException("One-way converter");
    }

    public object ProvideValue(IServiceProvider serviceProvider) => this;
}
