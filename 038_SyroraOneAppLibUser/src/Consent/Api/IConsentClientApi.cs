using Syrora.OneApp.Lib.User.Consent.Api.Dto;
using Refit;
using System.Net.Http.Headers;

namespace Syrora.OneApp.Lib.User.Consent.Api;

public interface IConsentClientApi
{
    /// <summary>
    /// Read, Grant, Withdraw and Reject all take the same request body and need a bearer
    /// Authorization header.
    /// </summary>
    [Post("/Read")]
    Task<ReadConsentResponseDto> ReadConsentAsync([Body] ConsentRequestDto capabilityRequestParams, [Header("Authorization")] AuthenticationHeaderValue authorization);

    [Post("/Grant")]
    Task GrantConsentAsync([Body] ConsentRequestDto capabilityRequestParams, [Header("Authorization")] AuthenticationHeaderValue authorization);

    [Post("/Withdraw")]
    Task WithdrawConsentAsync([Body] ConsentRequestDto capabilityRequestParams, [Header("Authorization")] AuthenticationHeaderValue authorization);

    [Post("/Reject")]
    Task RejectConsentAsync([Body] ConsentRequestDto capabilityRequestParams, [Header("Authorization")] AuthenticationHeaderValue authorization);

    /// <summary>
    /// Updates users capability data bucket on new tenant based on input country
    /// </summary>
    /// <param name="dto"></param>
    /// <param name="header"></param>
    /// <returns>
    /// 200 - OK
    /// 403 - The country cannot be updated
    /// 409 - A job is already ongoing
    /// 429 - Has done too many requests
    /// </returns>
    [Post("/SetUserCountry")]
    Task<ApiResponse<SetUserCountryResponseDto>> SetUserCountryAsync([Body] SetCountryRequestDto dto, [Header("Authorization")] AuthenticationHeaderValue header);

    /// <summary>
    /// The migration id returned when a country change starts is sent here as the statusKey route
    /// value.
    /// </summary>
    [Get("/GetMigrationStatus/{statusKey}")]
    Task<GetMigrationStatusResponseDto> GetMigrationStatusAsync([AliasAs("statusKey")] Guid migrationId, [Header("Authorization")] AuthenticationHeaderValue header);

    /// <summary>
    /// Check this before SetUserCountryAsync to avoid a 403 response from the backend.
    /// </summary>
    [Get("/CanSetUserCountry")]
    Task<CanSetUserCountryResponseDto> CanSetUserCountryAsync([Header("Authorization")] AuthenticationHeaderValue header);
}
