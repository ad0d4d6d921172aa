/*
 * Answers whether a named sensor is enabled and exposes an ISensorEnabling; it is disposable.
 */
using System;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public interface ISensorManager : IDisposable
    {
        bool IsSensorEnabled(string sensorName);

        ISensorEnabling SensorEnabling { get; }
    }
}
