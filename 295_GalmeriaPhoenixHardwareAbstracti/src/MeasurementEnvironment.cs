namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
public enum MeasurementEnvironment
{
    RealEar,
    Coupler
}
