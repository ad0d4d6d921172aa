/*
 * A named, disposable timing probe that callers mark with optional step descriptions.
 */
using System;

namespace Syrora.MpHal.LoggingInterface
{
    public interface IPerformanceSensor : IDisposable
    {
        string SensorName { get; }

        void Step(string stepDescription = null);
    }
}
