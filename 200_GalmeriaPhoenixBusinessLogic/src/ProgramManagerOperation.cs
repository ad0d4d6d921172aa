namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The operations the program manager reports on programs.
/// </summary>
public enum ProgramManagerOperation
{
    Add,
    Apply,
    CancelAll,
    CloudDataCopy,
    Edit,
    Swap,
}
