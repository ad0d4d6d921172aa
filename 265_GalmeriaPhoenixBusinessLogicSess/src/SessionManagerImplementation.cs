/*
 * Connects a live fitting session (SessionData) with office storage, which it reaches through
 * lazily resolved office persister, session, client and user managers. Loading a client first
 * merges the client's active office session into the live session when one exists. It then applies
 * client data, audiograms, the A.C.T. value and the personalization method, and raises events
 * through fireEventHelper. Audiogram loading compares office data with the active audiogram, kept
 * as XML in OfficeSession.ActiveAudiogram, and sets the IsNewAudiogram and IsNewAct flags that
 * later merges and the UseLatest methods read or clear. Saving builds an office session from the
 * live one, adds localized text, reuses unchanged data items from the stored session and records
 * the returned office IDs. Many steps set IsSaved to false so the caller knows the session must be
 * saved again.
 */
using Phoenix.Serialize;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EvtenoDataProvider;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

/// <summary>
/// Registered as non-singleton, so each import gets its own instance. The class keeps no
/// per-session state: every method reads and writes only the SessionData or transaction it is
/// given, plus injected services.
/// </summary>
[Export(typeof(SessionManagerImplementation), IsSingleton = false)]
internal sealed class SessionManagerImplementation : ILoggable
{
    /// <summary>
    /// Un-constant value for fitting rationale variant
    /// </summary>
    private const string FittingRationaleAssignment = "FSVM.FittingRationaleAssignment";

    /// <summary>
    /// Value for per program fitting rationale variant
    /// </summary>
    private const string RationalePerProgram = FittingRationaleAssignment + ".RationalePerProgram";

    /// <summary>
    /// Min age in month below which the person is "sure" a child.
    /// </summary>
    private const int MinAdultAgeInMonths = 216; // 18 * 12

    /// <summary>
    /// The office services are wrapped in Lazy, so they are only resolved on the first .Value
    /// access inside a method and never by the constructor.
    /// </summary>
    private readonly Lazy<IOfficePersister> officePersister;
    private readonly Lazy<IOfficeSessionManager> officeSessionManager;
    private readonly Lazy<IOfficeClientManager> officeClientManager;
    private readonly Lazy<IOfficeUserManager> officeUserManager;
    /// <summary>
    /// May be null because the import is optional; ProcessEvtenoInfo returns early in that case, so
    /// saving works without it.
    /// </summary>
    private readonly IEvtenoDataProvider evtenoDataProvider;
    private readonly ISettingsValidationEngine settingsValidationEngine;
    private readonly IClientHelper clientHelper;
    private readonly IFireEventHelper fireEventHelper;
    private readonly IMediumHelper mediumHelper;
    /// <summary>
    /// Only queried for the FittingRationaleAssignment variant, which decides whether
    /// FittingRationaleId is cleared.
    /// </summary>
    private readonly IQueryVariabilityModel variabilityModel;
    private readonly IQueryFeatureTogglesConfiguration featureTogglesConfiguration;
    /// <summary>
    /// Supplies the current time for the age calculation, so tests can fix "now".
    /// </summary>
    private readonly IDateTimeProvider dateTimeProvider;
    /// <summary>
    /// Used by UpdateHiGeneration to look up each selected instrument's generation.
    /// </summary>
    private readonly IQueryHipcModel queryHipcModel;

    // Called by DI container
    [ImportingConstructor]
    public SessionManagerImplementation(
        Lazy<IOfficePersister> officePersister,
        Lazy<IOfficeSessionManager> officeSessionManager,
        Lazy<IOfficeClientManager> officeClientManager,
        Lazy<IOfficeUserManager> officeUserManager,
        ISettingsValidationEngine settingsValidationEngine,
        IClientHelper clientHelper,
        IFireEventHelper fireEventHelper,
        IMediumHelper mediumHelper,
        IQueryVariabilityModel variabilityModel,
        IQueryFeatureTogglesConfiguration featureTogglesConfiguration,
        IDateTimeProvider dateTimeProvider,
        IQueryHipcModel queryHipcModel,
        [Instance(IsOptional = true)] ILogging<SessionManagerImplementation>? logging = null,
        [Instance(IsOptional = true)] IEvtenoDataProvider? evtenoDataProvider = null)
    {
        // Logging may be null when no logger is registered, because the import is optional.
        this.Logging = logging;
        this.officePersister = officePersister;
        this.officeSessionManager = officeSessionManager;
        this.officeClientManager = officeClientManager;
        this.officeUserManager = officeUserManager;
        this.settingsValidationEngine = settingsValidationEngine;
        this.clientHelper = clientHelper;
        this.fireEventHelper = fireEventHelper;
        this.mediumHelper = mediumHelper;
        this.variabilityModel = variabilityModel;
        this.evtenoDataProvider = evtenoDataProvider;
        this.featureTogglesConfiguration = featureTogglesConfiguration;
        this.dateTimeProvider = dateTimeProvider;
        this.queryHipcModel = queryHipcModel;
    }

    /// <inheritdoc/>
    public ILogging? Logging { get; private set; }

    #region Methods
    /// <summary>
    /// Open new fitting session.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    public void OpenSession(SessionData sessionData)
    {
        // session is saved on private use exit
        sessionData.IsSaved = true;
    }

    /// <summary>
    /// Start fitting session.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <param name="officeConnectionKey">The office connection key.</param>
    /// <param name="version">The Fitting Application version.</param>
    /// <exception cref="ArgumentNullException"/>
    public void StartFittingSession(SessionData sessionData, string officeConnectionKey, string version)
    {
        // The version is checked before the connection key, so if both are missing the version
        // error is the one reported. An empty string is rejected the same way as null.
        if (string.IsNullOrEmpty(version))
        {
            throw new ArgumentNullException(nameof(version), "Fitting Application version cannot be null");
        }

        // Checked before any session state changes, so a rejected call leaves sessionData
        // untouched.
        if (string.IsNullOrEmpty(officeConnectionKey))
        {
            throw new ArgumentNullException(
                nameof(officeConnectionKey),
                "Office Connection Key cannot be null. Start fitting session requires valid connection to the office system.");
        }

        // OpenSession marks the session saved and the parsed version is stored before the key is
        // parsed. If parsing or preference loading throws, these two changes stay applied.
        OpenSession(sessionData);
        SetFittingSoftwareVersion(sessionData, version);
        // Only the parsed key's ConnectionStatus is used here. Preference data is loaded only for
        // MobileApp connections.
        var okey = OfficeConnectionKey.Parse(officeConnectionKey);
        if (okey.ConnectionStatus == OfficeConnectionStatus.MobileApp)
        {
            // LoadPreferenceData logs a fatal message and rethrows if the active user cannot be
            // read, so StartFittingSession fails too.
            LoadPreferenceData(sessionData, okey);
        }
    }

    /// <summary>
    /// Closes an existing session.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <returns>Task.</returns>
    /// <exception cref="InvalidCommandOperationException"/>
    public async Task CloseSession(SessionData sessionData)
    {
        // The disconnect is awaited before the closed event fires, so listeners never see the
        // event while the instrument is still connected. If the disconnect throws, no event is
        // raised.
        await this.mediumHelper.DisconnectInstrument(sessionData.SessionId);
        this.fireEventHelper.FireSessionClosed(sessionData.SessionId);
    }

    /// <summary>
    /// Loads the list of office sessions summaries for a selected client.
    /// </summary>
    /// <param name="officeClientId">The office client identifier.</param>
    /// <param name="includeResults">The include session load results.</param>
    /// <returns>List of summaries.</returns>
    /// <exception cref="InvalidCommandOperationException">if something went wrong.</exception>
    public ValidatedOfficeSessionSummary[] LoadOfficeSessions(OfficeClientId officeClientId, ValidationResult[]? includeResults)
    {
        // Every session of the client is loaded and validated first; SelectSession then filters
        // the validated summaries.
        return this.LoadValidatedOfficeSessions(officeClientId)
            .Where(s => SelectSession(s, includeResults)).ToArray();
    }

    /// <summary>
    /// A session is kept when its validation result is in includeResults, or when it has an
    /// instrument on at least one side. With includeResults {Invalid}: an Invalid session without
    /// instruments is kept, a Valid session with a left instrument is kept, and a Valid session
    /// without instruments is dropped. A null includeResults leaves only the instrument test.
    /// </summary>
    private static bool SelectSession(ValidatedOfficeSessionSummary s, ValidationResult[]? includeResults)
    {
        return includeResults?.Contains(s.ValidationResult.Result)
               == true
               || s.SelectedInstruments != null && (
                   s.SelectedInstruments.HasSide(StrictSide.Left)
                   || s.SelectedInstruments.HasSide(StrictSide.Right));
    }

    /// <summary>
    /// The client summary is read first to learn NumberOfSessions. The range from index 0 to that
    /// count is then requested in one call, and each returned session is validated on its own by
    /// CreateValidatedOfficeSessionSummary.
    /// </summary>
    private ValidatedOfficeSessionSummary[] LoadValidatedOfficeSessions(OfficeClientId officeClientId)
    {
        var summary = this.officeSessionManager.Value.LoadClientSessionSummary(officeClientId);
        return this.officeSessionManager.Value
            .LoadSessions(officeClientId, 0, summary.NumberOfSessions)
            .Select(this.CreateValidatedOfficeSessionSummary)
            .ToArray();
    }

    /// <summary>
    /// Loads an Office session with validation.
    /// </summary>
    /// <param name="officeSessionId">The office session identifier.</param>
    /// <returns>Validated office session.</returns>
    public ValidatedOfficeSessionSummary? LoadValidatedOfficeSession(OfficeSessionId officeSessionId)
    {
        // Returns null instead of throwing when the office has no session with that ID.
        var session = this.officeSessionManager.Value.LoadSession(officeSessionId);
        if (session == null)
        {
            return null;
        }

        return this.CreateValidatedOfficeSessionSummary(session);
    }

    /// <summary>
    /// Async counterpart of LoadValidatedOfficeSession with the same null result for an unknown ID;
    /// TryUpdateSessionDataInternalAsync relies on it.
    /// </summary>
    public async Task<ValidatedOfficeSessionSummary?> LoadValidatedOfficeSessionAsync(OfficeSessionId officeSessionId)
    {
        OfficeSessionData? session = await this.officeSessionManager.Value.LoadSessionAsync(officeSessionId);
        if (session is null)
        {
            return null;
        }

        return this.CreateValidatedOfficeSessionSummary(session);
    }

    /// <summary>
    /// Validation runs before the summary check so the warning can report the result. A session
    /// without Summary yields an empty summary with no ValidationResult and no instruments.
    /// </summary>
    private ValidatedOfficeSessionSummary CreateValidatedOfficeSessionSummary(OfficeSessionData officeSession)
    {
        // The validation result is attached to the summary unchanged; SelectSession later filters
        // on its Result.
        LoadResult? result = this.officePersister.Value.Validate(officeSession, true);

        ValidatedOfficeSessionSummary summary = new ();
        var officeSessionSummary = officeSession.Summary;
        if (officeSessionSummary == null)
        {
            this.Log().Warn($"Office Session Summary is null. Validation result: {result?.Result}");
            return summary;
        }

        summary.CreationDate = officeSessionSummary.CreationDate;
        summary.ModuleId = officeSessionSummary.ModuleId;
        summary.SessionId = officeSessionSummary.SessionId?.ToString();
        summary.ValidationResult = result;
        // Each selected device is reduced to its name per side. A missing selection becomes an
        // empty Sideable, so SelectSession finds no side.
        summary.SelectedInstruments = officeSessionSummary.SelectedInstruments?.Select(i => i.Name) ??
                                      new Sideable<string >();
        return summary;
    }

