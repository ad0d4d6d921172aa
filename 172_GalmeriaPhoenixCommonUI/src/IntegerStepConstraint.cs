/*
 * Integer constraint that rounds a valid parsed value to the nearest multiple of Step and reports
 * that as the constrained value. Validity is decided entirely by the base class.
 */
using System;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI
{
    public class IntegerStepConstraint : IntegerOnlyConstraint
    {
        public int Step
        {
            get;
            set;
        }

        /// <summary>
        /// Step 1 leaves whole numbers unchanged. Only this constructor exists, so converters come
        /// from LazyServiceLocator.
        /// </summary>
        public IntegerStepConstraint()
        {
            Step = 1;
        }

        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            var applyResult = base.ApplyConstraint(value, cultureInfo);

            if (applyResult.IsValid)
            {
                if (this.ParsedValue.HasValue)
                {
                    long parsedValue = this.ParsedValue.Value;

                    // Math.Round rounds halves to even by default. With Step 10, 25 becomes 20 and
                    // 35 becomes 40. With Step 5, 12 becomes 10. The result is a double.
                    applyResult.ConstrainedValue = Math.Round(parsedValue / (double)Step) * Step;
                }
            }

            return applyResult;
        }
    }
}
