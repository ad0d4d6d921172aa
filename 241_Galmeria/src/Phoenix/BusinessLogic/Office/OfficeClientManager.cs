/*
 * Implements the office client operations over data-provider connections fetched from the
 * connection manager by connection key. These include listing, paging, sorting and filtering
 * client summaries, client create/update/remove, audiograms, REM data, client profiles, instrument
 * loggings and in-situ RECD measurements. Ids are converted between the office and data-provider
 * forms by one shared OfficeConvert instance. Many reads and writes temporarily switch the
 * connection's active client and restore the previous one in a finally block, because the data
 * provider reads through its active client. Each successful change is reported through the lazily
 * resolved IOfficeSystemCallback.
 */
namespace Galmeria.Phoenix.BusinessLogic.Office;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Config;

[Export("ErrorHandledImplementation", typeof(IOfficeClientManager), IsSingleton = true)]
public class OfficeClientManager : IOfficeClientManager, ILoggable
{
    private const string performanceSensorName = "BusinessPerformanceAreas:Office";
    /// <summary>
    /// Resolved only on the first notification, since Lazy.Value creates the instance on first
    /// access.
    /// </summary>
    private readonly Lazy<IOfficeSystemCallback> callbacks;
    private readonly IOasConnectionManager oasConnectionManager;
    private readonly OfficeConvert officeConvert;
    /// <summary>
    /// Optional import; when absent it stays null and Logging returns null, so the performance
    /// sensors in AddClient and RemoveClient are skipped (using on null is legal).
    /// </summary>
    private readonly Lazy<ILogging<OfficeClientManager>> logging;
    private readonly IOasDataProviderFactory oasDataProviderFactory;

    public ILogging Logging => this.logging?.Value;

    [ImportingConstructor]
    public OfficeClientManager(Lazy<IOfficeSystemCallback> callbacks, IOasConnectionManager oasConnectionManager,
        IOasDataProviderFactory oasDataProviderFactory, [Instance(IsOptional = true)] Lazy<ILogging<OfficeClientManager>> logging = null)
    {
        this.callbacks = callbacks;
        this.oasConnectionManager = oasConnectionManager;
        this.logging = logging;
        this.oasDataProviderFactory = oasDataProviderFactory;
        // Built once and shared by every method, so all id and data conversions go through the
        // same converter and data-provider factory.
        officeConvert = new OfficeConvert(oasDataProviderFactory, this.Log().CreateLogging<OfficeConvert>());
    }

    public OfficeClientRepositorySummary LoadClientRepositorySummary(OfficeConnectionKey connection)
    {
        // Counts every client id the connection reports; no filter is applied to NumberOfClients.
        var clientManager = oasConnectionManager.GetConnection(connection).DataProvider.GetClientManager();
        var summary = new OfficeClientRepositorySummary
        {
            NumberOfClients = clientManager.GetClientIds().Count,
            ConnectionKey = connection,
        };
        IClientId activeClientId = null;
        try
        {
            activeClientId = clientManager.GetActiveClientId();
        }
        catch (OasDataProviderException)
        {
            // Active client is not set.
        }

        // HasActiveClient stays false both when the provider throws and when it returns null.
        if (activeClientId != null)
        {
            summary.HasActiveClient = true;
            summary.ActiveClientId = officeConvert.ToClientId(connection, activeClientId);
        }

        return summary;
    }

    /// <summary>
    /// Reads every client under the connection lock, then sorts, filters and pages the whole set in
    /// SortClientSummary, so count limits the result and not the work done.
    /// </summary>
    public OfficeClientSummary[] LoadClientSummary(OfficeConnectionKey connection, OfficeClientDataSortCriteria[] sortMethod, string filter, int startIndex, int count)
    {
        try
        {
            var list = new List<OfficeClientSummary>();
            var clientManager = oasConnectionManager.LockAndGetConnection(connection).DataProvider.GetClientManager();
            foreach (var oasClientId in clientManager.GetClientIds())
            {
                // An abort stops reading early, but the clients read so far are still sorted,
                // filtered and returned.
                if (oasConnectionManager.IsAbortRequested(connection))
                {
                    break;
                }

                var clientId = officeConvert.ToClientId(connection, oasClientId);
                var clientSummary = clientManager.LoadClientSummary(oasClientId);
                var summary = officeConvert.ToClientSummary(clientId, clientSummary, HasSessions(clientManager, oasClientId));
                list.Add(summary);
            }

            return SortClientSummary(list, sortMethod, filter, startIndex, count);
        }
        finally
        {
            // Runs on success, abort and exception alike, so each LockAndGetConnection is paired
            // with one unlock.
            oasConnectionManager.UnlockConnection(connection);
        }
    }

