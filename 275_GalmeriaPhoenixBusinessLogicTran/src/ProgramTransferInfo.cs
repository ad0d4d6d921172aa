using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine;

/// <summary>
/// Data about the prescriptions
/// <para>Copied from PC.</para>
/// </summary>
public class ProgramTransferInfo
{
    /// <summary>
    /// Pairs a source program with the program it maps to on the target.
    /// </summary>
    public ProgramId SourceProgram { get; }

    public ProgramId TargetProgram { get; }

    /// <summary>
    /// An instance of ProgramTransferInfo.
    /// </summary>
    /// <param name="sourceProgram"></param>
    /// <param name="targetProgram"></param>
    public ProgramTransferInfo(ProgramId sourceProgram, ProgramId targetProgram)
    {
        SourceProgram = sourceProgram;
        TargetProgram = targetProgram;
    }
}
