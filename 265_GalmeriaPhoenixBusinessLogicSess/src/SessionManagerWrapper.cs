/*
 * Exposes session operations keyed by string ids. Most public methods check their string
 * arguments, look the session up in ISessionStorage and pass the stored SessionData to
 * SessionManagerImplementation, which does the domain work. Changes run inside an
 * ISessionDataTransaction that is committed only after the implementation call returns. Where a
 * transaction is committed, IFireEventHelper events are raised after the commit, so handlers that
 * re-read the session find the committed state. Failed lookups and empty ids end a call early with
 * a warning or error that names the public caller through CallerMemberName. Loading fitting data
 * also aligns product registers and the trimmer grid, and keeps a copy of the saved session from
 * before each change under a reserved id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Syrora.AudiologyService;
// using Syrora.AudiologyService.Contracts;
using Syrora.AudiologyService.TransformationEngine;
// using Syrora.MpConfig.Contracts;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    /// <summary>
    /// The class holds no per-session state in fields. Every call fetches its session data from
    /// sessionStorage, which matters because the export is marked IsSingleton.
    /// </summary>
    [Export("Implementation", new[] { typeof(ISessionManager) }, IsSingleton = true)]
    internal sealed class SessionManagerWrapper : ISessionManager, ILoggable
    {
        // Set from the optional constructor argument, so it may be null when no logger is
        // supplied. The logging calls below go through this.Log() rather than reading this
        // property directly.
        public ILogging Logging { get; private set; }

        // Does the domain work on SessionData. This class only hands it sessions taken from
        // storage, parsed ids and, for writes, transactions that this class commits afterwards.
        private readonly SessionManagerImplementation implementation;
        // Used twice: to enforce shared end-user settings after fitting data is loaded, and to
        // list the units whose general units must survive product-register alignment.
        private readonly ISharedEndUserSettingsValidator sharedEndUserSettingsValidator;
        // Handles session lookup, creation, write transactions and deletion. The private Try
        // helpers below wrap it to add logging.
        private readonly ISessionStorage sessionStorage;
        private readonly IClientHelper clientHelper;
        // Its events are raised after Commit wherever a transaction is involved.
        private readonly IFireEventHelper fireEventHelper;
        private readonly IMediumHelper mediumHelper;
        // Only consulted for REM loads in pediatric fitting mode, where it may adjust tinnitus
        // settings.
        private readonly ITinnitusEngine tinnitusEngine;
        private readonly IApplicationUsageLogging applicationUsageLogging;
        // Exports and re-imports device data during product-register alignment.
        private readonly ITransformationEngine transformationEngine;

        // Only logging is optional. The other dependencies are stored without a null check, so a
        // missing one surfaces only when the first method that uses it runs.
        [ImportingConstructor]
        public SessionManagerWrapper(SessionManagerImplementation implementation,
                                     ISharedEndUserSettingsValidator sharedEndUserSettingsValidator,
                                     ISessionStorage sessionStorage,
                                     IClientHelper clientHelper,
                                     IMediumHelper mediumHelper,
                                     IFireEventHelper fireEventHelper,
                                     ITinnitusEngine tinnitusEngine,
                                     IApplicationUsageLogging applicationUsageLogging,
                                     ITransformationEngine transformationEngine,
                                     [Instance(IsOptional = true)] ILogging<SessionManagerWrapper> logging = null)
        {
            this.sessionStorage = sessionStorage;
            this.implementation = implementation;
            this.sharedEndUserSettingsValidator = sharedEndUserSettingsValidator;
            this.clientHelper = clientHelper;
            this.fireEventHelper = fireEventHelper;
            this.mediumHelper = mediumHelper;
            this.tinnitusEngine = tinnitusEngine;
            this.applicationUsageLogging = applicationUsageLogging;
            this.transformationEngine = transformationEngine;
            Logging = logging;
        }

        // Uses get-or-create, so an unknown id yields a new stored session rather than a failure.
        // Commit follows the implementation call inside the using block, so it is skipped if that
        // call throws.
        public void OpenSession(string fittingSessionId)
        {
            this.Log().LogMessage("OpenSession:" + fittingSessionId);
            if (TryGetOrCreateSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    this.implementation.OpenSession(tx.Session);
                    tx.Commit();
                }
            }
        }

        // Same get-or-create pattern as OpenSession. The connection key and version are handed to
        // the implementation unparsed.
        public void StartFittingSession(string fittingSessionId, string officeConnectionKeySerialized, string applicationVersion)
        {
            this.Log().LogMessage($"StartFittingSession:{fittingSessionId}, {officeConnectionKeySerialized}, {applicationVersion}");

            if (TryGetOrCreateSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    implementation.StartFittingSession(tx.Session, officeConnectionKeySerialized, applicationVersion);
                    tx.Commit();
                }
            }
        }

        // Runs even for ids with no stored session. In that case the implementation step is
        // skipped, but deletion is still attempted, and a failure to delete is logged as an error.
        public void CloseSession(string fittingSessionId)
        {
            this.Log().LogMessage("CloseSession:" + fittingSessionId);

            if (TryGetSessionForRead(fittingSessionId, out var sessionData))
            {
                // Blocks the calling thread until the asynchronous close finishes. A fault in that
                // task surfaces here as an AggregateException from Wait, and the deletion below is
                // then not reached.
                implementation.CloseSession(sessionData).Wait();
            }

            if (!sessionStorage.TryDeleteSession(fittingSessionId))
            {
                this.Log().LogError("CloseSession:" + fittingSessionId + " - Unable to remove session.");
            }
        }


        /// <summary>
        /// Retrieves stored Office Sessions for the office client
        /// </summary>
        /// <param name="officeClientIdSerialized">Office client that the requested sessions should belong to</param>
        /// <returns>summaries for the valid sessions</returns>
        public ValidatedOfficeSessionSummary[] LoadValidatedOfficeSessionsWithInstruments(string officeClientIdSerialized)
        {
            // Passing null for includeResults leaves the filtering choice to how the
            // implementation handles null.
            return LoadOfficeSessions(officeClientIdSerialized, null);
        }

        // Parses the serialized client id directly. Unlike the session-level methods below, no
        // empty check runs first.
        public ValidatedOfficeSessionSummary[] LoadOfficeSessions(string officeClientIdSerialized, ValidationResult[] includeResults)
        {
            this.Log().LogMessage("LoadValidatedOfficeSessionsWithInstruments:" + officeClientIdSerialized);
            return implementation.LoadOfficeSessions(OfficeClientId.Parse(officeClientIdSerialized), includeResults);
        }

        public ValidatedOfficeSessionSummary LoadValidatedOfficeSession(string officeSessionIdSerialized)
        {
            this.Log().LogMessage("LoadValidatedOfficeSession:" + officeSessionIdSerialized);
            return implementation.LoadValidatedOfficeSession(OfficeSessionId.Parse(officeSessionIdSerialized));
        }

        // Async twin of LoadValidatedOfficeSession. It logs the same message text, so log lines
        // alone don't tell the two apart.
        public async Task<ValidatedOfficeSessionSummary> LoadValidatedOfficeSessionAsync(string officeSessionIdSerialized)
        {
            this.Log().LogMessage("LoadValidatedOfficeSession:" + officeSessionIdSerialized);
            return await implementation.LoadValidatedOfficeSessionAsync(OfficeSessionId.Parse(officeSessionIdSerialized));
        }

        // Always returns a summary. A missing session gives an empty summary built from the id,
        // plus a warning.
        public SessionSummary GetSessionSummary(string fittingSessionId)
        {
            if (TryGetSessionForRead(fittingSessionId, out var sessionData))
            {
                // The boolean result is ignored. Whatever the helper leaves in mediumConnection is
                // passed on, whether or not a connection was found.
                mediumHelper.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnection);
                return clientHelper.GetSessionSummary(sessionData, mediumConnection);
            }

            this.Log().LogWarning("GetSessionSummary:" + fittingSessionId + " - Application tries to access an empty session.");
            return clientHelper.GetEmptySessionSummary(fittingSessionId);
        }

        // Empty ids end the call with only a warning. The session must already exist, because
        // plain TryGetSessionForWrite is used here, not get-or-create.
        public void LoadLatestAudiogram(string fittingSessionId, string officeClientIdSerialized)
        {
            if (IsSessionIdNullOrEmpty(fittingSessionId) || IsClientIdNullOrEmpty(officeClientIdSerialized))
            {
                return;
            }

            if (TryGetSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    implementation.LoadLatestAudiogram(tx.Session, OfficeClientId.Parse(officeClientIdSerialized));
                    tx.Commit();
                    // Fired after Commit so handlers that re-query instrument settings see the
                    // newly loaded audiogram.
                    fireEventHelper.FireInstrumentSettingsRequerySuggested(fittingSessionId);
                }
            }
        }

        // Same flow as LoadLatestAudiogram, but with an explicit audiogram id, which is not
        // checked for null or empty here.
        public void LoadAudiogram(string fittingSessionId, string officeClientIdSerialized, string officeAudiogramId)
        {
            if (IsSessionIdNullOrEmpty(fittingSessionId) || IsClientIdNullOrEmpty(officeClientIdSerialized))
            {
                return;
            }

            if (TryGetSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    implementation.LoadAudiogram(tx.Session, OfficeClientId.Parse(officeClientIdSerialized),
                        officeAudiogramId);
                    tx.Commit();
                    fireEventHelper.FireInstrumentSettingsRequerySuggested(fittingSessionId);
                }
            }
        }

        // Returns null for an empty id, for a missing session, or when the implementation itself
        // returns null, so a null result doesn't say which case occurred.
        public string GetActiveOfficeAudiogramId(string fittingSessionId)
        {
            if (IsSessionIdNullOrEmpty(fittingSessionId))
            {
                return null;
            }

            if (TryGetSessionForRead(fittingSessionId, out var sessionData))
            {
                return implementation.GetActiveOfficeAudiogramId(sessionData);
            }

            return null;
        }

        // Both guard failures and a missing session yield
        // default(OfficeAudiogramDifferencesSummary).
        public OfficeAudiogramDifferencesSummary GetOfficeAudiogramDifferencesSummary(string fittingSessionId, string officeClientIdSerialized)
        {
            if (IsSessionIdNullOrEmpty(fittingSessionId) || IsClientIdNullOrEmpty(officeClientIdSerialized))
            {
                return default(OfficeAudiogramDifferencesSummary);
            }

            if (TryGetSessionForRead(fittingSessionId, out var sessionData))
            {
                return implementation.GetOfficeAudiogramDifferencesSummary(sessionData, OfficeClientId.Parse(officeClientIdSerialized));
            }

            return default(OfficeAudiogramDifferencesSummary);
        }

        // Loads the requested REM data types into an existing session. In pediatric fitting mode
        // it then runs a tinnitus adjustment and may suggest represcription.
        public void LoadREMDataByType(string fittingSessionId, string officeClientIdSerialized, RemDataType[] remData)
        {
            if (IsSessionIdNullOrEmpty(fittingSessionId) || IsClientIdNullOrEmpty(officeClientIdSerialized))
            {
                return;
            }

            if (TryGetSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    // newRemDataPerSide holds, per side, the REM data types that were actually
                    // loaded. It drives both follow-up steps below.
                    var newRemDataPerSide = implementation.LoadRemDataByType(tx.Session,
                        OfficeClientId.Parse(officeClientIdSerialized), remData);

                    TinnitusValidationResult tinnitusValidationResult = null;
                    // The adjustment needs at least one loaded entry and pediatric mode. Otherwise
                    // the result stays null, which the null-conditional check after Commit relies
                    // on.
                    if (newRemDataPerSide.Any() && tx.Session.FittingControlState.FittingMode == FittingMode.Pediatric)
                    {
                        tinnitusValidationResult = tinnitusEngine.PerformMandatoryAdjustment(tx.Session, newRemDataPerSide.StrictSides().ToArray());
                        if (tinnitusValidationResult.SomethingChanged)
                        {
                            // Marks the session as unsaved because the adjustment altered settings
                            // beyond the loaded REM data.
                            tx.Session.IsSaved = false;
                        }
                    }

                    // Commit comes before any event, so listeners observe the adjusted, stored
                    // session.
                    tx.Commit();

                    fireEventHelper.FireInstrumentSettingsRequerySuggested(fittingSessionId);

                    if (tinnitusValidationResult?.SomethingChanged == true)
                    {
                        fireEventHelper.FireTinnitusShapingLevelChanged(fittingSessionId, tinnitusValidationResult);
                    }

                    // Only strict sides count here. For each side and each loaded type a
                    // represcription cause is collected, and no event is raised when none of the
                    // types maps to a cause.
                    if (newRemDataPerSide.StrictSides().Any() && tx.Session.FittingControlState.FittingMode == FittingMode.Pediatric)
                    {
                        List<ReprescriptionCase> represcriptionCases = new();
                        foreach (var side in newRemDataPerSide.StrictSides())
                        {
                            foreach (var remDataType in newRemDataPerSide.Value(side))
                            {
                                AddReprescriptionCause(represcriptionCases, side, remDataType);
                            }
                        }

                        if (represcriptionCases.Any())
                        {
                            fireEventHelper.FireReprescriptionSuggested(fittingSessionId, represcriptionCases.ToArray());
                        }
                    }
                }
            }
        }

        // Maps a REM data type to a represcription cause and records the side under that cause,
        // merging entries by cause. Example: left loads Rtube and Fttgm, right loads Rtube. The
        // list ends with a RealEarAtMedia case assigned to left and right, and a RealEarToCoupler
        // case assigned to left only. Types without a mapping are ignored.
        private static void AddReprescriptionCause(List<ReprescriptionCase> represcriptionCases, StrictSide side, RemDataType remDataType)
        {
            ReprescriptionCause represcriptionCause;
            switch (remDataType)
            {
                case RemDataType.Rtube:
                    represcriptionCause = ReprescriptionCause.RealEarAtMedia;
                    break;
                case RemDataType.Fttgm:
                    represcriptionCause = ReprescriptionCause.RealEarToCoupler;
                    break;
                default:
                    return;
            }

            // Reuses an existing case for the same cause, so each cause appears once in the list
            // however many sides add to it.
            ReprescriptionCase represcriptionCase = represcriptionCases.FirstOrDefault(rc => rc.Cause == represcriptionCause);
            if (represcriptionCase is null)
            {
                represcriptionCase = new ReprescriptionCase(represcriptionCause, new Sideable<ProgramSlot[]>());
                represcriptionCases.Add(represcriptionCase);
            }
            // The side always gets every user program slot, so repeating a type on the same side
            // just assigns the same value again.
            represcriptionCase.Programs.Assign(side, ProgramSlots.AllUserPrograms);
        }

        // Unlike the load methods above, this one creates the session if it is missing.
        public void SaveInstrumentLoggingData(string fittingSessionId, string officeClientIdSerialized, LocalizedFittingInformation localizedFittingInformation)
        {
            if (IsSessionIdNullOrEmpty(fittingSessionId) || IsClientIdNullOrEmpty(officeClientIdSerialized))
            {
                return;
            }

            if (TryGetOrCreateSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    implementation.SaveInstrumentLoggingData(tx.Session, OfficeClientId.Parse(officeClientIdSerialized), localizedFittingInformation);
                    tx.Commit();
                }
            }
        }

        // Uses read access only. No transaction is opened or committed; the stored session is
        // passed to the implementation as it is.
        public void SavePreferenceData(string fittingSessionId, string officeConnectionKeySerialized)
        {
            if (IsSessionIdNullOrEmpty(fittingSessionId))
            {
                return;
            }

            if (IsOfficeConnectionKeyNullOrEmpty(officeConnectionKeySerialized))
            {
                return;
            }

            if (TryGetSessionForRead(fittingSessionId, out var sessionData))
            {
                implementation.SavePreferenceData(sessionData, OfficeConnectionKey.Parse(officeConnectionKeySerialized));
            }
        }

        // An invalid id pair raises SessionDataLoaded as Invalid with an empty id. A failed
        // creation of the business-logic session returns with no event.
        public async Task LoadSessionDataAsync(string fittingSessionId, string officeSessionIdSerialized)
        {
            if (!ValidateSessionIds(fittingSessionId, officeSessionIdSerialized))
            {
                fireEventHelper.FireSessionDataLoaded(string.Empty, ValidationResult.Invalid, EventInfo.DataError.ToString());
                return;
            }

            var officeSessionId = OfficeSessionId.Parse(officeSessionIdSerialized);

            // The session data is built from the office session first, outside any transaction.
            // The write transaction for the merge is opened only after that creation succeeds.
            var (success, result, freshlyCreatedSessionData) = await implementation.TryCreateBusinessLogicSession(officeSessionId, fittingSessionId);
            
            if (!success)
            {
                return;
            }

            if (TryGetOrCreateSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    await implementation.MergeSessionDataAsync(tx.Session, freshlyCreatedSessionData, officeSessionId);
                    tx.Commit();
                }
            }
            
            // Raised once creation succeeded, whether or not the stored session could be opened
            // for the merge.
            fireEventHelper.FireLoadResultSessionData(fittingSessionId, officeSessionIdSerialized, result, nameof(LoadSessionDataAsync));
        }

        // Guard order matters to callers. A missing client id or connection key returns with only
        // a warning, while a missing session id also raises SessionDataLoaded as Invalid with an
        // empty id.
        public async Task LoadFittingSessionDataAsync(string fittingSessionId, string officeClientIdSerialized, string officeConnectionKeySerialized)
        {
            if (IsClientIdNullOrEmpty(officeClientIdSerialized))
            {
                return;
            }

            if (IsOfficeConnectionKeyNullOrEmpty(officeConnectionKeySerialized))
            {
                return;
            }

            if (IsSessionIdNullOrEmpty(fittingSessionId))
            {
                fireEventHelper.FireSessionDataLoaded(string.Empty, ValidationResult.Invalid, EventInfo.DataError.ToString());
                return;
            }

            if (TryGetOrCreateSessionForWrite(fittingSessionId, out var sessionTransaction))
            {
                using (sessionTransaction)
                {
                    // Inside one transaction the steps run in order: load the data, align product
                    // registers, align the trimmer grid, then enforce shared end-user settings. A
                    // single Commit stores the result of all of them.
                    await implementation.LoadFittingSessionDataAsync(sessionTransaction.Session, OfficeClientId.Parse(officeClientIdSerialized), OfficeConnectionKey.Parse(officeConnectionKeySerialized));
                    ValidateProdRegsAlignment(sessionTransaction);
                    ValidateTrimmerGridAlignment(sessionTransaction);
                    sharedEndUserSettingsValidator.EnforceValidationOfSharedEndUserSettings(sessionTransaction.Session);
                    sessionTransaction.Commit();
                }
            }

            // Raised as Valid even when the session could not be opened or created, because it
            // sits outside the if.
            fireEventHelper.FireSessionDataLoaded(fittingSessionId, ValidationResult.Valid, EventInfo.NoError.ToString());
        }

        // Both fast-view queries parse the connection key on every call, with no empty check.
        public bool CanProcessFastView(string officeConnectionKeySerialized)
            => implementation.CanProcessFastView(OfficeConnectionKey.Parse(officeConnectionKeySerialized));

        public int? MaxFastViewSize(string officeConnectionKeySerialized)
            => implementation.MaxFastViewSize(OfficeConnectionKey.Parse(officeConnectionKeySerialized));

        // Only a null session id is rejected up front. An empty one goes on to the storage lookup
        // and takes the not-found path there.
        public async Task SaveSessionDataAsync(string fittingSessionId, string officeClientIdSerialized, LocalizedFittingInformation localizedFittingInformation)
        {
            if (fittingSessionId == null)
            {
                LogWarn("OfficeSessionData NOT saved! (fitting) fittingSessionId is NULL", "<null>");
                fireEventHelper.FireSessionSaved(string.Empty, false, EventInfo.DataError.ToString());
                return;
            }

            if (string.IsNullOrEmpty(officeClientIdSerialized))
            {
                LogWarn("OfficeSessionData NOT saved! OfficeClientId is NULL", officeClientIdSerialized);
                fireEventHelper.FireSessionSaved(string.Empty, false, EventInfo.DataError.ToString());
                return;
            }

            // Saving runs as two separately committed transactions. In the first, the
            // implementation updates the session data; the second is reopened from storage and
            // saves the committed update to the office.
            var sessionFound = TryGetSessionForWrite(fittingSessionId, out var sessionTransaction);
            if (sessionFound)
            {
                using (sessionTransaction)
                {
                    implementation.UpdateSessionData(sessionTransaction.Session);
                    
                    sessionTransaction.Commit();
                }
            }

            // sessionFound guards the reopen, so a missing session skips straight to the warning
            // and a failed SessionSaved event. A failed reopen ends up there too.
            if (sessionFound && TryGetSessionForWrite(fittingSessionId, out sessionTransaction))
            {
                using (sessionTransaction)
                {
                    await implementation.SaveSessionDataToOfficeAsync(sessionTransaction.Session, OfficeClientId.Parse(officeClientIdSerialized),
                        localizedFittingInformation);
                    sessionTransaction.Commit();
                }
            }
            else
            {
                LogWarn("OfficeSessionData NOT saved! No BL SessionData received from this.sessionStorage", fittingSessionId);
                fireEventHelper.FireSessionSaved(fittingSessionId, false, EventInfo.DataError.ToString());
            }
        }

        // Both ids must be non-empty, and failures are logged as errors rather than warnings. The
        // source must exist, while the destination is created when missing.
        public void CopySessionData(string sourceSessionId, string destinationSessionId)
        {
            if (IsSessionIdNullOrEmpty(sourceSessionId, LogError))
            {
                return;
            }

            if (IsSessionIdNullOrEmpty(destinationSessionId, LogError))
            {
                return;
            }

            if (!TryGetSessionForRead(sourceSessionId, out var sourceSession))
            {
                return;
            }

            if (!TryGetOrCreateSessionForWrite(destinationSessionId, out var destinationSession))
            {
                LogError("Unable to open or create session", destinationSessionId);
                return;
            }

            using (destinationSession)
            {
                implementation.CopySessionData(destinationSession, sourceSession);
            }

            // Both events follow the copy: the requery comes first, then SessionDataCopied.
            fireEventHelper.FireInstrumentSettingsRequerySuggested(destinationSessionId);
            fireEventHelper.FireSessionDataCopied(sourceSessionId, destinationSessionId);
        }

        // Unlike CopySessionData, the destination must already exist, and no events are raised.
        public void CopyEusSessionData(string sourceSessionId, string destinationSessionId)
        {
            if (IsSessionIdNullOrEmpty(sourceSessionId, LogError))
            {
                return;
            }

            if (IsSessionIdNullOrEmpty(destinationSessionId, LogError))
            {
                return;
            }

            if (!TryGetSessionForRead(sourceSessionId, out var sourceSession))
            {
                return;
            }

            if (!TryGetSessionForWrite(destinationSessionId, out var destinationSession))
            {
                LogError("Unable to open session", destinationSessionId);
                return;
            }

            using (destinationSession)
            {
                implementation.CopyEusSessionData(destinationSession, sourceSession);
            }
        }

        // Tracks five usage events built from one stored session, in a fixed order. Only the last
        // carries the save request target. A missing session sends none of them.
        public void PublishEndSessionDetailsEvent(string fittingSessionId, SessionSavingRequestTargets requestTarget)
        {
            if (TryGetSessionForRead(fittingSessionId, out var sessionData))
            {
                applicationUsageLogging.TrackEvent(new SessionEndedClientDataEvent(sessionData));
                applicationUsageLogging.TrackEvent(new SessionEndedHcpPreferencesAndOfficeSessionEvent(sessionData));
                applicationUsageLogging.TrackEvent(new SessionEndedMemorySessionsEvent(sessionData));
                applicationUsageLogging.TrackEvent(new SessionEndedHISystemConfigurationAndInstrumentSelectionEvent(sessionData));
                applicationUsageLogging.TrackEvent(new SessionSavingRequestEvent(sessionData, requestTarget));
            }
        }

        // Parameter order is destination then source, the reverse of
        // TransferCommunicationMediumDetectionData below. Swapping the arguments transfers in the
        // wrong direction.
        public void TransferMediumConnection(string destinationSessionId, string sourceSessionId)
        {
            mediumHelper.TransferMediumConnection(destinationSessionId, sourceSessionId);
        }

        // The source is read-only. The destination is fetched with GetSessionForWrite directly
        // rather than through the Try helper, so no warning is logged on that side.
        public void TransferCommunicationMediumDetectionData(string sourceSessionId, string destinationSessionId)
        {
            if (!TryGetSessionForRead(sourceSessionId, out var sourceSession))
            {
                LogWarn("Unable to TryGetSessionForRead for sourceSession", sourceSessionId);
                return;
            }

            using (var destinationSession = sessionStorage.GetSessionForWrite(destinationSessionId))
            {
                mediumHelper.TransferCommunicationMediumDetectionData(sourceSession, destinationSession.Session);
                destinationSession.Commit();
            }
        }

        // Parses the client id with no empty check.
        public bool HasInSituAudiogram(string officeClientIdSerialized)
        {
            return implementation.HasInSituAudiogram(OfficeClientId.Parse(officeClientIdSerialized));
        }

        public void SetDataProtection(string fittingSessionId, Sideable<bool> newState)
        {
            // Stays false when the session is missing. The event is therefore raised only when the
            // implementation reports a real change, and only after the transaction is disposed.
            bool somethingChanged = false;
            if (TryGetSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    somethingChanged = implementation.SetDataProtection(tx.Session, newState);
                    tx.Commit();
                }
            }
            if (somethingChanged)
            {
                fireEventHelper.FirePasswordProtectionActivationChanged(fittingSessionId);
            }
        }

        // No event follows a due-date change, unlike SetDataProtection.
        public void SetDataProtectionDueDate(string fittingSessionId, Sideable<DateTime> dueDates)
        {
            if (TryGetSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    implementation.SetDataProtectionDueDate(tx.Session, dueDates);
                    tx.Commit();
                }
            }
        }

        // This method and the three UseLatest methods below share one pattern: existing session
        // only, an implementation call, a commit, and no event.
        public void UseLatestAudiogram(string fittingSessionId)
        {
            if (TryGetSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    implementation.UseLatestAudiogram(tx.Session);
                    tx.Commit();
                }
            }
        }

        public void UseLatestPredictedRecd(string fittingSessionId)
        {
            if (TryGetSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    implementation.UseLatestPredictedRecd(tx.Session);
                    tx.Commit();
                }
            }
        }

        public void UseLatestAgeGroup(string fittingSessionId)
        {
            if (TryGetSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    implementation.UseLatestAgeGroup(tx.Session);
                    tx.Commit();
                }
            }
        }

        public void UseLatestMeasuredRecd(string fittingSessionId)
        {
            if (TryGetSessionForWrite(fittingSessionId, out var tx))
            {
                using (tx)
                {
                    implementation.UseLatestMeasuredRecd(tx.Session);
                    tx.Commit();
                }
            }
        }


        // Its signature matches LogWarn and LogError, so either can be passed to the null-or-empty
        // guards to choose the log level.
        delegate void LoggingDelegate(string message, string fittingSessionId, [CallerMemberName] string callerMemberName = null);

        // CallerMemberName supplies the calling method's name. That name is forwarded to LogWarn,
        // so the warning names the public entry point rather than this helper.
        private bool TryGetOrCreateSessionForWrite(string fittingSessionId, out ISessionDataTransaction sessionTransaction, [CallerMemberName] string callerMemberName = null)
        {
            if (sessionStorage.TryGetOrCreateSessionForWrite(fittingSessionId, out sessionTransaction))
            {
                return true;
            }

            LogWarn("Unable to TryGetOrCreateSessionForWrite for session", fittingSessionId, callerMemberName);
            return false;
        }

        // Same as the get-or-create helper, except the session must already exist in storage.
        private bool TryGetSessionForWrite(string fittingSessionId, out ISessionDataTransaction sessionTransaction,
            [CallerMemberName] string callerMemberName = null)
        {
            if (sessionStorage.TryGetSessionForWrite(fittingSessionId, out sessionTransaction))
            {
                return true;
            }

            LogWarn("Unable to TryGetSessionForWrite for session.", fittingSessionId, callerMemberName);
            return false;
        }

        // A null result from storage means the session is missing. The returned SessionData is
        // used without any transaction.
        private bool TryGetSessionForRead(string fittingSessionId, out SessionData sessionData, [CallerMemberName] string callerMemberName = null)
        {
            sessionData = sessionStorage.GetSessionForRead(fittingSessionId);

            if (sessionData is not null)
            {
                return true;
            }

            LogWarn("Unable to GetSessionForWrite for session.", fittingSessionId, callerMemberName);
            return false;
        }

        // For fittingSessionId only null is rejected, so an empty one passes. The office session
        // id must be non-empty.
        public bool ValidateSessionIds(string fittingSessionId, string officeSessionIdSerialized, [CallerMemberName] string callerMemberName = null)
        {
            if (fittingSessionId == null || string.IsNullOrEmpty(officeSessionIdSerialized))
            {
                LogWarn("OfficeSessionData NOT loaded! (fitting) fittingSessionId is NULL", fittingSessionId, callerMemberName);
                return false;
            }

            return true;
        }

        // The default log level is warning; passing LogError raises it. callerMemberName is handed
        // to the delegate explicitly; otherwise the delegate's own CallerMemberName would record
        // this guard instead of the public method.
        private bool IsSessionIdNullOrEmpty(string fittingSessionId, LoggingDelegate loggingDelegate = null, [CallerMemberName] string callerMemberName = null)
        {
            if (string.IsNullOrEmpty(fittingSessionId))
            {
                (loggingDelegate ?? LogWarn)("Data NOT loaded! (fitting) fittingSessionId is NULL", fittingSessionId, callerMemberName);
                return true;
            }

            return false;
        }

        private bool IsOfficeConnectionKeyNullOrEmpty(string officeConnectionKeySerialized, LoggingDelegate loggingDelegate = null, [CallerMemberName] string callerMemberName = null)
        {
            if (string.IsNullOrEmpty(officeConnectionKeySerialized))
            {
                (loggingDelegate ?? LogWarn)("Data NOT loaded! (office) officeConnectionKeySerialized is NULL", officeConnectionKeySerialized, callerMemberName);
                return true;
            }

            return false;
        }

        private bool IsClientIdNullOrEmpty(string officeClientIdSerialized, LoggingDelegate loggingDelegate = null, [CallerMemberName] string callerMemberName = null)
        {
            if (string.IsNullOrEmpty(officeClientIdSerialized))
            {
                (loggingDelegate ?? LogWarn)("Data NOT loaded! (office) clientId is NULL", officeClientIdSerialized, callerMemberName);
                return true;
            }

            return false;
        }

        private void LogWarn(string message, string fittingSessionId, [CallerMemberName] string callerMemberName = null)
        {
            this.Log().LogWarning($"{callerMemberName}({WrapSessionIdForLog(fittingSessionId)}) {message}");
        }

        private void LogError(string message, string fittingSessionId, [CallerMemberName] string callerMemberName = null)
        {
            this.Log().LogError($"{callerMemberName}({WrapSessionIdForLog(fittingSessionId)}) {message}");
        }

        // Quotes the id so empty and null stay visible in logs. For example, null gives '<null>',
        // "" gives '<empty>', and "abc" gives 'abc'.
        string WrapSessionIdForLog(string fittingSessionId)
        {
            if (fittingSessionId == null)
            {
                return "'<null>'";
            }
            else if (fittingSessionId.Length == 0)
            {
                return "'<empty>'";
            }
            return "'" + fittingSessionId + "'";
        }

        // Brings the session's HISystemConfiguration in line with its product registers by
        // exporting device data and importing it into a copy. When anything changed, a copy of the
        // saved session from before the change is kept under the reserved id "/ProdRegsAlignment".
        // Otherwise that reserved session is deleted.
        private void ValidateProdRegsAlignment(ISessionDataTransaction sessionTransaction)
        {
            var sessionData = sessionTransaction.Session;
            // Without selected instruments there is nothing to align. Any session stored under the
            // reserved id is deleted, leaving no backup from an earlier load.
            if (sessionData.InstrumentSelection is null || !sessionData.InstrumentSelection.Any())
            {
                sessionStorage.TryDeleteSession("/ProdRegsAlignment");
                return;
            }

            // Two copies are taken. One is kept unchanged as the possible backup. The other gets
            // fresh locators so it compares on equal terms with the converted configuration, which
            // also gets locators before the comparison.
            var clonedSessionDataForTemporaryBackup = sessionData.Copy();
            var clonedSessionDataForComparison = sessionData.Copy();
            clonedSessionDataForComparison.HISystemConfiguration?.GenerateLocators();
            // Exports from the current session, imports into a third copy, and applies the result
            // only to the sides the export produced.
            var hiProductOptions = transformationEngine.ExportSideableDeviceData(
                sessionData.ToExportSideableDeviceDataParameters());
                var convertedSessionData = sessionData.Copy();
                var importDeviceDataResult = transformationEngine.ImportDeviceData(
                    convertedSessionData.ToImportDeviceDataParameters(hiProductOptions));
                convertedSessionData.ApplyImportedDeviceData(importDeviceDataResult, hiProductOptions.StrictSides());

                // Units reported for shared end-user settings are looked up by name in each side's
                // original general units and appended to that side's converted list. Example:
                // shared units A and B, with left's original units including only A, so A is
                // appended to the converted left list. With no match, the list stays as it is.
                var unitsOnSharedEndUserSettings = sharedEndUserSettingsValidator.GetSharedEndUserSettingsUnits(sessionData);
                if (unitsOnSharedEndUserSettings != null)
                {
                    foreach (var side in sessionData.InstrumentSelection.StrictSides())
                    {
                        var enabledUnits = unitsOnSharedEndUserSettings.SelectMany(unit => sessionData.HISystemConfiguration.HIProdRegs?.Value(side)?.GeneralUnits?.Where(gu =>
                            gu.Name == unit.ProdRegsUnitName)!).ToArray();

                        if (enabledUnits.Length > 0)
                        {
                            convertedSessionData.HISystemConfiguration.HIProdRegs.Value(
                                    side).GeneralUnits
                                = [..convertedSessionData.HISystemConfiguration.HIProdRegs.Value(side)
                                    .GeneralUnits, ..enabledUnits];
                        }
                    }
                }

            convertedSessionData.HISystemConfiguration?.GenerateLocators();
            // The session in the caller's open transaction takes over the converted configuration,
            // and the caller's Commit stores it.
            sessionData.HISystemConfiguration = convertedSessionData.HISystemConfiguration;

            if (!SessionDataComparison.AreProdRegsEqual(clonedSessionDataForComparison.HISystemConfiguration,
                    sessionData.HISystemConfiguration))
            {
                this.Log().Debug("Session converted to be prodRegs aligned.");

                // A backup is stored only if the session before alignment was saved. An unsaved
                // session, or a failure to open the reserved id, deletes the reserved session
                // instead.
                if (clonedSessionDataForTemporaryBackup.IsSaved
                    && TryGetOrCreateSessionForWrite("/ProdRegsAlignment", out var tx))
                {
                    using (tx)
                    {
                        // The backup replaces whatever the reserved session held, and its
                        // SessionId is set to the reserved id.
                        tx.Session = clonedSessionDataForTemporaryBackup;
                        tx.Session.SessionId = "/ProdRegsAlignment";
                        tx.Commit();
                    }
                    this.Log().Debug(
                        "Successfully created temporary session, making it possible to roll back prodRegs alignment changes.");
                }
                else
                {
                    sessionStorage.TryDeleteSession("/ProdRegsAlignment");
                }
            }
            else
            {
                sessionStorage.TryDeleteSession("/ProdRegsAlignment");
            }
        }

        // Uses the same backup scheme as product-register alignment, under
        // "/TrimmerGridAlignment". Whether anything changed is taken from the boolean returned by
        // the implementation.
        private void ValidateTrimmerGridAlignment(ISessionDataTransaction sessionTransaction)
        {
            // Copied before enforcement so the backup holds the state from before the trimmer grid
            // change.
            var clonedSessionDataBeforeValidation = sessionTransaction.Session.Copy();
            bool somethingChanged = implementation.EnforceAlignmentOfTrimmerGridAndGainCurve(sessionTransaction.Session);

            if (somethingChanged)
            {
                this.Log().Debug("Session converted to be trimmer grid aligned.");

                if (clonedSessionDataBeforeValidation.IsSaved
                    && TryGetOrCreateSessionForWrite("/TrimmerGridAlignment", out var tx))
                {
                    using (tx)
                    {
                        tx.Session = clonedSessionDataBeforeValidation;
                        tx.Session.SessionId = "/TrimmerGridAlignment";
                        tx.Commit();
                    }
                    this.Log().Debug(
                        "Successfully created temporary session, making it possible to roll back trimmer grid alignment changes.");
                }
                else
                {
                    sessionStorage.TryDeleteSession("/TrimmerGridAlignment");
                }
            }
            else
            {
                sessionStorage.TryDeleteSession("/TrimmerGridAlignment");
            }
        }
    }
}
