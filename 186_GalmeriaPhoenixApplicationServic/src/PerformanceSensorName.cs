/*
 * Holds sensor-name constants; the EventHandler constant's value is the same as its name.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public static class PerformanceSensorName
    {
		public const string EventHandler = "EventHandler";
	}
}
