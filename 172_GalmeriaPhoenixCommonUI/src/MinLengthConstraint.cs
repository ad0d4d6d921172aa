/*
 * Requires a string of at least MinimumLength characters.
 */
using System;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI
{
    public class MinLengthConstraint : Constraint
    {
        public MinLengthConstraint()
            : base(LazyServiceLocator.GetAllInstances<IInputConverter>())
        {
        }

        public MinLengthConstraint(Lazy<IInputConverter>[] converters)
            : base(converters)
        {
        }

        public int MinimumLength { get; set; }

        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            string valueString = value as string;
            // Null and non-string values count as length 0. With MinimumLength 1 they fail, unlike
            // in the other length constraints, where they pass.
            bool valid = (valueString?.Length ?? 0) >= MinimumLength;

            return new ApplyResult(valid, valueString, valid ? null : ErrorMessageKey);
        }
    }
}
