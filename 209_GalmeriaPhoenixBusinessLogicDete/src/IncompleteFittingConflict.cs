/*
 * Reports an instrument whose fitting state is "Incomplete" as a conflict that stops detection.
 * For a custom configuration whose physical side differs from the side being checked, it also
 * reports the wrong side. Both types go into one list, with the wrong side first.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

internal class IncompleteFittingConflict : IDetectionConflict
{
    private PhoenixCompleteInstrument phoenixInstrument;
    private StrictSide side;

    public IncompleteFittingConflict(PhoenixCompleteInstrument phoenixInstrument, StrictSide side)
    {
        this.phoenixInstrument = phoenixInstrument;
        this.side = side;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
    {
        List<ConnectConflictType> conflicts = [];
        if (IsIncompleteFitting())
        {
            // The side check runs only inside the incomplete case, so a custom instrument on the
            // wrong side with a complete fitting yields no conflict here.
            if (phoenixInstrument.HipcConfiguration.IsCustom())
            {
                if (phoenixInstrument.HipcConfiguration.TryGetPhysicalSide() != side)
                {
                    conflicts.Add(ConnectConflictType.CustomInstrumentOnWrongSide);
                }
            }

            conflicts.Add(ConnectConflictType.IncompleteFitting);
            conflictsFound = conflicts;
            return true;
        }

        // A false result carries an empty list rather than the conflict type.
        conflictsFound = [];
        return false;
    }

    private bool IsIncompleteFitting()
    {
        bool isIncompleteFitting = false;

        if (phoenixInstrument == null)
        {
            return false;
        }

        // The comparison is ordinal and case-sensitive, so "incomplete" does not match.
        if (phoenixInstrument.FittingState == "Incomplete")
        {
            isIncompleteFitting = true;
        }

        return isIncompleteFitting;
    }

    public bool ShouldProceed => false;
}
