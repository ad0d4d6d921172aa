/*
 * Records items under a sensor name as XML, optionally through a caller-supplied serializer, and
 * checks for and creates named performance sensors.
 */
using System;
using System.Xml.Linq;

namespace Syrora.MpHal.LoggingInterface
{
    public interface ISensorLogging
    {
        void Sensor<T>(T item, string sensorName, string description = null, Func<T, XElement> customSerializer = null);

        bool IsSensorEnabled(string sensorName);

        bool IsPerformanceSensorEnabled(string sensorName);

        IPerformanceSensor CreatePerformanceSensor(string sensorName, string description = null);
    }
}
