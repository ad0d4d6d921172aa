/*
 * Reports whether a sensor of the given type and name is switched on.
 */
namespace Syrora.MpHal.LoggingInterface
{
    public interface ISensorEnabling
    {
        bool IsEnabled(SensorType sensorType, string sensorName);
    }
}
