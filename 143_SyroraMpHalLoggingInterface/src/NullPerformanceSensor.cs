/*
 * Inert IPerformanceSensor: its name is empty, and Step and Dispose have no effect however often
 * they are called.
 */
namespace Syrora.MpHal.LoggingInterface
{
    public sealed class NullPerformanceSensor : IPerformanceSensor
    {
        public void Dispose()
        {
            // do nothing
        }

        public string SensorName => "";

        public void Step(string stepDescription = null)
        {
            // do nothing
        }
    }
}
