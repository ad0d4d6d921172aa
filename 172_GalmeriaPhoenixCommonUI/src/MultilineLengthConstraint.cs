/*
 * Limits text both by number of lines and by the length of each line. Empty or null text always
 * passes.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI
{
    public class MultilineLengthConstraint : Constraint
    {
        public MultilineLengthConstraint()
            : base(LazyServiceLocator.GetAllInstances<IInputConverter>())
        {
        }

        public MultilineLengthConstraint(Lazy<IInputConverter>[] converters)
            : base(converters)
        {
        }

        public int MaximumLineLength { get; set; }

        /// <summary>
        /// Both limits default to 0, so any non-empty text fails unless both are set.
        /// </summary>
        public int MaximumLineCount { get; set; }

        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            string valueString = value as string;
            // Splits on Environment.NewLine and on a bare "\n". A trailing line break adds an
            // empty final line, so "ab\n" counts as 2 lines.
            var valueParts = valueString?.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None) ?? Array.Empty<string>();
            // Both limits are inclusive. With MaximumLineLength 3 and MaximumLineCount 2,
            // "abc\nde" passes and "abc\nde\nf" fails.
            bool valid = string.IsNullOrEmpty(valueString) ||
                (valueParts.All(s => s.Length <= MaximumLineLength) && valueParts.Length <= MaximumLineCount);

            return new ApplyResult(valid, valueString, valid ? null : ErrorMessageKey);
        }
    }
}
