/*
 * Values are explicit; Standard sits at 200, apart from the 0 to 4 run.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public enum RECDSource
    {
        VerifitMeasured = 0,
        VerifitPredicted = 1,
        FittingApplication = 2,
        Standard = 200,
        DeviceMeasured = 3,
        MeasuredWithVenting = 4
    }
}
