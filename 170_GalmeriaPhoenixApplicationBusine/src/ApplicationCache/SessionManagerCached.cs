/*
 * Decorates the session manager so that closing a session also clears that session's entries in
 * the application cache. The class is registered as the singleton implementation of the session
 * manager interface. It wraps the inner implementation registered under "ServiceWrapperForCache",
 * which the base class exposes as Service. Every other member passes its arguments unchanged to
 * Service and returns its result, so nothing else here reads or fills the cache. Callers need no
 * call order beyond the inner service's own, but CloseSession always clears the cache before it
 * delegates.
 */
using System;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    using Galmeria.Phoenix.BusinessLogic.SessionManager;
    using Galmeria.Phoenix.Composition;
    using SessionManager = Galmeria.Phoenix.BusinessLogic.SessionManager.ISessionManager;

    /// <summary>
    /// Registered as a singleton for the session manager interface, so every consumer shares this
    /// instance and its cache controller.
    /// </summary>
    [Export(typeof(SessionManager), IsSingleton = true)]
    class SessionManagerCached : CachedServiceBase<SessionManager>, SessionManager
    {
        /// <summary>
        /// Cache controller used only by CloseSession to drop the entries held for a session id.
        /// </summary>
        readonly IApplicationCacheController cacheController;

        /// <summary>
        /// The wrapped service arrives as a Lazy and goes to the base class. This suggests the
        /// inner implementation is not built when this wrapper is constructed.
        /// </summary>
        [ImportingConstructor]
        public SessionManagerCached(
            [Instance("ServiceWrapperForCache")] Lazy<SessionManager> service,
            IApplicationCacheController cacheController)
            : base(service)
        {
            this.cacheController = cacheController;
        }

        /// <summary>
        /// Passes straight through: opening a session needs no cache work here.
        /// </summary>
        public void OpenSession(string sessionId) => Service.OpenSession(sessionId);
        /// <summary>
        /// Clears the cache, then closes the session in the inner service.
        /// </summary>
        public void CloseSession(string sessionId)
        {
            // Clearing comes first, so the session's cached entries are gone even if the inner
            // CloseSession throws. A later read for this id then cannot be served data left over
            // from the closed session.
            cacheController.Clear(sessionId);
            Service.CloseSession(sessionId);
        }

        /// <summary>
        /// The load and query members below go straight to the inner service. Their results are not
        /// stored here, although the class sits in the cache layer.
        /// </summary>
        public ValidatedOfficeSessionSummary[] LoadValidatedOfficeSessionsWithInstruments(string officeClientIdSerialized) => Service.LoadValidatedOfficeSessionsWithInstruments(officeClientIdSerialized);
        public ValidatedOfficeSessionSummary[] LoadOfficeSessions(string officeClientIdSerialized, ValidationResult[] includeResults) => Service.LoadOfficeSessions(officeClientIdSerialized, includeResults);
        public ValidatedOfficeSessionSummary LoadValidatedOfficeSession(string officeSessionIdSerialized) => Service.LoadValidatedOfficeSession(officeSessionIdSerialized);
        /// <summary>
        /// Awaits the inner task and returns its result, so an exception from the inner call
        /// surfaces when the caller awaits.
        /// </summary>
        public async Task<ValidatedOfficeSessionSummary> LoadValidatedOfficeSessionAsync(string officeSessionIdSerialized) => await Service.LoadValidatedOfficeSessionAsync(officeSessionIdSerialized);
        public SessionSummary GetSessionSummary(string sessionId) => Service.GetSessionSummary(sessionId);
        public void SaveInstrumentLoggingData(string sessionId, string officeClientIdSerialized, LocalizedFittingInformation localizedFittingInformation) => Service.SaveInstrumentLoggingData(sessionId, officeClientIdSerialized, localizedFittingInformation);

        public async Task LoadSessionDataAsync(string sessionId, string officeSessionIdSerialized) => await Service.LoadSessionDataAsync(sessionId, officeSessionIdSerialized);
        public async Task LoadFittingSessionDataAsync(string sessionId, string officeClientIdSerialized, string officeConnectionKeySerialized) => await Service.LoadFittingSessionDataAsync(sessionId, officeClientIdSerialized, officeConnectionKeySerialized);
        public async Task SaveSessionDataAsync(string sessionId, string officeClientIdSerialized, LocalizedFittingInformation localizedFittingInformation) => await Service.SaveSessionDataAsync(sessionId, officeClientIdSerialized, localizedFittingInformation);
        /// <summary>
        /// Source comes first and destination second, and they are passed on in that order.
        /// </summary>
        public void CopySessionData(string sourceSessionId, string destinationSessionId) => Service.CopySessionData(sourceSessionId, destinationSessionId);
        /// <summary>
        /// Unlike the copy methods, this one takes destination before source. Both are forwarded in
        /// the order received, so a caller must keep the arguments in this order.
        /// </summary>
        public void TransferMediumConnection(string destinationSessionId, string sourceSessionId) => Service.TransferMediumConnection(destinationSessionId, sourceSessionId);
        /// <summary>
        /// The Sideable wrapper is forwarded as received. This layer does not inspect it.
        /// </summary>
        public void SetDataProtection(string sessionId, Galmeria.Phoenix.Sideable<bool> newState) => Service.SetDataProtection(sessionId, newState);
        public void SetDataProtectionDueDate(string sessionId, Galmeria.Phoenix.Sideable<DateTime> dueDate) => Service.SetDataProtectionDueDate(sessionId, dueDate);
        public void SavePreferenceData(string sessionId, string officeConnectionKeySerialized) => Service.SavePreferenceData(sessionId, officeConnectionKeySerialized);
        public void UseLatestAudiogram(string sessionId) => Service.UseLatestAudiogram(sessionId);
        public void LoadLatestAudiogram(string sessionId, string officeClientIdSerialized) => Service.LoadLatestAudiogram(sessionId, officeClientIdSerialized);
        public void LoadAudiogram(string sessionId, string officeClientIdSerialized, string officeAudiogramDataId) => Service.LoadAudiogram(sessionId, officeClientIdSerialized, officeAudiogramDataId);
        public string GetActiveOfficeAudiogramId(string sessionId) => Service.GetActiveOfficeAudiogramId(sessionId);
        public OfficeAudiogramDifferencesSummary GetOfficeAudiogramDifferencesSummary(string sessionId, string officeClientIdSerialized) => Service.GetOfficeAudiogramDifferencesSummary(sessionId, officeClientIdSerialized);
        public void UseLatestPredictedRecd(string sessionId) => Service.UseLatestPredictedRecd(sessionId);
        public void UseLatestMeasuredRecd(string sessionId) => Service.UseLatestMeasuredRecd(sessionId);
        public void UseLatestAgeGroup(string sessionId) => Service.UseLatestAgeGroup(sessionId);
        public void LoadREMDataByType(string sessionId, string officeClientIdSerialized, RemDataType[] remData) => Service.LoadREMDataByType(sessionId, officeClientIdSerialized, remData);
        public bool CanProcessFastView(string officeConnectionKeySerialized) => Service.CanProcessFastView(officeConnectionKeySerialized);
        public int? MaxFastViewSize(string officeConnectionKeySerialized) => Service.MaxFastViewSize(officeConnectionKeySerialized);
        public void TransferCommunicationMediumDetectionData(string sourceSessionId, string destinationSessionId) => Service.TransferCommunicationMediumDetectionData(sourceSessionId, destinationSessionId);
        public bool HasInSituAudiogram(string officeClientIdSerialized) => Service.HasInSituAudiogram(officeClientIdSerialized);
        public void StartFittingSession(string sessionId, string officeConnectionKeySerialized, string applicationVersion) => Service.StartFittingSession(sessionId, officeConnectionKeySerialized, applicationVersion);
        public void CopyEusSessionData(string sourceSessionId, string destinationSessionId) => Service.CopyEusSessionData(sourceSessionId, destinationSessionId);
        public void PublishEndSessionDetailsEvent(string fittingSessionId, SessionSavingRequestTargets requestTargets) => Service.PublishEndSessionDetailsEvent(fittingSessionId, requestTargets);
    }
}
