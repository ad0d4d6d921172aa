/*
 * Base type for validation rules on input values. Apply is the public entry point. It hands the
 * value to the subclass's ApplyConstraint unless the value is null and ProcessNullValues is false,
 * in which case it reports valid with a null value and a null error key. Subclasses can call
 * Convert to normalize typed characters through the injected IInputConverter list. ApplyStep and
 * ErrorMessageKey are dependency properties, so they can be set or bound from markup.
 */
using System;
using System.Globalization;
using System.Windows;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    public abstract class Constraint : DependencyObject
    {
        /// <summary>
        /// Order matters: Convert asks the converters in array order. Each Lazy is resolved the
        /// first time a character is checked.
        /// </summary>
        private readonly Lazy<IInputConverter>[] converters;

        protected Constraint(Lazy<IInputConverter>[] converters)
        {
            this.converters = converters;
        }

        public ApplyStep ApplyStep
        {
            get => (ApplyStep)GetValue(ApplyStepProperty);
            set => SetValue(ApplyStepProperty, value);
        }

        public string ErrorMessageKey
        {
            get => (string)GetValue(ErrorMessageKeyProperty);
            set => SetValue(ErrorMessageKeyProperty, value);
        }

        /// <summary>
        /// False by default, so ApplyConstraint overrides normally never see null.
        /// </summary>
        public bool ProcessNullValues { get; set; } = false;

        protected abstract ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo);

        public ApplyResult Apply(object value, CultureInfo cultureInfo)
        {
            if (value != null || ProcessNullValues)
            {
                return ApplyConstraint(value, cultureInfo);
            }

            // Nulls are not constrained by default to allow the user to remove the value entirely
            return new ApplyResult(true, null, null);
        }

        /// <summary>
        /// Example: with DigitConverter and MinusConverter registered, the full-width "－１" becomes
        /// "-1", while letters no converter claims are copied unchanged.
        /// </summary>
        protected string Convert(string text)
        {
            if (text == null)
                return null;

            if (text.Length == 0)
                return string.Empty;

            var result = new System.Text.StringBuilder();
            foreach (char character in text)
            {
                bool added = false;
                // The first converter that claims a character wins, and later ones are not asked.
                // With an empty array, every character passes through as typed.
                foreach (Lazy<IInputConverter> converter in converters)
                {
                    if (converter.Value.CanConvert(character))
                    {
                        result.Append(converter.Value.Convert(character));
                        added = true;
                        break;
                    }
                }

                if (!added)
                {
                    result.Append(character);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// ApplyStep defaults to ApplyStep.Always, and ErrorMessageKey defaults to null, so a
        /// failed result carries a null key unless one is set.
        /// </summary>
        public static readonly DependencyProperty ApplyStepProperty =
            DependencyProperty.Register("ApplyStep", typeof(ApplyStep), typeof(Constraint), new PropertyMetadata(ApplyStep.Always));

        public static readonly DependencyProperty ErrorMessageKeyProperty =
            DependencyProperty.Register("ErrorMessageKey", typeof(string), typeof(Constraint), new PropertyMetadata(null));
    }
}
