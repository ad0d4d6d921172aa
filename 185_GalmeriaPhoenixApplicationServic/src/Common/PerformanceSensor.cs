/*
 * Measures elapsed time for a named sensor, writing START, STEP and END performance messages
 * through this.Log() only when the sensor was enabled at construction. A disabled sensor does
 * nothing and never creates its stopwatch.
 */
using System;
using System.Diagnostics;
// using Galmeria.Phoenix.ApplicationService.LoggingServiceInterface;

namespace Galmeria.Phoenix.ApplicationService.LoggingService.Common
{
    /// <inheritdoc />
    public class PerformanceSensor : IPerformanceSensor, ISensorLoggingCapable
    {
        private readonly string description;
        private readonly bool isEnabled;
        private readonly Stopwatch stopwatch;
        /// <summary>
        /// Step numbers start at 1 and print with at least two digits, e.g. 1 gives "01" and 123
        /// gives "123".
        /// </summary>
        private int stepCounter;

        /// <inheritdoc />
        public string SensorName { get; }

        /// <inheritdoc />
        public ISensorLogging SensorLogging { get; private set; }

        /// <summary>
        /// Constructor return instance PerformanceSensor class.
        /// </summary>
        /// <param name="sensorLogger">instance of ISensorLogging.</param>
        /// <param name="sensorName">name of performance sensor.</param>
        /// <param name="isEnabled">Indicate whether performance sensor is enabled or not.</param>
        /// <param name="description">description the use of performance sensor.</param>
        public PerformanceSensor(ISensorLogging sensorLogger, string sensorName, bool isEnabled, string description = null)
        {
            SensorLogging = sensorLogger;
            SensorName = sensorName;

            this.description = description;
            this.isEnabled = isEnabled;

            if (this.isEnabled)
            {
                // START is logged before the stopwatch starts, so the time spent logging it is not
                // measured.
                this.Log().LogPerformanceMessage($"START: Performance sensor ({SensorName}) {description} ");
                stopwatch = Stopwatch.StartNew();
            }
        }

        /// <inheritdoc />
        public void Step(string stepDescription = null)
        {
            if (this.isEnabled)
            {
                // Pausing around the message keeps logging time out of the measurement. Elapsed is
                // cumulative rather than per step, e.g. steps at 120 ms and 80 ms later print 120
                // and 200. Convert.ToInt64 rounds to the nearest value, with ties to even.
                this.stopwatch.Stop();
                this.stepCounter++;
                this.Log().LogPerformanceMessage($"STEP {this.stepCounter:00}: {Convert.ToInt64(this.stopwatch.Elapsed.TotalMilliseconds),17} ms. ({SensorName}) {stepDescription} ");
                this.stopwatch.Start();
            }
        }


        /// <inheritdoc />
        public void LogMeasuredTime(long elapsedTicks, string stepDescription = null)
        {
            // Always throws; external tick counts are not accepted.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Dispose object of PerformanceSensor class.
        /// </summary>
        public void Dispose()
        {
            // The stopwatch is not restarted, so a second Dispose logs END again with the same
            // total.
            if (this.isEnabled)
            {
                this.stopwatch.Stop();
                this.Log().LogPerformanceMessage($"END:{Convert.ToInt64(stopwatch.Elapsed.TotalMilliseconds),24} ms. ({SensorName}) {this.description} ");
            }
        }
    }
}
