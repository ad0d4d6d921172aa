/*
 * Rejects a date later than today and accepts everything else. The value is normalized with
 * Convert, then parsed with DateTime.TryParse under the culture or through the supplied
 * converter's ConvertBack. Null input and text that cannot be parsed both count as valid.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    public class DateNotInFutureConstraint : Constraint
    {
        private readonly IValueConverter dateTimeConverter;

        /// <summary>
        /// Gets its converters from LazyServiceLocator, which yields an empty array when no service
        /// locator is set.
        /// </summary>
        public DateNotInFutureConstraint(IValueConverter converter) : base(LazyServiceLocator.GetAllInstances<IInputConverter>())
        {
            dateTimeConverter = converter;
        }

        public DateNotInFutureConstraint(IValueConverter converter, Lazy<IInputConverter>[] converters) : base(converters)
        {
            dateTimeConverter = converter;
        }

        /// <remarks>
        /// <para>
        /// <see href="https://docs.microsoft.com/en-us/dotnet/api/system.windows.controls.datepicker.selecteddate?view=netframework-4.8#examples">As of from C# .NET 4.8</see>,
        /// the <see cref="DatePicker"/> callbacks return values of type <see cref="Nullable{DateTime}"/>, instead of <see cref="DateTime"/>,
        /// so, a isn't supposed to be parsable.
        /// </para>
        /// <para>
        /// Returns <c>true</c> to handle <c>null</c> values.
        /// </para>
        /// </remarks>
        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            bool valid;
            string valueString = null;

            if (value == null)
            {
                valid = true;
            }
            else
            {
                bool hasParsedDateTime = false;
                DateTime dateTime = new DateTime();
                // Normalizes characters such as full-width digits or separators before parsing.
                valueString = Convert(value.ToString());
                if (dateTimeConverter == null)
                {
                    hasParsedDateTime = DateTime.TryParse(valueString, cultureInfo, DateTimeStyles.None, out dateTime);
                }
                else
                {
                    // Any result that is not a DateTime, null included, counts as unparsed.
                    var dateTimeParsedValue = dateTimeConverter.ConvertBack(valueString, typeof(DateTime), default(DateTime), cultureInfo) as DateTime?;
                    hasParsedDateTime = dateTimeParsedValue.HasValue;

                    if (dateTimeParsedValue.HasValue)
                        dateTime = dateTimeParsedValue.Value;
                }

                // Unparsable text is not rejected here; only dates that could be read are
                // compared.
                if (!hasParsedDateTime)
                {
                    valid = true;
                }
                else
                {
                    // DateTime.Today is midnight of the current local day, so a parsed value
                    // carrying a time is compared with that. Today at 10:00 is later than Today
                    // and fails, while today with no time part passes.
                    valid = dateTime <= DateTime.Today;
                }
            }

            return new ApplyResult(valid, valueString, valid ? null : ErrorMessageKey);
        }
    }
}
