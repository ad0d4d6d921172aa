/*
 * WCF service contract for detecting, upgrading and monitoring programming mediums. Each operation
 * takes a session id. Results arrive through six events, and all but the availability event use
 * argument types derived from SessionEventArgs, which carry that id back. Implementations must
 * also be disposable.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumDetectionManager;

[ServiceContract]
public interface IMediumDetectionManager : IDisposable
{
    event EventHandler<MediumAvailabilityChangedEventArgs> MediumAvailabilityChanged;
    event EventHandler<MediumDetectErrorEventArgs> DetectError;
    event EventHandler<MediumDetectStatusChangedEventArgs> DetectStatusChanged;
    event EventHandler<MediumDetectedEventArgs> MediumDetected;
    event EventHandler<UpgradeStatusChangedEventArgs> UpgradeStatusChanged;
    event EventHandler<UpgradeErrorEventArgs> UpgradeError;

    [OperationContract]
    Task DetectMediumsAsync(string sessionId, DetectionScanMethod detectionScanMethod, params string[] mediums);

    [OperationContract]
    Task AbortDetectionAsync(string sessionId);

    [OperationContract]
    Task UpgradeMediumAsync(string sessionId, ProgrammingMedium programmingMedium);

    [OperationContract]
    public void StartMonitoringAvailableMediums(string sessionId);

    [OperationContract]
    public void StopMonitoringAvailableMediums(string sessionId);
}
