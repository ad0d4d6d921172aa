/*
 * WCF service contract for driving a REM system per session id. OpenSession takes the client's
 * IRemSystemCallback. The commands (connect, store, start or stop an activity, set environment,
 * vocal effort or target curve) are one-way, while the queries and RequestCalibration and
 * PrepareProbeGuide are request-reply and return data directly.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.ServiceModel;

[ServiceContract]
public interface IRemSystemManager
{
    /// <summary>
    /// Being one-way, this returns nothing, so the client can only learn that the session opened
    /// through a later callback such as RemSessionOpened.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void OpenSession(string remSessionId, IRemSystemCallback remSystemCallback);

    [OperationContract(IsOneWay = true)]
    void Connect(string remSessionId, RemLaunchConfiguration remLaunchConfig);

    [OperationContract(IsOneWay = true)]
    void Disconnect(string remSessionId);

    [OperationContract(IsOneWay = true)]
    void CloseSession(string remSessionId);

    /// <summary>
    /// The outcome is not returned here; IRemSystemCallback carries a StoreDataCompleted(sessionId,
    /// isSuccess) notification for it.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void StoreDataInRemSystem(string remSessionId);

    [OperationContract(IsOneWay = true)]
    void StartRemActivity(string remSessionId, RemActivityConfiguration activityConfig);

    [OperationContract(IsOneWay = true)]
    void StopRemActivity(string remSessionId);

    /// <summary>
    /// Request-reply operations block the caller until the service answers or the WCF call times
    /// out.
    /// </summary>
    [OperationContract]
    RemSignalProperties[] GetCSignals(string remSessionId);

    [OperationContract]
    RemCouplerType[] GetCCouplerCodes(string remSessionId);

    [OperationContract]
    RemMeasurementType[] GetCMeasTypes(string remSessionId);

    [OperationContract]
    RemSystemCapability[] GetRemSystemCapabilities(string remSessionId);

    [OperationContract]
    string[] GetSupportedRationales(string remSessionId);

    [OperationContract]
    RemTarget GetRemTarget(string remSessionId, RemTargetParameters targetParameters);

    /// <summary>
    /// Returns calibration per side. RemCalibrationExtensions.ToSideableRemData can turn the result
    /// into Sideable&lt;RemData&gt; by copying each side's CalibrationSpectrum.
    /// </summary>
    [OperationContract]
    Sideable<RemCalibration> RequestCalibration(string remSessionId);

    [OperationContract(IsOneWay = true)]
    void SetMeasurementEnvironment(string remSessionId, MeasurementEnvironment measurementEnvironment);

    [OperationContract(IsOneWay = true)]
    void SetRemVocalEffort(string remSessionId, VocalEffort vocalEffort);

    /// <summary>
    /// The target travels as RemTarget, meaning input level, side and spectrum. The activity type,
    /// rationale and curve index are passed alongside it.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void SetTargetCurve(string remSessionId, RemTarget remTarget, RemActivityType activityType, string rationale, int curveIndex);

    [OperationContract]
    ProbeGuideConfig PrepareProbeGuide(string remSessionId);  

    [OperationContract(IsOneWay = true)]
    void CloseProbeGuide(string remSessionId);
}
