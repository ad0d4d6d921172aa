using System;
using System.Globalization;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

/// <summary>
/// Joins a pair of values into one automation id, e.g. an element's base id and its order number
/// ("X_NumberedBodyPoint" and 2 give "X_NumberedBodyPoint_2"); a missing value is left out.
/// </summary>
public sealed class ValuePairToAutomationIdConverter : IMultiValueConverter, IMarkupExtension
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
        string.Join("_", (values ?? Array.Empty<object>())
            .Where(value => value != null && value != BindableProperty.UnsetValue && value.ToString() != string.Empty));

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
        throw new NotSupportedException("One way converter");

    public object ProvideValue(IServiceProvider serviceProvider) => this;
}
