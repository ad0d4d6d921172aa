/*
 * Holds one program slot's equalizer values with its template, rationale and availability flag,
 * all set once in the constructor and read-only afterwards.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

public class SoundEqualizerData
{
    public ProgramSlot Program { get; }
    public Rationale Rationale { get; }
    public ProgramTemplate ProgramTemplate { get; }
    public int[] Values { get; }
    public bool IsEqualizerAvailable { get; }

    public SoundEqualizerData(
        ProgramSlot program,
        ProgramTemplate programTemplate,
        Rationale rationale,
        int[] values,
        bool isEqualizerAvailable )
    {
        Rationale             = rationale;
        Program               = program;
        ProgramTemplate       = programTemplate;
        Values                = values;
        IsEqualizerAvailable  = isEqualizerAvailable;
    }

    /// <summary>
    /// Values goes into a new array, so changing the copy's array leaves this one alone. Program
    /// keeps the same reference, while template and rationale go through their own Copy. A null
    /// Values or ProgramTemplate makes this throw.
    /// </summary>
    public SoundEqualizerData Copy()
    {
        return new SoundEqualizerData(
            Program,
            ProgramTemplate.Copy(),
            Rationale.Copy(),
            Values.Select( (x) => x ).ToArray(),
            IsEqualizerAvailable );
    }
}
