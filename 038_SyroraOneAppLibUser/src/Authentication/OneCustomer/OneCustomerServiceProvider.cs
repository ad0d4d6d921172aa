/*
 * Sends invitation, password-reset and account-deletion requests to a customer service whose base
 * URL comes from the identity configuration. Each public method fetches its own parameters,
 * returns Failure early when they or the base URL are missing, builds a Refit client for that URL
 * and runs the call under the API executor's default policy. Results collapse to
 * AccountFlowResult: an ApiException is parsed into an error code and mapped, and any other
 * exception yields Failure. Deletion also needs a logged-in user, the token's oid and an
 * authorization header.
 */
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Syrora.OneApp.Lib.User.Authentication.Identity.CapabilityApi;
using Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api;
using Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.Error;
using Syrora.OneApp.Lib.User.Contracts.Authentication;
using Syrora.OneApp.Lib.User.Contracts.Authentication.Token;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Refit;
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.User.Authentication.OneCustomer;

internal sealed class OneCustomerServiceProvider : IOneCustomerServiceProvider
{
    private readonly ITokenProvider _tokenProvider;
    private readonly IApiCallExecutor _apiCallExecutor;
    private readonly IRestServiceFactory _restServiceFactory;
    private readonly ILocalizer _locale;
    private readonly IIdentityConfigurationProvider _identityConfigurationProvider;

    public OneCustomerServiceProvider(ITokenProvider tokenProvider, IApiCallExecutor apiCallExecutor, IRestServiceFactory restServiceFactory, ILocalizer locale, IIdentityConfigurationProvider identityConfigurationProvider)
    {
        _tokenProvider = tokenProvider;
        _apiCallExecutor = apiCallExecutor;
        _restServiceFactory = restServiceFactory;
        _locale = locale;
        _identityConfigurationProvider = identityConfigurationProvider;
    }

    /// <summary>
    /// Lets HandleApiExceptionAsync map the same error code differently depending on the request
    /// that failed.
    /// </summary>
    private enum OneCustomerOperation
    {
        SendUserInvitation,
        SendUserResetPassword,
        AccountDeletion,
    }

    public async Task<AccountFlowResult> SendUserInvitationAsync(string userEmail, string countryCode)
    {
        var signUpParametersResult = await _identityConfigurationProvider.GetSignUpParametersAsync();

        if (!signUpParametersResult.IsSuccess || signUpParametersResult.Value?.OneCustomerBaseUrl == null)
        {
            return AccountFlowResult.Failure;
        }

        var configuration = signUpParametersResult.Value;

        // A new client is created on every call, because the base URL comes from the parameters
        // fetched in that call.
        IOneCustomerServiceApi oneCustomerServiceApi = _restServiceFactory.CreateServiceFor<IOneCustomerServiceApi>(configuration.OneCustomerBaseUrl);

        // When countryCode is null, the configured fallback country is sent instead.
        var requestData = new SendUserInvitationRequestDto(userEmail, configuration.Tenant, configuration.SignUpRedirectUrl, configuration.ClientId, _locale.LocaleLanguageCode.DashSeparated, null, Guid.NewGuid().ToString(), configuration.SignUpFlowVersion, countryCode ?? configuration.FallbackCountryCode);

        var apiResult = await _apiCallExecutor.ExecuteWithDefaultPolicyAsync(async () => await oneCustomerServiceApi.SendUserInvitation(requestData));

        // Without an exception, a missing body or a body without an error counts as Success. For
        // example, a successful response whose body carries an error "x" gives Failure.
        return apiResult.Exception != null
            ? await HandleApiExceptionAsync(OneCustomerOperation.SendUserInvitation, apiResult.Exception)
            : apiResult.Value?.Error == null ? AccountFlowResult.Success : AccountFlowResult.Failure;
    }

