/*
 * Maps program identifiers to program slots through a lookup table and treats P1 to P4 as the
 * standard programs. ToProgramSlot indexes the table directly, while ToStandardProgramSlot first
 * checks the standard set and returns None outside it. ToProgramName finds a program's name by
 * reflection over the enum's fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Galmeria.Phoenix.BusinessLogic;

public static class ProgramIdExtensions
{
    private static readonly HashSet<ProgramId> standardPrograms = new()
    {
        ProgramId.P1,
        ProgramId.P2,
        ProgramId.P3,
        ProgramId.P4
    };

    /// <summary>
    /// Eight ids have slots; all map to a slot of the same name except RemoteMic1, which maps to
    /// RemoteMic.
    /// </summary>
    private static readonly Dictionary<ProgramId, ProgramSlot> programSlotById = new()
    {
        { ProgramId.P1, ProgramSlot.P1 },
        { ProgramId.P2, ProgramSlot.P2 },
        { ProgramId.P3, ProgramSlot.P3 },
        { ProgramId.P4, ProgramSlot.P4 },
        { ProgramId.TV, ProgramSlot.TV },
        { ProgramId.RemoteMic1, ProgramSlot.RemoteMic },
        { ProgramId.DAIAndMic, ProgramSlot.DAIAndMic },
        { ProgramId.DAI, ProgramSlot.DAI }
    };

    public static ProgramSlot ToProgramSlot(this ProgramId programId)
    {
        // An id outside the eight table entries throws KeyNotFoundException.
        return programSlotById[programId];
    }

    public static ProgramSlot ToStandardProgramSlot(this ProgramId programId)
    {
        // TV has a table entry but is not standard, so it gives None rather than TV.
        return !programId.IsStandardProgram() ? ProgramSlot.None : programSlotById[programId];
    }

    public static bool IsStandardProgram(this ProgramId programId)
    {
        return standardPrograms.Contains(programId);
    }

    /// <summary>
    /// The program's own name, the first declared for its value (P1, TV, ...); ToString may give any of the other
    /// names that share the value.
    /// </summary>
    public static string ToProgramName(this ProgramId programId)
    {
        // Compares every public static field's value with the id and takes the first match's name;
        // with no match, as for an unnamed value, ToString returns the number.
        return typeof(ProgramId).GetFields(BindingFlags.Public | BindingFlags.Static)
            .FirstOrDefault(field => (ProgramId)field.GetValue(null) == programId)?.Name ?? programId.ToString();
    }
}
