/*
 * Measurement environments. Ear is an alias of RealEar, so both equal 0.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
public enum MeasurementEnvironment
{
    RealEar,
    Coupler,
    Ear = RealEar,
    Advanced = 2,
    Clinical = 3,
    SoundBooth = 4,
    // Names 214's AutoFit half uses.
    AnechoicChamber = 200, Room = 201,
}
