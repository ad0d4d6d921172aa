/*
 * Runs API calls under a Polly policy and turns their outcomes into result objects instead of
 * exceptions. Each public overload wraps the call in either the factory's default policy or a
 * caller-given one, then hands it to a private ExecuteAsync for reference results, nullable struct
 * results or no value. These log the start, await the call including all retries, and log success
 * or failure; any exception becomes a Fail result. Operation names default to the calling member's
 * name where CallerMemberName is applied.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Polly;
using System.Runtime.CompilerServices;

namespace Syrora.OneApp.Lib.Networking.Tools.Rest;

internal sealed class ApiCallExecutor : IApiCallExecutor
{
    private readonly IAppLogger<ApiCallExecutor> _logger;
    private readonly IPolicyFactory _policyFactory;

    public ApiCallExecutor(IAppLogger<ApiCallExecutor> logger, IPolicyFactory policyFactory)
    {
        _logger = logger;
        _policyFactory = policyFactory;
    }

    public Task<ApiResult<T>> ExecuteWithDefaultPolicyAsync<T>(Func<Task<T>> apiCall, CancellationToken? token = default, [CallerMemberName] string operationName = "") where T : class
    {
        // A new default policy is built per call; its token is only checked in the retry callback,
        // between attempts, since the API call itself does not receive it.
        return ExecuteAsync(() =>
            _policyFactory
                .GetDefaultAsyncPolicy(token)
                .ExecuteAsync(apiCall), operationName);
    }

    /// <summary>
    /// This overload has no CallerMemberName, so operationName stays empty unless the caller passes
    /// one.
    /// </summary>
    public Task<ApiStructResult<T>> ExecuteWithDefaultPolicyAsync<T>(Func<Task<T?>> apiCall, CancellationToken? token = default, string operationName = "") where T : struct
    {
        return ExecuteAsync(() =>
            _policyFactory
                .GetDefaultAsyncPolicy(token)
                .ExecuteAsync(apiCall), operationName);
    }

    public Task<ApiResult> ExecuteWithDefaultPolicyAsync(Func<Task> apiCall, CancellationToken? token = default, [CallerMemberName] string operationName = "")
    {
        return ExecuteAsync(() =>
            _policyFactory
                .GetDefaultAsyncPolicy(token)
                .ExecuteAsync(apiCall), operationName);
    }

    /// <summary>
    /// The given policy is used as is, so retries, delays and cancellation depend on it alone.
    /// </summary>
    public Task<ApiResult<T>> ExecuteWithCustomPolicy<T>(Func<Task<T>> apiCall, IAsyncPolicy policy, [CallerMemberName] string operationName = "") where T : class
    {
        return ExecuteAsync(() => policy.ExecuteAsync(apiCall), operationName);
    }

    public Task<ApiResult> ExecuteWithCustomPolicy(Func<Task> apiCall, IAsyncPolicy policy, [CallerMemberName] string operationName = "")
    {
        return ExecuteAsync(() => policy.ExecuteAsync(apiCall), operationName);
    }

    /// <summary>
    /// The exception from the final attempt, after the policy stops retrying, lands in the catch,
    /// as does a cancellation thrown from the retry callback; both become Fail instead of being
    /// rethrown.
    /// </summary>
    private async Task<ApiResult<T>> ExecuteAsync<T>(Func<Task<T>> taskToExecute, string operationName = "") where T : class
    {
        try
        {
            LogApiCallExecuted(operationName, typeof(T));
            var result = await taskToExecute.Invoke();
            // A Refit response the server never answered (the request failed) carries no headers or status: a failed call.
            if (result is Refit.IApiResponse { IsReceived: false } unanswered)
            {
                LogApiCallFailed(unanswered.Error, operationName, typeof(T));
                return ApiResult<T>.Fail(unanswered.Error);
            }

            // Any result not matched above, such as a received response with any status code,
            // counts as success here.
            LogApiCallSucceeded(operationName, typeof(T));
            return ApiResult<T>.Success(result);
        }
        catch (Exception e)
        {
            LogApiCallFailed(e, operationName, typeof(T));
            return ApiResult<T>.Fail(e);
        }
    }

    private async Task<ApiStructResult<T>> ExecuteAsync<T>(Func<Task<T?>> taskToExecute, string operationName = "") where T : struct
    {
        try
        {
            LogApiCallExecuted(operationName, typeof(T));
            // A null value is a valid successful outcome and is passed to Success unchanged.
            T? result = await taskToExecute.Invoke();
            LogApiCallSucceeded(operationName, typeof(T));
            return ApiStructResult<T>.Success(result);
        }
        catch (Exception e)
        {
            LogApiCallFailed(e, operationName, typeof(T));
            return ApiStructResult<T>.Fail(e);
        }
    }

    private async Task<ApiResult> ExecuteAsync(Func<Task> taskToExecute, string operationName)
    {
        try
        {
            LogApiCallExecuted(operationName);
            await taskToExecute.Invoke();
            LogApiCallSucceeded(operationName);
            return ApiResult.Success();
        }
        catch (Exception e)
        {
            LogApiCallFailed(e, operationName);
            return ApiResult.Fail(e);
        }
    }

    private void LogApiCallExecuted(string operationName, Type? additionalType = null)
    {
        _logger.LogOperationStarted($"{operationName} api call executed {GetTypeMessage(additionalType)}", operationName);
    }

    private void LogApiCallSucceeded(string operationName, Type? additionalType = null)
    {
        _logger.LogOperationSucceeded($"{operationName} api call succeeded {GetTypeMessage(additionalType)}", operationName);
    }

    private void LogApiCallFailed(Exception ex, string operationName, Type? additionalType = null)
    {
        // The failure message holds only the type part; the operation name and exception travel as
        // separate arguments.
        _logger.LogOperationFailed(GetTypeMessage(additionalType), ex, operationName);
    }

    private string GetTypeMessage(Type? additionalType)
    {
        // Example: typeof(string) gives "for type: String"; with no type the text is empty,
        // leaving a trailing space in the messages above.
        return additionalType != null ? $"for type: {additionalType.Name}" : string.Empty;
    }
}
