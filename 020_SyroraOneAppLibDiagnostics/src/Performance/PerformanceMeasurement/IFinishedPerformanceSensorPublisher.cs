/*
 * Publishes a performance sensor once it has finished measuring.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;

namespace Syrora.OneApp.Lib.Diagnostics.Performance.PerformanceMeasurement;

public interface IFinishedPerformanceSensorPublisher
{
    void Publish(IFinishedPerformanceSensor sensor);
}
