/*
 * Static helpers that read program information from session data. They give the active program,
 * falling back to P1 when no fitting control state exists; the first selected instrument's
 * standard programs as slots; and a query with the user-program locator name replaced by the
 * active program's.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic;

public static class ProgramHelper
{
    public static ProgramId GetActiveProgramId(SessionData session)
    {
        return session.FittingControlState != null ? session.FittingControlState.ActiveProgram : ProgramId.P1;
    }

    public static List<ProgramSetup>? GetUserPrograms(this ProgramSetup[] programSetups)
    {
        // Keeps P1 to P4 only; ToList never yields null, so the result is at most empty.
        return programSetups.Where(item => item.ProgramId.IsStandardProgram()).ToList();
    }

    public static ProgramSlot[]? GetAllUserPrograms(SessionData sessionData)
    {
        // An empty instrument selection makes FirstOrDefault yield null, and the whole chain then
        // returns null.
        return sessionData.InstrumentSelection.AsEnumerable().FirstOrDefault()?.Programs.ProgramSetups.GetUserPrograms()?
            .Select(programSetup => programSetup.ProgramId.ToStandardProgramSlot()).ToArray();
    }

    public static string ReplaceActiveProgram(string query, ProgramId activeProgram) {
        // Every occurrence is replaced; a non-standard active program such as TV maps to
        // ProgramSlot.None, whose locator name is inserted instead.
        return query.Replace(ProgramSlot.Userprogram.ToLocatorName(), activeProgram.ToStandardProgramSlot().ToLocatorName());
    }
}
