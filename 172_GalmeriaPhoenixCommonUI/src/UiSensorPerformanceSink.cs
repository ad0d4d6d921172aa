using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A measurement between two performance events: the sensor named here runs from the start event to the end event.
    /// </summary>
    public class PerformanceMeasurementConfiguration
    {
        public string SensorName { get; set; }

        public string StartEventName { get; set; }

        public string EndEventName { get; set; }
    }

    /// <summary>
    /// A performance event sink over a sensor factory: sensors are created by the factory, and each configured measurement
    /// starts a sensor on its start event and ends it on its end event.
    /// </summary>
    public abstract class UiSensorPerformanceSink : IUiPerformanceEventSink
    {
        private readonly IUiPerformanceSensorFactory performanceSensorFactory;
        private readonly IReadOnlyCollection<PerformanceMeasurementConfiguration> measurementConfigurations;
        private readonly Dictionary<PerformanceMeasurementConfiguration, IUIPerformanceSensor> runningSensors = new Dictionary<PerformanceMeasurementConfiguration, IUIPerformanceSensor>();

        protected UiSensorPerformanceSink(IUiPerformanceSensorFactory performanceSensorFactory, IEnumerable<PerformanceMeasurementConfiguration> measurementConfigurations)
        {
            this.performanceSensorFactory = performanceSensorFactory;
            this.measurementConfigurations = measurementConfigurations.ToList();
        }

        public bool IsEnabled(string sensorName) => performanceSensorFactory.IsEnabled(sensorName);

        public IUIPerformanceSensor CreateSensor(string sensorName, string description = null) =>
            IsEnabled(sensorName) ? performanceSensorFactory.Create(sensorName, description) : null;

        public void OnEventWritten(string eventName, string eventDetails)
        {
            lock (runningSensors)
            {
                foreach (var configuration in measurementConfigurations)
                {
                    if (configuration.EndEventName == eventName && runningSensors.Remove(configuration, out var sensor))
                    {
                        sensor.Dispose();
                    }

                    if (configuration.StartEventName == eventName && !runningSensors.ContainsKey(configuration))
                    {
                        var newSensor = CreateSensor(configuration.SensorName, eventDetails);
                        if (newSensor != null)
                        {
                            runningSensors[configuration] = newSensor;
                        }
                    }
                }
            }
        }
    }
}
