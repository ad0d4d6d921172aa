/*
 * Builds the default retry policy for API calls: Refit errors with status 500 or higher and JSON
 * failures are retried up to three times, waiting 2, 4 and 8 seconds.
 */
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Polly;
using System.Net;
using System.Text.Json;
using Refit;

namespace Syrora.OneApp.Lib.Networking.Tools.Rest;

internal sealed class PolicyFactory : IPolicyFactory
{
    private const int PowBase = 2;
    private const int DefaultRetryCount = 3;
    
    public IAsyncPolicy GetDefaultAsyncPolicy(CancellationToken? token = null)
    {
        return DefaultPolicy(token ?? CancellationToken.None);
    }

    private static IAsyncPolicy DefaultPolicy(CancellationToken token)
    {
        // Before each wait the callback throws if the token is cancelled, ending retries with
        // OperationCanceledException.
        return Policy
            .Handle<ApiException>(exception => exception.StatusCode >= HttpStatusCode.InternalServerError)
            .Or<JsonException>()
            .WaitAndRetryAsync(DefaultRetryCount, attempt => TimeSpan.FromSeconds(Math.Pow(PowBase, attempt)),
                (_, _) => token.ThrowIfCancellationRequested());
    }
}
