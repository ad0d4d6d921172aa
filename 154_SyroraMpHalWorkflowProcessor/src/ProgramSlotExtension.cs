/*
 * Maps the workflow's program slot enum to the chip service's slot enum, member by member for P0
 * to P7 and None.
 */
using CHIP = Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.WorkflowProcessor;

internal static class ProgramSlotExtension
{
    /// <summary>
    /// Matching is by member name, not numeric value, so the two enums' underlying numbers need not
    /// agree. Any other value, such as an undefined integer cast to ProgramSlot, throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    internal static ChipService.ProgramSlot ToChipProgramSlot(this ProgramSlot slot)
    {
        return slot switch
        {
            ProgramSlot.P0 => ChipService.ProgramSlot.P0,
            ProgramSlot.P1 => ChipService.ProgramSlot.P1,
            ProgramSlot.P2 => ChipService.ProgramSlot.P2,
            ProgramSlot.P3 => ChipService.ProgramSlot.P3,
            ProgramSlot.P4 => ChipService.ProgramSlot.P4,
            ProgramSlot.P5 => ChipService.ProgramSlot.P5,
            ProgramSlot.P6 => ChipService.ProgramSlot.P6,
            ProgramSlot.P7 => ChipService.ProgramSlot.P7,
            ProgramSlot.None => ChipService.ProgramSlot.None,
            _ => throw new ArgumentOutOfRangeException(nameof(slot), slot, null)
        };
    }
}
