/*
 * A performance sensor that only keeps its name. Step, LogMeasuredTime and Dispose do nothing, so
 * it can replace a real sensor when nothing should be measured.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI
{
    public class StubPerformanceSensor : IPerformanceSensor
    {
        public StubPerformanceSensor(string sensorName)
        {
            SensorName = sensorName;
        }

        public string SensorName { get; }

        public void Step(string stepDescription = null)
        {
        }

        public void LogMeasuredTime(long elapsedTicks, string stepDescription = null)
        {
        }

        public void Dispose()
        {
        }
    }
}
