/*
 * Convert changes the value to TSource using the binding culture, clamps it to the optional
 * bounds, and then changes it to TTarget. ConvertBack only changes the value back to TSource and
 * does not clamp it. A value that is not IConvertible, null included, yields Binding.DoNothing, so
 * the target keeps its current value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Converts a bound value to a number of another type, held within Minimum and Maximum (both in the source type).
    /// </summary>
    public abstract class ValueInRangeToNumberConverterBase<TSource, TTarget> : IValueConverter
        where TSource : struct, IComparable<TSource>, IConvertible
        where TTarget : struct, IConvertible
    {
        public TSource? Minimum { get; set; }

        public TSource? Maximum { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not IConvertible)
            {
                return Binding.DoNothing;
            }

            // For example, with TSource int, TTarget double, Minimum 0 and Maximum 10, the string
            // "15" gives 15, is clamped to 10 and is returned as 10.0.
            var source = (TSource)System.Convert.ChangeType(value, typeof(TSource), culture);
            if (Minimum.HasValue && source.CompareTo(Minimum.Value) < 0)
            {
                source = Minimum.Value;
            }

            // A null bound leaves that side open. The minimum is applied first, so if Minimum is
            // greater than Maximum, the result is Maximum.
            if (Maximum.HasValue && source.CompareTo(Maximum.Value) > 0)
            {
                source = Maximum.Value;
            }

            return (TTarget)System.Convert.ChangeType(source, typeof(TTarget), culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IConvertible ? System.Convert.ChangeType(value, typeof(TSource), culture) : Binding.DoNothing;
        }
    }
}
