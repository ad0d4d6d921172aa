/*
 * Selects between the two sensor kinds that ISensorEnabling.IsEnabled checks.
 */
namespace Syrora.MpHal.LoggingInterface
{
    public enum SensorType
    {
        Sensor,
        PerformanceSensor
    }
}
