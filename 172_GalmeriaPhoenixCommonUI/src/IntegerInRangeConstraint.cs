/*
 * Integer constraint that, after the base parse succeeds, clamps the number into the Min to Max
 * range instead of failing it. The range values are dependency properties, so they can be bound.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public class IntegerInRangeConstraint : IntegerOnlyConstraint
    {
        /// <summary>
        /// Uses the base parameterless constructor, which takes converters from LazyServiceLocator.
        /// </summary>
        public IntegerInRangeConstraint()
        {
        }

        public IntegerInRangeConstraint(Lazy<IInputConverter>[] converters) : base(converters)
        {
        }

        public int Min
        {
            get => (int)GetValue(MinProperty);
            set => SetValue(MinProperty, value);
        }

        public int Max
        {
            get => (int)GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }

        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            // The base call must run first, because it sets ParsedValue for this call.
            var applyResult = base.ApplyConstraint(value, cultureInfo);

            if (applyResult.IsValid)
            {
                // A lone "-" accepted through AllowLeadingSignOnly leaves ParsedValue null, so it
                // is kept unclamped.
                if (this.ParsedValue.HasValue)
                {
                    long parsedValue = ParsedValue.Value;
                    // The result stays valid even when clamped. With Min 1 and Max 100, input
                    // "250" becomes 100 and "-5" becomes 1. The result is a long.
                    applyResult.ConstrainedValue = Math.Max(Min, Math.Min(Max, parsedValue));
                }
            }

            return applyResult;
        }

        /// <summary>
        /// The defaults span the whole int range. Even unset bounds clamp values beyond int, so
        /// 3000000000 becomes int.MaxValue.
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(int), typeof(IntegerInRangeConstraint),
            new PropertyMetadata(int.MinValue));

        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(int), typeof(IntegerInRangeConstraint),
            new PropertyMetadata(int.MaxValue));
    }
}
