/*
 * Inputs for GetRemTarget. Most of the fitting choices, such as side and compression speed, are
 * free strings, and the rest are ints or flags.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

public class RemTargetParameters
{
    public string ClientType { get; set; }
    public string Rationale { get; set; }
    public int InputLevel { get; set; }
    public string Language { get; set; }
    public string Experience { get; set; }
    public bool UseBC { get; set; }
    public string Side { get; set; }
    public bool BinauralFitting { get; set; }
    public string CircuitType { get; set; }
    public int CompressionThreshold { get; set; }
    public string CompressionSpeed { get; set; }
    public string Limiting { get; set; }
    public string ProgramType { get; set; }
    public string VerificationSignal { get; set; }
    public string ReferencePosition { get; set; }
    public int ReferenceOrientation { get; set; }
}
