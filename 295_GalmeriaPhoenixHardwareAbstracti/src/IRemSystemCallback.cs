/*
 * WCF callback contract through which the service pushes session, activity, connection,
 * capability, data-store and probe-guide events back to the client. Every call names the session
 * it belongs to.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.ServiceModel;

/// <summary>
/// All operations are one-way, so the service does not wait for the client to handle them, and a
/// client-side exception is not returned to the sender.
/// </summary>
[ServiceContract]
public interface IRemSystemCallback
{
    [OperationContract(IsOneWay = true)]
    void RemActivityStatusChanged(string remSessionId, RemActivityState remActivityState);

    [OperationContract(IsOneWay = true)]
    void RemSystemStatusChanged(string remSessionId, RemSystemState remSystemState);

    [OperationContract(IsOneWay = true)]
    void RemSessionOpened(string remSessionId);

    [OperationContract(IsOneWay = true)]
    void ErrorOccurred(string remSessionId, RemErrorDescriptor remErrorDescriptor);

    [OperationContract(IsOneWay = true)]
    void StoreDataCompleted(string remSessionId, bool isSuccess);

    /// <summary>
    /// The new value comes as a RemCapabilityValue, which the client can match against the entries
    /// that GetRemSystemCapabilities returns.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void RemSystemCapabilityStatusChanged(string remSessionId, RemCapability capability, RemCapabilityValue newValue);

    [OperationContract(IsOneWay = true)]
    void PrescriptionDataRequested(string remSessionId);

    [OperationContract(IsOneWay = true)]
    void TargetRequested(string remSessionId, RequestTargetInfo targetInfo);

    [OperationContract(IsOneWay = true)]
    void ProbeGuideClosed(string remSessionId);

    [OperationContract(IsOneWay = true)]
    void ProbeGuideStaleData(string remSessionId);

    /// <summary>
    /// The parameter order is side, then status. IRemServiceCallback.ProbeGuideStatus takes status
    /// first, so anything forwarding between the two must swap the arguments.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void ProbeGuideStatus(string remSessionId, StrictSide? side, ProbeGuideStatus status);

    [OperationContract(IsOneWay = true)]
    void ProbeGuideValue(string remSessionId, double distance, bool isPlacementCorrect);
}