    public async Task<AccountFlowResult> SendUserPasswordResetAsync(string userEmail, object parameters = null, string requestId = null, string state = null)
    {
        var resetParametersResult = await _identityConfigurationProvider.GetResetPasswordParametersAsync();

        if (!resetParametersResult.IsSuccess || resetParametersResult.Value?.OneCustomerBaseUrl == null)
        {
            return AccountFlowResult.Failure;
        }

        var configuration = resetParametersResult.Value;

        IOneCustomerServiceApi oneCustomerServiceApi = _restServiceFactory.CreateServiceFor<IOneCustomerServiceApi>(configuration.OneCustomerBaseUrl);

        // State, parameters and requestId come from the caller unchanged, unlike the invitation
        // flow, which generates its own request id.
        var requestData = new SendUserPasswordResetRequestDto(userEmail, configuration.Tenant, configuration.PasswordResetRedirectUrl, configuration.ClientId, _locale.LocaleLanguageCode.DashSeparated, state, parameters, requestId);

        ApiResult<OneCustomerDto> apiResult = await _apiCallExecutor.ExecuteWithDefaultPolicyAsync(async () => await oneCustomerServiceApi.SendUserResetPassword(requestData));

        // The operation passed here is SendUserInvitation; HandleApiExceptionAsync maps
        // InvalidEmail the same way for it and for SendUserResetPassword.
        return apiResult.Exception != null
            ? await HandleApiExceptionAsync(OneCustomerOperation.SendUserInvitation, apiResult.Exception)
            : apiResult.Value?.Error == null ? AccountFlowResult.Success : AccountFlowResult.Failure;
    }

    public async Task<AccountFlowResult> DeleteAccountAsync()
    {
        var configurationResult = await _identityConfigurationProvider.GetDeleteAccountParametersAsync();


        // The login check only runs when the configuration is usable, because || short-circuits.
        if (!configurationResult.IsSuccess || configurationResult.Value?.OneCustomerBaseUrl == null || !await _tokenProvider.IsUserLoggedInAsync())
        {
            return AccountFlowResult.Failure;
        }

        IOneCustomerServiceApi oneCustomerServiceApi = _restServiceFactory.CreateServiceFor<IOneCustomerServiceApi>(configurationResult.Value.OneCustomerBaseUrl);

        string oid = await _tokenProvider.GetOidAsync();
        // Null when the token provider returns no token.
        AuthenticationHeaderValue authorizationHeader = await GetAuthorizationHeaderAsync();

        // Without an oid or a header, Failure is returned and no request is sent.
        if (oid == null || authorizationHeader == null)
        {
            return AccountFlowResult.Failure;
        }

        var apiResult = await _apiCallExecutor.ExecuteWithDefaultPolicyAsync(async () => await oneCustomerServiceApi.DeleteAccountAsync(oid, authorizationHeader));

        // Unlike the other two flows, success here depends on apiResult.IsSuccessful, not on an
        // error field in the body.
        return apiResult.Exception != null
            ? await HandleApiExceptionAsync(OneCustomerOperation.AccountDeletion, apiResult.Exception)
            : apiResult.IsSuccessful ? AccountFlowResult.Successful : AccountFlowResult.Failure;
    }

    private async Task<AccountFlowResult> HandleApiExceptionAsync(OneCustomerOperation oneCustomerOperation, Exception exception)
    {
        if (exception is not ApiException apiException)
        {
            return AccountFlowResult.Failure;
        }

        OneCustomerDto oneCustomerDto = await OneCustomerErrorParser.FromApiExceptionAsync(apiException);

        // For example, a body {"code":"UserAlreadyInTenant","error":"..."} gives
        // UserAlreadyExists. InvalidEmail during deletion gives Failure, and an unparseable body
        // becomes BadRequest, which also gives Failure.
        return oneCustomerDto.ErrorCode switch
        {
            OneCustomerErrorCode.InvalidEmail => oneCustomerOperation switch
            {
                OneCustomerOperation.SendUserInvitation => AccountFlowResult.InvalidEmail,
                OneCustomerOperation.SendUserResetPassword => AccountFlowResult.InvalidEmail,
                _ => AccountFlowResult.Failure,
            },
            OneCustomerErrorCode.UserAlreadyInTenant => AccountFlowResult.UserAlreadyExists,
            OneCustomerErrorCode.UserNotExistsInTenant => AccountFlowResult.UserNotExistsInTenant,
            _ => AccountFlowResult.Failure,
        };
    }

    /// <summary>
    /// Returns null when no access token is available, which DeleteAccountAsync treats as failure.
    /// </summary>
    private async Task<AuthenticationHeaderValue> GetAuthorizationHeaderAsync()
    {
        AuthToken accessToken = await _tokenProvider.GetTokenAsync();

        return accessToken != null ? _tokenProvider.CreateAuthenticationHeaderValue(accessToken) : null;
    }
}
