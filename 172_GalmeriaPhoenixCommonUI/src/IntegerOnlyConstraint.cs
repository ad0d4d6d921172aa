/*
 * Parses normalized input as a whole number in long range and stores the outcome in ParsedValue
 * for subclasses to use. Options can strip characters other than digits and '-', demand digits
 * only, or allow a lone minus sign while the user is typing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Galmeria.Phoenix.CommonUI
{
    public class IntegerOnlyConstraint : Constraint
    {
        public IntegerOnlyConstraint() : base(LazyServiceLocator.GetAllInstances<IInputConverter>())
        {
        }

        public IntegerOnlyConstraint(Lazy<IInputConverter>[] converters) : base(converters)
        {
        }

        public bool AllowLeadingSignOnly { get; set; }

        public bool AllowOnlyDigits { get; set; }

        public bool TrimNonnumericCharacters { get; set; }

        protected long? ParsedValue { get; set; }

        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            // Normalizes characters first, so full-width digits and minus signs parse as ASCII.
            string valueString = Convert(value.ToString());
            if (TrimNonnumericCharacters)
            {
                // Keeps only digits and '-', wherever they appear. "1,234 kg" becomes "1234", but
                // "1-2" stays as it is and then fails to parse.
                valueString = Regex.Replace(valueString, @"[^-0-9]", string.Empty);
            }

            // Rejects any minus sign. An empty string passes this check, because All is true on no
            // characters, but it then fails parsing.
            if (AllowOnlyDigits && !valueString.All(char.IsDigit))
            {
                return new ApplyResult(false, valueString, ErrorMessageKey);
            }

            // AllowLeadingSign alone rejects whitespace and thousands separators. Numbers outside
            // long range fail.
            bool parsed = long.TryParse(valueString, NumberStyles.AllowLeadingSign, cultureInfo, out long parsedValue);
            // Accepts a lone "-" as an unfinished negative number, but only when
            // AllowLeadingSignOnly is set.
            bool leadingSignOnly =
                !string.IsNullOrEmpty(valueString) &&
                valueString.Length == 1 &&
                valueString.First().Equals('-') &&
                AllowLeadingSignOnly;

            bool valid = parsed || leadingSignOnly;

            // Overwritten on every call, so subclasses must read it right after calling the base
            // method.
            ParsedValue = parsed
                ? parsedValue
                : (long?)null;

            return new ApplyResult(valid, valueString, valid ? null : ErrorMessageKey);
        }
    }
}