    public OfficeClientSummary[] LoadClientSummaryWithoutSessionInfo(OfficeConnectionKey connection, int startIndex, int count)
    {
        var list = new List<OfficeClientSummary>();
        var clientManager = oasConnectionManager.GetConnection(connection).DataProvider.GetClientManager();
        var i = 0;
        var loadedCount = 0;
        foreach (var oasClientId in clientManager.GetClientIds())
        {
            // A count of 0 or less returns an empty array, but the loop still walks every id
            // because loadedCount never equals a negative count.
            if (i >= startIndex && loadedCount < count)
            {
                var clientId = officeConvert.ToClientId(connection, oasClientId);
                var clientSummary = clientManager.LoadClientSummary(oasClientId);
                var summary = OfficeConvert.ToClientSummaryWithoutSessionInfo(clientId, clientSummary);
                // Index is the position in the provider's unsorted id order, e.g. startIndex 5 and
                // count 2 give Index 5 and 6.
                summary.Index = i;
                loadedCount += 1;
                list.Add(summary);
            }

            if (loadedCount == count)
            {
                break;
            }

            i += 1;
        }

        return list.ToArray();
    }

    /// <summary>
    /// Returns at once; the sorted page is delivered later from a thread-pool task through
    /// ClientSummaryReady.
    /// </summary>
    public void RequestClientSummary(OfficeConnectionKey connection, OfficeClientDataSortCriteria[] sortMethod, string filter, int startIndex, int count)
    {
        Task.Factory.StartNew(() =>
        {
            var officeClientSummaries = LoadClientSummary(connection, sortMethod, filter, startIndex, count);
            OnClientSummaryReady(officeClientSummaries.ToArray());
        });
    }

    /// <summary>
    /// Unlike RequestClientSummary, this loads on the caller's thread and raises ClientSummaryReady
    /// before returning.
    /// </summary>
    public void RequestClientSummaryWithoutSessionInfo(OfficeConnectionKey connection, int startIndex, int count)
    {
        var officeClientSummaries = LoadClientSummaryWithoutSessionInfo(connection, startIndex, count);
        OnClientSummaryReady(officeClientSummaries.ToArray());
    }

    public OfficeClientSummary LoadClientSummary(OfficeClientId clientId)
    {
        var clientManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager();
        var oasClientId = officeConvert.ToClientId(clientId);
        var clientSummary = clientManager.LoadClientSummary(oasClientId);
        // The returned id is rebuilt from the data-provider id by the same conversion the list
        // methods use, not the caller's object passed back.
        var modifiedClientId = officeConvert.ToClientId(clientId.ConnectionKey, oasClientId);
        return officeConvert.ToClientSummary(modifiedClientId, clientSummary, HasSessions(clientManager, oasClientId));
    }

    public OfficeClientData LoadClient(OfficeClientId clientId)
    {
        var officeSystem = oasConnectionManager.GetConnection(clientId.ConnectionKey);
        var clientManager = officeSystem.DataProvider.GetClientManager();
        var clientIdToLoad = officeConvert.ToClientId(clientId);
        var client = clientManager.LoadClientData(clientIdToLoad);
        var clientData = OfficeConvert.ToClientData(client);

        // The summary id comes from the loaded client's own id, converted back with the caller's
        // connection key.
        clientData.Summary.ClientId = officeConvert.ToClientId(clientId.ConnectionKey, client.ClientId);
        clientData.Summary.LatestSessionSummary = LatestSessionSummary(clientData.Summary.ClientId, officeSystem);
        // When a latest session exists, the short-circuit skips the extra HasFittingSessions
        // query.
        clientData.Summary.HasFittingSessions = clientData.Summary.LatestSessionSummary != null || HasSessions(clientManager, clientIdToLoad);
        return clientData;
    }

