/*
 * Checks whether an instrument was detected on a side other than the one it is being connected as.
 * It also checks whether its smart speaker module reports a side error. Both conflicts can be
 * returned together, and detection may still proceed.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

internal class WrongSideConflict : IDetectionConflict
{
    private readonly PhoenixCompleteInstrument phoenixInstrument;
    private readonly StrictSide side;

    public WrongSideConflict(PhoenixCompleteInstrument phoenixInstrument, StrictSide side)
    {
        this.phoenixInstrument = phoenixInstrument;
        this.side = side;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictsFound)
    {
        var conflicts = new List<ConnectConflictType>();

        // Both checks run independently, so one result can hold both conflict types.
        if (!IsCorrectSide())
        {
            conflicts.Add(ConnectConflictType.WrongSide);
        }

        if (HasInternalSsmSideConflict())
        {
            conflicts.Add(ConnectConflictType.InternalSsmSideConflict);
        }

        conflictsFound = conflicts;
        return conflicts.Any();
    }

    private bool IsCorrectSide()
    {
        // Without a configuration there is nothing to judge, so the side is accepted.
        if (phoenixInstrument?.HipcConfiguration == null)
        {
            return true;
        }

        var detectedSide = ConvertToSide(phoenixInstrument.FittedOnSide);

        // An instrument with no detected fitted side is accepted.
        if (detectedSide == null)
        {
            return true;
        }

        return detectedSide == side;

        static StrictSide? ConvertToSide(int sideNumber)
        {
            // Zero means not detected and 2 means Right. Every other value, such as 1 or 3, is
            // read as Left.
            if (sideNumber == 0)
            {
                // not detected
                return null;
            }
            var strictSide = StrictSide.Left;
            if (sideNumber == 2)
            {
                strictSide = StrictSide.Right;
            }
            return strictSide;
        }
    }

    private bool HasInternalSsmSideConflict()
    {
        // Checks the instrument's module state; a missing module means no conflict.
        return phoenixInstrument.SmartSpeakerModuleData != null 
            && phoenixInstrument.SmartSpeakerModuleData.State.HasSideError();
    }

    public bool ShouldProceed => true;
}
