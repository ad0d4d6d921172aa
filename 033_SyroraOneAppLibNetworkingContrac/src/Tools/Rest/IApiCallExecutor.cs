/*
 * Runs API delegates under Polly policies and wraps the outcomes in ApiResult types. Reference
 * results, nullable struct results and void calls each get their own overload. Each overload uses
 * either the default policy with an optional cancellation token or an IAsyncPolicy supplied by the
 * caller. CallerMemberName fills operationName with the name of the calling member.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Polly;

namespace Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;

public interface IApiCallExecutor
{
    Task<ApiResult<T>> ExecuteWithDefaultPolicyAsync<T>(Func<Task<T>> apiCall, CancellationToken? token = null, [CallerMemberName] string operationName = "")
        where T : class;

    /// <summary>
    /// Takes Task&lt;T?&gt; and returns ApiStructResult, because the class constraint on the first
    /// overload excludes value types.
    /// </summary>
    Task<ApiStructResult<T>> ExecuteWithDefaultPolicyAsync<T>(Func<Task<T?>> apiCall, CancellationToken? token = null, [CallerMemberName] string operationName = "")
        where T : struct;

    Task<ApiResult> ExecuteWithDefaultPolicyAsync(Func<Task> apiCall, CancellationToken? token = null, [CallerMemberName] string operationName = "");

    /// <summary>
    /// The custom-policy overloads have no token parameter.
    /// </summary>
    Task<ApiResult<T>> ExecuteWithCustomPolicy<T>(Func<Task<T>> apiCall, IAsyncPolicy policy, [CallerMemberName] string operationName = "")
        where T : class;

    Task<ApiResult> ExecuteWithCustomPolicy(Func<Task> apiCall, IAsyncPolicy policy, [CallerMemberName] string operationName = "");
}
