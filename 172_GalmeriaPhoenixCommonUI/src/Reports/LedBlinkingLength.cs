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
    // h12x: the shorter blink 174's LedLightSupport shows as blinking (own value)
    Shorter
}
