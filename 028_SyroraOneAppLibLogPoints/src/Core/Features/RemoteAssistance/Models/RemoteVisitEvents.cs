namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteAssistance.Models;

using Galmeria.DataDriven.Analytics;

using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Consent;

/// <summary>
/// Model for a Remote Visit in-Situ Entered event.
/// </summary>
internal sealed class RemoteVisitInSituEnteredEvent : AnonymousDataEvent
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RemoteVisitInSituEnteredEvent"/> class.
    /// </summary>
    /// <param name="consentDefinition">Anonymous consent definition for whether the app is allowed to generate log events for this device.</param>
    public RemoteVisitInSituEnteredEvent(
        IAnonymousConsentDefinition consentDefinition)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.RemoteVisitInSituEntered, consentDefinition)
    {
    }
}

/// <summary>
/// Model for the Remote Visit Started event.
/// </summary>
internal sealed class RemoteVisitStartedEvent : AnonymousDataEvent
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RemoteVisitStartedEvent"/> class.
    /// </summary>
    /// <param name="consentDefinition">Anonymous consent definition for whether the app is allowed to generate log events for this device.</param>
    public RemoteVisitStartedEvent(
        IAnonymousConsentDefinition consentDefinition)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.RemoteVisitStarted, consentDefinition)
    {
    }
}