    /// <summary>
    /// Loads latest office audiogram for a selected client.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <param name="officeClientId">The office client identifier.</param>
    public void LoadLatestAudiogram(SessionData sessionData, OfficeClientId officeClientId)
    {
        // Copies of the session's measured audiograms, taken before any office audiogram is
        // assigned. MergeAudiograms later uses them to restore sides the office data leaves empty.
        var currentSessionAudiogram = sessionData.ClientData?.ClinicalPatient?.MeasuredAudiograms?
            .Select(audiogramSet => audiogramSet.Copy());

        // The newest audiogram stored in the office for this client; it is compared with, and then
        // replaces, the active audiogram.
        var officeAudiogramData = this.officeClientManager.Value.LoadLatestAudiogram(officeClientId);
        // The currently active office audiogram, deserialized before SetActiveOfficeAudiogram
        // overwrites it. The comparisons below therefore see the previous active audiogram. It is
        // null when the session had none, and then any office data with content counts as new.
        var existingAudiogramData = sessionData.OfficeSession?.ActiveAudiogram == null
                                        ? null
                                        : Serialization.FromXmlString<OfficeAudiogramData>(
                                            sessionData.OfficeSession.ActiveAudiogram);
        // LatestSessionSummary is null when the client has no saved session. In that case only the
        // active audiogram is compared.
        var officeClientSummary = this.officeClientManager.Value.LoadClientSummary(officeClientId);
        if (officeClientSummary.LatestSessionSummary == null)
        {
            // With no saved session, both flags come straight from the comparison with the
            // previous active audiogram.
            this.officePersister.Value.AssignAudiogramData(sessionData, officeAudiogramData);
            sessionData.SetActiveOfficeAudiogram(Serialization.ToXmlString(officeAudiogramData));
            sessionData.OfficeSession!.IsNewAudiogram = this.IsAudiogramNewer(officeAudiogramData, existingAudiogramData);
            sessionData.OfficeSession!.IsNewAct = this.HasActChaned(officeAudiogramData, existingAudiogramData);
        }
        else
        {
            // The latest saved session serves as a second reference: office data equal to the
            // active audiogram can still differ from what that session stored.
            var latestSessionId = officeClientSummary.LatestSessionSummary.SessionId;
            var latestSession = this.officeSessionManager.Value.LoadSession(latestSessionId);

            // The assignment happens in both branches, before the flags are derived;
            // existingAudiogramData already holds the old value, so the overwrite does not affect
            // the comparison.
            this.officePersister.Value.AssignAudiogramData(sessionData, officeAudiogramData);
            sessionData.SetActiveOfficeAudiogram(Serialization.ToXmlString(officeAudiogramData));
            //// Audiogram (New audiogram)
            if (this.IsAudiogramNewer(officeAudiogramData, existingAudiogramData))
            {
                sessionData.OfficeSession!.IsNewAudiogram = true;
            }
            else
            {
                // The active audiogram matched, so the latest saved session's audiogram is tried.
                // If that differs, existingAudiogramData switches to it, and the A.C.T. check and
                // UpdateAudiometry then compare against the saved session.
                if (this.IsAudiogramNewer(officeAudiogramData, latestSession?.AudiogramData))
                {
                    sessionData.OfficeSession!.IsNewAudiogram = true;
                    existingAudiogramData = latestSession?.AudiogramData;
                }
                else
                {
                    sessionData.OfficeSession!.IsNewAudiogram = false;
                }
            }

            //// ACT (New audibleContrastThreshold)
            if (this.HasActChaned(officeAudiogramData, existingAudiogramData))
            {
                sessionData.OfficeSession!.IsNewAct = true;
            }
            else
            {
                // Same fallback as for the audiogram. Example: office A.C.T. 7, active audiogram
                // also 7, latest saved session 5: the first test is false, this one is true, so
                // IsNewAct is true.
                if (this.HasActChaned(officeAudiogramData, latestSession?.AudiogramData))
                {
                    sessionData.OfficeSession!.IsNewAct = true;
                    existingAudiogramData = latestSession?.AudiogramData;
                }
                else
                {
                    sessionData.OfficeSession!.IsNewAct = false;
                }
            }
        }

        // A new A.C.T. runs the personalization scenario selection and writes the chosen A.C.T.
        // value into the patient.
        if (sessionData.OfficeSession!.IsNewAct)
        {
            UpdateAct();
        }

        // For a new audiogram, audiometric data is assigned only if the AC-based audiometry
        // actually differs; see AudiometryChanged.
        if (sessionData.OfficeSession!.IsNewAudiogram)
        {
            UpdateAudiometry();
        }

        // When the audiogram is not new, sides the office left empty are restored from the copies
        // taken at the start. Only then is the session's audiogram data reassigned.
        if (!sessionData.OfficeSession!.IsNewAudiogram)
        {
            if (this.MergeAudiograms(
                    officeAudiogramData,
                    sessionData.ClientData?.ClinicalPatient?.MeasuredAudiograms,
                    currentSessionAudiogram,
                    out var mergedAudiogram))
            {
                this.officePersister.Value.AssignAudiogramData(sessionData, mergedAudiogram!);
            }
        }

        // Brain-wave personalization rules depend on the A.C.T. and audiogram just assigned, so
        // they are recalculated here. The method itself may have been switched by
        // SetProperActScenario.
        if (sessionData.ClientData?.ClinicalPatient?.SelectedPersonalizationMethod == PersonalizationMethod.BrainWave)
        {
            this.clientHelper.CalculatePersonalizationRules(sessionData, true);
        }

        // The ABR snapshot and the new-audiogram event happen only for a new audiogram, after all
        // data above has been assigned.
        if (sessionData.OfficeSession!.IsNewAudiogram)
        {
            this.clientHelper.TakeSnapshotOfABRCorrectionFromHcpPreferences(sessionData);
            this.fireEventHelper.FireNewAudiogramAvailable(sessionData.SessionId);
        }

        return;

        // Local function reading officeAudiogramData and existingAudiogramData from the enclosing
        // method. It sees the swapped existingAudiogramData when the saved-session fallback was
        // taken.
        void UpdateAudiometry()
        {
            if (AudiometryChanged(officeAudiogramData, existingAudiogramData))
            {
                this.officePersister.Value.AssignAudiometricData(
                    sessionData,
                    officeAudiogramData);
            }
        }

        // isFollowUp is left at null here. Rule #5 (isFollowUp == true) can therefore never apply,
        // while rule #1 (isFollowUp is not true) can.
        void UpdateAct()
        {
            var officeClient = this.officeClientManager.Value.LoadClient(officeClientId);
            var actWrapper = this.SetProperActScenario(
                sessionData,
                officeAudiogramData,
                officeClient);
            this.UpdateActValue(sessionData, actWrapper.Act);
        }
    }

    /// <summary>
    /// Loads specific office audiogram for a selected client.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <param name="officeClientId">The office client identifier.</param>
    /// <param name="officeAudiogramId">The office audiogram identifier to be loaded.</param>
    public void LoadAudiogram(SessionData sessionData, OfficeClientId officeClientId, string officeAudiogramId)
    {
        // The using declaration disposes the sensor when the method exits, so the measurement also
        // ends on the early returns.
        using var lifecycle = this.Log().CreatePerformanceSensor(
            "BusinessPerformanceAreas:Office",
            "LoadAudiogram");

        // Do not load audiogram if audiogram is already loaded
        if (officeAudiogramId == this.GetActiveOfficeAudiogramId(sessionData))
        {
            // GetActiveOfficeAudiogramId deserializes the active audiogram to get its ID. A null
            // officeAudiogramId also matches a session with no active audiogram and returns here.
            return;
        }

        var officeAudiogramData = this.officeClientManager.Value.GetAudiogram(
            officeClientId,
            officeAudiogramId);

        // An unknown ID is logged and the session is left unchanged; no event fires.
        if (officeAudiogramData == null)
        {
            this.Log()
                .Error(
                    $"Error loading Office audiogram with ID {officeAudiogramId}. Audiogram not found.");
            return;
        }

        // Unlike LoadLatestAudiogram, no comparison is made and the A.C.T. is not updated. The
        // selected audiogram is assigned, and UseLatestAudiogram then clears both new-data flags
        // and sets IsSaved to false.
        this.officePersister.Value.AssignAudiogramData(sessionData, officeAudiogramData);
        sessionData.SetActiveOfficeAudiogram(Serialization.ToXmlString(officeAudiogramData));

        // When loading the audiogram we should always also use the latest client
        // (it is a bit ad hoc, maybe only the ACT can change, while age/sex is an even more special case.)
        this.UseLatestAudiogram(sessionData);
        if (sessionData.ClientData?.ClinicalPatient?.SelectedPersonalizationMethod == PersonalizationMethod.BrainWave)
        {
            this.clientHelper.CalculatePersonalizationRules(sessionData, true);
        }

        // Here the ABR snapshot and the event always happen, because the user explicitly chose
        // this audiogram.
        this.clientHelper.TakeSnapshotOfABRCorrectionFromHcpPreferences(sessionData);
        this.fireEventHelper.FireNewAudiogramAvailable(sessionData.SessionId);
    }

    /// <summary>
    /// Gets the current active office audiogram identifier.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <returns>The office audiogram identifier.</returns>
    public string? GetActiveOfficeAudiogramId(SessionData sessionData)
    {
        // Null means no audiogram has been made active in this session yet.
        if (sessionData.OfficeSession?.ActiveAudiogram == null)
        {
            return null;
        }

        var officeAudiogramData =
            Serialization.FromXmlString<OfficeAudiogramData>(sessionData.OfficeSession.ActiveAudiogram);

        // Deserializes the whole stored XML only to read its Id; called on every LoadAudiogram.
        return officeAudiogramData.Id;
    }

    /// <summary>
    /// Gets the differences summary between fitting client audiogram and latest office audiogram.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <param name="officeClientId">The office client identifier.</param>
    /// <returns>The differences summary.</returns>
    public OfficeAudiogramDifferencesSummary GetOfficeAudiogramDifferencesSummary(SessionData sessionData, OfficeClientId officeClientId)
    {
        // Flags are OR-ed in one by one, so the result can combine Spectrums, MeasurementDate and
        // Act, or stay None.
        OfficeAudiogramDifferencesSummary summary = OfficeAudiogramDifferencesSummary.None;

        OfficeAudiogramData? officeAudiogramData = this.officeClientManager.Value.LoadLatestAudiogram(officeClientId);
        var measuredAudiogram = sessionData.ClientData?.ClinicalPatient?.MeasuredAudiograms;
        // The session's measured audiograms are converted to office form so that
        // AreAudiogramDataEqual can compare AC, BC and UCL per side on equal terms.
        var officeAudiogram = this.officePersister.Value.ConvertToOfficeAudiogram(measuredAudiogram);
        if (!AreAudiogramDataEqual(officeAudiogramData, officeAudiogram))
        {
            summary |= OfficeAudiogramDifferencesSummary.Spectrums;
        }

        // Office audiometry is assigned to a throwaway session so the live session's audiometry is
        // not changed by the comparison. The temp session references the live HcpPreferences
        // object.
        SessionData tempSessionData = CreateTempSessionWithClinicalPatient(sessionData);
        this.officePersister.Value.AssignAudiometricData(tempSessionData, officeAudiogramData);
        var officeAudiometry = tempSessionData.ClientData?.ClinicalPatient?.Audiometry;
        var fittingAudiometry = sessionData.ClientData?.ClinicalPatient?.Audiometry;
        // Both null gives no flag. One null, or two unequal values, sets MeasurementDate. Example:
        // office audiometry present and fitting audiometry null gives a flag.
        if (officeAudiometry is not null || fittingAudiometry is not null)
        {
            if (officeAudiometry?.Equals(fittingAudiometry) != true)
            {
                summary |= OfficeAudiogramDifferencesSummary.MeasurementDate;
            }
        }

        double? fittingSessionAct = sessionData.ClientData?.ClinicalPatient?.AudibleContrastThreshold?.ActValue;
        // Only an office A.C.T. with a value can set the flag. Example: office 6, fitting 6 gives
        // no flag; office 6, fitting null gives a flag; office without a value never flags, even
        // if the fitting has one.
        if (officeAudiogramData is not null
            && officeAudiogramData.AudibleContrastThreshold.HasValue
            && officeAudiogramData.AudibleContrastThreshold != fittingSessionAct)
        {
            summary |= OfficeAudiogramDifferencesSummary.Act;
        }

        return summary;

        // Static local function. Only the fields AssignAudiometricData needs are set, and
        // HcpPreferences is shared with the live session.
        static SessionData CreateTempSessionWithClinicalPatient(SessionData currentSessionData)
        {
            return new SessionData
            {
                ClientData = new ClientData
                {
                    ClinicalPatient = new ClinicalPatient()
                },
                HcpPreferences = currentSessionData.HcpPreferences
            };
        }
    }

    /// <summary>
    /// Loads latest client extended REM data.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <param name="officeClientId">The office client identifier.</param>
    /// <param name="remData">Array of RemDataType values.</param>
    /// <returns>Rem data loaded.</returns>
    public Sideable<RemDataType[]>? LoadRemDataByType(SessionData sessionData, OfficeClientId officeClientId, RemDataType[] remData)
    {
        // load office rem data
        OfficeRemData officeRemData = this.officeClientManager.Value.LoadLatestRemData(officeClientId);
        // The return value of AssignREMData is passed through unchanged.
        return this.officePersister.Value.AssignREMData(sessionData, officeRemData, remData);
    }