    public void SetActiveClient(OfficeClientId clientId)
    {
        var clientManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager();
        var oasClientId = officeConvert.ToClientId(clientId);

        clientManager.SetActiveClient(oasClientId);
        // Listeners are told only after the provider accepted the new active client; an exception
        // skips the notification.
        OnClientChanged(clientId);
    }

    /// <summary>
    /// Maps the two handled database id kinds to record ids carrying the given client number; any
    /// other kind, including null, throws ArgumentOutOfRangeException.
    /// </summary>
    private PatientDatabaseRecordId ConvertDatabaseId(IClientDatabaseId databaseId, int clientId)
    {
        switch (databaseId)
        {
            case NoahMobileAliases noahMobileAliases:
                return new NoahDatabaseRecordId(noahMobileAliases.Aliases, clientId);
            case StandaloneDatabaseId standaloneDatabaseId:
                return new StandaloneFSDatabaseRecordId(standaloneDatabaseId.Id, clientId);
            default:
                throw new ArgumentOutOfRangeException(nameof(databaseId), $"Unsupported client database: {databaseId}");
        }
    }

    public OfficeClientData AddClient(OfficeConnectionKey connection, OfficeClientData newClient)
    {
        using (Logging?.CreatePerformanceSensor("BL:Office:AddClient", null))
        {
            var clientManager = oasConnectionManager.GetConnection(connection).DataProvider.GetClientManager();
            // The provider creates the blank client, and the caller's data is copied onto it
            // before saving.
            var dataProviderClient = clientManager.CreateClient();
            var dataProviderClientData = OfficeConvert.ToClientData(newClient, dataProviderClient);

            clientManager.SaveClientData(dataProviderClientData);
            // The id exists only after the save, so it is read back from the saved data and
            // written into the caller's object, which is then returned.
            var addedClientId = officeConvert.ToClientId(connection, dataProviderClientData.ClientId);
            newClient.Summary.ClientId = addedClientId;

            OnClientAdded([newClient.Summary.ClientId]);

            return newClient;
        }
    }

    public void UpdateClient(OfficeClientData updatedClient)
    {
        var clientManager = oasConnectionManager.GetConnection(updatedClient.Summary.ClientId.ConnectionKey).DataProvider.GetClientManager();
        var updatedClientId = officeConvert.ToClientId(updatedClient.Summary.ClientId);
        // The stored record is loaded first and the updated data converted onto it, instead of
        // starting from a new client.
        var dataProviderClient = clientManager.LoadClientData(updatedClientId);
        var dataProviderClientData = OfficeConvert.ToClientData(updatedClient, dataProviderClient);

        clientManager.SaveClientData(dataProviderClientData);
        OnClientChanged(updatedClient.Summary.ClientId);
    }

    /// <summary>
    /// Removes clients in one provider call per connection and then raises ClientRemoved with the
    /// full input array.
    /// </summary>
    public void RemoveClient(OfficeClientId[] clientIds)
    {
        using (Logging?.CreatePerformanceSensor("BL:Office:RemoveClients", null))
        {
            // An empty array returns without any provider call or notification.
            if (!clientIds.Any())
            {
                return;
            }

            var remainingIds = clientIds.ToList();
            // Each pass handles the connection of the first remaining id, e.g. [A1, B1, A2]
            // removes A1 and A2 on connection A, then B1 on B.
            while (remainingIds.Any())
            {
                var connectionKey = remainingIds.First().ConnectionKey;
                var officeLibraryIds = remainingIds.Where(id => id.ConnectionKey == connectionKey).Select(id => officeConvert.ToClientId(id));

                // ToList evaluates the lazy Select before RemoveAll below changes remainingIds.
                oasConnectionManager.GetConnection(connectionKey).DataProvider.GetClientManager().RemoveClients(officeLibraryIds.ToList());
                remainingIds.RemoveAll(id => id.ConnectionKey == connectionKey);
            }

            OnClientRemoved(clientIds);
        }
    }

