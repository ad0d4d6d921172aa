namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Pairing.Models;

using Galmeria.DataDriven.Analytics;

using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Consent;

/// <summary>
/// Model for the Pairing Session Started event.
/// </summary>
internal sealed class PairingSessionStartedEvent : AnonymousDataEvent
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PairingSessionStartedEvent"/> class.
    /// </summary>
    /// <param name="consentDefinition">Anonymous consent definition for whether the app is allowed to generate log events for this device.</param>
    public PairingSessionStartedEvent(
        IAnonymousConsentDefinition consentDefinition)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.PairingSessionStarted, consentDefinition)
    {
    }
}

/// <summary>
/// Model for the Pairing Session Resumed event.
/// </summary>
internal sealed class PairingSessionResumedEvent : AnonymousDataEvent
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PairingSessionResumedEvent"/> class.
    /// </summary>
    /// <param name="consentDefinition">Anonymous consent definition for whether the app is allowed to generate log events for this device.</param>
    public PairingSessionResumedEvent(
        IAnonymousConsentDefinition consentDefinition)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.PairingSessionResumed, consentDefinition)
    {
    }
}
