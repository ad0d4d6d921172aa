/*
 * Keyed store of feedback measurement records, each identified by a medium session id and port
 * pair, that can also be enumerated over all stored records.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface IMeasurementRecordStorage : IEnumerable<FeedbackMeasurementRecord>
{
    /// <summary>
    /// Try-pattern counterpart to GetMeasurement, returning false when the pair is absent.
    /// </summary>
    bool TryGetMeasurement(string mediumSessionId, string port, out FeedbackMeasurementRecord measurementRecord);
    FeedbackMeasurementRecord GetMeasurement(string mediumSessionId, string port);

    void AddMeasurement(string mediumSessionId, string port, FeedbackMeasurementRecord measurementRecord);
    void UpdateMeasurement(string mediumSessionId, string port, FeedbackMeasurementRecord measurementRecord);
    bool RemoveMeasurement(string mediumSessionId, string port);

    void ClearMeasurements();
}
