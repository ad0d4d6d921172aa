/*
 * XAML converter that reports whether a bound value is a non-empty sequence of troubleshooting
 * solution decorators; it can also be used directly as a markup extension.
 */
using System.Collections;
using System.Globalization;
using Syrora.OneApp.Module.Troubleshooting.Core.Models;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Converters;

public sealed class HasAnyTroubleshootingSolutionConverter : IValueConverter, IMarkupExtension
{
    /// <summary>
    /// A null value or any other type yields false, and Any stops at the first element.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is IEnumerable<TroubleshootingSolutionDecorator> list && list.Any();

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException("One way converter");

    public object ProvideValue(IServiceProvider serviceProvider)
        => this;
}
