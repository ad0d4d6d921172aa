/*
 * Reports OtherSideMissing, while letting detection proceed, when the session's instrument
 * selection includes the side opposite the one being checked but no instrument was detected on
 * that side.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

internal class OtherSideMissingConflict : IDetectionConflict
{
    private readonly SessionData sessionData;
    private readonly Sideable<PhoenixCompleteInstrument> detectedInstruments;
    private readonly StrictSide side;

    public OtherSideMissingConflict(SessionData sessionData, Sideable<PhoenixCompleteInstrument> detectedInstruments, StrictSide side)
    {
        this.sessionData = sessionData;
        this.detectedInstruments = detectedInstruments;
        this.side = side;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
    {
        // Starts empty so that false results carry no conflict types.
        conflictsFound = [];
        // The local side shadows the field with its flip; e.g. checking Left looks for a Right
        // that is selected but not detected.
        var side = this.side.Flip();

        if (this.sessionData.InstrumentSelection.HasSide(side))
        {
            if (!this.detectedInstruments.StrictSides().Contains(side))
            {
                conflictsFound = [ConnectConflictType.OtherSideMissing];
                return true;
            }
        }

        return false;
    }

    public bool ShouldProceed => true;
}
