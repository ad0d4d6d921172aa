using System;
using Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.Dto;

namespace Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi;

/// <summary>
/// One call to the message service: its outcome, when it was made, the pairing session then current and what was asked.
/// </summary>
public sealed record MarketingCommunicationRequest(
    bool IsSuccessful,
    DateTime RequestTimeUtc,
    string? PairingSessionId,
    MarketingCommunicationRequestDto RequestData);
