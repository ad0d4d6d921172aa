/*
 * Fetches marketing notifications from the in-app communication service. First it downloads a
 * capability configuration that supplies the API key and base URL, and it returns nothing when
 * either is missing. Otherwise it sends the request with the stored ETag through the API call
 * executor, publishes a record of the attempt to observers, stores the new ETag on success and
 * returns the content. The class doubles as an observable of those request records through an
 * internal subject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.Tools.Rest;
using Syrora.OneApp.Module.InAppNotifications.Core.Ccs;
using Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.Dto;
using Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.Networking;
using Syrora.OneApp.Module.InAppNotifications.Core.Storage;
using Syrora.OneApp.Module.InAppNotifications.Core.Storage.Model;
using Refit;

namespace Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi;

public class MarketingCommunicationProvider(
    IInAppNotificationsCapabilityProvider capabilityProvider,
    IApiCallExecutor apiCallExecutor,
    IRestServiceFactory restServiceFactory,
    IDateTimeProvider dateTimeProvider,
    IInAppCommunicationApiCache inAppCommunicationApiCache,
    ISessionStateTracker sessionStateTracker)
    : IMarketingCommunicationProvider, IMarketingCommunicationRequestObservable
{
    private readonly IInAppNotificationsCapabilityProvider _capabilityProvider = capabilityProvider;
    private readonly IApiCallExecutor _apiCallExecutor = apiCallExecutor;
    private readonly IRestServiceFactory _restServiceFactory = restServiceFactory;
    private readonly IDateTimeProvider _dateTimeProvider = dateTimeProvider;
    private readonly IInAppCommunicationApiCache _inAppCommunicationApiCache = inAppCommunicationApiCache;
    private readonly ISessionStateTracker _sessionStateTracker = sessionStateTracker;
    /// <summary>
    /// Each GetNotifications call that reaches the API pushes exactly one record here, whether it
    /// succeeded or failed. Calls that stop at a missing configuration publish nothing.
    /// </summary>
    private readonly ISubject<MarketingCommunicationRequest> _messageSubject = new Subject<MarketingCommunicationRequest>();

    public async Task<IEnumerable<MarketingCommunicationResponseDto>> GetNotifications(
        MarketingCommunicationRequestDto requestData)
    {
        InAppNotificationsCapabilityDto? configuration = await DownloadConfiguration();

        // A failed configuration download returns null, and configuration?.ApiKey then gives null,
        // so that case also ends here with an empty result.
        if (string.IsNullOrEmpty(configuration?.ApiKey) ||
            string.IsNullOrEmpty(configuration.NotificationApiUrl))
        {
            return Enumerable.Empty<MarketingCommunicationResponseDto>();
        }

        // Sends the ETag saved after the last successful call along with the request. It may be
        // null before any success.
        string? eTag = await _inAppCommunicationApiCache.RetrieveETag();

        ApiResult<IApiResponse<IEnumerable<MarketingCommunicationResponseDto>>> apiResult = await SendApiRequest(configuration, requestData, eTag);

        // Success needs both a response object and IsSuccessful, so a failure that produced no
        // value counts as unsuccessful.
        var isSuccessful = apiResult.Value is not null && apiResult.IsSuccessful;

        // The record is published before the ETag is saved, so subscribers see the outcome even if
        // saving then throws.
        RegisterRequest(isSuccessful, requestData);

        await SaveETag(isSuccessful, apiResult);

        // A successful response with null Content yields an empty sequence, as does every failure.
        return isSuccessful ? apiResult.Value?.Content ?? [] : [];
    }

    private async Task SaveETag(bool isSuccessful, ApiResult<IApiResponse<IEnumerable<MarketingCommunicationResponseDto>>> apiResult)
    {
        if (isSuccessful)
        {
            // Value is non-null here because isSuccessful already checked it. A response without
            // an ETag header stores null.
            await _inAppCommunicationApiCache.SaveETag(apiResult.Value!.Headers.ETag?.Tag);
        }
    }

    public IDisposable Subscribe(IObserver<MarketingCommunicationRequest> observer)
    {
        return _messageSubject.Subscribe(observer);
    }

    /// <summary>
    /// Any exception while downloading is swallowed and becomes null, which GetNotifications treats
    /// like a missing key.
    /// </summary>
    private async Task<InAppNotificationsCapabilityDto?> DownloadConfiguration()
    {
        try
        {
            return await _capabilityProvider.DownloadInAppNotificationsCapabilityAsync();
        }
        catch
        {
            return null;
        }
    }

    private Task<ApiResult<IApiResponse<IEnumerable<MarketingCommunicationResponseDto>>>> SendApiRequest(
        InAppNotificationsCapabilityDto configuration,
        MarketingCommunicationRequestDto requestData,
        string? eTag)
    {
        // The REST client is created on each call from the downloaded URL, so a changed URL takes
        // effect on the next request.
        IInAppCommunicationApi inAppCommunicationApi =
            _restServiceFactory.CreateServiceFor<IInAppCommunicationApi>(configuration.NotificationApiUrl!);

        return _apiCallExecutor.ExecuteWithDefaultPolicyAsync(
            () =>
                inAppCommunicationApi.GetNotifications(configuration.ApiKey!, eTag, requestData),
            operationName: nameof(SendApiRequest));
    }

    private void RegisterRequest(
        bool isSuccessful,
        MarketingCommunicationRequestDto requestData)
    {
        // The pairing session id is read from the current session state when the record is
        // published, not when the request started.
        string? pairingSessionId = _sessionStateTracker.CurrentState.PairingSessionId;

        _messageSubject.OnNext(new MarketingCommunicationRequest(
            isSuccessful,
            _dateTimeProvider.GetCurrentUtc(),
            pairingSessionId,
            RequestData: requestData));
    }
}