    public void AddAudiogram(OfficeClientId clientId, OfficeAudiogramData newAudiogram)
    {
        // Invalid data is logged as a warning and rejected before any connection or active client
        // is touched.
        var validationResult = Validation.ValidateAudiogram(newAudiogram);
        if (!validationResult.IsValid)
        {
            this.Log().Warn(validationResult.Message);
            throw new InvalidDataException(validationResult.Message);
        }

        var dataProvider = oasConnectionManager.GetConnection(clientId.ConnectionKey);
        var clientManager = dataProvider.DataProvider.GetClientManager();
        // The target client is made active because GetActiveClient below reads through it.
        clientManager.SetActiveClient(officeConvert.ToClientId(clientId));
        var dataProviderClient = dataProvider.DataProvider.GetActiveClient();
        var oasClientId = officeConvert.ToClientId(clientId);
        var sessionManager = clientManager.GetSessionManager(oasClientId);
        var prevActiveSessionId = sessionManager.GetActiveSessionId();
        try
        {
            // An active session is required but we don't want to alter the client default.
            // We therefore set the active session to empty and later set the active session back.
            sessionManager.SetActiveSession(null);
            var fittingSession = dataProviderClient.GetActiveFittingSession();
            fittingSession.LoadActiveSession();
            fittingSession.SaveNewAudiogram(officeConvert.ToAudiogramData(newAudiogram));
        }
        finally
        {
            // Restores the previous session even when saving the audiogram throws.
            sessionManager.SetActiveSession(prevActiveSessionId);
        }

        // Both notifications are raised only after a successful save.
        OnNewAudiogram(clientId);
        OnClientChanged(clientId);
    }

    public OfficeAudiogramData LoadLatestAudiogram(OfficeClientId clientId)
    {
        var dataProvider = oasConnectionManager.GetConnection(clientId.ConnectionKey);
        var clientManager = dataProvider.DataProvider.GetClientManager();
        // Saved so the caller's active client can be restored after the temporary switch.
        var currentActiveClientId = clientManager.GetActiveClientId();
        var oasClientId = officeConvert.ToClientId(clientId);

        try
        {
            clientManager.SetActiveClient(oasClientId);
            var dataProviderAudiogramData = dataProvider.DataProvider.GetActiveClient().GetActiveFittingSession().LoadLatestAudiogram();
            var audiogramData = officeConvert.ToAudiogramData(dataProviderAudiogramData);
            if (audiogramData != null)
            {
                // Logs the audiogram only when the provider returned one.
                this.Log().Sensor(audiogramData, "OfficeAudiogram", description: "latest audiogram");
            }

            return audiogramData;
        }
        finally
        {
            // Runs after the return value is computed, so the previous active client is restored
            // on success and on failure.
            clientManager.SetActiveClient(currentActiveClientId);
        }
    }

    public OfficeAudiogramData[] GetAllAudiograms(OfficeClientId clientId)
    {
        using var sensor = this.Log().CreatePerformanceSensor(performanceSensorName, "GetAllAudiograms");
        var clientManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager();
        var oasClientId = officeConvert.ToClientId(clientId);

        // Returns every audiogram of the client in provider order; an empty provider result gives
        // an empty array.
        return clientManager.GetAllAudiograms(oasClientId).Select(a => officeConvert.ToAudiogramData(a)).ToArray();
    }

    public OfficeAudiogramData GetAudiogram(OfficeClientId clientId, string officeAudiogramId)
    {
        var connection = oasConnectionManager.GetConnection(clientId.ConnectionKey);
        // The string id is turned back into a provider id by the factory; no active client switch
        // is needed for this lookup.
        var idToLoad = oasDataProviderFactory.DeserializeAudiogramDataId(officeAudiogramId);
        var audiogramData = connection.DataProvider.GetClientManager().GetAudiogram(idToLoad);
        return officeConvert.ToAudiogramData(audiogramData);
    }

    public Task<OfficeRemData> LoadLatestRemDataAsync(OfficeClientId clientId)
    {
        // The load runs synchronously before Task.FromResult, so failures throw from this call
        // instead of surfacing as a faulted task.
        return Task.FromResult(LoadLatestRemData(clientId));
    }

    public OfficeRemData LoadLatestRemData(OfficeClientId clientId)
    {
        // Module id 0 asks for the latest REM data of any module.
        return LoadLatestRemDataByModuleOrAny(clientId, 0);
    }

    public OfficeRemData LoadLatestRemDataByModuleId(OfficeClientId clientId, int moduleId)
    {
        return LoadLatestRemDataByModuleOrAny(clientId, moduleId);
    }

