/*
 * Limits a string's length in UTF-16 code units, inclusive of the limit. Null, empty and
 * non-string values pass.
 */
using System;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI
{
    public class MaxLengthConstraint : Constraint
    {
        public MaxLengthConstraint()
            : base(LazyServiceLocator.GetAllInstances<IInputConverter>())
        {
        }

        public MaxLengthConstraint(Lazy<IInputConverter>[] converters)
            : base(converters)
        {
        }

        /// <summary>
        /// Defaults to 0, so if it is left unset any non-empty text fails.
        /// </summary>
        public int MaximumLength { get; set; }

        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            string valueString = value as string;
            // Length counts UTF-16 code units, so "日本" counts as 2, and a character outside the
            // Basic Multilingual Plane counts as 2.
            bool valid = string.IsNullOrEmpty(valueString) || valueString.Length <= MaximumLength;

            return new ApplyResult(valid, valueString, valid ? null : ErrorMessageKey);
        }
    }
}
