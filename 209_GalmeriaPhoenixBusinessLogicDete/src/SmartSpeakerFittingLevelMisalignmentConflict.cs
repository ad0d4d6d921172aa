/*
 * Reports smart speaker module fitting-level problems for one side's detected instrument. The
 * module state is checked for a fitting-level error. The module's fitting level is also compared
 * with the level in the session's instrument key for that side. Both problems can be reported
 * together. Without module data, no conflicts are returned.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

internal class SmartSpeakerFittingLevelMisalignmentConflict : IDetectionConflict
{
    private readonly PhoenixCompleteInstrument phoenixInstrument;
    private readonly StrictSide side;
    private readonly SessionData sessionData;

    public SmartSpeakerFittingLevelMisalignmentConflict(
        SessionData sessionData,
        PhoenixCompleteInstrument phoenixInstrument, 
        StrictSide side)
    {
        this.sessionData = sessionData;
        this.phoenixInstrument = phoenixInstrument;
        this.side = side;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
    {
        var conflicts = new List<ConnectConflictType>();

        // The instrument itself is dereferenced here, so it must not be null.
        if (phoenixInstrument.SmartSpeakerModuleData is { } ssmData)
        {
            if (ssmData.State.HasFittingLevelError())
            {
                conflicts.Add(ConnectConflictType.SmartSpeakerFittingLevelStateMisalignment);
            }

            // The value check is skipped when there is no session, no selection for the side, or
            // no fitting level. For example, session level 3 against module level 2 is a
            // misalignment.
            if (sessionData?.InstrumentSelection.Value(side)?.InstrumentKey.FittingLevelValue() is { } instrumentLevel &&
                instrumentLevel != ssmData.FittingLevel)
            {
                conflicts.Add(ConnectConflictType.SmartSpeakerFittingLevelValueMisalignment);
            }
        }

        conflictsFound = conflicts;
        return conflicts.Any();
    }

    /// <summary>
    /// Detection may proceed despite these conflicts.
    /// </summary>
    public bool ShouldProceed => true;
}
