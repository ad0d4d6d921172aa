namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// No explicit numbers, so OnEar is 0 and the default.
    /// </summary>
    public enum MeasurementMode
    {
        OnEar,
        TestBox
    }
}