    public OfficeSessionData LoadLatestClientProfile(OfficeClientId clientId, int? formatVersion = null)
    {
        var clientManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager();
        var oasClientId = officeConvert.ToClientId(clientId);
        try
        {
            // formatVersion is passed through unchanged; null leaves the choice to the provider.
            var clientProfileData = clientManager.LoadLatestClientProfile(oasClientId, formatVersion);
            OfficeSessionData sessionData = null;
            // No profile yields null, the same as the error path below, so callers cannot tell the
            // two apart.
            if (clientProfileData != null)
            {
                var oasSessionId = clientProfileData.SessionSummary.SessionId;
                var summary = OfficeConvert.ToSessionSummary(officeConvert.ToSessionId(clientId, oasSessionId), clientProfileData.SessionSummary);
                sessionData = officeConvert.ToSessionData(summary, clientProfileData);
            }

            return sessionData;
        }
        catch (Exception ex)
        {
            this.Log().Error("LoadLatestClientProfile thrown", ex);
            return null;
        }
    }

    public IList<DataItem> LoadInstrumentLoggings(OfficeClientId clientId)
    {
        var clientManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager();
        var currentActiveClientId = clientManager.GetActiveClientId();
        var oasClientId = officeConvert.ToClientId(clientId);
        try
        {
            // The same save, switch and restore pattern as LoadLatestAudiogram.
            clientManager.SetActiveClient(oasClientId);
            var instruments = clientManager.LoadAllInstrumentLoggings(oasClientId);
            return officeConvert.ToOfficeDataItems(instruments);
        }
        finally
        {
            clientManager.SetActiveClient(currentActiveClientId);
        }
    }

    public void AddInstrumentLoggings(OfficeClientId clientId, IList<DataItem> instrumentLoggings)
    {
        var clientManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager();
        var currentActiveClientId = clientManager.GetActiveClientId();
        var oasClientId = officeConvert.ToClientId(clientId);
        try
        {
            clientManager.SetActiveClient(oasClientId);
            clientManager.SaveInstrumentsLogging(oasClientId, officeConvert.ToOasDataItems(instrumentLoggings));
        }
        finally
        {
            clientManager.SetActiveClient(currentActiveClientId);
        }
        // Notified only after the save succeeded and the previous active client was restored.
        OnClientChanged(clientId);
    }

    public IList<DataItem> LoadInSituRECDMeasurements(OfficeClientId clientId)
    {
        var clientManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager();
        var currentActiveClientId = clientManager.GetActiveClientId();
        var oasClientId = officeConvert.ToClientId(clientId);
        try
        {
            clientManager.SetActiveClient(oasClientId);
            var recdMeasurements = clientManager.LoadAllInSituRECDMeasurements(oasClientId);
            return officeConvert.ToOfficeDataItems(recdMeasurements);
        }
        finally
        {
            // Restores the previous active client even when loading the measurements throws.
            clientManager.SetActiveClient(currentActiveClientId);
        }
    }

    public void AddInSituRECDMeasurements(OfficeClientId clientId, IList<DataItem> inSituRECDMeasurements)
    {
        var clientManager = oasConnectionManager.GetConnection(clientId.ConnectionKey).DataProvider.GetClientManager();
        var currentActiveClientId = clientManager.GetActiveClientId();
        var oasClientId = officeConvert.ToClientId(clientId);
        try
        {
            clientManager.SetActiveClient(oasClientId);
            clientManager.SaveInSituRECDMeasurement(oasClientId, officeConvert.ToOasDataItems(inSituRECDMeasurements));
        }
        finally
        {
            clientManager.SetActiveClient(currentActiveClientId);
        }
        // Raised after the restore; a failed save skips it.
        OnClientChanged(clientId);
    }

