/*
 * Resolves a session id to session data through session storage and passes it to the paired
 * manager, timing each call with a performance sensor. Reads use GetSessionForRead.
 * ApplyFineTuning takes a write session, lets the manager change it, commits only when the session
 * reports that it is not saved, and then disposes the write handle. The wrapper keeps no state of
 * its own beyond the injected manager, the storage and the optional logger.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    /// <summary>
    /// Wrapper for Fine Tuning Assistant Manager implementation.
    /// This class is exported instead of implementation so that we don't have to export directly the implementation which is paired
    /// </summary>
    [Export("Implementation", new[] { typeof(IFineTuningAssistantManager) }, IsSingleton = true)]
    internal class FineTuningAssistantManagerWrapper : IFineTuningAssistantManager, ILoggable
    {
        private readonly FineTuningAssistantManager fineTuningAssistantManager;
        private readonly ISessionStorage            sessionStorage;

        [ImportingConstructor]
        internal FineTuningAssistantManagerWrapper(
            FineTuningAssistantManager fineTuningAssistantManager,
            ISessionStorage            sessionStorage,
            [Instance(IsOptional = true)] ILogging<FineTuningAssistantManagerWrapper>? logging = null)
        {
            this.fineTuningAssistantManager = fineTuningAssistantManager;
            this.sessionStorage = sessionStorage;
            // Logging stays null when no logger is supplied, since the import is marked optional.
            this.Logging        = logging;
        }

        /// <inheritdoc />
        public ILogging? Logging { get; private set; }

        /// <inheritdoc/>
        public Category[] GetFineTuningTree(string fittingSessionId)
        {
            using (this.Log().CreatePerformanceSensor("FineTuningAssistantManager", nameof(this.GetFineTuningTree)))
            {
                // The manager only receives session data; turning the id into a session is done
                // here.
                var sessionData = this.sessionStorage.GetSessionForRead(fittingSessionId);
                return this.fineTuningAssistantManager.GetFineTuningTree(sessionData);
            }
        }

        /// <inheritdoc/>
        public void ApplyFineTuning(string fittingSessionId, FineTuningAssistantPath fineTuningAssistantPath, Sideable<string> solutionIds)
        {
            using (this.Log().CreatePerformanceSensor("FineTuningAssistantManager", nameof(this.ApplyFineTuning)))
            {
                // When the write session cannot be obtained, nothing is applied and the method
                // returns without raising anything to the caller.
                if (this.sessionStorage.TryGetSessionForWrite(fittingSessionId, out var fittingSession))
                {
                    // The using block disposes the write handle after the apply and the optional
                    // commit, including when ApplyFineTuning throws.
                    using (fittingSession)
                    {
                        this.fineTuningAssistantManager.ApplyFineTuning(fittingSession.Session, fineTuningAssistantPath, solutionIds);
                        if (!fittingSession.Session.IsSaved)
                        {
                            fittingSession.Commit();
                        }
                    }
                }
            }
        }

        ///<inheritdoc/>
        public SolutionInformation GetSolutionInformation(string fittingSessionId, string solutionId)
        {
            using (this.Log().CreatePerformanceSensor("FineTuningAssistantManager", nameof(this.GetSolutionInformation)))
            {
                var sessionData = sessionStorage.GetSessionForRead(fittingSessionId);
                return fineTuningAssistantManager.GetSolutionInformation(sessionData, solutionId);
            }
        }
    }
}
