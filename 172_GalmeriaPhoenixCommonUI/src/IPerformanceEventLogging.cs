/*
 * Logs named events with or without details, checks whether a sensor is enabled, and creates
 * sensors.
 */
using System;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IPerformanceEventLogging
    {
        bool IsEnabled(string sensorName);

        void LogEvent(string eventName);

        void LogEvent(string eventName, string eventDetails);

        IUIPerformanceSensor CreateSensor(string sensorName, string description = null);

        /// <summary>
        /// Returns an IDisposable tied to a start event name and an end event name, suited to a
        /// using block.
        /// </summary>
        IDisposable CreateEventLogger(string startEventName, string endEventName);
    }
}
