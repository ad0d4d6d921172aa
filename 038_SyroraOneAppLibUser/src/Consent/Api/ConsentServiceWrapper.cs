/*
 * Turns consent and data-location operations into calls on a REST client whose base URL comes from
 * a capability lookup, and maps each outcome to a ConsentStatus, a bool or a DataLocationStatus.
 * Every public method passes two lambdas to one of two ExecuteApiRequestWithApiCallExecutor
 * overloads. The first lambda makes the client call with an auth header, and the second maps the
 * ApiResult returned by the call executor. Those overloads run the call under the consent retry
 * policy inside ExecuteApiRequestAsync. That method resolves the client first and returns the
 * caller's failure value when no client can be built or the user has no token. The auth header is
 * fetched lazily, inside the call rather than before it.
 */
using System.Net.Http.Headers;
using System.Threading;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Syrora.OneApp.Lib.User.Consent.Api.Dto;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.User.Contracts.DataLocation;
using Refit;

// ReSharper disable InconsistentNaming
// ReSharper disable IdentifierTypo

namespace Syrora.OneApp.Lib.User.Consent.Api;

/// <summary>
/// Implements both the consent wrapper and the data-location storage contract over the same client
/// and retry setup.
/// </summary>
internal sealed class ConsentServiceWrapper : IConsentServiceWrapper, IDataLocationStorage
{
    public ConsentServiceWrapper(
        IApiCallExecutor apiCallExecutor,
        IRestServiceFactory restServiceFactory,
        ITokenProvider tokenProvider,
        ICapabilityClient<ConsentCapabilityDto> capabilityClient,
        IConsentRetryPolicy consentRetryPolicy)
    {
        _ApiCallExecutor = apiCallExecutor;
        _RestServiceFactory = restServiceFactory;
        _TokenProvider = tokenProvider;
        _CapabilityClient = capabilityClient;
        _ConsentRetryPolicy = consentRetryPolicy;
    }

    /// <summary>
    /// Reads the stored consent and compares versions by major number only: stored 2.1 against a
    /// definition at 2.0 gives Agreed, and stored 1.5 against 2.0 gives Outdated. An Agreed answer
    /// without a version, or any other status, is passed through as it stands, and a null response
    /// value gives Undefined.
    /// </summary>
    public Task<ConsentStatus> IsGrantedAsync(IConsentDefinition consentDefinition) =>
        ExecuteApiRequestWithApiCallExecutor<ConsentStatus, ReadConsentResponseDto>(
            async (clientApi, authenticationHeaderProvider) => await clientApi.ReadConsentAsync(
                new ConsentRequestDto { ConsentId = consentDefinition.ConsentId },
                await authenticationHeaderProvider()),
            apiResult => apiResult.Value?.Status == ConsentStatus.Agreed && apiResult.Value.Version != null
                             ? apiResult.Value.Version.Major >= consentDefinition.ConsentVersion.Major
                                   ? ConsentStatus.Agreed
                                   : ConsentStatus.Outdated
                             : apiResult.Value?.Status ?? ConsentStatus.Undefined,
            ConsentStatus.Undefined);

    /// <summary>
    /// Granting sends the full request from PrepareConsentRequestDto, including version and
    /// personal details; no body is read, so only IsSuccessful decides between Agreed and
    /// Undefined.
    /// </summary>
    public Task<ConsentStatus> GrantAsync(IConsentDefinition consentDefinition) =>
        ExecuteApiRequestWithApiCallExecutor<ConsentStatus>(
            async (clientApi, authenticationHeaderProvider) =>
                await clientApi.GrantConsentAsync(PrepareConsentRequestDto(consentDefinition),
                    await authenticationHeaderProvider()),
            apiResult => apiResult.IsSuccessful
                             ? ConsentStatus.Agreed
                             : ConsentStatus.Undefined,
            ConsentStatus.Undefined);

    /// <summary>
    /// Withdraw sends only the consent ID, so Version and the personal fields stay null and are
    /// left out of the JSON.
    /// </summary>
    public Task<ConsentStatus> WithdrawAsync(IConsentDefinition consentDefinition) =>
        ExecuteApiRequestWithApiCallExecutor<ConsentStatus>(
            async (clientApi, authenticationHeaderProvider) => await clientApi.WithdrawConsentAsync(
                new ConsentRequestDto { ConsentId = consentDefinition.ConsentId },
                await authenticationHeaderProvider()),
            apiResult => apiResult.IsSuccessful
                             ? ConsentStatus.Withdrawn
                             : ConsentStatus.Undefined,
            ConsentStatus.Undefined);

