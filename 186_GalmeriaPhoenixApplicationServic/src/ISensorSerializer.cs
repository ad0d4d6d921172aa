/*
 * Turns an item into a string for a named sensor, optionally through a caller-supplied XElement
 * builder.
 */
using System;
using System.Xml.Linq;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public interface ISensorSerializer
    {
        string SerializeSensor<T>(T item, string sensorName, string description, Func<T, XElement> customSerializer = null);
    }
}
