/*
 * Accepts only a trimmed IPv4 address written as four dot-separated parts. Null, empty and
 * non-string values pass unchecked.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Galmeria.Phoenix.CommonUI
{
    public class IPAddressConstraint : Constraint
    {
        public IPAddressConstraint()
            : base(LazyServiceLocator.GetAllInstances<IInputConverter>())
        {
        }

        public IPAddressConstraint(Lazy<IInputConverter>[] converters)
            : base(converters)
        {
        }

        protected override ApplyResult ApplyConstraint(object value, CultureInfo cultureInfo)
        {
            string valueString = value as string;
            // Non-string values become null through the as-cast and therefore pass.
            if (string.IsNullOrEmpty(valueString))
                return new ApplyResult(true, valueString, null);

            valueString = valueString.Trim();
            // IPAddress.TryParse also accepts short forms such as "10.1", which it reads as
            // 10.0.0.1. The check for exactly three dots rejects those, and the address-family
            // check rejects IPv6.
            bool isValid =
                IPAddress.TryParse(valueString, out var parsedIPAddress) &&
                parsedIPAddress.AddressFamily == AddressFamily.InterNetwork &&
                valueString.Count(c => c == '.') == 3;
            return new ApplyResult(isValid, valueString, isValid ? null : ErrorMessageKey);
        }
    }
}