    /// <summary>
    /// Copies session data from one transaction into another transaction.
    /// </summary>
    /// <param name="destinationTransaction">The destination transaction.</param>
    /// <param name="sourceSession">The source session.</param>
    public void CopySessionData(ISessionDataTransaction destinationTransaction, SessionData sourceSession)
    {
        // Validation runs before the copy, so if it throws the destination transaction keeps its
        // session.
        this.mediumHelper.ValidateInstrumentConnection(sourceSession, destinationTransaction.Session);
        // The destination gets a copy of the source, but its SessionId is set back to the
        // transaction's FittingSessionId, so it keeps its own identity before the commit.
        destinationTransaction.Session = sourceSession.Copy();
        destinationTransaction.Session.SessionId = destinationTransaction.FittingSessionId;
        destinationTransaction.Commit();
    }

    /// <summary>
    /// Save session to office.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <param name="officeConnectionKey">The office connection key.</param>
    public void SavePreferenceData(SessionData sessionData, OfficeConnectionKey officeConnectionKey)
    {
        // load user
        OfficeUser user = this.officeUserManager.Value.GetActiveUser(officeConnectionKey);

        // assign session data to user data
        user.Data = this.officePersister.Value.GetUserData(sessionData);

        // save
        this.officeUserManager.Value.SaveUser(user);
    }

    /// <summary>
    /// Save instrument logging data.
    /// </summary>
    /// <param name="sessionData">Session expected for medium sessions.</param>
    /// <param name="officeClientId">The office client identifier.</param>
    /// <param name="localizedFittingInformation">The localized fitting information.</param>
    public void SaveInstrumentLoggingData(
        SessionData sessionData,
        OfficeClientId? officeClientId,
        LocalizedFittingInformation localizedFittingInformation,
        [CallerMemberName] string? callerMemberName = null)
    {
        // Counts the logging records sent to the office; more than one is logged as unusual.
        int numberOfSavedRecords = 0;

        // A null MemorySessions array is treated as empty, and null entries are skipped.
        foreach (var memorySessions in sessionData.MemorySessions ?? Array.Empty<Sideable<MemorySession>?>())
        {
            if (memorySessions is null)
            {
                continue;
            }

            // Only a set where some side came from a download is processed. Its sides are reset to
            // Unknown so a later save does not store the same download again.
            if (memorySessions.AsEnumerable().Any(e => e is not null && e.Origin == MemorySessionOrigin.Download))
            {
                memorySessions.AsEnumerable().ForEach(i => i.Origin = MemorySessionOrigin.Unknown);
                // The origin reset above happens even without a client ID, in which case nothing
                // is stored.
                if (officeClientId != null)
                {
                    // The whole set is serialized into one logging item. Its description comes
                    // from the DataLogging localized information, and AddDataItemDescription
                    // throws if that information is missing.
                    var logging = this.officePersister.Value.SerializeMemorySession(memorySessions);
                    var fittingStamp = localizedFittingInformation.CommonInformation.FirstOrDefault(
                        i => i != null && i.InformationType == LocalizedInformationType.DataLogging);
                    this.AddDataItemDescription(logging, fittingStamp);

                    // Records are added one per call, so a failure partway leaves the earlier
                    // records stored and their origins already reset.
                    this.officeClientManager.Value.AddInstrumentLoggings(officeClientId, new[] { logging });
                    ++numberOfSavedRecords;
                }
            }
        }

        // Example: two downloaded memory-session sets with a client ID give 2 saved records and
        // this warning; 0 or 1 logs nothing.
        if (numberOfSavedRecords > 1)
        {
            this.Log().Warn($"{{0}}: {nameof(numberOfSavedRecords)}=={{1}}. Zero or one is expected in normal cases", callerMemberName, numberOfSavedRecords);
        }
    }

    /// <summary>
    /// Load preference user data.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <param name="officeConnectionKey">The office connection key.</param>
    private void LoadPreferenceData(SessionData sessionData, OfficeConnectionKey officeConnectionKey)
    {
        // Either lookup failing is logged as fatal and rethrown. A user that exists but has no
        // Data gives null.
        string? userData;
        try
        {
            var activeUser = this.officeUserManager.Value.GetActiveUser(officeConnectionKey);
            userData = this.officeUserManager.Value.LoadUser(activeUser.UserId)?.Data;
        }
        catch (Exception)
        {
            this.Log().Fatal("Could not load preference for the ActiveUser");
            throw;
        }

        // assign user data to session data
        this.officePersister.Value.AssignUserData(sessionData, userData, this.clientHelper.GetFactoryHcpPreferences());
    }

    /// <summary>
    /// Create BL session with given Office session Id.
    /// </summary>
    /// <param name="officeSessionId">The office session identifier.</param>
    /// <param name="fittingSessionId">The fitting session identifier.</param>
    /// <returns>The loaded result with the bl session.</returns>
    public async Task<(bool, LoadResult?, SessionData?)> TryCreateBusinessLogicSession(OfficeSessionId officeSessionId, string fittingSessionId)
    {
        // Load the Office session from Office
        OfficeSessionData? officeSession = await this.officeSessionManager.Value.LoadSessionAsync(officeSessionId);
        // A missing office session raises an Invalid/DataError load event and returns (false,
        // null, null), so the caller has no session to use.
        if (officeSession is null)
        {
            this.Log()
                .Warn($"{nameof(this.TryCreateBusinessLogicSession)}: BL SessionData NOT loaded! No Office SessionData received from Office (office sessionID: {officeSessionId})");
            this.fireEventHelper.FireSessionDataLoaded(
                fittingSessionId,
                ValidationResult.Invalid,
                EventInfo.DataError.ToString());

            return (false, null, null);
        }

        // Validation and conversion both run regardless of the result. On an invalid result the
        // session is still returned with success false, and a load-result event is fired.
        LoadResult? loadResult = this.officePersister.Value.Validate(officeSession, true);
        SessionData? sessionData = this.officePersister.Value.CreateBusinessLogicSession(officeSession);
        if (loadResult.Result != ValidationResult.Valid)
        {
            this.fireEventHelper.FireLoadResultSessionData(fittingSessionId, officeSessionId.ToString(), loadResult, nameof(this.TryCreateBusinessLogicSession));
            return (false, loadResult, sessionData);
        }

        return (true, loadResult, sessionData);
    }

    /// <summary>
    /// Merges active session with office session.
    /// </summary>
    /// <param name="destinationSession">The destination session which will be modified.</param>
    /// <param name="sourceSession">Session to merge with the current one.</param>
    /// <param name="officeSessionId">The office session id.</param>
    public async Task MergeSessionDataAsync(SessionData destinationSession, SessionData sourceSession, OfficeSessionId officeSessionId)
    {
        // The names are reversed compared with the parameters: the office-loaded session, as a
        // copy, becomes the base (mergeTo). The live destination (mergeFrom) supplies the parts
        // that must survive, and the result is copied back into the destination at the end.
        SessionData mergeFrom = destinationSession;
        SessionData mergeTo = sourceSession.Copy();

        // A missing control state defaults to the first program with linked programs.
        if (mergeTo.FittingControlState is null)
        {
            mergeTo.FittingControlState
                = new()
                {
                    ActiveProgram = ProgramId.P1,
                    AreProgramsLinked = true
                };
        }

        // The merged session keeps the live session's ID, so events and transactions keep
        // referring to the same session.
        mergeTo.SessionId = mergeFrom.SessionId;

        // Measured audiograms, age and gender come from the live session, unless its age is -1.
        // Version and HCP preferences come from the live session when they are set.
        this.MergeClinicalData(mergeTo, mergeFrom);
        MergeFittingIndependentData(mergeTo, mergeFrom);
        // Temporary data is rebuilt to match the instrument selection loaded from the office.
        this.RecreateTemporaryData(mergeTo);
        mergeTo.SetOfficeSessionId(officeSessionId.ToString());
        mergeTo.SetOfficeClientId(officeSessionId.ClientId.ToString());

        // Must run before IsSaved is computed, since it sets IsNewAudiogram.
        await this.UpdateAudiogramAsync(mergeTo, mergeFrom, officeSessionId);
        UpdatePrintData(mergeTo);
        // Equivalent to IsNewAudiogram || mergeFrom.IsSaved. Example: a live session that is not
        // saved and an audiogram that is not new gives false; a new audiogram gives true.
        var isSaved = !(!mergeTo.OfficeSession.IsNewAudiogram && !mergeFrom.IsSaved);
        mergeTo.IsSaved = isSaved;
        // A new audiogram invalidates the fitting ID; UpdateFittingControlState depends on
        // IsNewAudiogram being final by now.
        UpdateFittingControlState(mergeTo);
        UpdateHiGeneration(mergeTo);

        /*
         * When loading client with followup session know detail about device idle state timeout is lost.
         * IsModifiedFromClinic flag should be reevaluated in case when for the device idle state has been
         * changed from clinical values (values provided by GALMERIA) to some different values.
         */
        this.settingsValidationEngine.PrescribeSessionIfInvalidTrimmersArePresent(mergeTo);
        // The merged result is copied into the caller's object, so references to the live session
        // stay valid.
        mergeTo.CopyTo(destinationSession);
    }

    private void UpdateHiGeneration(SessionData sessionData)
    {
        // Without an instrument selection there is nothing to stamp.
        if (sessionData.InstrumentSelection is null)
        {
            return;
        }

        // An exception is only logged. Sides handled before it keep their new generation, and the
        // remaining sides keep their old value.
        try
        {
            foreach (var iSelData in sessionData.InstrumentSelection.AsEnumerable())
            {
                // Missing version information defaults to 1.0. ToString(2) keeps major and minor,
                // so Version(3,2,1) is stored as "3.2".
                var generation = this.queryHipcModel.GetVersionInformation(iSelData.InstrumentKey.ToHearingDeviceConfiguration())?.Generation
                                 ?? new Version(1, 0);
                iSelData.InstrumentGeneration = generation.ToString(2);
            }
        }
        catch (Exception ex)
        {
            this.Log().Error($"Could not retrieve hi generation information {ex}");
        }
    }

    private static void UpdateFittingControlState(SessionData sessionData)
    {
        // Only a new office audiogram invalidates the fitting ID; otherwise the control state is
        // left alone.
        if (sessionData.OfficeSession.IsNewAudiogram)
        {
            sessionData.InvalidateFittingId();
        }
    }

    private async Task UpdateAudiogramAsync(
        SessionData destinationSession,
        SessionData sourceSession,
        OfficeSessionId officeSessionId)
    {
        // When the live session already has office state, its active audiogram and flags are taken
        // over as they are, without a new comparison.
        if (sourceSession.OfficeSession != null)
        {
            if (sourceSession.OfficeSession.ActiveAudiogram != null)
            {
                // A null active audiogram is not copied, so the merged session keeps the one set
                // by the office load.
                destinationSession.SetActiveOfficeAudiogram(sourceSession.OfficeSession.ActiveAudiogram);
            }

            destinationSession.OfficeSession.IsNewAudiogram = sourceSession.OfficeSession.IsNewAudiogram;
            destinationSession.OfficeSession.IsNewAct = sourceSession.OfficeSession.IsNewAct;
        }
        else
        {
            // Get office audiograms for comparison
            OfficeAudiogramData newAudiogramData = this.officeClientManager.Value.LoadLatestAudiogram(officeSessionId.ClientId);
            // With no office state in the live session, the stored session for this ID is the
            // reference the client's latest office audiogram is compared with.
            OfficeSessionData latestOfficeSession = await this.officeSessionManager.Value.LoadSessionAsync(officeSessionId);
            OfficeAudiogramData? existingAudiogramData = latestOfficeSession.AudiogramData;

            destinationSession.OfficeSession.IsNewAudiogram = this.IsAudiogramNewer(
                newAudiogramData,
                existingAudiogramData);
            // FswAct records the merged patient's A.C.T. value before IsNewAct is computed; it is
            // null when there is no A.C.T. data.
            destinationSession.OfficeSession.FswAct = destinationSession.ClientData!.ClinicalPatient!.AudibleContrastThreshold?.ActValue;
            destinationSession.OfficeSession.IsNewAct = this.HasActChaned(newAudiogramData, existingAudiogramData);
        }
    }

    /// <summary>
    /// Despite the name, no dates are compared. Any difference in spectra or audiometry counts as
    /// newer.
    /// </summary>
    private bool IsAudiogramNewer(OfficeAudiogramData newAudiogram, OfficeAudiogramData? existingAudiogram)
    {
        return this.HasAudiogramChanged(newAudiogram, existingAudiogram);
    }

