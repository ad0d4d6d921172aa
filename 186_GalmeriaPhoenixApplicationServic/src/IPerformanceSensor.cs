/*
 * A named, disposable timing sensor that records steps with optional descriptions, or an elapsed
 * tick count that was already measured.
 */
using System;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public interface IPerformanceSensor : IDisposable
    {
		string SensorName { get; }
		void Step(string stepDescription = null);
		void LogMeasuredTime(long elapsedTicks, string stepDescription = null);
	}
}
