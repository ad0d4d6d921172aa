/*
 * Disposable, named performance sensor; it records steps, and its measurement can be paused and
 * restarted.
 */
using System;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IUIPerformanceSensor : IDisposable
    {
        string SensorName { get; }
        void Step(string stepDescription = null);
        void PauseMeasurement(string pauseDescription = null);
        void RestartMeasurement();
    }
}
