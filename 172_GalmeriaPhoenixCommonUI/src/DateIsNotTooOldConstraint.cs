/*
 * Rejects a date that is not strictly later than a cutoff, which defaults to
 * DateConstants.Unspecified. The input is first normalized by Convert. It is then parsed either
 * with DateTime.TryParse under the given culture or with the supplied converter's ConvertBack.
 * Text that cannot be parsed counts as valid, so this constraint judges only dates it can
 * recognize.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    public class DateIsNotTooOldConstraint : Constraint
    {
        private readonly IValueConverter dateTimeConverter;
        /// <summary>
        /// Only the constructor that takes tooOldDate replaces this default. The other two keep
        /// DateConstants.Unspecified.
        /// </summary>
        private readonly DateTime tooOldDate = DateConstants.Unspecified;

        /// <summary>
        /// Gets its converters from LazyServiceLocator, which yields an empty array when no service
        /// locator is set.
        /// </summary>
        public DateIsNotTooOldConstraint(IValueConverter converter) : base(LazyServiceLocator.GetAllInstances<IInputConverter>())
        {
            dateTimeConverter = converter;
        }

        public DateIsNotTooOldConstraint(IValueConverter converter, DateTime tooOldDate, Lazy<IInputConverter>[] converters) : base(converters)
        {
            dateTimeConverter = converter;
            this.tooOldDate = tooOldDate;
        }

        public DateIsNotTooOldConstraint(IValueConverter converter, Lazy<IInputConverter>[] converters) : base(converters)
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
            // Stays null for null input, so the result then carries a null constrained value.
            string valueString = null;

            // Reached only when ProcessNullValues is true, because Apply screens out null
            // otherwise.
            if (value == null)
            {
                valid = true;
            }
            else
            {
                bool hasParsedDateTime = false;
                DateTime dateTime = new DateTime();
                // Normalizing first lets, for example, full-width digits and separators parse like
                // their ASCII forms.
                valueString = Convert(value.ToString());
                if (dateTimeConverter == null)
                {
                    hasParsedDateTime = DateTime.TryParse(valueString, cultureInfo, DateTimeStyles.None, out dateTime);
                }
                else
                {
                    // The as DateTime? cast means any result that is not a DateTime, null
                    // included, counts as unparsed.
                    var dateTimeParsedValue = dateTimeConverter.ConvertBack(valueString, typeof(DateTime), default(DateTime), cultureInfo) as DateTime?;
                    hasParsedDateTime = dateTimeParsedValue.HasValue;

                    if (dateTimeParsedValue.HasValue)
                        dateTime = dateTimeParsedValue.Value;
                }

                // Unparsable text passes here, so format errors must be caught by another
                // constraint such as DateTimeOnlyConstraint.
                if (!hasParsedDateTime)
                {
                    valid = true;
                }
                else
                {
                    // Strict comparison: a date equal to the cutoff fails, and only later dates
                    // pass.
                    valid = dateTime > tooOldDate;
                }
            }

            return new ApplyResult(valid, valueString, valid ? null : ErrorMessageKey);
        }
    }
}
