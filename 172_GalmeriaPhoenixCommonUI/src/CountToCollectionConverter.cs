#region

using System;
using System.Globalization;
using System.Linq;

#endregion

namespace Galmeria.Phoenix.CommonUI;

/// <inheritdoc />
/// <summary>
///     A converter to take in a count property or expression and dynamically create a collection of that
///     size with empty elements.
/// </summary>
public class CountToCollectionConverter : LambdaExpressionBuilderConverter
{
    public override object? Convert(
        object?[]? values,
        Type targetType,
        object? parameter,
        CultureInfo culture)
    {
        // The base result must be a boxed double; the cast to int truncates, so 2.9 gives two
        // items.
        var count = (int)(double)base.Convert(values, typeof(double), parameter, culture);
        // Every element is the same single object instance.
        return new UICollection<object>(Enumerable.Repeat(new object(), count));
    }
}
