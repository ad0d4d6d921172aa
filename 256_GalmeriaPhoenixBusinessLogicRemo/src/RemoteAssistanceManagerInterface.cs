/*
 * Declares the WCF service contracts for remote assistance. Most operations are one-way and take a
 * fitting session id string. Log-on, configuration, password reset and region matching take a Guid
 * requestId instead, and Disconnect takes both. That Guid is the same type as RequestId in
 * RemoteAssistanceLogOnRequestResult and RemoteAssistanceDisconnectCompleted. Every operation in
 * IRemoteAssistanceManager that returns a value is request-reply and is marked SkipQueue.
 */
using System;
using System.ServiceModel;
// using Galmeria.Phoenix.BusinessLogic.Infrastructure;
// using Galmeria.Phoenix.BusinessLogic.Infrastructure.Models;
using Galmeria.RemoteAssistance.CloudSessionInterface;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {

  [ServiceContract]
  public interface IRemoteAssistanceManager {
    /// <summary>
    /// Request-reply, so a synchronous caller waits until the service answers or the call fails.
    /// </summary>
    [OperationContract, SkipQueue]
    bool IsRemoteAssistanceAvailable();

    /// <summary>
    /// Only this operation and SendPasswordResetRequest use ConstantQueueContextResolver. Both are
    /// keyed by request id rather than by fitting session.
    /// </summary>
    [OperationContract(IsOneWay = true), ContextResolver(typeof(ConstantQueueContextResolver))]
    void UpdateConfiguration(Guid requestId);

    [OperationContract(IsOneWay = true), SkipQueue]
    void LogOnWithRequestId(Guid requestId);

    /// <summary>
    /// One-way, so the call returns without waiting for the service, and no result or fault comes
    /// back to the caller.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void Connect(string fittingSessionId, string remoteAssistanceId, string brandName, string installationId);

    [OperationContract(IsOneWay = true)]
    void Disconnect(string fittingSessionId, Guid requestId);

    [OperationContract(IsOneWay = true), SkipQueue]
    void SendTextMessage(string fittingSessionId, string message);

    [OperationContract(IsOneWay = true)]
    void StartVisit(string fittingSessionId);

    [OperationContract(IsOneWay = true)]
    void EndVisit(string fittingSessionId);

    [OperationContract, SkipQueue]
    string GetRemoteAssistanceId(string fittingSessionId);

    [OperationContract, SkipQueue]
    string GetCloudAddress();

    [OperationContract(IsOneWay = true)]
    void UploadSettingsToInstrument(string fittingSessionId);

    [OperationContract(IsOneWay = true), SkipQueue]
    void RequestVideoCallData(string fittingSessionId);

    [OperationContract(IsOneWay = true)]
    void SendSelectedInstrumentsDetails(String fittingSessionId,
      Sideable<HearingInstrumentProgrammingState> visibleHearingInstrumentProgrammingState);

    [OperationContract(IsOneWay = true), SkipQueue]
    void SendDisconnectingStarted(string fittingSessionId);

    [OperationContract(IsOneWay = true)]
    void RestoreSessionToRemoteAssistanceUploadSnapshot(string fittingSessionId);

    [OperationContract(IsOneWay = true), SkipQueue]
    void SendRestartVideoSession(string fittingSessionId, string videoSessionId);

    [OperationContract(IsOneWay = true), ContextResolver(typeof(ConstantQueueContextResolver))]
    void SendPasswordResetRequest(Guid requestId, string email);

    [OperationContract(IsOneWay = true), SkipQueue]
    void SendMatchRegionRequest(Guid requestId, string endUserEmail);

    [OperationContract, SkipQueue]
    bool HcpHasRegionAssigned();
  }

  /// <summary>
  /// A separate contract with one request-reply operation, outside IRemoteAssistanceManager.
  /// </summary>
  [ServiceContract]
  public interface IDataLocationFeatureToggle {
    /// <summary>
    /// Returns whether the Data Location Feature Toggle is on or off.
    /// </summary>
    [OperationContract, SkipQueue]
    bool IsEnabled();
  }
}
