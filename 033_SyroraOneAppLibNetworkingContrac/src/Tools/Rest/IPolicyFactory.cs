/*
 * Builds the default Polly asynchronous policy, which can optionally be given a cancellation
 * token.
 */
using System.Threading;
using Polly;

namespace Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;

public interface IPolicyFactory
{
    IAsyncPolicy GetDefaultAsyncPolicy(CancellationToken? token = null);
}
