/*
 * Implemented by objects that expose an ISensorLogging; the Log extension accepts a null one.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
	public interface ISensorLoggingCapable
	{
		ISensorLogging SensorLogging { get; }
	}
}