    /// <summary>
    /// Same request shape as WithdrawAsync, with success mapped to Rejected.
    /// </summary>
    public Task<ConsentStatus> RejectAsync(IConsentDefinition consentDefinition) =>
        ExecuteApiRequestWithApiCallExecutor<ConsentStatus>(
            async (clientApi, authenticationHeaderProvider) => await clientApi.RejectConsentAsync(
                new ConsentRequestDto { ConsentId = consentDefinition.ConsentId },
                await authenticationHeaderProvider()),
            apiResult => apiResult.IsSuccessful
                             ? ConsentStatus.Rejected
                             : ConsentStatus.Undefined,
            ConsentStatus.Undefined);

    /// <summary>
    /// A null response value gives false.
    /// </summary>
    public Task<bool> CanSetCountryAsync(CancellationToken? token = default) =>
        ExecuteApiRequestWithApiCallExecutor<bool, CanSetUserCountryResponseDto>(
            async (clientApi, authenticationHeaderProvider) =>
                await clientApi.CanSetUserCountryAsync(await authenticationHeaderProvider()),
            apiResult => apiResult.Value?.CanSetUserCountry ?? false,
            false,
            token);

    /// <summary>
    /// The Refit ApiResponse wrapper is requested so the HTTP status code can be inspected here,
    /// not just the body.
    /// </summary>
    public Task<DataLocationStatus> SetCountryAsync(string userCountry, CancellationToken? token = default) =>
        ExecuteApiRequestWithApiCallExecutor<DataLocationStatus, ApiResponse<SetUserCountryResponseDto>>(
            async (clientApi, authenticationHeaderProvider) =>
                await clientApi.SetUserCountryAsync(new SetCountryRequestDto { CountryCode = userCountry },
                    await authenticationHeaderProvider()),
            apiResult =>
            {
                // A completed call with a success status and a body yields a migration in the
                // Preparing state, keyed by the server's statusKey GUID.
                if (apiResult is { IsSuccessful: true, Value.IsSuccessStatusCode: true, Value.Content: not null })
                {
                    return DataLocationStatus.MigrationStatus(apiResult.Value.Content.MigrationId,
                        MigrationOperationStatus.Preparing);
                }

                // 409 Conflict and 429 Too Many Requests mean no migration was started and are
                // reported as NotStarted; every other outcome, including a success code with an
                // empty body, is Error.
                return apiResult
                           is { IsSuccessful: true, Value.StatusCode: System.Net.HttpStatusCode.Conflict }
                           or { IsSuccessful: true, Value.StatusCode: System.Net.HttpStatusCode.TooManyRequests }
                    ? DataLocationStatus.NotStarted
                    : DataLocationStatus.Error;
            },
            DataLocationStatus.Error,
            token);


    /// <summary>
    /// The server's status string is handed to MigrationStatus together with the caller's migration
    /// ID; a null status or an unsuccessful result gives Error.
    /// </summary>
    public Task<DataLocationStatus> GetMigrationStatus(Guid migrationId, CancellationToken? token = default) =>
        ExecuteApiRequestWithApiCallExecutor<DataLocationStatus, GetMigrationStatusResponseDto>(
            async (clientApi, authenticationHeaderProvider) =>
                await clientApi.GetMigrationStatusAsync(migrationId, await authenticationHeaderProvider()),
            apiResult => apiResult is { IsSuccessful: true, Value.Status: not null }
                ? DataLocationStatus.MigrationStatus(migrationId, apiResult.Value.Status)
                : DataLocationStatus.Error,
            DataLocationStatus.Error, token);

    /// <summary>
    /// Overload for calls that return a body: the mapper sees an ApiResult carrying it as Value,
    /// and the caller's cancellation token goes to the retry policy.
    /// </summary>
    private Task<TResult> ExecuteApiRequestWithApiCallExecutor<TResult, TServiceResult>(
        Func<IConsentClientApi, Func<Task<AuthenticationHeaderValue?>>, Task<TServiceResult>> apiCallMapper,
        Func<ApiResult<TServiceResult>, TResult> apiResultMapper, TResult failureResult,
        CancellationToken? cancellationToken = null) where TServiceResult : class =>
        ExecuteApiRequestAsync(async (clientApi, authenticationHeaderProvider) =>
        {
            // The delegate given to the executor calls apiCallMapper afresh, so if the policy
            // invokes it again, the auth header is requested again too.
            var result = await _ApiCallExecutor.ExecuteWithCustomPolicy(
                () => apiCallMapper(clientApi, authenticationHeaderProvider),
                _ConsentRetryPolicy.GetPolicy(cancellationToken));

            return apiResultMapper(result);
        }, failureResult);

