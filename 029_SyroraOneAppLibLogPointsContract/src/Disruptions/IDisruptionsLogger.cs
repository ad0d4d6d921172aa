/*
 * Contract for logging one disruption, passed as a single DisruptionData record.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.Disruptions;

public interface IDisruptionsLogger
{
    void LogDisruption(DisruptionData logData);
}
