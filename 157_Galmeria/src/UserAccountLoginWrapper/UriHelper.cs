using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.UserAccountLoginWrapper;

/// <summary>
/// Builds the query-parameter string added to authentication requests.
/// </summary>
public static class UriHelper
{
    public const string FakeDomainHint = "&domain_hint=remote_assistance";

    public static string ToParametersString(IDictionary<string, string> parametersDictionary)
    {
        // A null or empty dictionary yields the domain hint, which starts with an ampersand.
        if (parametersDictionary == null || parametersDictionary.Count == 0) return FakeDomainHint;
        // Pairs with a blank value are dropped, and keys are lower-cased before escaping. For
        // example, {"UI_Locales": "en US"} gives ui_locales=en%20US. If every value is blank, the
        // result is an empty string.
        var parametersWithValue = parametersDictionary
            .Where(p => !string.IsNullOrWhiteSpace(p.Value))
            .Select(p =>
            {
                var value = p.Value;
                return Uri.EscapeDataString(p.Key.ToLowerInvariant()) + "=" +
                       Uri.EscapeDataString(value);
            });

        return string.Join("&", parametersWithValue);
    }
}
