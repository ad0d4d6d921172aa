/*
 * Passes only text that can be read as a date and time, either by DateTime.TryParse under the
 * given culture or by the supplied converter's ConvertBack. The normalized string is returned as
 * the constrained value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    public class DateTimeOnlyConstraint : Constraint
    {
        private readonly IValueConverter dateTimeConverter;

        public DateTimeOnlyConstraint(IValueConverter converter) : base(LazyServiceLocator.GetAllInstances<IInputConverter>())
        {
            dateTimeConverter = converter;
        }

        public DateTimeOnlyConstraint(IValueConverter converter, Lazy<IInputConverter>[] converters) : base(converters)
        {
            dateTimeConverter = converter;
        }

        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            // A null value stays null through Convert. TryParse then returns false, so null fails
            // whenever ProcessNullValues lets it reach here.
            string valueString = Convert(value?.ToString());

            bool valid;
            if (dateTimeConverter == null)
            {
                valid = DateTime.TryParse(valueString, cultureInfo, DateTimeStyles.None, out _);
            }
            else
            {
                // Any result that is not a DateTime counts as invalid.
                var parsedDateTime = dateTimeConverter.ConvertBack(valueString, typeof(DateTime), default(DateTime), cultureInfo) as DateTime?;
                valid = parsedDateTime.HasValue;
            }

            return new ApplyResult(valid, valueString, valid ? null : ErrorMessageKey);
        }
    }
}
