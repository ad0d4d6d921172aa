/*
 * Constraint whose pass or fail decision comes from a delegate supplied by the caller. The value
 * passes through unchanged as the constrained value, and ErrorMessageKey is attached only on
 * failure.
 */
using System;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI
{
    public class CustomConstraint : Constraint
    {
        private readonly Func<object, CultureInfo, bool> applyFunction;

        public CustomConstraint(Func<object, CultureInfo, bool> applyFunction, Lazy<IInputConverter>[] converters)
            : base(converters)
        {
            // A missing delegate fails at construction rather than at the first Apply.
            this.applyFunction = applyFunction ??
                throw new ArgumentNullException(nameof(applyFunction), "Validate function must be specified.");
        }

        /// <summary>
        /// Convert is never called here, so the converters only reach the base class.
        /// </summary>
        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            bool valid = applyFunction(value, cultureInfo);
            return new ApplyResult(valid, value, valid ? null : ErrorMessageKey);
        }
    }
}
