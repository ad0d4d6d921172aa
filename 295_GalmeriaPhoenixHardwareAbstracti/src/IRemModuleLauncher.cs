namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.ServiceModel;

/// <summary>
/// Every operation is one-way, so the caller gets no return value or fault back; outcomes arrive
/// through IRemSystemCallback.
/// </summary>
[ServiceContract]
public interface IRemModuleLauncher
{
    /// <summary>
    /// The callback given here is the channel for later status, errors and requests for this
    /// session id.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void OpenSession(string remSessionId, IRemSystemCallback remSystemCallback);
    [OperationContract(IsOneWay = true)]
    void ShowModule(string remSessionId, RemLaunchConfiguration remLaunchConfig);
    [OperationContract(IsOneWay = true)]
    void StoreData(string remSessionId);
    [OperationContract(IsOneWay = true)]
    void CloseModule(string remSessionId);
    /// <summary>
    /// Overload without a launch configuration; WCF needs distinct operation names for overloads,
    /// so this one carries its own Name.
    /// </summary>
    [OperationContract(IsOneWay = true, Name = "ShowModuleWithoutConfiguration")]
    void ShowModule(string remSessionId);
    [OperationContract(IsOneWay = true)]
    void SendPrescriptionDataToRem(string remSessionId, RemSetPrescriptionData prescriptionData);
    [OperationContract(IsOneWay = true)]
    void SendTargetDataToRem(string remSessionId, RemSetTargetData targetData);
}
