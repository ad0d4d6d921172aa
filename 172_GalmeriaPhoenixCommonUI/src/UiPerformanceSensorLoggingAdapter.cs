/*
 * Wraps an IPerformanceSensor as an IUIPerformanceSensor. The name, Step and Dispose go straight
 * to the wrapped sensor.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI
{
    public sealed class UiPerformanceSensorLoggingAdapter : IUIPerformanceSensor
    {
        private readonly IPerformanceSensor performanceSensor;

        public UiPerformanceSensorLoggingAdapter(IPerformanceSensor performanceSensor)
        {
            this.performanceSensor = performanceSensor;
        }

        public string SensorName => performanceSensor.SensorName;

        public void Step(string stepDescription = null)
        {
            performanceSensor.Step(stepDescription);
        }

        /// <summary>
        /// Pausing and restarting do nothing here and never reach the wrapped sensor.
        /// </summary>
        public void PauseMeasurement(string pauseDescription = null)
        {
        }

        public void RestartMeasurement()
        {
        }

        public void Dispose()
        {
            performanceSensor.Dispose();
        }
    }
}
