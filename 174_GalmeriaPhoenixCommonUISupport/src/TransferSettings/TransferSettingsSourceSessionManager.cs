/*
 * Keeps three temporary sessions for the transfer-settings flow, one each for the current source,
 * a source candidate and a previous selection. Their ids live in the temporarySessions array; an
 * update method creates a session when it finds its id null, and closing clears the ids. The
 * UpdateTemporarySessions methods copy the fitting session into the candidate (only in certain
 * fitting modes) and into the previous-selection session. UpdateSession then copies the candidate
 * into the current source and records the static UpdateTime and IsSourceSessionModified. Event
 * subscriptions made in the constructor close all three when the tracked fitting session is loaded
 * or closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Extensions;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    /// <summary>
    /// Registered as a singleton export, so the temporary-session ids in temporarySessions are
    /// state shared by every caller.
    /// </summary>
    [Export(typeof(ITransferSettingsSourceSessionManager), IsSingleton = true)] 
    public class TransferSettingsSourceSessionManager : ITransferSettingsSourceSessionManager, ILoggable
    {
        /// <summary>
        /// Holds one entry per owner, fixed at construction; only the TemporarySessionId field
        /// inside each entry changes, set by CreateTemporarySession and cleared by
        /// CloseTemporarySession.
        /// </summary>
        private readonly TemporarySessionData[] temporarySessions;
        /// <summary>
        /// Every service is Lazy, so none is resolved before first use, except the event broker,
        /// which Subscribe resolves in the constructor.
        /// </summary>
        private readonly Lazy<ISessionManager> sessionManager;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IEventAggregator> eventBroker;
        private readonly Lazy<IFittingSupport> fittingSupport;

        private readonly Lazy<ILogging<TransferSettingsSourceSessionManager>> logging;
        /// <summary>
        /// Null when no logging was supplied, since that import is optional.
        /// </summary>
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// These three search the array on every read, so they return null until the matching
        /// session has been created and again after it is closed.
        /// </summary>
        private TemporarySessionId tsCurrentSourceSession => GetSessionByOwner(TemporarySessionOwner.CommonOwners.TransferSettingsSource);
        private TemporarySessionId tsSourceSessionCandidate => GetSessionByOwner(TemporarySessionOwner.CommonOwners.TransferSettingsSourceCandidate);
        private TemporarySessionId previousSelectionSession => GetSessionByOwner(TemporarySessionOwner.CommonOwners.PreviousSelection);

        [ImportingConstructor]
        public TransferSettingsSourceSessionManager(
            Lazy<ISessionManager> sessionManager,
            Lazy<IProgramManager> programManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IEventAggregator> eventBroker,
            Lazy<IFittingSupport> fittingSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<TransferSettingsSourceSessionManager>> logging = null)
        {
            this.logging = logging;
            this.sessionManager = sessionManager;
            this.programManager = programManager;
            this.eventBroker = eventBroker;
            this.fittingSupport = fittingSupport;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.temporarySessionManager = temporarySessionManager;

            // The entries are checked, created and closed in this order.
            temporarySessions = new[]
                                {
                                    new TemporarySessionData(TemporarySessionOwner.CommonOwners.TransferSettingsSource),
                                    new TemporarySessionData(TemporarySessionOwner.CommonOwners.TransferSettingsSourceCandidate),
                                    new TemporarySessionData(TemporarySessionOwner.CommonOwners.PreviousSelection)
                                };

            // Subscribing in the constructor keeps the close handlers active for the whole life of
            // the instance.
            Subscribe();
        }

        /// <summary>
        /// Both are static, so the values set by the last UpdateSession can be read without the
        /// instance.
        /// </summary>
        public static DateTime UpdateTime { get; set; }
        public static bool IsSourceSessionModified { get; private set; }

        public void UpdateSession()
        {
            // All three sessions must exist before the copy, because none is created before the
            // first update call and a close clears every id.
            CheckIfTemporarySessionsExistAndRecreateThemIfNecessary(temporarySessions); 

            // Copies the candidate's data into the current source session.
            sessionManager.Value.CopySessionData(tsSourceSessionCandidate.SessionId, tsCurrentSourceSession.SessionId);

            UpdateTime = DateTime.Now;
            // Modified here means that the resulting source session's summary does not mark it as
            // saved.
            IsSourceSessionModified = !sessionManager.Value.GetSessionSummary(tsCurrentSourceSession.SessionId).IsSaved;
        }

        public void UpdateTemporarySessionsStoringPreviousSelection()
        {
            // The current source is left out of the check, so this method never creates it; only
            // the candidate and previous-selection sessions are ensured.
            CheckIfTemporarySessionsExistAndRecreateThemIfNecessary(temporarySessions.Where(session => session.Owner != TemporarySessionOwner.CommonOwners.TransferSettingsSource).ToArray()); 

            // The candidate is refreshed only when the fitting session is in PersonalizedFit;
            // otherwise it keeps what it held before.
            if (CheckIfSelectionIsInTuningMode(fittingSupport.Value.SessionId))
            {
                sessionManager.Value.CopySessionData(fittingSupport.Value.SessionId, tsSourceSessionCandidate.SessionId);
            }

            // The previous-selection session is overwritten with the fitting session on every
            // call, whatever the mode.
            sessionManager.Value.CopySessionData(fittingSupport.Value.SessionId, previousSelectionSession.SessionId);
        }

        public void UpdateTemporarySessionsStoringPreviousSelectionForDemoFlex()
        {
            CheckIfTemporarySessionsExistAndRecreateThemIfNecessary(temporarySessions.Where(session => session.Owner != TemporarySessionOwner.CommonOwners.TransferSettingsSource).ToArray()); 

            // Works like the method above, except that SpeedFit also qualifies for refreshing the
            // candidate.
            if (CheckIfSelectionIsInAnyFittingModes(fittingSupport.Value.SessionId, new List<FittingMode>() { FittingMode.SpeedFit, FittingMode.PersonalizedFit }))
            {
                sessionManager.Value.CopySessionData(fittingSupport.Value.SessionId, tsSourceSessionCandidate.SessionId);
            }

            sessionManager.Value.CopySessionData(fittingSupport.Value.SessionId, previousSelectionSession.SessionId);
        }


        public string GetSessionId()
        {
            // Null before the first UpdateSession and after the sessions have been closed.
            return tsCurrentSourceSession?.SessionId;
        }

        public int NumberOfProgramsInSourceSession()
        {
            if (GetSessionId() == null) return 0;
            // Returns 0 both when there is no source session and when the program manager returns
            // null.
            return programManager.Value.GetAvailablePrograms(GetSessionId())?.Length ?? 0;
        }

        /// <summary>
        /// Gathers the flags that compare a detected instrument pair with the selection stored in
        /// the given session; IsAnyPreviousSelectionInTuning reads the first active candidate
        /// session instead of the given one.
        /// </summary>
        public PreviousSelectionData GetPreviousSelectionData(string sessionIdWithPreviousSelection, Sideable<InstrumentKey> detectedInstruments, bool allowDifferentRemovableSpeaker)
        {
            return new PreviousSelectionData(
                HasDetectedHISystemAtLeastTheSameReleasePackageVersion(sessionIdWithPreviousSelection, detectedInstruments),
                IsDetectedHISystemCompatible(sessionIdWithPreviousSelection, detectedInstruments, allowDifferentRemovableSpeaker),
                IsAnyPreviousSelectionInTuning(),
                IsPreviousSelectionInTuning(sessionIdWithPreviousSelection),
                IsNewClientScenario(sessionIdWithPreviousSelection),
                sessionIdWithPreviousSelection);
        }

        /// <summary>
        /// Only entries whose id is null are recreated, because passing an entry with a non-null id
        /// to CreateTemporarySession throws.
        /// </summary>
        private void CheckIfTemporarySessionsExistAndRecreateThemIfNecessary(TemporarySessionData[] sessionsToCheck)
        {
            var temporarySessionsToCreate = new List<TemporarySessionData>();

            foreach (var tmp in sessionsToCheck)
            {
                if (!CheckIfTemporarySessionExists(tmp.TemporarySessionId)) temporarySessionsToCreate.Add(tmp);
            }

            if (temporarySessionsToCreate.Any()) CreateTemporarySessions(temporarySessionsToCreate.ToArray());
        }

        private bool CheckIfTemporarySessionExists(TemporarySessionId temporarySession)
        {
            // Existence here means only that an id is held; whether that session is still active
            // is not checked.
            return temporarySession != null;
        }

        private bool IsNewClientScenario(string sessionIdWithPreviousSelection)
        {
            // True when no side of the stored selection has an instrument key, for example a
            // session in which nothing has been selected yet.
            return instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionIdWithPreviousSelection).AsEnumerable().All(instrumentKey => instrumentKey == null);
        }

        private bool IsPreviousSelectionInTuning(string sessionIdWithPreviousSelection)
        {
            return sessionManager.Value.GetSessionSummary(sessionIdWithPreviousSelection).FittingMode == FittingMode.PersonalizedFit;
        }

        private bool IsAnyPreviousSelectionInTuning()
        {
            return sessionManager.Value.GetSessionSummary(temporarySessionManager.Value.GetFirstActiveSession(TemporarySessionOwner.CommonOwners.TransferSettingsSourceCandidate)).FittingMode == FittingMode.PersonalizedFit;
        }

        private Sideable<bool> HasDetectedHISystemAtLeastTheSameReleasePackageVersion(string sessionIdWithPreviousSelection, Sideable<InstrumentKey> detectedInstruments)
        {
            var selectedBaseProfilesKeys = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionIdWithPreviousSelection);
            // The detected keys are copied into a new Sideable that holds only Left and Right.
            var foundInstrumentKeys = new Sideable<InstrumentKey> { Left = detectedInstruments.Left, Right = detectedInstruments.Right };

            // The detected keys are passed first and the stored keys second, the reverse of the
            // order used for AreSelectionsCompatible below.
            return instrumentSelectionManager.Value.HasHigherOrEqualReleasePackageVersion(foundInstrumentKeys, selectedBaseProfilesKeys);
        }

        private Sideable<bool> IsDetectedHISystemCompatible(string sessionIdWithPreviousSelection, Sideable<InstrumentKey> detectedInstruments, bool allowDifferentRemovableSpeaker)
        {
            var selectedBaseProfilesKeys = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionIdWithPreviousSelection);
            var foundInstrumentKeys = new Sideable<InstrumentKey> { Left = detectedInstruments.Left, Right = detectedInstruments.Right };

            return instrumentSelectionManager.Value.AreSelectionsCompatible(selectedBaseProfilesKeys, foundInstrumentKeys, allowDifferentRemovableSpeaker);
        }

        private bool CheckIfSelectionIsInAnyFittingModes(string sessionId, IEnumerable<FittingMode> modes)
        {
            var modesList = modes.ToList();
            // An empty mode list returns false without loading the session summary, and modes is
            // enumerated only once because it is copied into a list.
            if (!modesList.Any()) return false;

            var sessionSummary = sessionManager.Value.GetSessionSummary(sessionId);
            return modesList.Contains(sessionSummary.FittingMode);
        }
        
        private bool CheckIfSelectionIsInTuningMode(string sessionId)
        {
            var sessionSummary = sessionManager.Value.GetSessionSummary(sessionId);
            return sessionSummary.FittingMode == FittingMode.PersonalizedFit;
        }

        private void Subscribe()
        {
            eventBroker.Value.Subscribe<SessionDataLoadedEvent>(OnSessionDataLoaded);
            eventBroker.Value.Subscribe<SessionClosedEvent>(OnSessionClosed);
        }

        public void CloseTemporarySessions()
        {
            foreach (var tmp in temporarySessions)
            {
                // The field is passed by ref, so clearing it in CloseTemporarySession updates the
                // shared entry, and the owner lookups return null afterwards.
                CloseTemporarySession(ref tmp.TemporarySessionId);
            }
        }

        private void CloseTemporarySession(ref TemporarySessionId temporarySession)
        {
            if (temporarySession == null) return;

            // Only a session still active is closed. The id is cleared either way, so the next update
            // recreates the session.
            if (temporarySessionManager.Value.IsActiveSession(temporarySession))
            {
                temporarySessionManager.Value.CloseTemporarySession(temporarySession);
            }

            temporarySession = null;
        }

        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", "SessionDataLoadedEvent+TransferSettingsSourceSessionManager"))
            {
                // Events for other fitting sessions are ignored; only loading data into the
                // tracked fitting session discards the temporary sessions.
                if (e.FittingSessionId == fittingSupport.Value.SessionId)
                {
                    CloseTemporarySessions();
                }
            }
        }

        private void OnSessionClosed(SessionClosedEvent e)
        {
            // Uses the same filter as the load handler: closing the tracked fitting session closes
            // all three temporary sessions.
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                CloseTemporarySessions();
            }
        }

        private void CreateTemporarySessions(TemporarySessionData[] sessionsToCreate)
        {
            foreach (var tmp in sessionsToCreate)
            {
                CreateTemporarySession(ref tmp.TemporarySessionId, tmp.Owner);
            }
        }

        private void CreateTemporarySession(ref TemporarySessionId temporarySession, TemporarySessionOwner owner)
        {
            // Guards against losing track of a session that was never closed; the only caller
            // passes entries whose id is null.
            if (temporarySession != null)
                throw new ArgumentException(
                    "Temporary session with id: " + temporarySession.SessionId + " has not been closed yet! Close it first if you intend to recreate temporary for " + owner.Name);

            // The new id is written straight into the array entry through the ref parameter.
            temporarySession = temporarySessionManager.Value.StartTemporarySession(owner, false);
        }

        private TemporarySessionId GetSessionByOwner(TemporarySessionOwner sessionOwner)
        {
            // Returns null both when no entry has that owner and when the entry's session has not
            // been created yet.
            return temporarySessions.FirstOrDefault(session => session.Owner == sessionOwner)?.TemporarySessionId;
        }

        /// <summary>
        /// Pairs a fixed owner with a mutable id; the id is a field rather than a property so that
        /// it can be passed by ref.
        /// </summary>
        private class TemporarySessionData
        {
            public TemporarySessionData(TemporarySessionOwner owner)
            {
                Owner = owner;
            }

            public TemporarySessionId TemporarySessionId;
            public TemporarySessionOwner Owner { get; }
        }
    }
}
