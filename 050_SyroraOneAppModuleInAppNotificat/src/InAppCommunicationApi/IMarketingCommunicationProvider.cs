/*
 * Two contracts for the message provider: fetching messages for a request, and observing
 * MarketingCommunicationRequest records, each describing one call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.Dto;

namespace Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi;

public interface IMarketingCommunicationProvider
{
    Task<IEnumerable<MarketingCommunicationResponseDto>> GetNotifications(MarketingCommunicationRequestDto requestData);
}

public interface IMarketingCommunicationRequestObservable : IObservable<MarketingCommunicationRequest>
{
}
