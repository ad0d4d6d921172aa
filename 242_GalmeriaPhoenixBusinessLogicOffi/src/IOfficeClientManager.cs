/*
 * Defines the WCF request-reply and one-way operations that read and change client records,
 * audiograms, REM data, profiles, instrument loggings and in-situ RECD measurements. Calls on the
 * whole repository take an OfficeConnectionKey, and calls on one client take an OfficeClientId.
 * One-way operations return void: the caller neither waits for them nor receives their faults.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
  [ServiceContract(), ContextResolver(typeof(OfficeContextResolver))]
  public interface IOfficeClientManager
  {
    [OperationContract()]
    OfficeClientRepositorySummary LoadClientRepositorySummary(OfficeConnectionKey connection);

    [OperationContract()]
    OfficeClientSummary[] LoadClientSummary(OfficeConnectionKey connection, OfficeClientDataSortCriteria[] sortMethod, string filter, int startIndex, int count);

    [OperationContract()]
    OfficeClientSummary[] LoadClientSummaryWithoutSessionInfo(OfficeConnectionKey connection, int startIndex, int count);

    /// <summary>
    /// One-way twin of LoadClientSummary with the same arguments. It hands nothing back, and
    /// IOfficeSystemCallback.ClientSummaryReady is the member in these contracts that carries
    /// OfficeClientSummary arrays.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void RequestClientSummary(OfficeConnectionKey connection, OfficeClientDataSortCriteria[] sortMethod, string filter, int startIndex, int count);

    [OperationContract(IsOneWay = true)]
    void RequestClientSummaryWithoutSessionInfo(OfficeConnectionKey connection, int startIndex, int count);

    [OperationContract()]
    OfficeClientSummary LoadClientSummary(OfficeClientId clientId);

    [OperationContract()]
    OfficeClientData LoadClient(OfficeClientId clientId);

    [OperationContract(IsOneWay = true)]
    void SetActiveClient(OfficeClientId clientId);

    [OperationContract()]
    OfficeClientData AddClient(OfficeConnectionKey connection, OfficeClientData newClient);

    [OperationContract(IsOneWay = true)]
    void UpdateClient(OfficeClientData updatedClient);

    [OperationContract(IsOneWay = true)]
    void RemoveClient(OfficeClientId[] clientIds);

    [OperationContract(IsOneWay = true)]
    void AddAudiogram(OfficeClientId clientId, OfficeAudiogramData newAudiogram);

    [OperationContract()]
    OfficeAudiogramData LoadLatestAudiogram(OfficeClientId clientId);

    [OperationContract()]
    OfficeAudiogramData GetAudiogram(OfficeClientId clientId, string officeAudiogramId);

    [OperationContract()]
    OfficeAudiogramData[] GetAllAudiograms(OfficeClientId clientId);

    [OperationContract()]
    OfficeRemData LoadLatestRemData(OfficeClientId clientId);

    /// <summary>
    /// WCF treats a Task-returning method whose name ends in Async as the same operation as the
    /// synchronous method with the base name. Its parameters must therefore stay matched with
    /// LoadLatestRemData.
    /// </summary>
    [OperationContract()]
    System.Threading.Tasks.Task<OfficeRemData> LoadLatestRemDataAsync(OfficeClientId clientId);

    //Will return the latest OfficeRemData for a specific REM moduleId.
    [OperationContract()]
    OfficeRemData LoadLatestRemDataByModuleId(OfficeClientId clientId, int moduleId);

    /// <summary>
    /// formatVersion is optional. A caller that omits it passes null, because the default is
    /// compiled into the call site.
    /// </summary>
    [OperationContract()]
    OfficeSessionData LoadLatestClientProfile(OfficeClientId clientId, int? formatVersion = null);

    [OperationContract()]
    IList<DataItem> LoadInstrumentLoggings(OfficeClientId clientId);

    [OperationContract(IsOneWay = true)]
    void AddInstrumentLoggings(OfficeClientId clientId, IList<DataItem> instrumentLoggings);

    [OperationContract()]
    IList<DataItem> LoadInSituRECDMeasurements(OfficeClientId clientId);

    [OperationContract(IsOneWay = true)]
    void AddInSituRECDMeasurements(OfficeClientId clientId, IList<DataItem> inSituRECDMeasurements);
  }
}
