/*
 * Keeps the latest message list in one field, which a refresh replaces only when the provider
 * returns content. The public list filters out expired messages each time it is read. Each refresh
 * builds a new request from the parameter facade.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi;
using Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.Dto;
using Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.ParamProviders;

namespace Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;

/// <summary>
/// Asks the message service for the messages meant for this app, phone and hearing aids. An empty answer (nothing
/// changed since the cached ETag - the provider gives no content then -, or the call failed) keeps the messages
/// already had; expired ones are dropped.
/// </summary>
public class MarketingCommunicationService(
    IMarketingCommunicationProvider provider,
    IParamProvidersFacade paramProviders,
    IDateTimeProvider dateTimeProvider) : IMarketingCommunicationService
{
    /// <summary>
    /// Starts empty, so reads return an empty list until a refresh brings content.
    /// </summary>
    private IReadOnlyList<MarketingCommunicationMessage> _messages = [];

    /// <summary>
    /// Evaluated on every read against the current UTC time, returning a new list each time. A
    /// message whose expiration equals the current time counts as expired.
    /// </summary>
    public IReadOnlyList<MarketingCommunicationMessage> MarketingCommunicationMessages =>
        _messages.Where(message => message.Expiration > dateTimeProvider.GetCurrentUtc()).ToList();

    public async Task RefreshNotifications()
    {
        // The request is built before the provider is called. There is no catch here, so an
        // exception from either step reaches the caller and leaves _messages unchanged.
        var answer = (await provider.GetNotifications(await BuildRequest())).ToList();
        // An empty answer leaves the previous messages in place.
        if (answer.Count > 0)
        {
            // The whole list is replaced rather than merged. Messages are sorted newest broadcast
            // first, and OrderByDescending is stable, so equal dates keep the provider's order.
            _messages = answer
                .OrderByDescending(dto => dto.BroadcastDate)
                .Select(dto => new MarketingCommunicationMessage(
                    dto.Id, dto.Title, dto.Subtitle, dto.Content, dto.Link, dto.LinkLabel, dto.BroadcastDate, dto.Expiration))
                .ToList();
        }
    }

    private async Task<MarketingCommunicationRequestDto> BuildRequest()
    {
        // Program parameters are fetched a single time, and three request fields come from that
        // one result.
        var programs = await paramProviders.GetProgramParamsAsync();
        // Arguments are positional and many are strings, so they must follow the DTO constructor's
        // order exactly; swapping two would send values under the wrong names.
        return new MarketingCommunicationRequestDto(
            paramProviders.GetAppBrand(),
            paramProviders.GetAppVersion(),
            await paramProviders.GetHasAppleWatchAsync(),
            await paramProviders.GetUserCountryAsync(),
            paramProviders.GetUserLanguage(),
            paramProviders.GetRunningPlatform(),
            paramProviders.GetOsVersion(),
            paramProviders.GetDeviceModel(),
            paramProviders.GetDeviceManufacturer(),
            paramProviders.GetIsHfEnabled(),
            paramProviders.GetIsIftttEnabled(),
            paramProviders.GetHearingInstrumentModel(),
            programs.HasTva,
            paramProviders.GetHearingInstrumentFirmware(),
            paramProviders.GetHearingInstrumentSoftware(),
            paramProviders.GetHearingInstrumentMarketingStyle(),
            programs.NumberOfGenericPrograms,
            programs.NumberOfTsgPrograms,
            paramProviders.GetIsMyClinicEnabled(),
            paramProviders.GetApplicationId());
    }
}
