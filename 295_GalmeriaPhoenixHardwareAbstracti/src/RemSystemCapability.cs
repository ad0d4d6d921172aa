/*
 * Pairs a capability with its value. GetRemSystemCapabilities returns an array of these, and
 * RemSystemCapabilityStatusChanged reports later changes to them.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

public class RemSystemCapability
{
    /// <summary>
    /// Both properties are get-only and set only here, so an instance never changes after
    /// construction.
    /// </summary>
    public RemSystemCapability(RemCapability capability, RemCapabilityValue value)
    {
        this.Capability = capability;
        this.Value = value;
    }

    public RemCapability Capability { get; }

    public RemCapabilityValue Value { get; }
}

public enum RemCapability
{
    MaxSPL,
    MPOMeasurement,
    TestBoxSimultaneousBinauralMeasurement,
    ExternalRemModuleLaunch,
    SetTargetCurve,
    ProbeGuide,
    /// <summary>
    /// Set explicitly to 6 to 12, following ProbeGuide (5).
    /// </summary>
    CalibrationSpeechMd = 6,
    CalibrationTube = 7,
    FullUI = 8,
    MaxSoundLevel = 9,
    Mpo = 10,
    SetCustomTargetCurve = 11,
    SetTargetCurveFromImHwa = 12,
    // Names 214's AutoFit half uses.
    RemEnabled = 200, RposeEnabled = 201, RecdEnabled = 202, RECDMeasurement = 203, CalibrationMeasurement = 204, MpoLimiterEnabled = 205,
}

/// <summary>
/// Unknown equals Undefined (0), and Unsupported and UnSupported both equal NotSupported (2).
/// </summary>
public enum RemCapabilityValue
{
    Undefined,
    Supported,
    NotSupported,
    Unknown = Undefined,
    /// <summary>
    /// Enabled is 201, just after Available (200) further down.
    /// </summary>
    Enabled = 201,
    Unsupported = NotSupported,
    /// <summary>
    /// NotAvailable is 3, and NOT_AVAILABLE is an alias of it.
    /// </summary>
    NotAvailable = 3,
    NOT_AVAILABLE = NotAvailable,
    Disabled = 4,
    // Names 214's AutoFit half uses.
    UnSupported = NotSupported, Available = 200,
}
