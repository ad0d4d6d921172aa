/*
 * Callback contract through which the office pushes notifications to a connected caller. It covers
 * connection and disconnection, Noah disconnect and patient-switch requests, and client, audiogram
 * and session changes. It also covers the migration start, progress, finish and abort, user data
 * changes, and errors. Every member is one-way, so the office does not wait for the caller to
 * handle a notification. The Noah requests have reply members on IOfficeSystemManager that take
 * the same connection key and a bool.
 */
using System.ServiceModel;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
  [ServiceContract()]
  public interface IOfficeSystemCallback
  {
    [OperationContract(IsOneWay = true)]
    void Connected(OfficeConnectionKey connection, OfficeCapabilities capabilities);

    [OperationContract(IsOneWay = true)]
    void Disconnected(OfficeConnectionKey connection);

    [OperationContract(IsOneWay = true)]
    void NoahDisconnectRequest(OfficeConnectionKey connection);//Noah4 request to disconnect

    [OperationContract(IsOneWay = true)]
    void NoahSwitchPatientCompleted(OfficeConnectionKey connection, bool shouldSwitch);

    [OperationContract(IsOneWay = true)]
    void NoahSwitchPatientRequest(OfficeConnectionKey connection);

    [OperationContract(IsOneWay = true)]
    void ClientAdded(OfficeClientId[] clientIds);

    [OperationContract(IsOneWay = true)]
    void ClientRemoved(OfficeClientId[] clientIds);

    [OperationContract(IsOneWay = true)]
    void NewAudiogramAvailable(OfficeClientId clientId);

    [OperationContract(IsOneWay = true)]
    void ClientSummaryReady(OfficeClientSummary[] clients);

    [OperationContract(IsOneWay = true)]
    void ClientChanged(OfficeClientId clientId);

    [OperationContract(IsOneWay = true)]
    void SessionRemoved(OfficeSessionId sessionId, OfficeSessionId[] sessionIds);

    [OperationContract(IsOneWay = true)]
    void SessionAdded(OfficeSessionId[] sessionIds);

    [OperationContract(IsOneWay = true)]
    void MigrationStarted(OfficeMigratorInfo migrationInfo);

    [OperationContract(IsOneWay = true)]
    void MigrationFinished(OfficeMigratorInfo migrationInfo);

    [OperationContract(IsOneWay = true)]
    void MigrationProgress(OfficeMigratorInfo migrationInfo);

    [OperationContract(IsOneWay = true)]
    void MigrationAborted(OfficeMigratorInfo migrationInfo);

    [OperationContract(IsOneWay = true)]
    void UserDataChanged(OfficeUserId userId);

    /// <summary>
    /// canRecover and retryId pair with IOfficeErrorManager, whose Retry and Cancel take this
    /// connection key and retry id. OfficeErrorRetrySuccessful carries a retry id the same way.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void OfficeErrorOccured(OfficeConnectionKey connectionKey,  string source, OfficeError error, bool canRecover, string retryId);

    [OperationContract(IsOneWay = true)]
    void OfficeErrorRetrySuccessful(OfficeConnectionKey connectionKey, string source, OfficeError officeError, string retryId);
  }
}