    private bool HasAudiogramChanged(OfficeAudiogramData newerAudiogramData, OfficeAudiogramData? currentAudiogramData)
    {
        // Changed if any side's AC, BC or UCL curve differs, or if either side's AudiometryData
        // differs.
        return !this.AreAudiogramDataEqual(newerAudiogramData, currentAudiogramData)
               || !this.AreAudiometryDataEqual(newerAudiogramData, currentAudiogramData);
    }

    private bool HasActChaned(OfficeAudiogramData? newerAudiogramData, OfficeAudiogramData? currentAudiogramData)
    {
        // True only when the newer data has a value that differs from the current one; a missing
        // current value counts as different. Example: new 5.0 with current null gives true; new
        // null gives false; new 5.0 with current 5.0 gives false.
        if (newerAudiogramData is not null
            && newerAudiogramData.AudibleContrastThreshold.HasValue
            && newerAudiogramData.AudibleContrastThreshold.Value
            != currentAudiogramData?.AudibleContrastThreshold)
        {
            return true;
        }

        return false;
    }

    private bool AreAudiometryDataEqual(OfficeAudiogramData newerAudiogramData, OfficeAudiogramData? currentAudiogramData)
    {
        // Both null means equal. Otherwise each side's AudiometryData is compared, with null
        // audiograms treated as null sides.
        if (newerAudiogramData is null && currentAudiogramData is null)
        {
            return true;
        }

        return AreAudiometrySidesEqual(newerAudiogramData?.Audiogram?.Left, currentAudiogramData?.Audiogram?.Left) &&
               AreAudiometrySidesEqual(newerAudiogramData?.Audiogram?.Right, currentAudiogramData?.Audiogram?.Right);
    }

    private bool AreAudiometrySidesEqual(
        OfficeAudiogramSet? newerAudiogramSet,
        OfficeAudiogramSet? currentAudiogramSet)
    {
        // Uses the == operator of the AudiometryData type. Null on both sides counts as equal.
        if (newerAudiogramSet?.AudiometryData == currentAudiogramSet?.AudiometryData)
        {
            return true;
        }

        return false;
    }

    private bool AreAudiogramDataEqual(OfficeAudiogramData? newerAudiogramData, OfficeAudiogramData? currentAudiogramData)
    {
        // Missing audiograms on both sides count as equal. If only one is missing, the side checks
        // compare null against data and return false.
        if (newerAudiogramData?.Audiogram == null &&
            currentAudiogramData?.Audiogram == null)
        {
            return true;
        }

        return this.AreAudiogramSidesEqual(newerAudiogramData?.Audiogram?.Left, currentAudiogramData?.Audiogram?.Left) &&
               this.AreAudiogramSidesEqual(newerAudiogramData?.Audiogram?.Right, currentAudiogramData?.Audiogram?.Right);
    }

    private bool AreAudiogramSidesEqual(OfficeAudiogramSet? newerAudiogramSet, OfficeAudiogramSet? currentAudiogramSet)
    {
        // Two missing sides are equal. AC, BC and UCL are then checked in that order, and the
        // first mismatch ends the comparison.
        if (newerAudiogramSet == null &&
            currentAudiogramSet == null)
        {
            return true;
        }

        if (!this.AreAudiogramEqual(newerAudiogramSet?.ACAudiogram, currentAudiogramSet?.ACAudiogram))
        {
            return false;
        }

        if (!this.AreAudiogramEqual(newerAudiogramSet?.BCAudiogram, currentAudiogramSet?.BCAudiogram))
        {
            return false;
        }

        // UCL
        return this.AreAudiogramEqual(newerAudiogramSet?.UCLAudiogram, currentAudiogramSet?.UCLAudiogram);
    }

    private bool AreAudiogramEqual(OfficeAudiogram? audiogram1, OfficeAudiogram? other)
    {
        // Two nulls are equal. A null against a non-null gives false in both directions, because
        // null?.Equals yields null, which is not true.
        if (audiogram1 is null && other is null)
        {
            return true;
        }

        return audiogram1?.Equals(other) == true;
    }

    private static bool AudiometryChanged(
        OfficeAudiogramData? newAudiogram,
        OfficeAudiogramData? existingAudiogram)
    {
        // Only sides with a non-empty AC audiogram count. New data without such a side never
        // counts as a change.
        if (newAudiogram?.Audiogram == null)
        {
            return false;
        }

        var newSides = newAudiogram.Audiogram.SidesWhere(
                p => p?.ACAudiogram != null && !p.ACAudiogram.IsEmpty()).ToArray();
        if (!newSides.Any())
        {
            return false;
        }

        // Existing data without a usable AC side means the new data is a change.
        if (existingAudiogram?.Audiogram == null)
        {
            return true;
        }

        var existingSides = existingAudiogram.Audiogram.SidesWhere(
            p => p?.ACAudiogram != null && !p.ACAudiogram.IsEmpty()).ToArray();

        if (!existingSides.Any())
        {
            return true;
        }

        // Only sides present in both are compared. Example: new data with left and right, existing
        // with left only, and equal left audiometry gives false, even though right is new.
        return newSides.Where(side => existingSides.Contains(side)).Any(
            side => existingAudiogram.Audiogram.Value(side).AudiometryData !=
                    newAudiogram.Audiogram.Value(side).AudiometryData);
    }

    private static void UpdatePrintData(SessionData sessionData)
    {
        // Print data is only marked ToRemove here; UpdateSessionData later drops what is marked.
        if (sessionData.ClientData?.ClinicalPatient?.VerifitPrintData != null)
        {
            sessionData.ClientData.ClinicalPatient.VerifitPrintData.ToRemove = true;
        }

        if (sessionData.ClientData?.ClinicalPatient?.SpeechmappingPrintData != null)
        {
            foreach (var side in sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData
                         .StrictSides())
            {
                var speechmapping = sessionData.ClientData.ClinicalPatient
                    .SpeechmappingPrintData!.Value(side);
                if (speechmapping != null)
                {
                    speechmapping.ToRemove = true;
                }
            }
        }
    }

    /// <summary>
    /// Enforce alignment of the gain curve with the trimmer grid.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <returns>
    ///    <c>true</c> if changes were made; otherwise, <c>false</c>.
    /// </returns>
    public bool EnforceAlignmentOfTrimmerGridAndGainCurve(SessionData sessionData)
    {
        // Delegates to the validation engine, which reports whether it changed the session.
        return this.settingsValidationEngine.EnforceAlignmentOfTrimmerGridAndGainCurve(sessionData);
    }

    /// <summary>
    /// Load fitting session data from Office based on active client.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <param name="officeClientId">The office client identifier.</param>
    /// <param name="officeConnectionKey">The office connection key.</param>
    public async Task LoadFittingSessionDataAsync(
        SessionData sessionData,
        OfficeClientId officeClientId,
        OfficeConnectionKey officeConnectionKey)
    {
        OfficeClientSessionSummary officeClientSessionSummary =
            await this.officeSessionManager.Value.LoadClientSessionSummaryAsync(officeClientId);
        // A follow-up requires both an active session and its ID; otherwise only client data is
        // loaded.
        bool isFollowUp = officeClientSessionSummary.HasActiveSession
                          && officeClientSessionSummary.ActiveSessionId != null;
        if (isFollowUp)
        {
            // The office session is merged before LoadClientDataInternal, so the client data step
            // sees the merged session's previous age, gender and office session ID.
            await this.TryUpdateSessionDataInternalAsync(sessionData, officeConnectionKey, officeClientSessionSummary);
        }

        // isFollowUp also reaches SetProperActScenario, where it selects between A.C.T. rules #1
        // and #5.
        this.LoadClientDataInternal(sessionData, officeClientId, isFollowUp);
        // Load instrument logging infos
        var instrumentLoggings = this.officeClientManager.Value.LoadInstrumentLoggings(officeClientId);
        this.officePersister.Value.AssignInstrumentLoggingData(sessionData, instrumentLoggings);

        // Set even when the follow-up merge was skipped or failed, because those paths only log or
        // fire events and return.
        sessionData.IsCompleted = true;
    }

    private async Task TryUpdateSessionDataInternalAsync(
        SessionData sessionData,
        OfficeConnectionKey officeConnectionKey,
        OfficeClientSessionSummary officeClientSessionSummary)
    {
        // Try load the office session. If it fail try update client session summary
        ValidatedOfficeSessionSummary? summary = await this.LoadValidatedOfficeSessionAsync(officeClientSessionSummary.ActiveSessionId);
        // A missing office session fires an Invalid/DataError load event and leaves the live
        // session as it is.
        if (summary is null)
        {
            this.Log()
                .Warn($"{nameof(this.TryCreateBusinessLogicSession)}: BL SessionData NOT loaded! No Office SessionData received from Office (office sessionID: {officeClientSessionSummary.ActiveSessionId})");
            this.fireEventHelper.FireSessionDataLoaded(
                sessionData.SessionId,
                ValidationResult.Invalid,
                EventInfo.DataError.ToString());

            return;
        }

        // Only sessions written by the same module as the current connection are merged; others
        // are skipped without an event.
        if (summary.ModuleId == officeConnectionKey.ModuleId)
        {
            var (success, loadResult, session) =
                await this.TryCreateBusinessLogicSession(
                    officeClientSessionSummary.ActiveSessionId,
                    sessionData.SessionId);
            // TryCreateBusinessLogicSession has already fired its own event for failures, so the
            // method just returns.
            if (!success)
            {
                return;
            }

            // success guarantees a non-null session and load result, so ExpectedNotNull only
            // states that.
            await this.MergeSessionDataAsync(
                sessionData,
                session.ExpectedNotNull(),
                officeClientSessionSummary.ActiveSessionId);

            this.fireEventHelper.FireLoadResultSessionData(
                sessionData,
                officeClientSessionSummary.ActiveSessionId,
                loadResult.ExpectedNotNull(),
                nameof(this.TryUpdateSessionDataInternalAsync));
        }
    }

    /// <summary>
    /// Restores audiogram sides the office data left empty from the session's earlier audiograms.
    /// Returns false, with mergedAudiogram null, when nothing needs restoring.
    /// </summary>
    private bool MergeAudiograms(
        OfficeAudiogramData? activeOfficeAudiogram,
        Sideable<AudiogramSet>? currentSessionAudiogram,
        Sideable<AudiogramSet>? previousSessionAudiogram,
        out OfficeAudiogramData? mergedAudiogram)
    {
        mergedAudiogram = null;

        // Per side: true when the office AC, BC and UCL curves are all empty. Missing office data
        // marks both sides empty.
        var isEmptyActiveOfficeAudiogram = (activeOfficeAudiogram?.Audiogram?
            .Select(audiogram =>
                audiogram.ACAudiogram.IsEmpty()
                && audiogram.BCAudiogram.IsEmpty()
                && audiogram.UCLAudiogram.IsEmpty()))
            ?? new Sideable<bool> { Left = true, Right = true };
        // Merges only if some office-empty side is empty in the current session but filled in the
        // earlier copy. Example: office has only right, the session after assignment has an empty
        // left, and the copy has a left curve: the merge happens.
        if (!isEmptyActiveOfficeAudiogram.SidesWhere(isEmpty => isEmpty).Any(
                side => IsNullOrEmptyMeasuredAudiogram(currentSessionAudiogram, side)
                        && !IsNullOrEmptyMeasuredAudiogram(previousSessionAudiogram, side)))
        {
            return false;
        }

        // The earlier session audiogram is the base. Every side where the office has data is then
        // overwritten with the office side, giving earlier left plus office right in the example
        // above.
        mergedAudiogram = this.officePersister.Value.ConvertToOfficeAudiogram(previousSessionAudiogram);
        foreach (var side in isEmptyActiveOfficeAudiogram.SidesWhere(isEmpty => !isEmpty))
        {
            mergedAudiogram.Audiogram.Assign(side, activeOfficeAudiogram?.Audiogram.Value(side));
        }

        return true;
    }

