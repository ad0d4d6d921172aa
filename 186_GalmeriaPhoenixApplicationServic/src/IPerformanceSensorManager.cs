namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    /// <summary>
    /// Sensor manager for the performance sensors, kept apart from the ordinary sensor manager so
    /// the two can be read from their own enabling files.
    /// </summary>
    public interface IPerformanceSensorManager : ISensorManager
    {
    }
}
