/*
 * Immutable, sealed grouping of four ProgramUsageProgram entries, one per numbered program slot.
 * Nothing reads them past construction.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;


public sealed class ProgramUsage
{
    /// <summary>
    /// Arguments map in order to Program1 through Program4. None is null-checked, so any slot may
    /// be null.
    /// </summary>
    public ProgramUsage(ProgramUsageProgram program1, ProgramUsageProgram program2, ProgramUsageProgram program3, ProgramUsageProgram program4)
    {
        Program1 = program1;
        Program2 = program2;
        Program3 = program3;
        Program4 = program4;
    }

    public ProgramUsageProgram Program1 { get; }

    public ProgramUsageProgram Program2 { get; }

    public ProgramUsageProgram Program3 { get; }

    public ProgramUsageProgram Program4 { get; }
}
