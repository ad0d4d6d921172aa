/*
 * Measurement kinds, numbered 0 to 9, with CALIBRATE_SPEECH_MD set to 10.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

public enum RemMeasurementType
{
    REUR,
    REOR,
    REAR,
    REUG,
    REIG,
    REAG,
    MPO,
    Occlusion,
    RECDRER,
    RECDCR,
    CALIBRATE_SPEECH_MD = 10
}
