/*
 * Wraps the client manager registered as "ErrorHandledImplementation" and is exported as the
 * "Implementation" of IOfficeClientManager. Two members route through the base class's error
 * handling. AddInstrumentLoggings uses ExecuteCommand, which catches any exception and passes the
 * action to retry storage, so the call returns normally. LoadLatestRemDataAsync uses
 * ExecuteQueryAsync, which returns the retry storage's AddQueryAsync result after a failure. All
 * other members forward their arguments unchanged, and their exceptions propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// Auto-generated wrapper for IOfficeClientManager.
    /// </summary>
    [Export("Implementation", new Type[] { typeof(IOfficeClientManager) }, IsSingleton = true)]
    public sealed class IOfficeClientManagerErrorHandlerWrapper : BaseErrorHandlerWrapper, IOfficeClientManager
    {
        // Inner manager; every member ends in a call on it, either directly or through the base
        // class's Execute methods.
        private readonly IOfficeClientManager officeClientManager;
        private readonly IQueryFeatureTogglesConfiguration featureTogglesConfiguration;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="IOfficeClientManagerErrorHandlerWrapper" /> class.
        /// </summary>
        /// <param name="officeRetryStorage">The office retry storage</param>
        /// <param name="officeClientManager">The underlying classes where the instructions are supposed to be executed.</param>
        /// <param name="featureTogglesConfiguration">Use query feature togggles</param>
        /// <param name="logging">Used for logging.</param>
        [ImportingConstructor]
        public IOfficeClientManagerErrorHandlerWrapper(
            [Instance("Implementation")] Lazy<IOfficeRetryStorage> officeRetryStorage,
            [Instance("ErrorHandledImplementation")] IOfficeClientManager officeClientManager,
            IQueryFeatureTogglesConfiguration featureTogglesConfiguration,
            [Instance(IsOptional = true)] Lazy<ILogging<BaseErrorHandlerWrapper>> logging = null)
            : base(officeRetryStorage, logging)
        {
            this.officeClientManager = officeClientManager;
            this.featureTogglesConfiguration = featureTogglesConfiguration;
        }

        /// <inheritdoc />
        public void AddAudiogram(OfficeClientId clientId, OfficeAudiogramData newAudiogram)
        {
            // Forwarded directly, so unlike AddInstrumentLoggings, a failure here is not sent to
            // retry storage.
            this.officeClientManager.AddAudiogram(clientId, newAudiogram);
        }

        /// <inheritdoc />
        public OfficeClientData AddClient(
            OfficeConnectionKey connection,
            OfficeClientData newClient)
        {
            // Returns whatever the inner manager returns for the new client on the given
            // connection.
            return this.officeClientManager.AddClient(connection, newClient);
        }

        /// <inheritdoc />
        public void AddInSituRECDMeasurements(
            OfficeClientId clientId,
            IList<DataItem> inSituRECDMeasurements)
        {
            this.officeClientManager.AddInSituRECDMeasurements(clientId, inSituRECDMeasurements);
        }

        /// <inheritdoc />
        public void AddInstrumentLoggings(OfficeClientId clientId, IList<DataItem> instrumentLoggings)
        {
            // The connection key is taken from clientId before ExecuteCommand runs, so a null
            // clientId throws to the caller. Any exception from the inner call is caught, and the
            // captured action, with its clientId and loggings, is handed to retry storage's
            // AddCommand, so the caller sees no error.
            ExecuteCommand(() => this.officeClientManager.AddInstrumentLoggings(clientId, instrumentLoggings), nameof(this.AddInstrumentLoggings), clientId.ConnectionKey);
        }

        /// <inheritdoc />
        public OfficeAudiogramData[] GetAllAudiograms(OfficeClientId clientId)
        {
            return this.officeClientManager.GetAllAudiograms(clientId);
        }

        /// <inheritdoc />
        public OfficeAudiogramData GetAudiogram(
            OfficeClientId clientId,
            string officeAudiogramId)
        {
            return this.officeClientManager.GetAudiogram(clientId, officeAudiogramId);
        }

        /// <inheritdoc />
        public OfficeClientData LoadClient(OfficeClientId clientId)
        {
            return this.officeClientManager.LoadClient(clientId);
        }

        /// <inheritdoc />
        public OfficeClientRepositorySummary LoadClientRepositorySummary(
            OfficeConnectionKey connection)
        {
            return this.officeClientManager.LoadClientRepositorySummary(connection);
        }

        /// <inheritdoc />
        public OfficeClientSummary[] LoadClientSummary(
            OfficeConnectionKey connection,
            OfficeClientDataSortCriteria[] sortMethod,
            string filter,
            int startIndex,
            int count)
        {
            // Paged, sorted and filtered listing; the arrays and filter string are passed on as
            // given, including null.
            return this.officeClientManager.LoadClientSummary(connection, sortMethod, filter, startIndex, count);
        }

        /// <inheritdoc />
        public OfficeClientSummary LoadClientSummary(OfficeClientId clientId)
        {
            // Single-client overload of the paged listing above.
            return this.officeClientManager.LoadClientSummary(clientId);
        }

        /// <inheritdoc />
        public OfficeClientSummary[] LoadClientSummaryWithoutSessionInfo(
            OfficeConnectionKey connection,
            int startIndex,
            int count)
        {
            return this.officeClientManager.LoadClientSummaryWithoutSessionInfo(connection, startIndex, count);
        }

        /// <inheritdoc />
        public IList<DataItem> LoadInSituRECDMeasurements(OfficeClientId clientId)
        {
            return this.officeClientManager.LoadInSituRECDMeasurements(clientId);
        }

        /// <inheritdoc />
        public IList<DataItem> LoadInstrumentLoggings(OfficeClientId clientId)
        {
            return this.officeClientManager.LoadInstrumentLoggings(clientId);
        }

        /// <inheritdoc />
        public OfficeAudiogramData LoadLatestAudiogram(OfficeClientId clientId)
        {
            return this.officeClientManager.LoadLatestAudiogram(clientId);
        }

        /// <inheritdoc />
        public OfficeSessionData LoadLatestClientProfile(
            OfficeClientId clientId,
            int? formatVersion = null)
        {
            // A null formatVersion is passed on as null, and the inner manager decides what that
            // means.
            return this.officeClientManager.LoadLatestClientProfile(clientId, formatVersion);
        }

        /// <inheritdoc />
        public OfficeRemData LoadLatestRemData(OfficeClientId clientId)
        {
            return this.officeClientManager.LoadLatestRemData(clientId);
        }

        /// <inheritdoc />
        public async Task<OfficeRemData>
            LoadLatestRemDataAsync(OfficeClientId clientId)
        {
            // On failure the awaited result comes from retry storage's AddQueryAsync under the
            // name LoadLatestRemDataAsync instead of from the inner manager. The synchronous
            // LoadLatestRemData above has no such handling.
            return await ExecuteQueryAsync(() => this.officeClientManager.LoadLatestRemDataAsync(clientId), nameof(this.LoadLatestRemDataAsync), clientId.ConnectionKey);
        }

        /// <inheritdoc />
        public OfficeRemData LoadLatestRemDataByModuleId(
            OfficeClientId clientId,
            int moduleId)
        {
            return this.officeClientManager.LoadLatestRemDataByModuleId(clientId, moduleId);
        }

        /// <inheritdoc />
        public void RemoveClient(OfficeClientId[] clientIds)
        {
            // The whole id array goes to the inner manager in one call.
            this.officeClientManager.RemoveClient(clientIds);
        }

        /// <inheritdoc />
        public void RequestClientSummary(
            OfficeConnectionKey connection,
            OfficeClientDataSortCriteria[] sortMethod,
            string filter,
            int startIndex,
            int count)
        {
            // Takes the same arguments as the paged LoadClientSummary, but returns nothing to the
            // caller.
            this.officeClientManager.RequestClientSummary(connection, sortMethod, filter, startIndex, count);
        }

        /// <inheritdoc />
        public void RequestClientSummaryWithoutSessionInfo(
            OfficeConnectionKey connection,
            int startIndex,
            int count)
        {
            this.officeClientManager.RequestClientSummaryWithoutSessionInfo(connection, startIndex, count);
        }

        /// <inheritdoc />
        public void SetActiveClient(OfficeClientId clientId)
        {
            this.officeClientManager.SetActiveClient(clientId);
        }

        /// <inheritdoc />
        public void UpdateClient(OfficeClientData updatedClient)
        {
            // The updated client is forwarded as is, and failures propagate to the caller.
            this.officeClientManager.UpdateClient(updatedClient);
        }
    }
}
