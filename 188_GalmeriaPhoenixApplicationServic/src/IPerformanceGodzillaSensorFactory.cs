using System;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    /// <summary>
    /// Creates one sensor per measured action. The ActionType becomes the ActionType of the
    /// resulting ApplicationPerformanceEvent.
    /// </summary>
    public interface IPerformanceGodzillaSensorFactory
    {
        IPerformanceGodzillaSensor CreatePerformanceGodzillaSensor(ActionType actionType, string sensorName);
    }

    /// <summary>
    /// Performance sensor providing events that can be uploaded to Godzilla
    /// </summary>
    public interface IPerformanceGodzillaSensor : IDisposable
    {
        /// <summary>
        /// Logs the performance step
        /// </summary>
        /// <param name="stepDescription">Name of the step</param>
        void Step(string? stepDescription = null);

        /// <summary>
        /// Pauses the performance measurement
        /// </summary>
        /// <param name="pauseDescription">Name of the step, where the pause should be called</param>
        void PauseMeasurement(string? pauseDescription = null);

        /// <summary>
        /// Restarts the performance measurement, after the measurement was paused
        /// </summary>
        void RestartMeasurement();

        /// <summary>
        /// Ends the performance measurement and log this to Godzilla
        /// </summary>
        /// <param name="stepDescription">Text for the step, where the execution should be ended</param>
        void EndAndLog(string? stepDescription = null);
    }
}