    /// <summary>
    /// Load clients data from office.
    /// </summary>
    /// <param name="sessionData">The bl session data.</param>
    /// <param name="officeClientId">The office client identifier.</param>
    /// <param name="isFollowUp">True if loading a follow-up session, otherwise false.</param>
    /// <exception cref="InvalidCommandOperationException">if something went wrong.</exception>
    private void LoadClientDataInternal(
        SessionData sessionData,
        OfficeClientId officeClientId,
        bool isFollowUp)
    {
        // -1 and None mean "no previous values". They stay so when no office session is attached,
        // and later age and represcription checks treat them that way.
        int previousAgeInMonths = -1;
        var previousGender = GenderId.None;
        // An office session ID marks a follow-up that was merged or saved before. Its previous age
        // and gender are captured before AssignClientData overwrites them.
        bool hasOfficeSession = !string.IsNullOrEmpty(sessionData.OfficeSession?.OfficeSessionId);

        if (hasOfficeSession
            && sessionData.ClientData is not null)
        {
            previousAgeInMonths = sessionData.ClientData.ClinicalPatient.AgeInMonths;
            previousGender = sessionData.ClientData.ClinicalPatient.Gender;
        }

        // load client
        var officeClient = this.officeClientManager.Value.LoadClient(officeClientId);
        // Overwrites patient data with the office client record. Previous values must be read
        // before this call.
        this.officePersister.Value.AssignClientData(sessionData, officeClient);

        // #21633: SessionSave should immediately return false when Gender changes for LIB follow up sessions (during initial gated feature rollout) and after launch it should be the standard rule by Us
        if (hasOfficeSession && sessionData.ClientData is not null)
        {
            // For a saved follow-up, a gender change from the office makes the session unsaved.
            var changedGender = sessionData.ClientData.ClinicalPatient.Gender != previousGender;
            if (sessionData.IsSaved && changedGender)
            {
                sessionData.IsSaved = false;
            }
        }

        // Copies taken after the client data is assigned and before any audiogram assignment, for
        // use by MergeAudiograms below.
        var currentSessionAudiogram = sessionData.ClientData?.ClinicalPatient?.MeasuredAudiograms?
            .Select(audiogramSet => audiogramSet.Copy());

        if (!hasOfficeSession)
        {
            // Only new sessions load the client profile and correct a fitting mode that has no
            // instruments.
            this.LoadLatestClientProfile(officeClientId, sessionData);
            EnsureValidFittingMode(sessionData);
        }

        // Per HI and None don't use FittingRationaleId
        if (this.variabilityModel.GetVariant(FittingRationaleAssignment) == RationalePerProgram &&
            sessionData.ClientData.ClinicalPatient.FittingRationaleId != null)
        {
            // Under the per-program rationale variant, a FittingRationaleId loaded from client
            // data is dropped.
            sessionData.ClientData.ClinicalPatient.FittingRationaleId = null;
        }

        // Api #20442: New CountedDemoHIs field in client session
        // implement checking of value SerialNumbersOfCountedDemoHIs as null or empty and clear if so.
        ClearSerialNumbersOfCountedDemoHIs(sessionData);

        // Loaded even when not assigned below, because SetProperActScenario still takes its A.C.T.
        // value.
        var officeAudiogramData = this.officeClientManager.Value.LoadLatestAudiogram(officeClientId);

        // #21623
        if ((sessionData.ClientData.ClinicalPatient.MeasuredAudiograms.IsNullOrEmpty() ||
            !this.featureTogglesConfiguration.IsEnabled(FeatureName.UseLatestFollowUpAudiograms)))
        {
            // The office audiogram replaces the session's audiograms when the session has none, or
            // when the UseLatestFollowUpAudiograms toggle is off. With the toggle on, an existing
            // follow-up keeps its audiograms.
            this.officePersister.Value.AssignAudiogramData(sessionData, officeAudiogramData);
            sessionData.SetActiveOfficeAudiogram(Serialization.ToXmlString(officeAudiogramData));

            if (this.MergeAudiograms(
                    officeAudiogramData,
                    sessionData.ClientData.ClinicalPatient.MeasuredAudiograms,
                    currentSessionAudiogram,
                    out var mergedAudiogram))
            {
                this.officePersister.Value.AssignAudiogramData(sessionData, mergedAudiogram!);
            }
        }

        // Refreshes the age from the birth date; a changed age makes the session unsaved.
        this.UpdateClientAgeInMonths(sessionData, officeClient);
        // Picks the A.C.T. data and personalization method; isFollowUp selects between rules #1
        // and #5.
        var actWrapper = this.SetProperActScenario(sessionData, officeAudiogramData, officeClient, isFollowUp);
        this.UpdateInitialAct(sessionData, actWrapper);
        this.clientHelper.InitializeExperience(sessionData);
        // Later helper calls get a control state even when none was loaded.
        if (sessionData.FittingControlState == null)
        {
            sessionData.FittingControlState = new FittingControlState();
        }

        this.clientHelper.InitializeQuestionnaires(sessionData);
        this.clientHelper.CalculatePersonalizationRules(sessionData, false);
        // These checks receive previousAgeInMonths, -1 for a new session, so they can compare the
        // old age with the refreshed one.
        this.clientHelper.CheckChildAgeGroupChanged(sessionData, previousAgeInMonths);
        // Represcription is only suggested through an event when at least one case is found.
        var represcriptionCases = this.clientHelper.GetLoadedClientReprescriptionCases(sessionData, previousAgeInMonths, previousGender);
        if (represcriptionCases.Any())
        {
            this.fireEventHelper.FireReprescriptionSuggested(sessionData.SessionId, represcriptionCases);
        }

        this.clientHelper.CheckIfMeasurementRecdShallBeReevaluated(sessionData, previousAgeInMonths);
        this.clientHelper.TryToEnterPediatricFittingMode(sessionData);

        // Prevents the FW child safety check from being applied
        // when in pediatric fitting mode is possible
        if (this.clientHelper.IsChildSafetyApplicable(sessionData, previousAgeInMonths))
        {
            // Child safety is checked after the pediatric fitting mode attempt, so that mode can
            // be in place before the check.
            this.fireEventHelper.FireChildSafetyApplicable(sessionData.SessionId);
        }
    }

    /// <summary>
    /// Creates expected act wrapper on the basis of data given.
    /// </summary>
    /// <param name="sessionData">Session data with up to date patient properties.</param>
    /// <param name="audiogramData">The office audiogram data.</param>
    /// <param name="officeClientData">The office client data.</param>
    /// <param name="isFollowUp">True if loading a follow-up session, otherwise false.</param>
    private ActWrapper SetProperActScenario(
        SessionData sessionData,
        OfficeAudiogramData audiogramData,
        OfficeClientData officeClientData,
        bool? isFollowUp = null)
    {
        // Set A.C.T. for optional personalization (Office data properties)
        var officeActData = this.CreateAudibleContrastThresholdData(audiogramData);

        // Fitting A.C.T. and personalization method values
        var fittingActData = sessionData.ClientData.ClinicalPatient.AudibleContrastThreshold;
        // Chooses the later of the office and fitting A.C.T. data; Source tells which one won.
        var actWrapperToUpdate = this.GetNewerActWrapper(officeActData, sessionData.ClientData.ClinicalPatient);
        // A winning wrapper without an A.C.T. value resets the patient to empty A.C.T. data and
        // Questionnaire.
        var newPatientActData = !actWrapperToUpdate.HasActValue();

        /*
            {rule #1}
            The later A.C.T. comes from Office System while the fitting has no A.C.T. value (not a follow-up).
        */
        var newAdAcAct = actWrapperToUpdate.Source == ActSource.Office
                         && officeActData != null
                         && officeActData.ActValue.HasValue
                         && (fittingActData?.ActValue is null)
                         && isFollowUp is not true;

        /*
            {rule #2}
            The later modification date (A.C.T.) comes from Fitting System.
        */
        var storedPatientAct = actWrapperToUpdate.Source == ActSource.Fitting
                               && actWrapperToUpdate.Act?.ActValue.HasValue == true;

        /*
            {rule #3}
            Fitting holds an A.C.T. value, but the later modification date (A.C.T.) comes from Office System.
        */
        var modifiedPatientAct = fittingActData != null && fittingActData.ActValue.HasValue
                                                        && actWrapperToUpdate.Source == ActSource.Office
                                                        && actWrapperToUpdate.Act != null
                                                        && actWrapperToUpdate.Act.ActValue.HasValue;
        /*
            {rule #4}
            Fitting holds A.C.T. data without a value, the later A.C.T. value comes from Office System.
        */
        var followUpPatientAct = fittingActData != null && !fittingActData.ActValue.HasValue
                                                        && actWrapperToUpdate.Source == ActSource.Office
                                                        && actWrapperToUpdate.Act?.ActValue.HasValue == true;

        /*
            {rule #5}
            Office follow-up
            When the first client selection will be performed and follow-up session will be opened
        */
        var followUpNewPatientAct = fittingActData == null
                                    && actWrapperToUpdate.Source == ActSource.Office
                                    && actWrapperToUpdate.Act?.ActValue
                                        .HasValue == true
                                    && isFollowUp == true;

        // Questionnaire is the method whenever no later rule selects another.
        var setPersonalizationMethod = PersonalizationMethod.Questionnaire;

        // The branches are tried in the order no value, #2, #3/#4/#5, #1, so rule #1 only applies
        // when none of the others does.
        if (newPatientActData)
        {
            sessionData.ClientData.ClinicalPatient.AudibleContrastThreshold = new AudibleContrastThresholdData();
            setPersonalizationMethod = PersonalizationMethod.Questionnaire;
        }

        //rule #2
        else if (storedPatientAct)
        {
            // Rule #2 keeps the fitting A.C.T. and restores the method of the previous session.
            sessionData.ClientData.ClinicalPatient.AudibleContrastThreshold = actWrapperToUpdate.Act;
            setPersonalizationMethod = actWrapperToUpdate.PreviousSessionPersonalizationMethod;
        }

        //rule #3, rule #4, rule #5
        else if (modifiedPatientAct || followUpPatientAct || followUpNewPatientAct)
        {
            // Rules #3 to #5 take the office A.C.T. but keep the patient's current method.
            sessionData.ClientData.ClinicalPatient.AudibleContrastThreshold = actWrapperToUpdate.Act;
            setPersonalizationMethod = sessionData.ClientData.ClinicalPatient.SelectedPersonalizationMethod;
        }

        //rule #1
        else if (newAdAcAct)
        {
            // Example: fitting has no A.C.T., office has 7 and this is not a follow-up. The office
            // wrapper wins, rules #2 to #5 fail, and the patient gets A.C.T. 7 with BrainWave.
            sessionData.ClientData.ClinicalPatient.AudibleContrastThreshold = actWrapperToUpdate.Act;
            setPersonalizationMethod = PersonalizationMethod.BrainWave;
        }
        else
        {
            // Reached for combinations no rule covers; the A.C.T. is reset and Questionnaire is
            // used.
            this.Log().LogMessage(
                nameof(SessionManagerImplementation),
                Level.Warning,
                "Unexpected scenario when selecting personalization method. Questionnaire has been selected as default option.");
            sessionData.ClientData.ClinicalPatient.AudibleContrastThreshold = new AudibleContrastThresholdData();
            setPersonalizationMethod = PersonalizationMethod.Questionnaire;
        }

        // Overrides every rule: a known age under 216 months forces Questionnaire. An unknown age
        // (-1) does not count as a child.
        var age = this.CalculateAgeInMonthBasedOnBirthdate(officeClientData);
        if (this.IsChild(age) && age >= 0)
        {
            setPersonalizationMethod = PersonalizationMethod.Questionnaire;
        }

        sessionData.ClientData.ClinicalPatient.SelectedPersonalizationMethod = setPersonalizationMethod;
        // Returned so callers can copy the chosen A.C.T. value and date with UpdateActValue.
        return actWrapperToUpdate;
    }

    private bool IsChild(int age)
        => age < MinAdultAgeInMonths;

    private void UpdateInitialAct(SessionData sessionData, ActWrapper actWrapper)
    {
        // Copies the A.C.T. only when the patient has A.C.T. data to hold it.
        if (sessionData.ClientData != null
            && sessionData.ClientData.ClinicalPatient != null
            && sessionData.ClientData.ClinicalPatient.AudibleContrastThreshold != null)
        {
            this.UpdateActValue(sessionData, actWrapper.Act);
        }
    }

    private void UpdateActValue(SessionData sessionData, AudibleContrastThresholdData? actData)
    {
        // A wrapper without a value changes nothing. Otherwise value and date are copied into the
        // patient's object, which is created when missing, and the object itself is not replaced.
        if (actData != null && actData.ActValue.HasValue)
        {
            if (sessionData.ClientData.ClinicalPatient.AudibleContrastThreshold == null)
            {
                sessionData.ClientData!.ClinicalPatient!.AudibleContrastThreshold = new AudibleContrastThresholdData();
            }

            sessionData.ClientData!.ClinicalPatient!.AudibleContrastThreshold!.ActValue = actData.ActValue;
            sessionData.ClientData!.ClinicalPatient!.AudibleContrastThreshold!.ModificationDate = actData.ModificationDate;
        }
    }

    private static void EnsureValidFittingMode(SessionData sessionData)
    {
        // A loaded fitting mode without any instrument selection is reset to InitialFit.
        if (sessionData.InstrumentSelection == null && sessionData.FittingControlState?.FittingMode != null)
        {
            sessionData.FittingControlState!.FittingMode = FittingMode.InitialFit;
        }
    }

