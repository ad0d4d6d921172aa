/*
 * Accepts a trimmed string that looks like a host name or IP address literal.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Galmeria.Phoenix.CommonUI
{
    public class HostnameConstraint : Constraint
    {
        public HostnameConstraint()
            : base(LazyServiceLocator.GetAllInstances<IInputConverter>())
        {
        }

        public HostnameConstraint(Lazy<IInputConverter>[] converters)
            : base(converters)
        {
        }

        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            string valueString = value as string;
            // Null, empty and non-string values all pass, because the as-cast turns non-strings
            // into null.
            if (string.IsNullOrEmpty(valueString))
                return new ApplyResult(true, valueString, null);

            // The trimmed text, not the raw input, becomes the constrained value.
            valueString = valueString.Trim();
            // The limit is at most 64 characters. The regex is anchored only at the start, so it
            // checks just the first character. Uri.CheckHostName accepts DNS names as well as IPv4
            // and IPv6 literals, rejecting only text it classifies as Unknown.
            bool isValid = valueString.Length < 65 &&
                Regex.IsMatch(valueString, @"^[a-zA-Z0-9\-\.]") &&
                Uri.CheckHostName(valueString) != UriHostNameType.Unknown;
            return new ApplyResult(isValid, valueString, isValid ? null : ErrorMessageKey);
        }
    }
}
