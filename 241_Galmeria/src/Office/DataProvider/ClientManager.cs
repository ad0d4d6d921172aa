/*
 * Exposes client-level operations over a data accessor: creating, loading, saving and removing
 * clients, tracking the active client, and handing out one cached session manager per client. Most
 * members forward to the accessor inside a try block and rethrow any failure as an
 * OasDataProviderException, so callers catch a single exception type. Removal keeps three pieces
 * of state in step: the accessor's store, the active client id, which is cleared when the removed
 * client was active, and the session manager cache. The logging, measurement, profile and
 * audiogram members at the end forward calls without that wrapping.
 */
namespace Galmeria.Office.DataProvider
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Galmeria.Phoenix.BusinessLogic.OasDataProvider;

    internal class ClientManager : IClientManager
    {
        private readonly IDataAccessor dataAccessor;
        private readonly bool isSessionManagementSupported;
        /// <summary>
        /// Cache of session managers keyed by client id. Entries are created on first request in
        /// GetSessionManager and dropped when their client is removed.
        /// </summary>
        private readonly Dictionary<IClientId, ISessionManager> sessionManagers = new Dictionary<IClientId, ISessionManager>();

        
        /// <summary>
        /// isSessionManagementSupported is fixed for the lifetime of the manager and decides what
        /// HasSessionManager returns for every client.
        /// </summary>
        public ClientManager(IDataAccessor dataAccessor, bool isSessionManagementSupported)
        {
            this.dataAccessor = dataAccessor;
            this.isSessionManagementSupported = isSessionManagementSupported;
        }

        /// <summary>
        /// Gets a value that indicates whether the data source
        /// does not allow adding or removing clients.
        /// </summary>
        /// <value><c>true</c> if the data source is read-only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            get
            {
                try
                {
                    return dataAccessor.IsClientReadOnly;
                }
                catch (Exception ex)
                {
                    throw new OasDataProviderException(ex);
                }
            }
        }

        public IClientData CreateClient()
        {
            try
            {
                return this.dataAccessor.CreateClient();
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public IClientId GetActiveClientId()
        {
            try
            {
                return this.dataAccessor.GetActiveClientId();
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public IList<IClientId> GetClientIds()
        {
            try
            {
                return this.dataAccessor.LoadClientIds();
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        /// <summary>
        /// The answer does not depend on clientId; it is the flag given at construction.
        /// </summary>
        public bool HasSessionManager(IClientId clientId)
        {
            try
            {
                return this.isSessionManagementSupported;
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public ISessionManager GetSessionManager(IClientId clientId)
        {
            try
            {
                // The NotSupportedException raised here is caught below and reaches the caller
                // wrapped in an OasDataProviderException.
                if (!HasSessionManager(clientId))
                {
                    throw new NotSupportedException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Session management not supported by data provider."));
                }

                // Client data is loaded only once per client. Later calls reuse the cached
                // manager, which keeps working on the data loaded the first time.
                if (!this.sessionManagers.Keys.Contains(clientId))
                {
                    IClientData client = this.LoadClientData(clientId);
                    this.sessionManagers[clientId] = new SessionManager(dataAccessor, client);
                }
                return this.sessionManagers[clientId];
            }
            catch (Exception ex)
            {
                // LoadClientData already wraps its failures, so those are rethrown as they are
                // instead of being wrapped a second time.
                if (ex is OasDataProviderException)
                {
                    throw;
                }
                throw new OasDataProviderException(ex);
            }
        }

        public IClientSummary LoadClientSummary(IClientId clientId)
        {
            try
            {
                return this.dataAccessor.LoadClientSummary(clientId);
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public IClientData LoadClientData(IClientId clientId)
        {
            try
            {
                return this.dataAccessor.LoadClientData(clientId);
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public void CleanUpAfterClient(IClientId clientId)
        {
            try
            {
                dataAccessor.CleanUpAfterClient(clientId);
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        /// <summary>
        /// Removes the container of the given client.
        /// Clients belonging to other data providers
        /// will not be altered in this call.
        /// </summary>
        /// <param name="clientId">ID of the client.</param>
        public void RemoveClient(IClientId clientId)
        {
            try
            {
                // A null id is a no-op once the accessor is initialized; otherwise the call goes
                // on to the accessor.
                if (clientId == null && this.dataAccessor.IsInitialized)
                {
                    return;
                }
                // Read before the removal so the comparison below uses the id that was active when
                // the call started.
                var activeClientId = this.dataAccessor.GetActiveClientId();
                this.dataAccessor.RemoveClient(clientId);
                if (Equals(activeClientId, clientId))
                {
                    this.SetActiveClient(null);
                }
                // Drops the cached session manager, so a later GetSessionManager for the same id
                // builds a new one from freshly loaded data.
                this.sessionManagers.Remove(clientId);
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        /// <summary>
        /// Removes the containers of the given clients.
        /// Clients belonging to other data providers
        /// will not be altered in this call.
        /// </summary>
        /// <param name="clientIds">The client ids.</param>
        public void RemoveClients(IList<IClientId> clientIds)
        {
            // Thrown outside the try block, so a null list reaches the caller as an
            // ArgumentNullException, not wrapped.
            if (clientIds == null)
            {
                throw new ArgumentNullException("clientIds");
            }

            try
            {
                // An empty list is a no-op once the accessor is initialized.
                if (clientIds.Count == 0 && this.dataAccessor.IsInitialized)
                {
                    return;
                }
                var activeClientId = this.dataAccessor.GetActiveClientId();
                this.dataAccessor.RemoveClients(clientIds);
                // If the list held the active client, the active client is cleared, as in
                // RemoveClient.
                if (clientIds.Contains(activeClientId))
                {
                    this.SetActiveClient(null);
                }
                foreach (var clientId in clientIds)
                {
                    this.sessionManagers.Remove(clientId);
                }
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public IClientData SaveClientData(IClientData clientData)
        {
            try
            {
                // Checks the data against this accessor's connection handle before saving. A
                // failed check is wrapped like any accessor error, and the save is not reached.
                DataToolbox.CheckClientDataConsistency(clientData, this.dataAccessor.ConnectionHandle);
                return this.dataAccessor.SaveClientData(clientData);
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        public void SetActiveClient(IClientId clientId)
        {
            try
            {
                dataAccessor.SetActiveClientId(clientId);
            }
            catch (Exception ex)
            {
                throw new OasDataProviderException(ex);
            }
        }

        /// <summary>
        /// This and the following members forward to the accessor without the try/catch wrapping,
        /// so their exceptions reach the caller unchanged.
        /// </summary>
        public IList<IDataProviderItem> LoadAllInstrumentLoggings(IClientId clientId)
        {
            return this.dataAccessor.LoadAllInstrumentLoggings(clientId);
        }

        public void SaveInstrumentsLogging(IClientId clientId, IList<IDataProviderItem> instrumentLoggingData)
        {
            // Items are added one at a time, so if one fails, the earlier ones have already been
            // passed to the accessor. A null list throws when enumeration starts.
            foreach (var data in instrumentLoggingData)
            {
                this.dataAccessor.AddInstrumentLogging(clientId, data);
            }
        }

        public IList<IDataProviderItem> LoadAllInSituRECDMeasurements(IClientId clientId)
        {
            return this.dataAccessor.LoadAllInSituRECDMeasurementData(clientId);
        }

        public void SaveInSituRECDMeasurement(IClientId clientId, IList<IDataProviderItem> inSituRECDMeasurementData)
        {
            foreach (var data in inSituRECDMeasurementData)
            {
                this.dataAccessor.AddInSituRECDMeasurementData(clientId, data);
            }
        }

        public bool HasFittingSessions(IClientId clientId)
        {
            return this.dataAccessor.HasFittingSessions(clientId);
        }

        public ISessionData LoadLatestClientProfile(IClientId clientId, int? formatVersion = null)
        {
            return this.dataAccessor.LoadLatestClientProfile(clientId, formatVersion);
        }

        public IAudiogramData GetAudiogram(int officeAudiogramId)
        {
            return this.dataAccessor.GetAudiogram(officeAudiogramId);
        }

        public IAudiogramData[] GetAllAudiograms(IClientId clientId)
        {
            return this.dataAccessor.GetAllAudiograms(clientId);
        }
    }
}
