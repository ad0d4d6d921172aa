using System.Globalization;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Converts a Boolean value into <see cref="TrueValue"/> or <see cref="FalseValue"/>.
    /// Used with a multivalue binding, it takes three values: the Boolean, the true value and the false value.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(object))]
    public class BooleanToObjectConverter<T> : IValueConverter, IMultiValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public virtual object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool flag && flag ? TrueValue : FalseValue;
        }

        public virtual object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueValue);
        }

        public virtual object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length < 3)
            {
                throw new System.ArgumentException("You must provide 3 values: the Boolean value in question, the True value and the False value", "values");
            }

            return values[0] is bool flag && flag ? (T)values[1] : (T)values[2];
        }

        public virtual object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
