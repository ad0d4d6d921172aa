/*
 * Immutable, sealed grouping of four VolumeOffsetProgram entries, one per numbered program slot.
 * It mirrors ProgramUsage's layout.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;


public sealed class VolumeOffset
{
    /// <summary>
    /// Arguments map in order to Program1 through Program4. None is null-checked, so any slot may
    /// be null.
    /// </summary>
    public VolumeOffset(VolumeOffsetProgram program1, VolumeOffsetProgram program2, VolumeOffsetProgram program3, VolumeOffsetProgram program4)
    {
        Program1 = program1;
        Program2 = program2;
        Program3 = program3;
        Program4 = program4;
    }

    public VolumeOffsetProgram Program1 { get; }

    public VolumeOffsetProgram Program2 { get; }

    public VolumeOffsetProgram Program3 { get; }

    public VolumeOffsetProgram Program4 { get; }
}
