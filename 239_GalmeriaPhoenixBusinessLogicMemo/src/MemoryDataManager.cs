/*
 * Serves a fitting session's stored memory data, sound equalizer data and conversation-tracking
 * consent, reading and writing through session storage. Memory reads merge one-sided sessions that
 * share a start date into one two-sided entry. They can then collapse each entry onto one side by
 * on-time, filter the set through the variability controller and attach per-side summaries.
 * Consent writes run in one write transaction: they replace the patient's conversation-activity
 * consent, update matching memory sessions from temporary tracking data, clear the missing-consent
 * notification and commit, and only then raise a data-logging requery. The notification handler
 * uses the consent reader and the trimmer engine to decide whether that notification is shown or
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    [Serializable]
    public class PrioritizedExpression
    {
        public string AdviceId { get; set; }
        public int Priority { get; set; }
        public string Expression { get; set; }
    }

    /// <summary>
    /// Exported as one shared instance, so every caller uses the same injected services; no
    /// per-session state is kept, and each call reads the session from storage again.
    /// </summary>
    [Export("Implementation", typeof(IMemoryDataManager), IsSingleton = true)]
    class MemoryDataManager : IMemoryDataManager, ILoggable
    {
        /// <summary>
        /// The same id raises and removes the notification, so both calls must use this constant.
        /// </summary>
        public const string ConversationActivityConsentMissingMessageId = "ConversationActivityConsentMissingMessageId";
        private readonly AdviceConfiguration adviceConfigurationFactory;
        private readonly IFittingEngineEventBroker fittingEngineEventBroker;
        private readonly ISessionStorage sessionStorage;
        private readonly ISummaryCalculation summaryCalculation;
        private readonly IVariabilityController variabilityController;
        private readonly ITrimmerEngine trimmerEngine;
        private readonly IQueryHipcModel queryHipcModel;
        public ILogging Logging { get; }

        [ImportingConstructor]
        public MemoryDataManager(
            IFittingEngineEventBroker fittingEngineEventBroker,
            IAdviceConfiguration adviceConfigurationFactory,
            ISessionStorage sessionStorage,
            ISummaryCalculation summaryCalculation,
            IVariabilityController variabilityController,
            ITrimmerEngine trimmerEngine,
            IQueryHipcModel queryHipcModel,
            ILogging<MemoryDataManager> logging = null)
        {
            // Logging is optional and may stay null.
            Logging = logging;
            // The cast requires the concrete AdviceConfiguration type; any other implementation
            // throws InvalidCastException when this instance is constructed.
            this.adviceConfigurationFactory = (AdviceConfiguration)adviceConfigurationFactory;
            this.fittingEngineEventBroker = fittingEngineEventBroker;
            this.sessionStorage = sessionStorage;
            this.summaryCalculation = summaryCalculation;
            this.variabilityController = variabilityController;
            this.trimmerEngine = trimmerEngine;
            this.queryHipcModel = queryHipcModel;
        }

        /// <summary>
        /// Consolidates the stored sessions, can optionally reduce each entry to one side, filters
        /// them through the variability controller, and writes program and full summaries into
        /// every returned session.
        /// </summary>
        public Sideable<MemorySession[]> GetMemoryData(string fittingSessionId, bool filterOnTime = false)
        {
            var sessionData = sessionStorage?.GetSessionForRead(fittingSessionId);
            // ToArray runs the lazy consolidation once, so the loops below change these same
            // entries.
            var sourceData = ConsolidateMemorySessions(sessionData?.MemorySessions).ToArray();
            if (!sourceData.Any())
            {
                // Also the result when the session or its memory session list is missing.
                return new Sideable<MemorySession[]>();
            }

            if (filterOnTime)
            {
                // Every entry is moved onto Left when the instrument selection includes Left, and
                // onto Right otherwise.
                var selectedSide = sessionData != null && sessionData.InstrumentSelection.HasSide(StrictSide.Left)
                    ? StrictSide.Left
                    : StrictSide.Right;

                foreach (var sourceSession in sourceData)
                {
                    // With both sides present, the side with the lower LastSessionOnTime is
                    // picked, and Left on a tie; with one side present, the missing side is
                    // picked. Its Flip is therefore the side that is kept.
                    var sideWithMinOnTime = sourceSession.HasBoth()
                        ? sourceSession.Left.LastSessionOnTime > sourceSession.Right.LastSessionOnTime
                            ? StrictSide.Right
                            : StrictSide.Left
                        : sourceSession.HasSide(StrictSide.Left)
                            ? StrictSide.Right
                            : StrictSide.Left;
                    // Example: selected Left, Left on-time 5, Right on-time 8, so Left > Right is
                    // false. The minimum side is Left and the kept side is Right, so Right's data
                    // moves into the Left slot and Right is cleared.
                    sourceSession.Assign(selectedSide, sourceSession.Value(sideWithMinOnTime.Flip()));
                    sourceSession.Assign(selectedSide.Flip(), null);
                }
            }

            var memoryDataSet = variabilityController?.FilterSessions(sourceData, fittingSessionId);
            foreach (var side in memoryDataSet.StrictSides())
            {
                // The advice configuration is looked up per side, so each side's summaries use
                // their own configuration.
                var adviceConfiguration = adviceConfigurationFactory.GetAdviceConfiguration(fittingSessionId, side);
                // CalculateSummaries throws if the filtered array contains a null session.
                memoryDataSet.Value(side).ForEach(memorySession => { CalculateSummaries(memorySession, adviceConfiguration); });
            }

            return memoryDataSet ?? new Sideable<MemorySession[]>();
        }

        public string[] GetVariability(string fittingSessionId)
        {
            // The tab setup ids come first, then the features; duplicates are kept.
            var tabSetup = variabilityController.GetTabSetup(fittingSessionId);
            var features = variabilityController.AvailableFeatures(fittingSessionId);
            return tabSetup.Concat(features).ToArray();
        }

        /// <summary>
        /// Returns null when the session is missing or the patient has no consent list at all.
        /// Returns false when the list exists but holds no conversation-activity consent.
        /// </summary>
        public bool? GetConversationTrackingConsent(string fittingSessionId)
        {
            var sessionData = sessionStorage?.GetSessionForRead(fittingSessionId);

            if (sessionData != null)
            {
                var patient = sessionData.ClientData.ClinicalPatient;
                if (patient.ClientConsents == null)
                {
                    return null;
                }

                // The newest consent by ConsentChanged decides the result.
                return patient
                    .ClientConsents
                    .OfType<ConversationActivityConsent>()
                    .OrderByDescending(cv => cv.ConsentChanged)
                    .FirstOrDefault()
                    ?.ConsentGiven ?? false;
            }
            return null;
        }

        public void SetConversationTrackingConsent(string fittingSessionId, bool consentGiven)
        {
            using (var transaction = sessionStorage.GetSessionForWrite(fittingSessionId))
            {
                // Replaces the consent before the memory sessions are touched; all edits in this
                // block take effect through the Commit below.
                SetConsentOnClient(consentGiven, transaction);

                foreach (var side in new[] {StrictSide.Right, StrictSide.Left})
                {
                    // Temporary tracking data is read per side; a side without it is skipped.
                    var temporaryData = (ConversationTrackingDataObject)transaction.Session.TemporaryData.GetGeneralValue(side, "ConversationTracking");

                    if (temporaryData != null)
                    {
                        // Several sessions can share the start date; LastOrDefault takes the last
                        // one, and the null-conditional operators skip null entries or sides.
                        var memorySession = transaction.Session.MemorySessions.Where(ms => ms?
                            .Value(side)?.StartDate == temporaryData.SessionStartDate).LastOrDefault();

                        if (memorySession != null)
                        {
                            // Works on a copy, so zeroing never alters the temporary data itself.
                            var copiedConversationTracking = temporaryData.ConversationTracking.Copy();
                            // Refusal zeroes the six activity counters and marks the origin
                            // Unknown. Consent keeps the counters and marks it Merge.
                            if (consentGiven == false)
                            {
                                ResetConversationActivityData(copiedConversationTracking);
                                memorySession.Value(side).Origin = MemorySessionOrigin.Unknown;
                            }
                            else
                            {
                                memorySession.Value(side).Origin = MemorySessionOrigin.Merge;
                            }

                            memorySession.Value(side).ConversationTracking = copiedConversationTracking;
                        }
                    }
                }

                // Removed whichever value was chosen, since a consent decision now exists.
                fittingEngineEventBroker.RemoveNotificationCenterMessage(fittingSessionId, ConversationActivityConsentMissingMessageId);
                transaction.Commit();
            }
            // Raised only after the using block has ended, so listeners requery after the commit.
            fittingEngineEventBroker.DataLoggingRequerySuggested(fittingSessionId);
        }

        /// <summary>
        /// Acts only when a session exists, data logging is enabled on the instruments, and the
        /// conversation activity tab is among the available features.
        /// </summary>
        public void HandleConversationActivityNotificationCenter(string fittingSessionId)
        {
            var sessionData = sessionStorage?.GetSessionForRead(fittingSessionId);
            if (sessionData != null)
            {
                var isDataLoggingEnabled = IsDataLoggingEnabled(sessionData);
                if (isDataLoggingEnabled && variabilityController.AvailableFeatures(fittingSessionId).Contains(DataLoggingConstants.ConversationActivityTabId))
                {
                    var consent = GetConversationTrackingConsent(fittingSessionId);
                    // Null here means the patient has no consent list; a refused or absent
                    // conversation consent returns false and removes the message.
                    if (consent == null)
                    {
                        fittingEngineEventBroker.DataLoggingConsentNotificationCenterMessage(
                            fittingSessionId,
                            ConversationActivityConsentMissingMessageId);
                    }
                    else
                    {
                        fittingEngineEventBroker.RemoveNotificationCenterMessage(
                            fittingSessionId,
                            ConversationActivityConsentMissingMessageId);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the session or its non-shared end-user settings are missing. Otherwise
        /// each side is null when that side or its equalizer data is absent.
        /// </summary>
        public Sideable<SoundEqualizerData[]> GetSoundEqualizerData(string fittingSessionId)
        {
            var sessionData = sessionStorage?.GetSessionForRead(fittingSessionId);
            if (sessionData?.NonSharedEndUserSettings != null)
            {
                Sideable<SoundEqualizerData[]> ret = new Sideable<SoundEqualizerData[]>();
                // The local function captures sessionData, which was checked above; the ! only
                // suppresses the nullable warning.
                SoundEqualizerData[] GetSideSoundEqualizerData(StrictSide side)
                {
                    if (sessionData!.NonSharedEndUserSettings.HasSide(side) == false)
                        return null;

                    var nonSharedEndUserSettings = sessionData.NonSharedEndUserSettings.Value(side);
                    var settingsSoundEqualizerData = nonSharedEndUserSettings?.SoundEqualizerData;
                    if(settingsSoundEqualizerData == null)
                        return null;

                    // Builds new SoundEqualizerData objects from the settings values rather than
                    // returning the stored entries.
                    var soundEqualizerData = settingsSoundEqualizerData
                        .Select(data => new SoundEqualizerData(data.Program,data.ProgramTemplate, data.Rationale, data.Values, data.IsEqualizerAvailable))
                        .ToArray();
                    return soundEqualizerData;
                }
                ret.Left = GetSideSoundEqualizerData(StrictSide.Left);
                ret.Right = GetSideSoundEqualizerData(StrictSide.Right);
                return ret;
            }

            return null;
        }

        /// <summary>
        /// Yields each start date shared by exactly one left-only session and one right-only
        /// session, the pairs that ConsolidateMemorySessions merges.
        /// </summary>
        private static IEnumerable<DateTime> GetStartDatesToConsolidate(Sideable<MemorySession>[] memorySessions)
        {
            if (memorySessions == null)
            {
                yield break;
            }
            // Despite its name, this holds the start date of every one-sided entry; Single
            // requires the entry to enumerate exactly one value.
            var startDatesWithBothLeftAndRight = memorySessions
                .Where(memorySession => memorySession.HasOne())
                .Select(memorySession => new { session = memorySession, sideSession = memorySession.AsEnumerable().Single() })
                .Select(i => i.sideSession.StartDate)
                .ToArray();

            if (startDatesWithBothLeftAndRight.Any() == false)
            {
                yield break;
            }

            var startDatesWithTwoSides = startDatesWithBothLeftAndRight
                .ToLookup(startDate => startDate);

            foreach (var startDateGrouping in startDatesWithTwoSides)
            {
                // Example: dates A, A, B give groups A (2) and B (1); only A can qualify.
                if (startDateGrouping.Count() == 2)
                {
                    // Two left-only sessions on the same date also count 2, but one rightSession
                    // is found, so that date is rejected.
                    var leftSession = memorySessions.FirstOrDefault(m => m.Left?.StartDate == startDateGrouping.Key && m.Right == null);
                    var rightSession = memorySessions.FirstOrDefault(m => m.Right?.StartDate == startDateGrouping.Key && m.Left == null);
                    if (leftSession != null && rightSession != null)
                    {
                        yield return startDateGrouping.Key;
                    }
                }
            }
        }

        /// <summary>
        /// Yields each merged pair first, then every remaining entry in input order.
        /// </summary>
        private static IEnumerable<Sideable<MemorySession>> ConsolidateMemorySessions(Sideable<MemorySession>[] memorySessions)
        {
            if (memorySessions == null)
            {
                yield break;
            }

            var consolidatedSessions = new List<Sideable<MemorySession>>();
            var startDatesToConsolidate = GetStartDatesToConsolidate(memorySessions);

            foreach (var startDate in startDatesToConsolidate)
            {
                // Two-sided sessions with the same date also match, which makes the count 3 and
                // leaves the date unmerged.
                var sessionsToConsolidate = memorySessions.Where(memorySession => memorySession.Left?.StartDate == startDate || memorySession.Right?.StartDate == startDate).ToList();
                if (sessionsToConsolidate.Count == 2)
                {
                    // The originals are recorded so the final loop leaves them out.
                    consolidatedSessions.AddRange(sessionsToConsolidate);
                    // Left comes from the left-only entry and Right from the right-only entry,
                    // giving one two-sided entry.
                    var left = sessionsToConsolidate.Single(session => session.HasSide(StrictSide.Left)).Left;
                    var right = sessionsToConsolidate.Single(session => session.HasSide(StrictSide.Right)).Right;
                    yield return new Sideable<MemorySession> { Left = left, Right = right };
                }
            }
            // This runs only after the first loop has filled consolidatedSessions. Except uses
            // default equality and also drops repeated entries.
            foreach (var sideable in memorySessions.Except(consolidatedSessions))
            {
                yield return sideable;
            }
        }

        /// <summary>
        /// Queries the data logging switch on every side through the wildcard locator. The result
        /// is true if any side's trimmer value is "Enable", in any letter case, and false when no
        /// locator is found.
        /// </summary>
        private bool IsDataLoggingEnabled(SessionData sessionData)
        {
            var isDataLoggingEnabled = false;
            var parameter = new TrimmerParameter(sessionData);
            var locators = trimmerEngine.QueryTrimmerLocator(
                parameter,
                "SystemPart=HearingInstrument\\Side=*\\Unit=DataLoggingAndLearning\\Name=DataLoggingOnOff");
            if (locators.Any())
            {
                isDataLoggingEnabled = trimmerEngine.GetTrimmers(parameter, locators).Any(
                    trimmer => trimmer.Value.Equals("Enable", StringComparison.OrdinalIgnoreCase));
            }

            return isDataLoggingEnabled;
        }

        private static void ResetConversationActivityData(ConversationTracking conversationTracking)
        {
            // Zeroes the full and environment counters for the simple, moderate and complex speech
            // levels.
            conversationTracking.SimpleSpeechFull = 0;
            conversationTracking.ModerateSpeechFull = 0;
            conversationTracking.ComplexSpeechFull = 0;
            conversationTracking.SimpleSpeechEnv = 0;
            conversationTracking.ModerateSpeechEnv = 0;
            conversationTracking.ComplexSpeechEnv = 0;
        }

        private static void SetConsentOnClient(bool consentGiven, ISessionDataTransaction transaction)
        {
            var patient = transaction.Session.ClientData.ClinicalPatient;

            if (patient.ClientConsents != null)
            {
                // Drops every earlier conversation-activity consent but keeps consents of other
                // types, so one current entry remains.
                patient.ClientConsents = patient.ClientConsents
                    .Except(patient.ClientConsents.OfType<ConversationActivityConsent>()).ToArray();
            }

            // DateTime.Now stamps the consent, and the consent reader uses that time to find the
            // newest entry.
            var newConsent = new ClientConsentBase[] {new ConversationActivityConsent(consentGiven, DateTime.Now)};

            patient.ClientConsents = patient.ClientConsents == null
                ? newConsent
                : patient.ClientConsents.Concat(newConsent).ToArray();

            // Marks the session as changed, so it counts as unsaved until it is saved again.
            transaction.Session.IsSaved = false;
        }

        /// <summary>
        /// Replaces the session's per-program summaries and its full summary, computed with the
        /// given side's advice configuration; a null session throws.
        /// </summary>
        private void CalculateSummaries(MemorySession memorySession, IAdviceConfiguration adviceConfiguration)
        {
            if (memorySession == null)
            {
                throw new ArgumentNullException(nameof(memorySession));
            }

            memorySession.Summaries = summaryCalculation.CalculateProgramSummaries(memorySession, adviceConfiguration).ToArray();
            memorySession.SummaryAll = summaryCalculation.CalculateFullSummary(memorySession, adviceConfiguration);
        }
   }
}
