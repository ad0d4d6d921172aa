/*
 * Times one action with a stopwatch that can be paused and restarted, and records named steps with
 * the elapsed milliseconds at each. On the first end or dispose it sends one performance event
 * with the total and the steps to the usage logging. Every method returns early when the sensor is
 * disabled or already ended.
 */
using System.Diagnostics;

namespace Galmeria.Phoenix.ApplicationService.UsageLoggingService
{
    /// <summary>
    /// Measures one action and, when it ends, tracks an <see cref="ApplicationPerformanceEvent"/>
    /// with the elapsed time and the steps taken. A disabled sensor measures and tracks nothing.
    /// </summary>
    internal sealed class PerformanceGodzillaSensor : IPerformanceGodzillaSensor
    {
        private readonly IApplicationUsageLogging usageLogging;
        private readonly ActionType actionType;
        private readonly string sensorName;
        private readonly bool isDisabled;
        /// <summary>
        /// Null when disabled; the early returns keep it from being used in that case.
        /// </summary>
        private readonly Stopwatch stopwatch;
        private readonly List<PerformanceStep> steps = new();
        private bool isEnded;

        public PerformanceGodzillaSensor(IApplicationUsageLogging usageLogging, ActionType actionType, string sensorName, bool isDisabled)
        {
            this.usageLogging = usageLogging;
            this.actionType = actionType;
            this.sensorName = sensorName;
            this.isDisabled = isDisabled;
            if (!isDisabled)
            {
                stopwatch = Stopwatch.StartNew();
            }
        }

        public void Step(string? stepDescription = null)
        {
            // Default names count all earlier steps, pause and restart markers included, so after
            // two steps the next is "Step 3".
            AddStep(stepDescription ?? $"Step {steps.Count + 1}");
        }

        public void PauseMeasurement(string? pauseDescription = null)
        {
            if (isDisabled || isEnded)
            {
                return;
            }

            // The stopwatch stops first, so the pause step records the time up to the pause.
            stopwatch.Stop();
            AddStep(pauseDescription ?? MeasurementInfo.Pause.ToString());
        }

        public void RestartMeasurement()
        {
            if (isDisabled || isEnded)
            {
                return;
            }

            // The marker is added before the restart, so it carries the same time as the pause and
            // the paused time is not counted.
            AddStep(MeasurementInfo.Restart.ToString());
            stopwatch.Start();
        }

        public void EndAndLog(string? stepDescription = null)
        {
            if (isDisabled || isEnded)
            {
                return;
            }

            stopwatch.Stop();
            AddStep(stepDescription ?? MeasurementInfo.End.ToString());
            isEnded = true;
            // The total leaves out paused time.
            var performanceEvent = new ApplicationPerformanceEvent(actionType, stopwatch.ElapsedMilliseconds) { EventDetails = sensorName };
            performanceEvent.Steps.AddRange(steps);
            usageLogging.TrackEvent(performanceEvent);
        }

        public void Dispose()
        {
            // Disposing ends the measurement unless it has already ended; a second Dispose does
            // nothing.
            EndAndLog();
        }

        private void AddStep(string name)
        {
            if (isDisabled || isEnded)
            {
                return;
            }

            // Step times count from the start, not from the previous step.
            steps.Add(new PerformanceStep(name, stopwatch.ElapsedMilliseconds));
        }
    }
}
