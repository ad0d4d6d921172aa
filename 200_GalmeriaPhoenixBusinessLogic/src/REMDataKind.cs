namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The kinds of real-ear measurement data.
/// </summary>
public enum REMDataKind
{
    MeasureConfig,
    MeasurePhase,
    MeasuredClient,
    RECD,
    REUG,
}
