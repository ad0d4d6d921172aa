/*
 * Supplies a Polly async policy, optionally bound to a cancellation token.
 */
using Polly;

namespace Syrora.OneApp.Lib.User.Consent.Api;

internal interface IConsentRetryPolicy
{
    IAsyncPolicy GetPolicy(CancellationToken? token = null);
}