    /// <summary>
    /// Shared by both REM loaders: 0 selects the latest REM data of any module, any other value
    /// that module's latest data.
    /// </summary>
    private OfficeRemData LoadLatestRemDataByModuleOrAny(OfficeClientId clientId, int moduleId)
    {
        IOfficeSystem dataProvider = oasConnectionManager.GetConnection(clientId.ConnectionKey);
        IClientManager clientManager = dataProvider.DataProvider.GetClientManager();
        IClientId currentActiveClientId = clientManager.GetActiveClientId();
        IClientId oasClientId = officeConvert.ToClientId(clientId);
        try
        {
            clientManager.SetActiveClient(oasClientId);

            var dataProviderRemData = moduleId == 0
                ? dataProvider.DataProvider.GetActiveClient().GetActiveFittingSession().LoadLatestRemData()
                : dataProvider.DataProvider.GetActiveClient().GetActiveFittingSession().LoadLatestRemDataByModuleId(moduleId);

            OfficeRemData officeRemData = OfficeConvert.ToRemData(dataProviderRemData);

            return officeRemData;
        }
        finally
        {
            clientManager.SetActiveClient(currentActiveClientId);
        }
    }

    private static bool HasSessions(IClientManager clientManager, IClientId oasClientId)
    {
        return clientManager.HasFittingSessions(oasClientId);
    }

    /// <summary>
    /// Sorts when any criterion is not Unsorted, keeps the provider order otherwise, then applies
    /// the name filter and pages over matches only.
    /// </summary>
    private static OfficeClientSummary[] SortClientSummary(List<OfficeClientSummary> clientSummaries, OfficeClientDataSortCriteria[] sortCriteria, string filter, int startIndex, int count)
    {
        var allClients = new List<OfficeClientSummary>(clientSummaries);

        var comparer = new OfficeClientSummaryComparer(sortCriteria, filter);

        if (sortCriteria is not null && sortCriteria.Any(criteria => criteria != OfficeClientDataSortCriteria.Unsorted))
        {
            // The input list is sorted in place as well as the copy; the copy is what gets
            // filtered.
            clientSummaries.Sort(comparer.Compare);
            allClients.Sort(comparer);
        }
        else
        {
            // With null or all-Unsorted criteria the comparer is used only for filtering, so the
            // provider order is kept.
            allClients = clientSummaries;
        }

        var matchIndex = 0;
        var total = 0;
        var filteredClients = new List<OfficeClientSummary>();

        // Paging counts matching clients only, e.g. six matches with startIndex 2 and count 3
        // return the third to fifth with Index 2, 3 and 4.
        foreach (var clientSummary in allClients.Where(comparer.Matches))
        {
            if (matchIndex >= startIndex && total < count)
            {
                clientSummary.Index = matchIndex;
                total += 1;
                filteredClients.Add(clientSummary);
            }

            // A count of 0 breaks on the first match and returns an empty array; a negative count
            // never breaks and also adds nothing.
            if (total == count)
            {
                break;
            }

            matchIndex += 1;
        }

        return filteredClients.ToArray();
    }

    private OfficeSessionSummary LatestSessionSummary(OfficeClientId clientId, IOfficeSystem officeSystem)
    {
        OfficeSessionSummary latestSessionSummary = null;
        var clientIdToLoad = officeConvert.ToClientId(clientId);
        // Reads the client summary again through the connection only to get its latest session
        // summary.
        var sessionSummary = officeSystem.DataProvider.GetClientManager().LoadClientSummary(clientIdToLoad).LatestSessionSummary;
        if (sessionSummary != null)
        {
            // The session id is built from the office client id so it carries that client's
            // connection key.
            latestSessionSummary = OfficeConvert.ToSessionSummary(officeConvert.ToSessionId(clientId, sessionSummary.SessionId), sessionSummary);
        }
        return latestSessionSummary;
    }

    private void OnClientSummaryReady(OfficeClientSummary[] clientSummary)
    {
        // The first notification resolves the callback instance; the others below reuse it.
        callbacks.Value.ClientSummaryReady(clientSummary);
    }

    private void OnClientAdded(OfficeClientId[] clientIds)
    {
        callbacks.Value.ClientAdded(clientIds);
    }

    private void OnClientRemoved(OfficeClientId[] clientIds)
    {
        callbacks.Value.ClientRemoved(clientIds);
    }

    private void OnNewAudiogram(OfficeClientId clientId)
    {
        callbacks.Value.NewAudiogramAvailable(clientId);
    }

    private void OnClientChanged(OfficeClientId clientId)
    {
        callbacks.Value.ClientChanged(clientId);
    }
}
