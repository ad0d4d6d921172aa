/*
 * Fans performance events and sensors out to every injected IUiPerformanceEventSink. IsEnabled is
 * true when any sink enables the sensor. LogEvent writes to all sinks without checking, so callers
 * must check first. CreateSensor gathers the sinks' sensors into one composite, and
 * CreateEventLogger logs a start event now and an end event on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    [Export(typeof(IPerformanceEventLogging), IsSingleton = true)]
    public class PerformanceEventLogging : Module, IPerformanceEventLogging
    {
        private readonly List<IUiPerformanceEventSink> uiPerformanceEventSinks;

        [ImportingConstructor]
        public PerformanceEventLogging(IEnumerable<IUiPerformanceEventSink> uiPerformanceEventSinks, IModuleSupport moduleSupport) : base(moduleSupport)
        {
            // Copied into a list once, so the injected sequence is enumerated only here.
            this.uiPerformanceEventSinks = uiPerformanceEventSinks.ToList();
        }

        public override void Initialize() { }

        public bool IsEnabled(string sensorName) =>
            uiPerformanceEventSinks.Any(p => p.IsEnabled(sensorName));

        public void LogEvent(string eventName)
        {
            LogEvent(eventName, null);
        }

        public void LogEvent(string eventName, string eventDetails)
        {
            foreach (var sink in uiPerformanceEventSinks)
            {
                sink.OnEventWritten(eventName, eventDetails);
            }
        }

        public IUIPerformanceSensor CreateSensor(string sensorName, string description = null)
        {
            // Stays null when no sink returns a sensor. The composite then treats every call as a
            // no-op, so callers never receive null.
            List<IUIPerformanceSensor> sensors = null;

            foreach (var sink in this.uiPerformanceEventSinks)
            {
                var sensor = sink.CreateSensor(sensorName, description);
                if (sensor != null)
                {
                    if (sensors == null)
                    {
                        sensors = new List<IUIPerformanceSensor>(2);
                    }

                    sensors.Add(sensor);
                }
            }

            return new CompositeUiPerformanceSensor(sensors);
        }

        public IDisposable CreateEventLogger(string startEventName, string endEventName)
        {
            // Fits a using block: the constructor writes the start event, and each Dispose call
            // writes the end event.
            return new EventLoggerHelper(this, startEventName, endEventName);
        }

        private sealed class EventLoggerHelper : IDisposable
        {
            private readonly IPerformanceEventLogging performanceEventLogging;
            private readonly string endEventName;

            public EventLoggerHelper(IPerformanceEventLogging performanceEventLogging, string startEventName, string endEventName)
            {
                this.performanceEventLogging = performanceEventLogging;
                this.endEventName = endEventName;
                this.performanceEventLogging.LogEvent(startEventName);
            }

            public void Dispose()
            {
                performanceEventLogging.LogEvent(endEventName);
            }
        }
    }
}
