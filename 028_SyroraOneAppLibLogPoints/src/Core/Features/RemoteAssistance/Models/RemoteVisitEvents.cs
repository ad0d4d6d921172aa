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

/// <summary>
/// Model for the Remote Visit Ended event: who ended the visit.
/// </summary>
internal sealed class RemoteVisitEndedEvent : AnonymousDataEvent
{
    public RemoteVisitEndedEvent(IAnonymousConsentDefinition consentDefinition, Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance.Models.EndedBy endedBy)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.RemoteVisitEnded, consentDefinition)
    {
        EndedBy = endedBy.ToString();
    }

    public string EndedBy { get; }
}

/// <summary>
/// Model for a Remote Visit status event of one hearing instrument (its connection or its upload).
/// </summary>
internal sealed class RemoteVisitHiStatusEvent : AnonymousHiEvent
{
    public RemoteVisitHiStatusEvent(EventName name, IAnonymousConsentDefinition consentDefinition, Galmeria.DataDriven.Analytics.Base.Side? side, string status)
        : base(side, name, consentDefinition)
    {
        Status = status;
    }

    public string Status { get; }
}

/// <summary>
/// Model for the Remote Visit audio/video switch event: which button, switched on or off.
/// </summary>
internal sealed class RemoteVisitAudioVideoSwitchEvent : AnonymousDataEvent
{
    public RemoteVisitAudioVideoSwitchEvent(IAnonymousConsentDefinition consentDefinition,
        Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance.Models.AudioVideoButton button, bool isTurnedOn)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.RemoteVisitAudioVideoSwitch, consentDefinition)
    {
        Button = button.ToString();
        IsTurnedOn = isTurnedOn;
    }

    public string Button { get; }

    public bool IsTurnedOn { get; }
}
