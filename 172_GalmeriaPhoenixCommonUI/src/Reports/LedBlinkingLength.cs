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
    Long,
    // The shorter blink 174's LedLightSupport shows as blinking (own value)
    Shorter,
    // The blink lengths 179 UserInstructionReportViewModel asks 174 LedLightSupport for the warning colour by (battery low /
    // volume limit: Continuous; error mode / shut-down: Cyclic); own values (LedLightSupport shows both as a steady light, as Short/Long)
    Continuous, Cyclic
}
