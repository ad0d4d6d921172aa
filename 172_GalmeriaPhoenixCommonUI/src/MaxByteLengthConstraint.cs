/*
 * Limits the UTF-8 encoded size of a string rather than its character count. Null, empty and
 * non-string values pass.
 */
using System;
using System.Globalization;
using System.Text;

namespace Galmeria.Phoenix.CommonUI
{
    public class MaxByteLengthConstraint : Constraint
    {
        public MaxByteLengthConstraint()
            : base(LazyServiceLocator.GetAllInstances<IInputConverter>())
        {
        }

        public MaxByteLengthConstraint(Lazy<IInputConverter>[] converters)
            : base(converters)
        {
        }

        /// <summary>
        /// Defaults to 0, so if it is left unset only empty or null text passes.
        /// </summary>
        public int MaximumLength { get; set; }

        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            string valueString = value as string;
            // Example: "日本" is 2 characters but 6 UTF-8 bytes, so it fails with MaximumLength 5.
            bool valid = IsValid(valueString);

            return new ApplyResult(valid, valueString, valid ? null : ErrorMessageKey);
        }

        private bool IsValid(string valueString)
        {
            // Empty or null is valid, and the limit is inclusive. With MaximumLength 10, 10 bytes
            // pass and 11 fail.
            return string.IsNullOrEmpty(valueString) ||
                Encoding.UTF8.GetByteCount(valueString) <= MaximumLength;
        }
    }
}
