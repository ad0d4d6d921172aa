/*
 * Holds probe-guide distance limits and placement threshold from PrepareProbeGuide, plus the
 * probe-guide status values.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
public class ProbeGuideConfig
{
    public double ProperPlacementThreshold { get; set; }
    public double MinDistance { get; set; }
    public double MaxDistance { get; set; }
}

public enum ProbeGuideStatus
{
    Stopped,
    Started,
    Faulted,
    /// <summary>
    /// Explicit values continue after Faulted (2), so Active through Unknown take 3 to 8.
    /// </summary>
    Active = 3,
    Idle = 4,
    Inactive = 5,
    Prepared = 6,
    Running = 7,
    Unknown = 8,
    // Names 214's AutoFit half uses.
    InPosition = 200, ReadyForPrimeRef = 201,
}
