/*
 * Pairs two caller-supplied async callbacks, a grant taking two strings and returning a consent
 * status and a parameterless reject, in a get-only object built through the static factory.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Module.Authentication.Core.Consents;

public class MarketingToggleRequest
{
    public Func<string, string, Task<ConsentStatus>> Grant { get; }

    public Func<Task> Reject { get; }

    private MarketingToggleRequest(
        Func<string, string, Task<ConsentStatus>> grant,
        Func<Task> reject)
    {
        Grant = grant;
        Reject = reject;
    }

    /// <summary>
    /// Passes both delegates through unchanged, so a null argument is stored as null.
    /// </summary>
    public static MarketingToggleRequest Create(
        Func<string, string, Task<ConsentStatus>> grant,
        Func<Task> reject)
    {
        return new MarketingToggleRequest(
            grant,
            reject);
    }
}
