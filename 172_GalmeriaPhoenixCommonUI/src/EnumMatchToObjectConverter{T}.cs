using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Converts an Enum value to a specified object based on its value.
    /// The binding must point to an enum. The enum value is bound
    /// with the TwoWay binding to a specified <see cref="T"/> true/false value
    /// in the xaml based on the parameter value.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(object))]
    public class EnumMatchToObjectConverter<T> : IValueConverter, IMultiValueConverter
    {
        public T TrueValue { get; set; }
        public T FalseValue { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            return this.PerformConversion(value, parameter);
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A match yields the enum named by the parameter, parsed case-insensitively; a
            // non-match yields null, so unchecking a radio-style binding never writes a value
            // back.
            if (object.Equals(value, this.TrueValue))
            {
                if (parameter == null)
                {
                    return null;
                }

                var paramString = parameter as string;
                if (paramString != null)
                {
                    return Enum.Parse(targetType, paramString, true);
                }

                // An enum parameter is returned as-is only when its type is exactly the target
                // type; any other parameter type falls through to null.
                if (parameter.GetType() == targetType)
                {
                    return parameter;
                }
            }

            return null;
        }

        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values should only contain 2 valid values. the actual value and the value we're going to compare it with.
            if (values == null || values.Length < 2)
                throw new ArgumentException("You must provide 2 values: the enumerated value in question, and the target value to compare against", "values");

            // if any of the values are unset, it typically means the control is not finished initializing yet. just pass back the "unset" value and wait for one of the other calls to convert
            if (values.Contains(DependencyProperty.UnsetValue))
                return DependencyProperty.UnsetValue;

            return this.PerformConversion(values[0], values[1]);
        }

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Shared by the single and multi binding paths, so both compare in the same way.
        /// </summary>
        private T PerformConversion(object value, object parameter)
        {
            // if we're passed null for either parameter, simply check if the parameters we have are referencing the same object
            if (parameter == null || value == null)
            {
                // With a null on either side this is a reference check, so two nulls count as a
                // match and give TrueValue.
                return (value == parameter) ? this.TrueValue : this.FalseValue;
            }

            // we should be getting an enum type here.
            Type enumType = value.GetType();
            if (!enumType.IsEnum)
                throw new ArgumentException("value must be an enum", "value");

            // is our parameter an Enum? if so, we can simply compare.
            if (parameter.GetType() == enumType)
            {
                // Comparing against the boxed parameter works because both sides are the same enum
                // type, so Equals compares the underlying values.
                return value.Equals(parameter) ? this.TrueValue : this.FalseValue;
            }

            var paramString = parameter as string;
            if (paramString != null)
            {
                // Parsing is case-insensitive, and an unknown name throws instead of giving
                // FalseValue.
                var parameterValue = Enum.Parse(enumType, paramString, true);
                return value.Equals(parameterValue) ? this.TrueValue : this.FalseValue;
            }

            throw new ArgumentException("Unrecognized parameter type", "parameter");
        }
    }
}
