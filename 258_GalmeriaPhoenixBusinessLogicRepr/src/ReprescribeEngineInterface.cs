/*
 * Declares a data-contract result holding a re-prescribed session and related outcomes, plus an
 * engine interface for re-prescribing, gain transfer from P1 and FOIG limit enforcement.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;

/// <summary>
/// Only members marked DataMember are serialized here, so new properties need that attribute to be
/// carried.
/// </summary>
[DataContract]
public class ReprescriptionResult
{
    [DataMember]
    public SessionData? ReprescribedSession { get; set; }

    [DataMember]
    public ReprescriptionCompletedResult? CompletedResult { get; set; }

    [DataMember]
    public Sideable<bool>? TinnitusShapingLevelChangedOnValidation { get; set; }
}

public interface IReprescribeEngine
{
    /// <summary>
    /// Every member of the returned result is nullable, so callers must handle each being absent.
    /// </summary>
    ReprescriptionResult Represcribe(
        SessionData sessionData,
        ReprescriptionCause represcriptionCause,
        StrictSide[] sidesRequested,
        ProgramSlot[] programs,
        ReprescriptionOptions options);

    StrictSide[] TransferAdjustedGainFromP1(SessionData sessionData, Sideable<ProgramSlot[]?> programSlots);

    string[] EnforceFoigLimit(SessionData sessionData, Sideable<ProgramSlot[]?> programs);
}
