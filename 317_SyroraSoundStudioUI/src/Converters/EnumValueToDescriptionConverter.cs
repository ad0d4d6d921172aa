/*
 * Maps enum values to display text for WPF bindings and back: Convert returns a member's
 * Description attribute text, or its name when it has none, and ConvertBack finds the field whose
 * Description equals the given string and returns that field's value.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Data;
using System.Globalization;

namespace Syrora.SoundStudio.UI.Converters
{
    public sealed class EnumValueToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // A null source value yields null, so the target shows no text.
            if (null == value)
            {
                return null;
            }

            var type = value.GetType();

            // Values of non-enum types give null rather than their own text.
            if (!type.IsEnum)
            {
                return null;
            }

            // ToString gives the member name only for a defined member; a combined flags value or
            // an undefined number finds no field and shows as ToString writes it.
            var field = type.GetField(value.ToString());
            if (null == field)
            {
                return value.ToString();
            }

            var attribute = field.GetCustomAttributes(typeof(DescriptionAttribute), true)
                                 .Cast<DescriptionAttribute>().FirstOrDefault();
            if (null == attribute)
            {
                // Members without a Description show their name, which ConvertBack cannot map back
                // because it compares descriptions only.
                return field.Name;
            }

            return attribute.Description;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            var field = targetType.GetFields()
                .FirstOrDefault(
                    fi =>
                        fi.GetCustomAttributes(typeof(DescriptionAttribute), true)
                            .Cast<DescriptionAttribute>()
                            .FirstOrDefault()?.Description == (string) value);
            // No field's Description matched the text, for example text typed by hand.
            if (field == null)
            {
                throw new Exception(String.Format("No value with description '{0}' found in type {1}",
                                                  value, targetType.Name));
            }

            return field.GetValue(null);
        }
    }
}
