/*
 * Converts program slots back to program identifiers, reversing the table in ProgramIdExtensions.
 * The first overload maps the eight concrete slots and throws for any other, including Userprogram
 * and None; the second also accepts Userprogram and resolves it to a caller-supplied active
 * program.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic;

public static class ProgramSlotExtensions
{
    public static ProgramId ToProgramId(this ProgramSlot programSlot)
    {
        // RemoteMic maps to RemoteMic1, so ToProgramSlot followed by ToProgramId returns the
        // original id for all eight table entries.
        return programSlot switch
        {
            ProgramSlot.P1 => ProgramId.P1,
            ProgramSlot.P2 => ProgramId.P2,
            ProgramSlot.P3 => ProgramId.P3,
            ProgramSlot.P4 => ProgramId.P4,
            ProgramSlot.TV => ProgramId.TV,
            ProgramSlot.RemoteMic => ProgramId.RemoteMic1,
            ProgramSlot.DAIAndMic => ProgramId.DAIAndMic,
            ProgramSlot.DAI => ProgramId.DAI,
            _ => throw new ArgumentOutOfRangeException(nameof(programSlot), programSlot, null)
        };
    }

    /// <summary>
    /// Resolves Userprogram to the given active program; the other slots map as in the overload
    /// without an active program.
    /// </summary>
    public static ProgramId ToProgramId(this ProgramSlot programSlot, ProgramId activeProgram)
    {
        // For example, Userprogram with activeProgram P3 gives P3, while None still throws
        // ArgumentOutOfRangeException.
        return programSlot switch
        {
            ProgramSlot.P1 => ProgramId.P1,
            ProgramSlot.P2 => ProgramId.P2,
            ProgramSlot.P3 => ProgramId.P3,
            ProgramSlot.P4 => ProgramId.P4,
            ProgramSlot.TV => ProgramId.TV,
            ProgramSlot.RemoteMic => ProgramId.RemoteMic1,
            ProgramSlot.DAIAndMic => ProgramId.DAIAndMic,
            ProgramSlot.DAI => ProgramId.DAI,
            ProgramSlot.Userprogram => activeProgram,
            _ => throw new ArgumentOutOfRangeException(nameof(programSlot), programSlot, null)
        };
    }
}
