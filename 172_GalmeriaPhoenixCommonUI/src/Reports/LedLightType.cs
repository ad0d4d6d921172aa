namespace Galmeria.Phoenix.CommonUI.Reports;

/// <summary>
/// Type of the coloured ReportView LED lights.
/// </summary>
public enum LedLightType
{
    /// <summary>
    /// Short, Long and VeryLong are durations of one LED flash; a sequence is made of steps, each
    /// of one of these values.
    /// </summary>
    GreenShort,
    GreenLong,
    GreenVeryLong,

    RedShort,
    RedLong,

    OrangeShort,
    OrangeLong,

    /// <summary>
    /// Step with the LED off.
    /// </summary>
    Pause,

    /// <summary>
    /// End of a sequence - causes the sequence to be repeated
    /// in a loop.
    /// </summary>
    Repeat,

    /// <summary>
    /// End of a sequence - causes to end the sequence after
    /// one cycle.
    /// </summary>
    OneCycle,

    /// <summary>
    /// End of a sequence - causes to end the sequence after
    /// three cycle.
    /// </summary>
    ThreeCycles,

    /// <summary>
    /// The type id out of range, appropriate LED translation is unknown.
    /// </summary>
    Unknown,
    // The warning light 174's LedLightSupport gives per family and blink length (own values)
    None, RedBlinking, RedLeftPressed, GreenBlinking, GreenSolid,
    // The lights 179 UserInstructionReportViewModel shows (program warning lights and the energy-saving light that ends them,
    // the start-up light); the names are the graphic keys of the report's LED rows (own values)
    Warning, EnergySaving, Startup
}
