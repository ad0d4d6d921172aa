/*
 * Holds exactly four ProgramValue slots, and RawCounter exposes it for VolumeOffset and
 * ProgramUsage; a program beyond the fourth has no slot here.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed class ProgramValues
{
    public ProgramValue Program1 { get; }
    public ProgramValue Program2 { get; }
    public ProgramValue Program3 { get; }
    public ProgramValue Program4 { get; }

    public ProgramValues(ProgramValue program1, ProgramValue program2, ProgramValue program3, ProgramValue program4)
    {
        Program1 = program1;
        Program2 = program2;
        Program3 = program3;
        Program4 = program4;
    }
}
