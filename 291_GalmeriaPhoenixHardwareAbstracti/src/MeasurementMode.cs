/*
 * OnEar is 0 and TestBox 1, aliased twice; RECD, Manual and CarboMapping take 2 to 4.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public enum MeasurementMode
    {
        OnEar,
        TestBox,
        OnSimulatedRealEar = TestBox,
        TestBoxes = TestBox,
        RECD = 2,
        Manual = 3,
        CarboMapping = 4
    }
}
