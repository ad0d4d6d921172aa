/*
 * Accepts items one at a time, each with a sensor name and an optional description.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
	public interface ICompositeSensor
	{
		void Add<T>(T item, string sensorName, string description = null);
	}
}
