using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Converts a resource key to a specified object depending on whether
    /// the resource exists in the application resources. The key is built
    /// from Prefix, the bound value and Suffix, and converted to the
    /// specified <see cref="T"/> exists/missing value.
    /// </summary>
    [ValueConversion(typeof(String), typeof(object))]
    public class KeyExistsToObjectConverter<T> : IValueConverter, IMultiValueConverter
    {
        public String Prefix { get; set; }
        public String Suffix { get; set; }

        public T ExistsValue { get; set; }
        public T MissingValue { get; set; }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            try
            {
                // A null value with no Prefix or Suffix gives an empty key, which is reported as
                // missing.
                var resourceKey = Prefix + value + Suffix;
                if (String.IsNullOrEmpty(resourceKey))
                {
                    this.Logger().Warn("Resource key is empty!");
                    return this.MissingValue;
                }
                // Only application-level resources are searched, not the element's or window's
                // resources.
                if (!System.Windows.Application.Current.Resources.Contains(resourceKey))
                    return this.MissingValue;

                // A key that is present but holds null counts as missing.
                return (System.Windows.Application.Current.Resources[resourceKey] != null) ? this.ExistsValue : this.MissingValue;
            }
            catch (InvalidCastException)
            {
                if (value == null)
                {
                    throw new ArgumentException("Value is null, but it must be a resource key (a string).", "value");
                }
                else
                {
                    throw new ArgumentException("Value must be a string", "value");
                }
            }
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values should only contain 3 valid values.
            // 1) the actual resource key in question
            // 2) the resource value for true
            // 3) the resource value for false
            if (values == null || values.Length < 3)
                throw new ArgumentException("You must provide 3 values: the resource key in question, the ExistsValue, and the MissingValue", "values");

            // if the key is unset, it typically means the control is not finished initializing yet. just pass back the "unset" value and wait for one of the other calls to convert
            if (values[0] == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            // for values 2 and 3, the passed-in value may not actually be of type T, so do our 
            // best to convert it to the right type.
            KeyExistsToObjectConverter<T> converter = new KeyExistsToObjectConverter<T>() { Prefix = this.Prefix, Suffix = this.Suffix };

            try
            {
                // An unset element leaves default(T) in place rather than this instance's own
                // value.
                if (values[1] != DependencyProperty.UnsetValue)
                    converter.ExistsValue = (T)values[1];
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException("values[1] must specify a value of type " + typeof(T), "values");
            }

            try
            {
                if (values[2] != DependencyProperty.UnsetValue)
                    converter.MissingValue = (T)values[2];
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException("values[2] must specify a value of type " + typeof(T), "values");
            }

            return converter.Convert(values[0], targetType, parameter, culture);
        }

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
