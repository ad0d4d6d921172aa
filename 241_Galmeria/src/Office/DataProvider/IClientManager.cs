/*
 * Client-level operations of a data provider: create, list, load, save and remove clients, choose
 * the active one, reach a client's session manager, and read or write instrument logging, in-situ
 * RECD measurements, profiles and audiograms, each keyed by client id.
 */
using System.Collections.Generic;

namespace Galmeria.Office.DataProvider
{
    public interface IClientManager
    {
        bool IsReadOnly { get; }

        IClientData CreateClient();

        IClientId GetActiveClientId();
        IList<IClientId> GetClientIds();

        /// <summary>
        /// Lets a caller test for a session manager before calling GetSessionManager.
        /// </summary>
        bool HasSessionManager(IClientId clientId);
        ISessionManager GetSessionManager(IClientId clientId);

        IClientSummary LoadClientSummary(IClientId clientId);
        IClientData LoadClientData(IClientId clientId);

        void CleanUpAfterClient(IClientId clientId);
        void RemoveClient(IClientId clientId);
        void RemoveClients(IList<IClientId> clientIds);

        IClientData SaveClientData(IClientData clientData);

        void SetActiveClient(IClientId clientId);

        IList<IDataProviderItem> LoadAllInstrumentLoggings(IClientId clientId);
        /// <summary>
        /// Instrument logging and in-situ RECD data are saved here as whole lists per client.
        /// </summary>
        void SaveInstrumentsLogging(IClientId clientId, IList<IDataProviderItem> instrumentLoggingData);

        IList<IDataProviderItem> LoadAllInSituRECDMeasurements(IClientId clientId);
        void SaveInSituRECDMeasurement(IClientId clientId, IList<IDataProviderItem> inSituRECDMeasurementData);

        bool HasFittingSessions(IClientId clientId);
        /// <summary>
        /// formatVersion defaults to null, so callers may omit it.
        /// </summary>
        ISessionData LoadLatestClientProfile(IClientId clientId, int? formatVersion = null);

        /// <summary>
        /// Looked up by an office audiogram integer id rather than by client.
        /// </summary>
        IAudiogramData GetAudiogram(int officeAudiogramId);
        IAudiogramData[] GetAllAudiograms(IClientId clientId);
    }
}
