namespace Galmeria.Phoenix.CommonUI.Reports;

/// <summary>
/// Diffirent lenghts of led light blinking.
/// </summary>
public enum LedBlinkingLength
{
    /// <summary>
    /// Very short light break
    /// </summary>
    Short,

    /// <summary>
    /// Long light break
    /// </summary>
    Long
}
