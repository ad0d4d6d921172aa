using System.ServiceModel;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

[ServiceContract]
public interface ISessionManager
{
    /// <summary>
    /// One-way: the caller returns once the message is sent and receives no result or fault.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void OpenSession(string fittingSessionId);

    /// <summary>
    /// Request-reply, unlike OpenSession, so the caller waits and sees faults.
    /// </summary>
    [OperationContract]
    void StartFittingSession(string fittingSessionId, string officeConnectionKeySerialized, string applicationVersion);

    [OperationContract]
    void CloseSession(string fittingSessionId);

    /// <summary>
    /// Loads meta data for all office sessions assigned to the given client.
    /// </summary>
    /// <param name="officeClientIdSerialized"><see cref="Galmeria.Phoenix.ObjectId"/> as a serialized string</param>
    [OperationContract, SkipQueue]
    ValidatedOfficeSessionSummary[] LoadValidatedOfficeSessionsWithInstruments(string officeClientIdSerialized);

    [OperationContract, SkipQueue]
    ValidatedOfficeSessionSummary[] LoadOfficeSessions(string officeClientIdSerialized, ValidationResult[] includeResults);

    /// <summary>
    /// Loads meta data for the given office session.
    /// </summary>
    /// <param name="officeSessionIdSerialized"><see cref="Galmeria.Phoenix.ObjectId"/> as a serialized string</param>
    [OperationContract, SkipQueue]
    ValidatedOfficeSessionSummary LoadValidatedOfficeSession(string officeSessionIdSerialized);

    /// <summary>
    /// Loads meta data for the given office session.
    /// </summary>
    /// <param name="officeSessionIdSerialized"><see cref="Galmeria.Phoenix.ObjectId"/> as a serialized string</param>
    [OperationContract, SkipQueue]
    Task<ValidatedOfficeSessionSummary> LoadValidatedOfficeSessionAsync(string officeSessionIdSerialized);

    [OperationContract, SkipQueue]
    SessionSummary GetSessionSummary(string fittingSessionId);

    [OperationContract]
    void SaveInstrumentLoggingData(string fittingSessionId, string officeClientIdSerialized, LocalizedFittingInformation localizedFittingInformation);

    /// <summary>
    /// One-way: the returned Task carries no result or fault back to a remote caller.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    Task LoadSessionDataAsync(string fittingSessionId, string officeSessionIdSerialized);

    [OperationContract(IsOneWay = true)]
    Task LoadFittingSessionDataAsync(string fittingSessionId, string officeClientIdSerialized, string officeConnectionKeySerialized);

    [OperationContract(IsOneWay = true)]
    Task SaveSessionDataAsync(string fittingSessionId, string officeClientIdSerialized, LocalizedFittingInformation localizedFittingInformation);

    [OperationContract, SynchroniseQueue]
    void CopySessionData(string sourceSessionId, string destinationSessionId);

    /// <summary>
    /// Destination comes first here, the reverse of CopySessionData; keep call sites in this order.
    /// </summary>
    [OperationContract, SynchroniseQueue]
    void TransferMediumConnection(string destinationSessionId, string sourceSessionId);

    /// <summary>
    /// Clients bind to the wire name SetDataProtectionSide; renaming the method keeps the contract,
    /// but changing Name breaks them.
    /// </summary>
    [OperationContract(IsOneWay = true, Name = "SetDataProtectionSide")]
    void SetDataProtection(string fittingSessionId, Sideable<bool> newState);

    [OperationContract(IsOneWay = true)]
    void SetDataProtectionDueDate(string fittingSessionId, Sideable<DateTime> dueDate);

    [OperationContract]
    void SavePreferenceData(string fittingSessionId, string officeConnectionKeySerialized);

    [OperationContract(IsOneWay = true)]
    void UseLatestAudiogram(string fittingSessionId);

    [OperationContract(IsOneWay = true)]
    void UseLatestPredictedRecd(string fittingSessionId);

    [OperationContract(IsOneWay = true)]
    void UseLatestAgeGroup(string fittingSessionId);

    [OperationContract(IsOneWay = true)]
    void UseLatestMeasuredRecd(string fittingSessionId);

    /// <summary>
    /// One-way, so a failed load is not reported to the caller through this call.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void LoadLatestAudiogram(string fittingSessionId, string officeClientIdSerialized);

    [OperationContract(IsOneWay = true)]
    void LoadAudiogram(string fittingSessionId, string officeClientIdSerialized, string officeAudiogramId);

    /// <summary>
    /// Gets the OfficeAudiogramId of the audiogram which is active in this session.
    /// Returns an empty string if no audiogram is set as active.
    /// </summary>
    [OperationContract, SkipQueue]
    string GetActiveOfficeAudiogramId(string fittingSessionId);

    [OperationContract, SkipQueue]
    OfficeAudiogramDifferencesSummary GetOfficeAudiogramDifferencesSummary(string fittingSessionId, string officeClientIdSerialized);

    /// <summary>
    /// Each RemDataType in remData names one kind of ear measurement to load.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void LoadREMDataByType(string fittingSessionId, string officeClientIdSerialized, RemDataType[] remData);

    [OperationContract, SkipQueue]
    bool CanProcessFastView(string officeConnectionKeySerialized);

    [OperationContract, SkipQueue]
    int? MaxFastViewSize(string officeConnectionKeySerialized);

    /// <summary>
    /// Argument order is source then destination, unlike TransferMediumConnection.
    /// </summary>
    [OperationContract(IsOneWay = true), SynchroniseQueue]
    void TransferCommunicationMediumDetectionData(string sourceSessionId, string destinationSessionId);


    /// <summary>
    /// Identifies if also certificates available, that can be used with the session.
    /// If is config supports in-situ audiogram Evteno sends EVTENO_IN_SITU_FLAG parameter for certificated clients.
    /// </summary>
    [OperationContract, SkipQueue]
    bool HasInSituAudiogram(string officeClientIdSerialized);

    /// <summary>
    /// Source then destination, matching CopySessionData.
    /// </summary>
    [OperationContract, SynchroniseQueue]
    void CopyEusSessionData(string sourceSessionId, string destinationSessionId);


    /// <summary>
    /// Starts the evteno send process for ending the session.
    /// An event will be fired later (along evteno calls) to indicate the state of the
    /// transmission.
    /// The caller will not be blocked as the operation is executed in the background.
    /// </summary>
    [OperationContract]
    void PublishEndSessionDetailsEvent(string fittingSessionId, SessionSavingRequestTargets requestTargets);
}