    /// <summary>
    /// Overload for calls without a body: the mapper sees a plain ApiResult, and the policy is
    /// built without a cancellation token because grant, withdraw and reject take none.
    /// </summary>
    private Task<TResult> ExecuteApiRequestWithApiCallExecutor<TResult>(
        Func<IConsentClientApi, Func<Task<AuthenticationHeaderValue?>>, Task> apiCallMapper,
        Func<ApiResult, TResult> apiResultMapper, TResult failureResult) =>
        ExecuteApiRequestAsync(async (clientApi, authenticationHeaderProvider) =>
        {
            var result = await _ApiCallExecutor.ExecuteWithCustomPolicy(async () =>
                await apiCallMapper(clientApi, authenticationHeaderProvider),
                _ConsentRetryPolicy.GetPolicy(null));

            return apiResultMapper(result);
        }, failureResult);

    /// <summary>
    /// Shared wrapper that resolves the client and runs the call with a header provider that throws
    /// UserNotLoggedInException when there is no token. It returns failureResult when no client is
    /// available, or when that exception arrives wrapped in an AggregateException; other exceptions
    /// are not caught here.
    /// </summary>
    private async Task<TResult> ExecuteApiRequestAsync<TResult>(
        Func<IConsentClientApi, Func<Task<AuthenticationHeaderValue?>>, Task<TResult>> apiCallExecute,
        TResult failureResult)
    {
        // The capability lookup runs on every request, and null here means no usable service URL,
        // so nothing is sent.
        var clientApi = await GetConsentClientApiAsync();
        if (clientApi != null)
        {
            try
            {
                return await apiCallExecute(clientApi, async () =>
                {
                    var authHeader = await GetAuthorizationHeaderAsync();
                    // A null header becomes an exception, so the request is abandoned instead of
                    // being sent without authorization.
                    return authHeader ?? throw new UserNotLoggedInException();
                });
            }
            catch (AggregateException aggregateException) when (aggregateException.Flatten().InnerException is
                                                                    UserNotLoggedInException)
            {
                // Ignored, the user is not logged in.
            }
        }

        return failureResult;
    }

    /// <summary>
    /// Returns a client only when the capability was retrieved and carries a non-blank
    /// ConsentServiceUrl; any other capability result, or a blank URL, gives null.
    /// </summary>
    private async Task<IConsentClientApi?> GetConsentClientApiAsync()
    {
        return
            await _CapabilityClient.GetCapabilityData() is CapabilityRetrieved<ConsentCapabilityDto> consentCapability &&
            !string.IsNullOrWhiteSpace(consentCapability.CapabilityDto.ConsentServiceUrl)
                ? _RestServiceFactory.CreateServiceFor<IConsentClientApi>(consentCapability.CapabilityDto
                    .ConsentServiceUrl!)
                : null;
    }

    /// <summary>
    /// Null when the token provider has no token, which the header provider above treats as not
    /// logged in.
    /// </summary>
    private async Task<AuthenticationHeaderValue?> GetAuthorizationHeaderAsync()
    {
        var token = await _TokenProvider.GetTokenAsync();
        return token == null ? null : _TokenProvider.CreateAuthenticationHeaderValue(token);
    }

    /// <summary>
    /// Personal definitions add brand, country, names and language, while plain ones carry only the
    /// ID and version. Personal fields left null are dropped from the JSON by the DTO's ignore
    /// rules.
    /// </summary>
    private static ConsentRequestDto PrepareConsentRequestDto(IConsentDefinition consentDefinition)
    {
        return consentDefinition is IPersonalConsentDefinition personalConsentDefinition
                   ? new ConsentRequestDto
                   {
                       Brand = personalConsentDefinition.Brand, ConsentId = consentDefinition.ConsentId,
                       CountryCode = personalConsentDefinition.CountryCode,
                       FirstName = personalConsentDefinition.FirstName,
                       LastName = personalConsentDefinition.LastName,
                       LanguageCode = personalConsentDefinition.LanguageCode,
                       Version = consentDefinition.ConsentVersion
                   }
                   : new ConsentRequestDto { ConsentId = consentDefinition.ConsentId, Version = consentDefinition.ConsentVersion };
    }

    private readonly IApiCallExecutor _ApiCallExecutor;
    private readonly IRestServiceFactory _RestServiceFactory;
    private readonly ITokenProvider _TokenProvider;
    private readonly ICapabilityClient<ConsentCapabilityDto> _CapabilityClient;
    private readonly IConsentRetryPolicy _ConsentRetryPolicy;
}