    /// <summary>
    /// Loads client HcpPreferences from Office.
    /// </summary>
    /// <param name="officeClientId">The office client identifier.</param>
    /// <exception cref="ArgumentException"/>
    /// <exception cref="InvalidCommandOperationException">if something went wrong.</exception>
    private void LoadLatestClientProfile(OfficeClientId officeClientId, SessionData sessionData)
    {
        // Checked first because the fallback reads default language values from HcpPreferences.
        if (sessionData.HcpPreferences == null)
        {
            throw new ArgumentException("HCP preference cannot be null", nameof(sessionData));
        }

        // Load client profile
        var savedGender = sessionData.ClientData!.ClinicalPatient!.Gender;
        // Loads the client profile for this client; when it is missing, the HCP defaults are used.
        OfficeSessionData? profile = this.officeClientManager.Value.LoadLatestClientProfile(officeClientId, 300);
        if (profile != null)
        {
            this.officePersister.Value.AssignClientProfileData(sessionData, profile);
            // A profile without a language code gets the literal "None".
            if (sessionData.ClientData.ClinicalPatient.LanguageCode == null)
            {
                sessionData.ClientData.ClinicalPatient.LanguageCode = "None";
            }

            // Gender is a special case. 'None' seems to have come from Office when loading the client profile, so use
            // the value assigned from OfficePersister.AssignClientData when gender is None and the latter is not None.
            if (sessionData.ClientData.ClinicalPatient.Gender != savedGender && savedGender != GenderId.None)
            {
                // The profile's gender is discarded when it differs from a non-None gender already
                // assigned from client data.
                sessionData.ClientData.ClinicalPatient.Gender = savedGender;
            }
        }
        else
        {
            // Load default user profile
            sessionData.ClientData.ClinicalPatient.LanguageCategory = sessionData.HcpPreferences.DefaultLanguageCategory;
            // Without a profile, both language category and code come from the HCP preferences.
            sessionData.ClientData.ClinicalPatient.LanguageCode = sessionData.HcpPreferences.DefaultLanguage;
        }
    }

    private int CalculateAgeInMonthBasedOnBirthdate(OfficeClientData officeClientData)
    {
        // -1 signals an unknown age when there is no client record or summary.
        if (officeClientData?.Summary?.BirthDate == null)
        {
            return -1;
        }

        // A birth date equal to this default office date also counts as unknown.
        DateTime defaultDateOffice = new DateTime(1899, 12, 30);
        DateTime birthday = officeClientData.Summary.BirthDate;
        if (birthday.Equals(defaultDateOffice))
        {
            return -1;
        }

        var now = this.dateTimeProvider.Now;
        // Month arithmetic, corrected below for an unreached day of the month. Example: born
        // 15 March 2000, today 10 March 2024 gives 0 + 12 * 24 = 288, then 287 because the 15th
        // has not come yet.
        int ageInMonthBasedOnBirthdate = (now.Month - birthday.Month) + (12 * (now.Year - birthday.Year));
        if (birthday.Day > now.Day)
        {
            ageInMonthBasedOnBirthdate -= 1;
        }

        // A birth date in the future gives a negative age, which is logged and replaced by 1.
        if (ageInMonthBasedOnBirthdate < 0)
        {
            this.Log()
                .Warn("AgeInMonths is negative: {0}", ageInMonthBasedOnBirthdate);
            ageInMonthBasedOnBirthdate = 1;
        }

        // Ages above 1200 months are capped. Example: 1320 months becomes 1200.
        return Math.Min(ageInMonthBasedOnBirthdate, 100 * 12);
    }

    private void UpdateClientAgeInMonths(SessionData sessionData, OfficeClientData officeClientData)
    {
        var age = this.CalculateAgeInMonthBasedOnBirthdate(officeClientData);

        // Only a known age that differs from the stored one is written, and then the session needs
        // saving.
        if (age != -1 && age != sessionData.ClientData.ClinicalPatient.AgeInMonths)
        {
            sessionData.ClientData.ClinicalPatient.AgeInMonths = age;
            sessionData.IsSaved = false;
        }

        // A patient still at -1 gets the helper's default age, so later steps never see -1 here.
        if (sessionData.ClientData.ClinicalPatient.AgeInMonths == -1)
        {
            sessionData.ClientData.ClinicalPatient.AgeInMonths = this.clientHelper.GetDefaultAgeInMonth();
        }
    }

    /// <summary>
    /// Whether Office can receive SessionData for specific HearingInstrument.
    /// </summary>
    /// <param name="officeConnectionKey">The OfficeConnectionKey for FastView destination.</param>
    /// <returns>Whether fast view is possible to perform.</returns>
    public bool CanProcessFastView(OfficeConnectionKey officeConnectionKey)
        => this.officePersister.Value.CanProcessFastViews(officeConnectionKey);

    /// <summary>
    /// Maximum size of the transportable fast view data.
    /// </summary>
    /// <param name="officeConnectionKey">The OfficeConnectionKey for FastView destination.</param>
    /// <returns>Int or null if not known.</returns>
    public int? MaxFastViewSize(OfficeConnectionKey officeConnectionKey)
        => this.officePersister.Value.MaxFastViewSize(officeConnectionKey);

    /// <summary>
    /// Checks if the client has a stored In-Situ audiogram.
    /// Return true if true for one ear.
    /// </summary>
    /// <param name="officeClientId">The office client identifier.</param>
    public bool HasInSituAudiogram(OfficeClientId officeClientId)
    {
        // Load The Session from the property list.
        OfficeSessionData? clientProfile = this.officeClientManager.Value.LoadLatestClientProfile(officeClientId);
        // No profile means no In-Situ audiogram.
        if (clientProfile == null)
        {
            return false;
        }

        // Translate to SessionData
        SessionData? bluSessionData = this.officePersister.Value.CreateBusinessLogicSession(clientProfile);
        if (bluSessionData == null)
        {
            return false;
        }

        // profile needs to say that it is In-Situ
        if (bluSessionData.ClientData?.ClinicalPatient?.InSituAudiometry?.UseInSituAudiogram != true)
        {
            return false;
        }

        // profile needs to have an audiogram for both ears.
        if (bluSessionData.ClientData?.ClinicalPatient?.InSituAudiometry?.Audiogram?.HasBoth() != true)
        {
            // Otherwise the last fitting session needs an instrument on one ear.
            var status = this.officeClientManager.Value.LoadClientSummary(officeClientId).LatestSessionSummary;
            if (status?.SelectedInstruments?.HasOne() != true)
            {
                return false;
            }
        }

        return true;
    }

    public void UpdateSessionData(SessionData sessionData)
    {
        // Remove from ClientData flags indicating VERIFIT and SPEECHMAPPING print data removal
        // also if this fields are present, even though there is not available data
        if (sessionData.ClientData?.ClinicalPatient?.VerifitPrintData is { } verifitPrintData && verifitPrintData.ToRemove)
        {
            // Print data marked ToRemove by UpdatePrintData is dropped here.
            sessionData.ClientData.ClinicalPatient.VerifitPrintData = null;
        }

        if (sessionData.ClientData?.ClinicalPatient?.SpeechmappingPrintData is { } speechmappingPrintData)
        {
            // Sides marked ToRemove are cleared. The whole speech-mapping data goes only when no
            // side is left unmarked, so with no sides at all it is removed too.
            var removeFile = true;
            foreach (StrictSide side in speechmappingPrintData.StrictSides())
            {
                if (speechmappingPrintData.Value(side).ToRemove)
                {
                    speechmappingPrintData.Assign(side, null);
                }
                else
                {
                    removeFile = false;
                }
            }

            if (removeFile)
            {
                sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData = null;
            }
        }

        #region FSVM.FittingRationaleAssignment.RationalePerHI (CX: 38860)

        // Applies only when no instrument is selected.
        if ((sessionData.InstrumentSelection is null) || !sessionData.InstrumentSelection.Any())
        {
            if (this.variabilityModel.GetVariant(FittingRationaleAssignment) == "FSVM.FittingRationaleAssignment.RationalePerHI")
            {
                // set FittingRationaleId=null in ClinicalPatient
                if (sessionData is not null)
                {
                    if (sessionData.ClientData?.ClinicalPatient?.FittingRationaleId is not null)
                    {
                        // Under the per-HI rationale variant, the rationale is held per
                        // instrument, so the patient-level ID is cleared.
                        sessionData.ClientData.ClinicalPatient.FittingRationaleId = null;
                    }
                }

                // set DataOriginRECD=RealEarDataOrigin.None and DataOriginREUG=RealEarDataOrigin.None in ClinicalPatient.RealEarData for none Stereo/both ears device
                if (sessionData?.ClientData?.ClinicalPatient?.RealEarData is not null)
                {
                    foreach (StrictSide sd in new StrictSide[] { StrictSide.Left, StrictSide.Right })
                    {
                        // Each side's real-ear data is replaced by a new object with only the two
                        // origins set to None, so any other real-ear values are discarded.
                        sessionData.ClientData.ClinicalPatient.RealEarData.Assign(sd, new RealEarData()
                        {
                            DataOriginRECD = RealEarDataOrigin.None,
                            DataOriginREUG = RealEarDataOrigin.None
                        });
                    }
                }
            }
        }

        #endregion

        // Both steps run on every update; the password step can set IsSaved to false.
        this.ClearSerialNumbersOfCountedDemoHIs(sessionData);
        this.EnforcePasswordDuration(sessionData);
    }

    public async Task SaveSessionDataToOfficeAsync(
        SessionData sessionData,
        OfficeClientId officeClientId,
        LocalizedFittingInformation localizedFittingInformation)
    {
        // A failed conversion fires a failed save event and returns without contacting the office.
        if (!this.TrySetupOfficeSession(
                sessionData,
                localizedFittingInformation,
                out OfficeSessionData? officeSession))
        {
            this.Log()
                .Warn(
                    $"{nameof(this.SaveSessionDataToOfficeAsync)}: OfficeSessionData NOT saved! (fitting) SessionData serialization failed (bl session ID {sessionData.SessionId}, office client ID {officeClientId})");

            this.fireEventHelper.FireSessionSaved(sessionData.SessionId, false, EventInfo.DataError.ToString());
            return;
        }

        // A null result from the office is reported as a failed save. The session keeps its
        // previous office IDs and saved state.
        OfficeSessionData? savedOfficeSession = await this.officeSessionManager.Value.AddSessionAsync(officeClientId, officeSession);
        if (savedOfficeSession == null)
        {
            this.fireEventHelper.FireSessionSaved(sessionData.SessionId, false, EventInfo.DataError.ToString());
            return;
        }

        // IDs are taken from the session the office returned, so the live session points at the
        // newly stored record.
        var sessionId = savedOfficeSession.Summary.ExpectedNotNull().SessionId;
        sessionData.SetOfficeSessionId(sessionId.ToString());
        sessionData.SetOfficeClientId(sessionId.ClientId.ToString());
        sessionData.IsSaved = true;

        #region EVTENO
        // Runs after a successful store and before the success event, so listeners of the save
        // event see the provider status first.
        this.ProcessEvtenoInfo(sessionData, officeClientId, localizedFittingInformation);

        this.fireEventHelper.FireSessionSaved(sessionData.SessionId, true, EventInfo.NoError.ToString());
    }
        #endregion
    private void ProcessEvtenoInfo(SessionData sessionData, OfficeClientId officeClientId, LocalizedFittingInformation localizedFittingInformation)
    {
        // Without the optional provider, nothing is sent and no status event fires.
        if (this.evtenoDataProvider is null)
        {
            return;
        }

        // The provider's answer is converted and published as a status change event.
        var evtenoInfo = this.evtenoDataProvider.SendData(sessionData.SessionId, officeClientId.ToString(), EvtenoSupport.Convert(localizedFittingInformation));
        this.fireEventHelper.FireEvtenoStatusChanged(EvtenoSupport.ConvertEvtenoInfo(evtenoInfo));
    }

