/*
 * Lists the six program ids that require labels: P1 to P4, TV and RemoteMic1.
 */
namespace Galmeria.Phoenix.BusinessLogic;

public static class ProgramsWithRequiredLabels
{
    public static ProgramId[] Programs { get; } =
    {
        ProgramId.P1,
        ProgramId.P2,
        ProgramId.P3,
        ProgramId.P4,
        ProgramId.TV,
        ProgramId.RemoteMic1
    };
}
