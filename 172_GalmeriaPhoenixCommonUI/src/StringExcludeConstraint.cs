/*
 * Fails when the value equals ExcludedString exactly.
 */
using System;
using System.Globalization;

namespace Galmeria.Phoenix.CommonUI
{
    public class StringExcludeConstraint : Constraint
    {
        public StringExcludeConstraint()
            : base(LazyServiceLocator.GetAllInstances<IInputConverter>())
        {
        }

        public StringExcludeConstraint(Lazy<IInputConverter>[] converters)
            :base(converters)
        {
        }

        public string ExcludedString { get; set; }

        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            string valueString = value as string;

            // string.Equals(string) compares ordinally and is case-sensitive, so "Abc" does not
            // match "abc". A null or non-string value fails, and a null ExcludedString never
            // matches a non-null value.
            bool valid = valueString != null && !valueString.Equals(ExcludedString);

            return new ApplyResult(valid, valueString, valid ? null : ErrorMessageKey);
        }
    }
}
