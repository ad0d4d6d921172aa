/*
 * Measures elapsed time for one named operation and reports it as performance log lines. The
 * constructor writes a START line and starts a stopwatch. Each Step stops the clock, writes a
 * numbered STEP line with the running total, then restarts it, and Dispose writes the END total.
 * Ticks passed to LogMeasuredTime accumulate and are added to every later reading. When disabled,
 * nothing is logged and the stopwatch is never created.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    using System;
    using System.Diagnostics;

    public class PerformanceSensor : IPerformanceSensor, ISensorLoggingCapable
    {
        readonly string description;
        readonly long frequency = Stopwatch.Frequency;
        readonly bool isEnabled;
        readonly Stopwatch stopwatch;
        int stepCounter;
        long  ticksToAdd;
        public string SensorName { get; }

        public ISensorLogging SensorLogging { get; private set; }

        public PerformanceSensor(ISensorLogging sensorLogger, string sensorName, bool isEnabled, string description = null)
        {
            this.SensorLogging = sensorLogger;
            this.SensorName = sensorName;
            this.description = description;
            this.isEnabled = isEnabled;
            // A disabled sensor leaves stopwatch null, which is why Step and Dispose return early
            // on the same flag.
            if (!this.isEnabled)
            {
                return;
            }
                
            this.Log().LogPerformanceMessage(FormattableString.Invariant($"[{this.SensorName}][{this.description}][START]"));

            this.stopwatch = Stopwatch.StartNew();
        }

        public void Step(string stepDescription = null)
        {
            if (!this.isEnabled )
            {
                return;
            }

            this.stopwatch.Stop();
            this.stepCounter++; 
            var ticks = this.stopwatch.ElapsedTicks + this.ticksToAdd;
            // Ticks become milliseconds through Stopwatch.Frequency; e.g. 2,500,000 ticks at a
            // frequency of 10,000,000 gives 250 ms.
            var ms = Math.Round(ticks / (double)this.frequency * 1000);
            this.Log().LogPerformanceMessage(FormattableString.Invariant($"[{this.SensorName}][{this.description}][STEP:{this.stepCounter:00}][{stepDescription}][MS:{ms}][TICKS:{ticks}]"));
            this.stopwatch.Start();
        }

        public void LogMeasuredTime(long elapsedTicks, string stepDescription = null)
        {
            // The added ticks persist, so they count in this step and in all later step and end
            // totals.
            this.ticksToAdd += elapsedTicks;
            this.Step(stepDescription);
        }

        public void Dispose()
        {
            if (!this.isEnabled)
            {
                return;
            }
            
            this.stopwatch.Stop();
            var ticks = this.stopwatch.ElapsedTicks + this.ticksToAdd;
            var ms = Math.Round(ticks / (double)this.frequency * 1000);
            this.Log().LogPerformanceMessage(FormattableString.Invariant($"[{this.SensorName}][{this.description}][END][MS:{ms}][TICKS:{ticks}]"));
        }
    }
}