    private bool TrySetupOfficeSession(SessionData sessionData, LocalizedFittingInformation localizedFittingInformation, out OfficeSessionData officeSession)
    {
        // A null conversion gives false. Missing localized text throws ArgumentNullException from
        // AddLocalizedTextInformation instead of returning false.
        officeSession = this.officePersister.Value.CreateOfficeSession(sessionData);
        if (officeSession == null)
        {
            return false;
        }

        this.AddLocalizedTextInformation(officeSession, localizedFittingInformation);
        // Runs after the localized instrument names are set, so " DEMO" is appended to the
        // localized name.
        this.AddDemoIndicatorToInstrumentName(officeSession, sessionData);
        // FastView is optional. Its format is mapped by enum name, and unknown names become
        // Invalid.
        if (localizedFittingInformation?.FastView != null)
        {
            officeSession.FastView = new OfficeFastViewData()
            {
                Data = localizedFittingInformation.FastView.Data,
                Format = ToOfficeFastViewFormat(localizedFittingInformation.FastView.Format)
            };
        }

        // With office state present, the active audiogram XML becomes the stored audiogram and the
        // current office session ID is read from its XML form.
        if (sessionData.OfficeSession != null)
        {
            officeSession.AudiogramData =
                Serialization.FromXmlString<OfficeAudiogramData>(sessionData.OfficeSession
                    .ActiveAudiogram);
            var sessionId =
                Serialization.FromXmlString<OfficeSessionId>(sessionData.OfficeSession.OfficeSessionId);
            if (sessionId != null)
            {
                var latestOfficeSession = this.officeSessionManager.Value.LoadSession(sessionId);
                // The new session takes over the stored items whose data did not change.
                officeSession = MergeSessions(latestOfficeSession!, officeSession);
            }
        }

        return true;
    }

    private void AddDemoIndicatorToInstrumentName(OfficeSessionData officeSession, SessionData sessionData)
    {
        if (officeSession.Summary!.SelectedInstruments != null &&
            sessionData.InstrumentSelection != null)
        {
            foreach (var instrument in sessionData.InstrumentSelection.StrictSides())
            {
                // Only demo-flex instruments get the suffix, one side at a time.
                if (sessionData.InstrumentSelection.Value(instrument).IsDemoFlexInstrument)
                {
                    officeSession.Summary.SelectedInstruments.Value(instrument).Name += " DEMO";
                }
            }
        }
    }

    private static OfficeSessionData MergeSessions(OfficeSessionData sourceSession, OfficeSessionData destinationSession)
    {
        // Data items
        if (sourceSession is not null)
        {
            // For sides present in both sessions, a property list item with identical data is
            // replaced by the stored item. Changed items keep the new content.
            foreach (StrictSide s in sourceSession.Data.StrictSides())
            {
                if (destinationSession.Data.HasSide(s))
                {
                    var sourceItem = sourceSession.Find(s, DataItemType.PropertyList);
                    if (sourceItem != null)
                    {
                        var destinationItem = destinationSession.Find(s, DataItemType.PropertyList);
                        if (destinationItem != null && sourceItem.Data == destinationItem.Data)
                        {
                            destinationSession.Data.Value(s).Replace(sourceItem);
                        }
                    }
                }
            }

            // CommonData
            var sourceCommon = sourceSession.Find(DataItemType.DataLogging);
            // The same rule is applied to the common data logging item.
            var destinationCommon = destinationSession.Find(DataItemType.DataLogging);
            if (sourceCommon != null && destinationCommon != null &&
                sourceCommon.Data == destinationCommon.Data)
            {
                destinationSession.CommonData.Replace(sourceCommon);
            }
        }

        return destinationSession;
    }

    private static OfficeFastViewFormat ToOfficeFastViewFormat(SessionFastViewFormat format)
        => Enum.TryParse<OfficeFastViewFormat>(format.ToString(), out var fastViewFormat) ? fastViewFormat : OfficeFastViewFormat.Invalid;

    /// <summary>
    /// Enforce password duration expiry dates.
    /// </summary>
    /// <param name="sessionData">The session data.</param>
    private void EnforcePasswordDuration(SessionData sessionData)
    {
        // Any instrument whose PIN or expiry changes makes the session unsaved.
        bool isChanged = false;

        // Scanning for null to ensure robustness, in particular for unit tests
        if (sessionData.InstrumentSelection != null)
        {
            foreach (var selection in sessionData.InstrumentSelection.AsEnumerable())
            {
                isChanged = this.SetPinExpiryDate(sessionData, selection, isChanged);
            }
        }

        if (isChanged)
        {
            sessionData.IsSaved = false;
        }
    }

    private bool SetPinExpiryDate(SessionData sessionData, InstrumentSelectionData selection, bool isChanged)
    {
        if (!string.IsNullOrEmpty(selection.PinCode))
        {
            // Pin code update policy: update only in case when PIN Code has already been assigned,
            // and has been changed on HCP Preference setup screen
            if (!string.IsNullOrWhiteSpace(sessionData.HcpPreferences.CurrentPassword))
            {
                // An existing PIN is replaced by the current HCP password when one is set; the
                // flag records whether it differed.
                selection.PinCode =
                    CompareAndGetNewValue(selection.PinCode, sessionData.HcpPreferences.CurrentPassword, ref isChanged);
            }

            if (selection.PinExpiryDate > DateTime.Now)
            {
                /* Expiry date set and valid, do not mark password as changed
                 * NOTE: Passwords that are expired in some other way than expiry are not updated now, although they
                 * may need it since the device expects a valid date.
                 */
                isChanged = false;
            }
            else
            {
                // A missing or past expiry is replaced by the expiration date from the
                // preferences.
                DateTime expiryDate = this.clientHelper.GetPasswordPreferencesExpirationDate(sessionData);
                selection.PinExpiryDate = CompareAndGetNewValue(selection.PinExpiryDate, expiryDate, ref isChanged);
            }
        }
        else
        {
            // Without a PIN, the expiry is reset to MinHalDate.
            selection.PinExpiryDate =
                CompareAndGetNewValue(selection.PinExpiryDate, InstrumentSelectionData.MinHalDate, ref isChanged);
        }

        return isChanged;
    }

    private static T? CompareAndGetNewValue<T>(T? oldValue, T? newValue, ref bool isChanged)
    {
        // Always returns newValue, or default when both are null. The flag is set only when an old
        // non-null value differs. Example: old "1234" and new "5678" set it; old null and new
        // "5678" do not.
        if (oldValue == null && newValue == null)
        {
            return default;
        }

        if (oldValue != null)
        {
            isChanged = isChanged || !oldValue.Equals(newValue);
        }

        return newValue;
    }

    /// <inheritdoc/>
    public bool SetDataProtection(SessionData sessionData, Sideable<bool> newState)
    {
        // Each selected side gets the current password and a new expiry when protected, or an
        // empty PIN and MinHalDate when not.
        if (sessionData.InstrumentSelection != null)
        {
            foreach (var side in sessionData.InstrumentSelection.StrictSides())
            {
                var instrument = sessionData.InstrumentSelection.Value(side);
                instrument.PinCode = newState.Value(side)
                    ? sessionData.HcpPreferences.CurrentPassword
                    : string.Empty;
                DateTime expiryDate = this.clientHelper.GetPasswordPreferencesExpirationDate(sessionData);
                instrument.PinExpiryDate = newState.Value(side) ? expiryDate : InstrumentSelectionData.MinHalDate ;
            }

            sessionData.IsSaved = false;
            // Returns true whenever a selection exists, even if no value actually changed.
            return true;
        }

        // nothing to change, no records
        return false;
    }

    /// <inheritdoc/>
    public void SetDataProtectionDueDate(SessionData sessionData, Sideable<DateTime> dueDates)
    {
        // Due dates are written per selected side without comparison, and the session always
        // becomes unsaved.
        if (sessionData.InstrumentSelection != null)
        {
            foreach (var side in sessionData.InstrumentSelection.StrictSides())
            {
                sessionData.InstrumentSelection.Value(side).PinExpiryDate = dueDates.Value(side);
            }

            sessionData.IsSaved = false;
        }
    }

    #endregion

    #region Local methods

    private void SetFittingSoftwareVersion(SessionData sessionData, string version)
    {
        // Stores the parsed version after PatchVersion adjusts it.
        sessionData.FittingSoftwareVersion = ParseVersionNumber(version);
    }

    /// <summary>
    /// This method resets the fields <c>IsNewAudiogram</c>, <c>IsNewAct</c> to make sure that
    /// the current Act/Spectrums is the one used. Also IsSaved is set to false, to make sure
    /// the session is saved when calling SaveCurrentSessionAsync().
    /// </summary>
    /// <remarks>
    /// When the operator accepts the Office information, a new fitting id is created. This is done,
    /// because the Act/Spectrum that is prescribed might be different from what is in the current sessions
    /// information.
    /// </remarks>
    public void UseLatestAudiogram(SessionData sessionData)
    {
        // Clearing both flags accepts the current office data. Setting IsSaved to false makes the
        // next save store it.
        sessionData.OfficeSession.IsNewAudiogram = false;
        sessionData.OfficeSession.IsNewAct = false;
        sessionData.IsSaved = false;
    }

    /// <inheritdoc/>
     public void UseLatestPredictedRecd(SessionData sessionData)
    {
        // Accepts the current predicted RECD and marks the session for saving.
        sessionData.OfficeSession.IsNewPredictedRecd = false;
        sessionData.IsSaved = false;
    }

    /// <inheritdoc/>
    public void UseLatestAgeGroup(SessionData sessionData)
    {
        // Accepts the changed child age group and marks the session for saving.
        sessionData.OfficeSession.ChildAgeGroupChanged = false;
        sessionData.IsSaved = false;
    }

    /// <inheritdoc/>
    public void UseLatestMeasuredRecd(SessionData sessionData)
    {
        // Accepts the current measured RECD and marks the session for saving.
        sessionData.OfficeSession.ReevaluateMeasuredRecd = false;
        sessionData.IsSaved = false;
    }

    private static SoftwareVersion ParseVersionNumber(string version)
    {
        // Prerelease starts empty, so a version without "-" has an empty prerelease.
        SoftwareVersion result = new SoftwareVersion
        {
            Prerelease = string.Empty
        };

        if (version == null)
        {
            version = string.Empty;
        }

        const string FormattingPatternPrerelease = "major";
        const string FormattingPatternMinor = "minor";
        const string FormattingPatternPatch = "patch";
        const string FormattingPatternPreRelease = "preRelease";
        const string FormattingPatternPreReleaseSeparator = "preReleaseSeparator";
        // The pattern is not anchored, so the first "d.d.d" anywhere in the string is used.
        // Example: "v10.4.2-beta" gives 10, 4, 2 and prerelease "beta".
        Regex regex = new Regex(
            $@"(?<{FormattingPatternPrerelease}>\d+)\.(?<{FormattingPatternMinor}>\d+)\.(?<{FormattingPatternPatch}>\d+)(?<{FormattingPatternPreReleaseSeparator}>\-)?(?<{FormattingPatternPreRelease}>.+)*",
            RegexOptions.None);
        // A string without three dot-separated numbers leaves the version fields as constructed.
        Match match = regex.Match(version);

        if (match.Success)
        {
            result.MajorVersion = Convert.ToInt32(match.Groups[FormattingPatternPrerelease].Value, CultureInfo.InvariantCulture);
            result.MinorVersion = Convert.ToInt32(match.Groups[FormattingPatternMinor].Value, CultureInfo.InvariantCulture);
            result.PatchVersion = Convert.ToInt32(match.Groups[FormattingPatternPatch].Value, CultureInfo.InvariantCulture);
            // The prerelease is kept only when a "-" directly follows the patch number. "2.5.7rc"
            // therefore keeps an empty prerelease.
            if (regex.GetGroupNames().Contains(FormattingPatternPreReleaseSeparator) &&
                match.Groups[FormattingPatternPreReleaseSeparator].Value == "-")
            {
                result.Prerelease = match.Groups[FormattingPatternPreRelease].Value;
            }
        }

        return PatchVersion(result);
    }

    private static SoftwareVersion PatchVersion(SoftwareVersion fittingSoftwareVersion)
    {
        // Works on a copy of the parsed version.
        var result = fittingSoftwareVersion.Copy();

        // WK-2795. Angel app defaults to premium data mode. The firmware cannot support that mode prior to 1.37.12
        if (result.MajorVersion == 1)
        {
            // Any major version 1 is changed to 1.37.12 whatever its minor and patch. Example:
            // 1.12.3 becomes 1.37.12.
            result.MinorVersion = 37;
            result.PatchVersion = 12;
        }

        return result;
    }

    private void MergeClinicalData(SessionData destinationSession, SessionData sourceSession)
    {
        ClinicalPatient sourcePatient = sourceSession.ClientData.ClinicalPatient;
        // -1 marks a patient whose age was never set; then nothing is merged, not even gender.
        if (sourcePatient.AgeInMonths == -1)
        {
            return;
        }

        ClinicalPatient destinationPatient = destinationSession.ClientData.ClinicalPatient;
        // Each side is copied into a new Sideable so the two sessions do not share audiogram sets.
        if (sourcePatient.MeasuredAudiograms is not null)
        {
            // Kept a non-copy from a previous change, so I need to create a copy.
            destinationPatient.MeasuredAudiograms = new();

            foreach (StrictSide side in sourcePatient.MeasuredAudiograms.StrictSides())
            {
                destinationPatient.MeasuredAudiograms.Assign(side, sourcePatient.MeasuredAudiograms.Value(side).Copy());
            }
        }

        // Age and gender always come from the source when the merge runs.
        destinationPatient.AgeInMonths = sourcePatient.AgeInMonths;
        destinationPatient.Gender = sourcePatient.Gender;
    }

