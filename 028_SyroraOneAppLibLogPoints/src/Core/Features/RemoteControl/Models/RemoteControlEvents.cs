using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

/// <summary>
/// Event sent when the active program of a hearing instrument changed.
/// </summary>
internal sealed class ProgramChangedEvent : AnonymousHiEvent
{
    public ProgramChangedEvent(IAnonymousConsentDefinition consentDefinition, Side? side, ProgramChangedEventDescription description)
        : base(side, global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.ProgramChanged, consentDefinition)
    {
        ProgramId = description.ProgramId;
        ProgramLabel = description.ProgramLabel;
    }

    public int? ProgramId { get; }

    public string ProgramLabel { get; }
}

/// <summary>
/// Event sent with the program list of a hearing instrument as it stands.
/// </summary>
internal sealed class ProgramsStateChangedEvent : AnonymousHiEvent
{
    public ProgramsStateChangedEvent(IAnonymousConsentDefinition consentDefinition, Side? side, IReadOnlyCollection<ProgramLogData> programs)
        : base(side, global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.ProgramsStateChanged, consentDefinition)
    {
        Programs = programs;
    }

    public IReadOnlyCollection<ProgramLogData> Programs { get; }
}

/// <summary>
/// Event sent with the time stamps of disconnections that repeated within a short time.
/// </summary>
internal sealed class RepetitiveDisconnectionEvent : AnonymousDataEvent
{
    public RepetitiveDisconnectionEvent(IAnonymousConsentDefinition consentDefinition, IReadOnlyCollection<DateTimeOffset> timeStampsDisconnections)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.RepetitiveDisconnection, consentDefinition)
    {
        TimeStampsDisconnections = timeStampsDisconnections;
        NumberOfDisconnections = timeStampsDisconnections.Count;
    }

    public IReadOnlyCollection<DateTimeOffset> TimeStampsDisconnections { get; }

    public int NumberOfDisconnections { get; }
}

/// <summary>
/// Event sent when the streaming type changed.
/// </summary>
internal sealed class StreamingChangedEvent : AnonymousDataEvent
{
    public StreamingChangedEvent(IAnonymousConsentDefinition consentDefinition, TypeOfStreaming typeOfStreaming)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.StreamingChanged, consentDefinition)
    {
        TypeOfStreaming = typeOfStreaming.ToString();
    }

    public string TypeOfStreaming { get; }
}

/// <summary>
/// Event sent on leaving the streaming equaliser: the shared equaliser payload and the program's category.
/// </summary>
internal sealed class StreamingEqualiserValuesChangedEvent : EqualiserValuesChangedEvent
{
    public StreamingEqualiserValuesChangedEvent(
        bool restoreUsed,
        BandsLevels entryBandsLevel,
        BandsLevels exitBandsLevel,
        int? programId,
        ProgramCategory programCategory,
        IAnonymousConsentDefinition consentDefinition)
        : base(restoreUsed, entryBandsLevel, exitBandsLevel, programId, global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.StreamingEqualizerUsage, consentDefinition)
    {
        ProgramCategory = programCategory.ToString();
    }

    public string ProgramCategory { get; }
}

/// <summary>
/// Event sent when the volume of a hearing instrument changed.
/// </summary>
internal sealed class VolumeChangedEvent : AnonymousHiEvent
{
    public VolumeChangedEvent(IAnonymousConsentDefinition consentDefinition, Side? side, int programId, VolumeType? volumeType, int? volumeLevel,
        bool isSplit, bool isBinaural, bool isStreamingActive)
        : base(side, global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.VolumeChanged, consentDefinition)
    {
        ProgramId = programId;
        VolumeType = volumeType?.ToString();
        VolumeLevel = volumeLevel;
        IsMerged = !isBinaural ? MutedStateChangedConstants.OneHi : isSplit ? MutedStateChangedConstants.False : MutedStateChangedConstants.True;
        IsStreamingActive = isStreamingActive;
    }

    public int ProgramId { get; }

    public string VolumeType { get; }

    public int? VolumeLevel { get; }

    public string IsMerged { get; }

    public bool IsStreamingActive { get; }
}
