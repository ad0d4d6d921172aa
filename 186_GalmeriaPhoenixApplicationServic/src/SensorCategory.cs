namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    /// <summary>
    /// The category a performance sensor is created under (its name is the category's name, as in PerformanceSensorName).
    /// </summary>
    public enum SensorCategory
    {
        EventHandler,
    }
}
