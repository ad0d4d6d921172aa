/*
 * Provides one shared performance sensor that does nothing: every method is empty, the name is
 * fixed and Logging always reads null. Callers can use it in place of a live sensor without
 * checking for null.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public sealed class DisabledPerformanceSensor : IPerformanceSensor, ILoggable
    {
        static DisabledPerformanceSensor sensor = new DisabledPerformanceSensor();

        DisabledPerformanceSensor()
        {
        }

        public static DisabledPerformanceSensor Instance => sensor;

        public string SensorName => "DisabledPerformanceSensor";

        public ILogging Logging { get => null; set { } } // empty setter to satisfy interface  

        public void Dispose()
        {
        }

        public void LogMeasuredTime(long elapsedTicks, string stepDescription = null)
        {
        }

        public void Step(string stepDescription = null)
        {
        }
    }
}