    private static void MergeFittingIndependentData(SessionData destinationSession, SessionData sourceSession)
    {
        // Null values in the source leave the destination's version and preferences in place.
        if (sourceSession.FittingSoftwareVersion != null)
        {
            destinationSession.FittingSoftwareVersion = sourceSession.FittingSoftwareVersion.Copy();
        }

        if (sourceSession.HcpPreferences != null)
        {
            destinationSession.HcpPreferences = sourceSession.HcpPreferences.Copy();
        }
    }

    private void AddLocalizedTextInformation(
        OfficeSessionData officeSession,
        LocalizedFittingInformation fittingInformation)
    {
        // CommonData
        // LocalizedInstrumentLoggingRemovedReason
        var dataItem = officeSession.CommonData.FirstOrDefault(d => d.DataType == DataItemType.DataLogging);
        // Pairs each data item with its localized text: logging with the removal reason, audiogram
        // status with its summary, and per side the property list with its validation and the
        // latest status with the last session status.
        var info = fittingInformation.CommonInformation.FirstOrDefault(i => i != null && i.InformationType == LocalizedInformationType.InstrumentLoggingRemovedReason);
        this.AddDataItemDescription(dataItem, info);

        // LocalizedAudiometricData
        dataItem = officeSession.CommonData.FirstOrDefault(d => d.DataType == DataItemType.SubjectAudiogramStatusReason);
        info = fittingInformation.CommonInformation.FirstOrDefault(i => i != null && i.InformationType == LocalizedInformationType.SubjectAudiogramStatusSummary);
        this.AddDataItemDescription(dataItem, info);

        foreach (var side in officeSession.Data.StrictSides())
        {
            // LocalizedSessionData
            dataItem = officeSession.Data.Value(side).FirstOrDefault(d => d.DataType == DataItemType.PropertyList);
            info = fittingInformation.Information.Value(side).FirstOrDefault(i => i != null && i.InformationType == LocalizedInformationType.LatestPropertyListValidation);
            // A missing data item is skipped. A present item without matching text throws.
            this.AddDataItemDescription(dataItem, info);

            // LocalizedSessionStatus
            dataItem = officeSession.Data.Value(side).FirstOrDefault(d => d.DataType == DataItemType.LatestPropertyListStatus);
            info = fittingInformation.Information.Value(side).FirstOrDefault(i => i != null && i.InformationType == LocalizedInformationType.LastSessionStatus);
            this.AddDataItemDescription(dataItem, info);
        }

        // Instrument names are localized last, so the demo suffix added afterwards by the caller
        // follows the localized name.
        this.AddLocalizedInstrumentName(officeSession, fittingInformation);
    }

    private void AddDataItemDescription(DataItem? dataItem, LocalizedInformation? info)
    {
        // The description is set only when both item and text exist.
        if (dataItem != null && info != null)
        {
            dataItem.Description = info.Information;
        }

        // A present item without text is logged and raises ArgumentNullException, which aborts the
        // save.
        if (dataItem != null && info == null)
        {
            var msg = string.Format(
                CultureInfo.InvariantCulture,
                "Missing fitting session localized information for {0}",
                dataItem.DataType);
            this.Log().Error(msg);
            throw new ArgumentNullException(msg);
        }
    }

    private void AddLocalizedInstrumentName(
        OfficeSessionData officeSession,
        LocalizedFittingInformation fittingInformation)
    {
        // Summary and SelectedInstruments must be present; each side with a device needs a
        // localized instrument name.
        foreach (var side in officeSession.Summary!.SelectedInstruments!.StrictSides())
        {
            OfficeDeviceSummary device = officeSession.Summary.SelectedInstruments.Value(side);
            LocalizedInformation info =
                fittingInformation.Information.Value(side).FirstOrDefault(i =>
                    i != null && i.InformationType == LocalizedInformationType.InstrumentName);
            if (device != null && info != null) // cheats the nullability checks of Resharper regarding info
            {
                device.Name = info.Information;
            }

            // A device without a localized name raises ArgumentNullException with the side in the
            // message.
            if (device != null && info == null)
            {
                var msg = string.Format(
                    CultureInfo.InvariantCulture,
                    "Missing fitting session localized instrument name on {0} side",
                    side);
                this.Log().Error(msg);
                throw new ArgumentNullException(msg);
            }
        }
    }

    private void RecreateTemporaryData(SessionData sessionData)
    {
        var instrumentSelection = sessionData.InstrumentSelection;
        // Without instruments, temporary data is removed.
        if (instrumentSelection is null
            || !instrumentSelection.AsEnumerable().Any())
        {
            if (sessionData.TemporaryData is not null)
            {
                // .NET Generic SystemData should be cleared; Actually done here
                sessionData.TemporaryData = null;
                this.Log().Info(
                    "RecreateTemporaryData: TemporaryData (GenericSystemData) cleared, fittingSessionId:<{0}>",
                    sessionData.SessionId);
            }

            return;
        }

        if (sessionData.TemporaryData is null)
        {
            // Created when missing so the per-side data below has a place to go.
            sessionData.TemporaryData = new GenericSystemData
            {
                HiData = new Sideable<GenericHiData>()
            };
            this.Log().Info(
                "RecreateTemporaryData: TemporaryData (GenericSystemData) created, fittingSessionId:<{0}>",
                sessionData.SessionId);
        }

        // Binaural values are always reset to empty.
        sessionData.TemporaryData.BinauralValues = Array.Empty<GenericDataValue>();

        foreach (StrictSide side in new StrictSide[] { StrictSide.Left, StrictSide.Right })
        {
            // Each side with an instrument gets fresh empty data; a side without one gets null.
            var hiData = !instrumentSelection.HasSide(side) ? null : new GenericHiData()
            {
                GeneralValues = Array.Empty<GenericDataValue>(),
                ProgramData = Array.Empty<GenericProgramData>()
            };

            this.Log().Info(
                $"{nameof(RecreateTemporaryData)}: TemporaryData.HiData (GenericHiData) created, side:{side}, fittingSessionId:<{sessionData.SessionId}>");
            sessionData.TemporaryData.HiData.Assign(side, hiData);
        }
    }

    /// <summary>
    /// Gets a value indicating wheter the given measured audiogram is empty (missing or without frequencies)
    /// or not.
    /// </summary>
    /// <param name="measuredAudiogram">The measured audiogram.</param>
    /// <param name="side">The side.</param>
    /// <returns>
    ///   <c>true</c> if empty; otherwise, <c>false</c>.
    /// </returns>
    private static bool IsNullOrEmptyMeasuredAudiogram(Sideable<AudiogramSet>? measuredAudiogram, StrictSide side)
    {
        // True when the Sideable is missing, lacks the side, or holds an empty set.
        return
            measuredAudiogram == null ||
            !measuredAudiogram.HasSide(side) ||
            IsEmptyMeasuredAudiogram(measuredAudiogram.Value(side));
    }

    private static bool IsEmptyMeasuredAudiogram(AudiogramSet measuredAudiogram)
    {
        // A set counts as empty when each of AC, BC and UCL is missing or has no frequencies.
        return (measuredAudiogram.ACAudiogram is null || measuredAudiogram.ACAudiogram!.Frequencies.Length == 0) &&
               (measuredAudiogram.BCAudiogram is null || measuredAudiogram.BCAudiogram!.Frequencies.Length == 0) &&
               (measuredAudiogram.UCLAudiogram is null || measuredAudiogram.UCLAudiogram!.Frequencies.Length == 0);
    }

    private ActWrapper GetNewerActWrapper(
        AudibleContrastThresholdData? office,
        ClinicalPatient patientSession)
    {
        // Office data wins when the patient has no A.C.T. data, or A.C.T. data without a value.
        if (office is not null)
        {
            if (patientSession?.AudibleContrastThreshold is null)
            {
                return new ActWrapper
                {
                    Act = office,
                    Source = ActSource.Office,
                };
            }

            if (patientSession is null
                || patientSession.AudibleContrastThreshold?.ActValue is null)
            {
                return new ActWrapper
                {
                    Act = office,
                    Source = ActSource.Office,
                    PreviousSessionPersonalizationMethod = patientSession.SelectedPersonalizationMethod,
                };
            }
        }

        // Without office data, any patient A.C.T. data wins.
        if (patientSession?.AudibleContrastThreshold is not null
            && office is null)
        {
            return new ActWrapper
            {
                Act = patientSession.AudibleContrastThreshold,
                Source = ActSource.Fitting,
                PreviousSessionPersonalizationMethod = patientSession.SelectedPersonalizationMethod,
            };
        }

        // Otherwise the later modification date wins, and a missing date counts as MinValue.
        var officeDateTime = office?.ModificationDate ?? DateTime.MinValue;
        var patientDateTime = patientSession?.AudibleContrastThreshold?.ModificationDate ?? DateTime.MinValue;

        // The strict comparison means equal dates favour the fitting. Example: office dated later
        // than the fitting gives office; identical dates give fitting. With no data on either
        // side, both dates are MinValue and a fitting wrapper with a null Act is returned.
        return DateTime.Compare(officeDateTime, patientDateTime) > 0
            ? new ActWrapper
            {
                Act = office,
                Source = ActSource.Office,
                PreviousSessionPersonalizationMethod = patientSession.SelectedPersonalizationMethod,
            }
            : new ActWrapper
            {
                Act = patientSession.AudibleContrastThreshold,
                Source = ActSource.Fitting,
                PreviousSessionPersonalizationMethod = patientSession.SelectedPersonalizationMethod,
            };
    }

    private AudibleContrastThresholdData? CreateAudibleContrastThresholdData(OfficeAudiogramData audiogramData)
    {
        // Without an office A.C.T. value there is no office A.C.T. data.
        if (audiogramData?.AudibleContrastThreshold == null)
        {
            return null;
        }

        // The audiogram's creation date serves as the A.C.T. modification date in
        // GetNewerActWrapper.
        return new AudibleContrastThresholdData
        {
            ActValue = audiogramData.AudibleContrastThreshold,
            ModificationDate = audiogramData.CreationDate
        };
    }

    /// <summary>
    /// Api #20442: New CountedDemoHIs field in client session
    /// implement checking of value SerialNumbersOfCountedDemoHIs as null or empty and clear if so.
    /// </summary>
    /// <param name="sessionData">Session.</param>
    private void ClearSerialNumbersOfCountedDemoHIs(SessionData sessionData)
    {
        // A non-empty list is emptied in place; a null or empty list is left as it is.
        var list = sessionData.ClientData?.TechnicalData?.SerialNumbersOfCountedDemoHIs;
        if (list is null || !list.Any())
        {
            return;
        }

        list.Clear();
    }
    #endregion

    public void CopyEusSessionData(ISessionDataTransaction destinationTx, SessionData sourceSession)
    {
        // Without end-user settings in the source, the destination is not touched and nothing is
        // committed.
        if (sourceSession.EndUserSettings is null)
        {
            // nothing to copy
            return;
        }

        // The destination gets an empty section to copy into when it has none.
        if (destinationTx.Session.EndUserSettings is null)
        {
            // No section created prior to here? Create it.
            destinationTx.Session.EndUserSettings = new Sideable<DictionaryProperty>();
        }

        // Each side is copied through PropertyBase.Copy and cast to DictionaryProperty. A copy of
        // another type, or a null side, becomes null.
        var newSection = sourceSession.EndUserSettings.Select(setting => ((PropertyBase)setting)?.Copy() as DictionaryProperty);
        destinationTx.Session.EndUserSettings.AssignAll(newSection);

        // Non-shared settings are copied per side only when the source has them.
        if (sourceSession.NonSharedEndUserSettings != null)
        {
            if (destinationTx.Session.NonSharedEndUserSettings == null)
            {
                destinationTx.Session.NonSharedEndUserSettings = new Sideable<NonSharedEndUserSettings>();
            }

            Sideable<NonSharedEndUserSettings> actualNonSharedSettings
                = sourceSession.NonSharedEndUserSettings.Select(setting => setting.Copy());

            destinationTx.Session.NonSharedEndUserSettings.AssignAll(actualNonSharedSettings);
        }

        // The destination is marked unsaved before the commit, so the copied settings are saved
        // later.
        destinationTx.Session.IsSaved = false;
        destinationTx.Commit();
    }
}
