/*
 * Turns an item into a serialized sensor string by one of three paths. A custom serializer's
 * XElement is wrapped in a Sensor, a CompositeSensor serializes itself with the given name and
 * description, and any other item is wrapped in a generic Sensor.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    using System;
    using System.Xml.Linq;

    public class SensorSerializer : ISensorSerializer
    {
        public string SerializeSensor<T>(T item, string sensorName, string description, Func<T, XElement> customSerializer = null)
        {
            if (customSerializer is not null)
            {
                var xElementSensor = new Sensor<XElement>(customSerializer(item), sensorName, description);
                return xElementSensor.Serialize();
            }

            if (item?.GetType() == typeof(CompositeSensor))
            {
                var compositeSensor = item as CompositeSensor;
                // The composite is modified in place, so the caller's instance keeps these values.
                compositeSensor.SensorName = sensorName;
                compositeSensor.Description = description;
                return compositeSensor.Serialize();
            }

            var sensor = new Sensor<T>(item, sensorName, description);
            return sensor.Serialize();
        }
    }
}
