/*
 * Discards whatever value is bound and always yields Unit.Default, so a binding can feed a
 * ReactiveUI command that takes Unit. It is one-way, and because ProvideValue returns the instance
 * itself it can be written inline in XAML without a resource entry.
 */
using System;
using System.Globalization;
using System.Reactive;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

public sealed class AnyEventArgsToReactiveUnitConverter : IValueConverter, IMarkupExtension<AnyEventArgsToReactiveUnitConverter>
{

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Just return Unit.Default as value.
        return Unit.Default;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // One way converter
        throw new NotSupportedException("One way converter");
    }

    public AnyEventArgsToReactiveUnitConverter ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }

    /// <summary>
    /// The non-generic member forwards to the typed ProvideValue, so loaders using either interface
    /// get this same instance.
    /// </summary>
    object IMarkupExtension.ProvideValue(
        IServiceProvider serviceProvider)
        => ProvideValue(serviceProvider);
}
