/*
 * Presents several UI performance sensors as one. Every call is forwarded, in list order, to each
 * sensor in the list given at construction, and the reported name is the first sensor's. A null
 * list is accepted: the name is then empty and every call returns at once, so a creator that found
 * no sensors can still return a working object.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI
{
    public sealed class CompositeUiPerformanceSensor : IUIPerformanceSensor
    {
        private readonly IReadOnlyList<IUIPerformanceSensor> sensors;

        public CompositeUiPerformanceSensor(IReadOnlyList<IUIPerformanceSensor> sensors)
        {
            this.sensors = sensors;
        }

        /// <summary>
        /// With a null or empty list this gives string.Empty rather than failing on index 0.
        /// </summary>
        public string SensorName => sensors == null || sensors.Count == 0 ? string.Empty : sensors[0].SensorName;

        public void Step(string stepDescription = null)
        {
            if (sensors == null)
            {
                return;
            }

            // The sensors are called one after another, so an exception from one sensor stops the
            // calls to the rest.
            foreach (var sensor in sensors)
            {
                sensor.Step(stepDescription);
            }
        }

        public void PauseMeasurement(string pauseDescription = null)
        {
            if (sensors == null)
            {
                return;
            }

            foreach (var sensor in sensors)
            {
                sensor.PauseMeasurement(pauseDescription);
            }
        }

        public void RestartMeasurement()
        {
            if (sensors == null)
            {
                return;
            }

            foreach (var sensor in sensors)
            {
                sensor.RestartMeasurement();
            }
        }

        public void Dispose()
        {
            if (sensors == null)
            {
                return;
            }

            foreach (var sensor in sensors)
            {
                sensor.Dispose();
            }
        }
    }
}
