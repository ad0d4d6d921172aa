/*
 * Wraps the session manager registered as "ErrorHandledImplementation" and is exported as the
 * "Implementation" of IOfficeSessionManager, forwarding each call to it. Only AddSessionAsync goes
 * through the base class's ExecuteQueryAsync. If that call throws, the exception and the call are
 * handed to the lazily resolved retry storage, and its AddQueryAsync result is returned instead.
 * Every other member calls the inner manager directly, so its exceptions reach the caller.
 */
using System;
using System.Threading.Tasks;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// Auto-generated wrapper for IOfficeSessionManager.
    /// </summary>
    [Export("Implementation", new Type[] { typeof(IOfficeSessionManager) }, IsSingleton = true)]
    public sealed class ErrorHandlerWrapperIOfficeSessionManager : BaseErrorHandlerWrapper, IOfficeSessionManager
    {
        // Inner manager that does the real work; every member here ends in a call on it.
        private readonly IOfficeSessionManager officeSessionManager;
        private readonly IQueryFeatureTogglesConfiguration featureTogglesConfiguration;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ErrorHandlerWrapperIOfficeSessionManager" /> class.
        /// </summary>
        /// <param name="officeRetryStorage">The office retry storage</param>
        /// <param name="officeSessionManager">The underlying classes where the instructions are supposed to be executed.</param>
        /// <param name="featureTogglesConfiguration">Use query feature togggles</param>
        /// <param name="logging">Used for logging.</param>
        [ImportingConstructor]
        public ErrorHandlerWrapperIOfficeSessionManager(
            [Instance("Implementation")] Lazy<IOfficeRetryStorage> officeRetryStorage,
            [Instance("ErrorHandledImplementation")] IOfficeSessionManager officeSessionManager,
            IQueryFeatureTogglesConfiguration featureTogglesConfiguration,
            [Instance(IsOptional = true)] Lazy<ILogging<BaseErrorHandlerWrapper>> logging = null)
            : base(officeRetryStorage, logging)
        {
            this.officeSessionManager = officeSessionManager;
            this.featureTogglesConfiguration = featureTogglesConfiguration;
        }

        /// <inheritdoc />
        public void ClearActiveSession(OfficeClientId clientId)
        {
            this.officeSessionManager.ClearActiveSession(clientId);
        }

        /// <inheritdoc />
        public async Task
            RemoveSessionsAsync(OfficeSessionId[] sessionId)
        {
            // Awaited directly, so a failed removal throws to the caller and is not recorded for
            // retry.
            await this.officeSessionManager
                .RemoveSessionsAsync(sessionId);
        }

        /// <inheritdoc />
        public void SetActiveSession(OfficeSessionId sessionId)
        {
            this.officeSessionManager.SetActiveSession(sessionId);
        }

        /// <inheritdoc />
        public OfficeClientSessionSummary LoadClientSessionSummary(
            OfficeClientId clientId)
        {
            return this.officeSessionManager.LoadClientSessionSummary(clientId);
        }

        /// <inheritdoc />
        public async Task<OfficeClientSessionSummary>
            LoadClientSessionSummaryAsync(OfficeClientId clientId)
        {
            return await this.officeSessionManager.LoadClientSessionSummaryAsync(clientId);
        }

        /// <inheritdoc />
        public async Task<OfficeSessionData> AddSessionAsync(
            OfficeClientId clientId,
            OfficeSessionData newSessionData)
        {
            // clientId.ConnectionKey is read before the try in ExecuteQueryAsync, so a null
            // clientId throws here rather than reaching retry storage. The lambda captures
            // clientId and newSessionData, and the method name string identifies the call to the
            // retry storage.
            return await ExecuteQueryAsync(() => this.officeSessionManager.AddSessionAsync(clientId, newSessionData), nameof(this.AddSessionAsync), clientId.ConnectionKey);
        }

        /// <inheritdoc />
        public OfficeSessionData LoadSession(OfficeSessionId sessionId)
        {
            return this.officeSessionManager.LoadSession(sessionId);
        }

        /// <inheritdoc />
        public async Task<OfficeSessionData> LoadSessionAsync(
            OfficeSessionId sessionId)
        {
            return await this.officeSessionManager.LoadSessionAsync(sessionId);
        }

        /// <inheritdoc />
        public OfficeSessionData[] LoadSessions(
            OfficeClientId clientId,
            int startIndex,
            int count)
        {
            // startIndex and count are passed through unchecked, so any paging limits come from
            // the inner manager.
            return this.officeSessionManager.LoadSessions(clientId, startIndex, count);
        }

        /// <inheritdoc />
        public OfficeSessionSummary LoadSessionSummary(OfficeSessionId sessionId)
        {
            return this.officeSessionManager.LoadSessionSummary(sessionId);
        }

        /// <inheritdoc />
        public OfficeSessionSummary[] LoadSessionSummary(
            OfficeClientId clientId,
            int startIndex,
            int count)
        {
            // Overload paging summaries by client, while the overload above takes a single session
            // id.
            return this.officeSessionManager.LoadSessionSummary(clientId, startIndex, count);
        }

    }
}
