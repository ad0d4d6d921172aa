/*
 * Builds session summaries and prepares client data for a fitting session by delegating to
 * personalization, audiogram, auto-fit, pediatric and clinical engines. GetSessionSummary reads a
 * SessionData and an optional connection session and derives flags for selection, fitting,
 * connection and follow-up. It then fills data protection from instrument pin codes or HCP
 * preferences and lists the sides whose device settings can be reverted; an exception yields the
 * empty summary instead. The other public methods change the SessionData in place, such as filling
 * questionnaires, computing rules or experience when missing, and flagging represcription or child
 * age group changes against the age from the last session.
 */
using Phoenix.Serialize;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngine;
using Galmeria.Phoenix.BusinessLogic.PersonalizationEngine;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Syrora.AudiologyService;
using System;
using System.Globalization;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

/// <summary>
/// Exported as a singleton, so every importer shares one instance; its fields hold only engine
/// references and configuration access, not per-session state.
/// </summary>
[Export(typeof(IClientHelper), IsSingleton = true)]
internal class ClientHelper : IClientHelper, ILoggable
{
    /// <summary>
    /// Age limit in months, which is 18 years; CheckChildAgeGroupChanged skips its group comparison
    /// when either age reaches it.
    /// </summary>
    internal const int ChildNumberOfMonths = 216;
    /// <summary>
    /// Used as the preferences expiration date when the configured duration is int.MaxValue, since
    /// adding that many days to today would exceed DateTime's range.
    /// </summary>
    internal static readonly DateTime MaxExpirationDate = new(2079, 06, 06, 23, 59, 00);
    private readonly IQueryComponentConfiguration componentConfiguration;
    /// <summary>
    /// The Lazy wrappers defer creating these engines until a method first reads Value;
    /// autoFitEngine is injected directly instead.
    /// </summary>
    private readonly Lazy<IPersonalizationEngine> personalizationEngine;
    private readonly Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine;
    private readonly IAutoFitEngine autoFitEngine;
    private readonly Lazy<IPediatricFittingModeEngine> pediatricFittingModeEngine;
    private readonly Lazy<IClinicalDataEngine> clinicalDataEngine;

    [ImportingConstructor]
    public ClientHelper(IQueryComponentConfiguration componentConfiguration,
        Lazy<IPersonalizationEngine> personalizationEngine,
        Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine,
        IAutoFitEngine autoFitEngine,
        Lazy<IPediatricFittingModeEngine> pediatricFittingModeEngine,
        Lazy<IClinicalDataEngine> clinicalDataEngine,
        [Instance(IsOptional = true)] ILogging<ClientHelper> logging = null)
    {
        // Logging may be null because the logger parameter is optional and defaults to null.
        Logging = logging;
        this.componentConfiguration = componentConfiguration;
        this.personalizationEngine = personalizationEngine;
        this.audiogramProcessingEngine = audiogramProcessingEngine;
        this.autoFitEngine = autoFitEngine;
        this.pediatricFittingModeEngine = pediatricFittingModeEngine;
        this.clinicalDataEngine = clinicalDataEngine;
    }

    public ILogging Logging { get; private set; }

    /// <summary>
    /// Serves both sessions without data and the failure path of GetSessionSummary: the session is
    /// reported as saved and empty, with protection off and a preferences due date of yesterday,
    /// which is already past.
    /// </summary>
    public SessionSummary GetEmptySessionSummary(string sessionId)
    {
        return new SessionSummary
        {
            HasFittingData = false,
            HasSelectionData = false,
            NewAudiogramAvailable = false,
            IsEmpty = true,
            IsSaved = true,
            SessionId = sessionId,
            IsConnected = new Sideable<bool>(),
            DataProtection = new DataProtection
            {
                IsEnabled = false,
                Password = string.Empty,
                PreferencesDueDate = DateTime.Today.AddDays(-1),
                InstrumentsDueDate = new Sideable<DateTime>(),
                IsSideEnabled = new Sideable<bool>()
            },
            InstrumentSettingsRevertableSides = Array.Empty<StrictSide>(),
            PredictedRecdChanged = false,
            ReevaluateMeasuredRecd = false,
            ChildAgeGroupChanged = false,
            HasBimodalData = false,
            IsLoadComplete = false
        };
    }

    public DateTime GetPasswordPreferencesExpirationDate(SessionData sessionData)
    {
        // Example: a duration of 30 gives today plus 30 days, while int.MaxValue maps to
        // MaxExpirationDate.
        return sessionData.HcpPreferences.DefaultPasswordDuration == int.MaxValue ? MaxExpirationDate : DateTime.Today.AddDays(sessionData.HcpPreferences.DefaultPasswordDuration);
    }

    /// <summary>
    /// Takes each present side's pin expiry date from the instrument selection, and sides missing
    /// from the selection are not assigned. InstrumentSelection must be non-null; SetDataProtection
    /// only calls this when a pin was found, which requires a selection.
    /// </summary>
    public Sideable<DateTime> GetInstrumentsPasswordExpirationData(SessionData sessionData)
    {
        var instrumentsPasswordExpDate = new Sideable<DateTime>();

        foreach (var side in sessionData.InstrumentSelection.StrictSides())
        {
            instrumentsPasswordExpDate.Assign(side, sessionData.InstrumentSelection.Value(side).PinExpiryDate);
        }

        return instrumentsPasswordExpDate;
    }

    public SessionSummary GetSessionSummary(SessionData session, MediumConnectionSession mediumConnectionSession)
    {
        this.Log().Debug("GetSessionSummary:" + session.SessionId);

        try
        {
            // Null-conditional reads let a partly loaded session still produce a summary. A side
            // counts as having selection, fitting or bimodal data when its entry is non-null, and
            // both sides read as disconnected when there is no connection session.
            var ret = new SessionSummary
            {
                SessionId = session.SessionId,
                HasSelectionData = session.InstrumentSelection?.Left is not null || session.InstrumentSelection?.Right is not null,
                HasFittingData = session.HISystemConfiguration?.HIProdRegs?.Left is not null || session.HISystemConfiguration?.HIProdRegs?.Right is not null,
                IsConnected = new Sideable<bool>
                {
                    Left = mediumConnectionSession is not null && mediumConnectionSession.IsInstrumentConnected(StrictSide.Left),
                    Right = mediumConnectionSession is not null && mediumConnectionSession.IsInstrumentConnected(StrictSide.Right)
                },
                IsSaved = session.IsSaved,
                IsFollowUp = !string.IsNullOrEmpty(session.OfficeSession?.OfficeSessionId),
                NewAudiogramAvailable = session.OfficeSession?.IsNewAudiogram ?? false,
                NewActAvailable = session.OfficeSession?.IsNewAct ?? false,
                FswAct = session.OfficeSession?.FswAct,
                InstrumentSettingsRevertableSides = Array.Empty<StrictSide>(),
                PredictedRecdChanged = session.OfficeSession?.IsNewPredictedRecd ?? false,
                ReevaluateMeasuredRecd = session.OfficeSession?.ReevaluateMeasuredRecd ?? false,
                ChildAgeGroupChanged = session.OfficeSession?.ChildAgeGroupChanged ?? false,
                FastView = session.FastView == null ? null : new SessionFastViewData(session.FastView.Data, ToSessionFastViewFormat(session.FastView.Format)),
                HasBimodalData = session.GainsBlockedData?.Left is not null || session.GainsBlockedData?.Right is not null,
                IsLoadComplete = session.IsCompleted
            };

            var personalizationProfileUpdated = PersonalizationProfileUpdated(session);

            // A session is empty only when it has no selection or fitting data and its
            // personalization profile was not updated. Example: no instruments selected but an
            // updated profile gives IsEmpty false.
            ret.IsEmpty = (!(ret.HasSelectionData || ret.HasFittingData) & !personalizationProfileUpdated);
            // Without a fitting control state the mode defaults to Initial.
            ret.FittingMode = session.FittingControlState?.FittingMode ?? FittingMode.Initial;

            // SetPinCode must run first because its outputs (whether any side is protected, the
            // per-side flags and the chosen pin) are the inputs of SetDataProtection.
            var dataProtectionEnabled = SetPinCode(session, out var sideableDataProtectionEnabled, out var sessionPinCode);

            SetDataProtection(session, ret, dataProtectionEnabled, sideableDataProtectionEnabled, sessionPinCode);

            // Overwrites the empty revertable-sides array set above only when a connection session
            // holds backup device data.
            SetInstrumentSettingsRevertibleSides(session, mediumConnectionSession, ret);

            return ret;
        }
        catch (Exception ex)
        {
            // Any failure while building the summary is logged as a warning and replaced by the
            // empty summary, so the caller gets a result instead of an exception.
            this.Log().Warn($"{nameof(GetSessionSummary)}:{session.SessionId} throws an exception: {ex.Message}");

            return GetEmptySessionSummary(session.SessionId);
        }
    }

    /// <summary>
    /// Replaces the client's questionnaires with the configured set and carries earlier selections
    /// over by answer Id. If the configuration document is missing, an error is logged and the
    /// stored questionnaires are left as they were.
    /// </summary>
    public void InitializeQuestionnaires(SessionData sessionData)
    {
        // Missing containers are created here so that the final assignment always has a
        // SocialClient to write to.
        sessionData.ClientData ??= new ClientData();
        sessionData.ClientData.SocialClient ??= new SocialClient();

        var preferences = sessionData.ClientData.SocialClient.PersonalizationQuestionnaires;

        var questionnairedocument = componentConfiguration.GetConfigurationDocument("PersonalizationEngine", "Questionnaires");

        if (questionnairedocument is null)
        {
            this.Log().Error("Questionnaires configuration document not found");
            return;
        }

        // Deserializes the configuration with XmlSerializer and drops the element whose Id is
        // "Defaults", so it never reaches the client data.
        var questionnaires = questionnairedocument.CreateReader().FromXml<QuestionnaireElement>(new SerializationOptions { UseXmlSerializer = true }).Elements.Where(p => !p.Id.Equals("Defaults")).ToArray();

        if (preferences is not null)
        {
            // Answers are grouped by Id in both sets. For each stored Id, every configured answer
            // with that Id takes the IsSelected of the first stored answer, so duplicate Ids share
            // one value. Stored Ids no longer configured find an empty lookup group and are
            // dropped.
            var selectedAnswers = preferences
                .Where(e => e.Questions != null)
                .SelectMany(e => e.Questions)
                .SelectMany(q => q.Answers)
                .ToLookup(a => a.Id);

            var allAnswers = questionnaires
                .Where(e => e.Questions != null)
                .SelectMany(e => e.Questions)
                .SelectMany(q => q.Answers)
                .ToLookup(a => a.Id);

            foreach (var result in selectedAnswers)
            {
                foreach (var item in allAnswers[result.Key])
                {
                    item.IsSelected = result.First().IsSelected;
                }
            }
        }

        // Assigned even when nothing was stored before, in which case the client receives the
        // configured defaults.
        sessionData.ClientData.SocialClient.PersonalizationQuestionnaires = questionnaires;
    }

    /// <summary>
    /// Keeps the stored rules unless recalculate is set or none exist; ClientData and
    /// ClinicalPatient must be non-null.
    /// </summary>
    public void CalculatePersonalizationRules(SessionData sessionData, bool recalculate)
    {
        var rules = sessionData.ClientData.ClinicalPatient.PersonalizationRules;

        if (recalculate || rules == null)
        {
            rules = personalizationEngine.Value.GetPersonalizationRules(sessionData.ClientData, sessionData.InstrumentSelection);
            sessionData.ClientData.ClinicalPatient.PersonalizationRules = rules;
        }
    }

    public void InitializeExperience(SessionData sessionData)
    {
        var clinicalPatient = sessionData.ClientData.ClinicalPatient;

        // Experience is set only once, and an existing value is never overwritten here.
        if (clinicalPatient.Experience != null) return;

        var severity = audiogramProcessingEngine.Value.GetSeverity(clinicalPatient.ToClinicalPatientData(), null);

        // A severity of Profound or Severe marks both sides as hearing aid experienced, and any
        // other result, including null, marks both sides as first instrument.
        clinicalPatient.Experience = severity is "Profound" or "Severe" ?
            new Sideable<ClientExperience>{ Left = ClientExperience.Hearingaidexperienced, Right = ClientExperience.Hearingaidexperienced } :
            new Sideable<ClientExperience>{ Left = ClientExperience.Firsthearinginstrument, Right = ClientExperience.Firsthearinginstrument };
    }

    /// <summary>
    /// Cases are queried only in represcription mode with a selection present, and
    /// FittingControlState must be non-null. If any case is caused by Age or ChildAge, the Reag
    /// correction is removed on both sides; otherwise the result is an empty array.
    /// </summary>
    public ReprescriptionCase[] GetLoadedClientReprescriptionCases(SessionData sessionData, int ageFromLastSession, GenderId originalGender)
    {
        var represcriptionCases = Array.Empty<ReprescriptionCase>();

        if (sessionData.FittingControlState.FittingMode == FittingMode.Represcription && sessionData.InstrumentSelection is not null)
        {
            represcriptionCases = clinicalDataEngine.Value.GetReprescriptionCasesForAgeAndGenderChange(sessionData, ageFromLastSession, originalGender);

            if (represcriptionCases.Any(x => new[] { ReprescriptionCause.ChildAge, ReprescriptionCause.Age }.Contains(x.Cause)))
            {
                foreach (var side in new[] { StrictSide.Left, StrictSide.Right})
                {
                    autoFitEngine.RemoveReagCorrection(sessionData, side);
                }
            }
        }

        return represcriptionCases;
    }

    public void CheckIfMeasurementRecdShallBeReevaluated(SessionData sessionData, int ageFromLastSession)
    {
        clinicalDataEngine.Value.CheckIfMeasurementRecdShallBeReevaluated(sessionData, ageFromLastSession);
    }

    public int GetDefaultAgeInMonth()
    {
        // Single throws if DefaultAgeInMonths is absent or repeated, and Parse throws on text that
        // is not an integer; the invariant culture keeps parsing independent of the machine
        // locale.
        return int.Parse(componentConfiguration.GetConfigurationDocument("SessionManager", "SessionManagerConstants").Descendants("DefaultAgeInMonths").Single().Value, CultureInfo.InvariantCulture);
    }

    public void TakeSnapshotOfABRCorrectionFromHcpPreferences(SessionData sessionData)
    {
        // The property pattern matches only climb-down audiometry in Dbnhl, and it does nothing if
        // any link from sessionData to Audiometry is null.
        if (sessionData?.ClientData?.ClinicalPatient is { Audiometry: { AudiometryMethod: AudiometryMethod.Climbdown, AudiometryUnit: AudiometryUnit.Dbnhl } } clinicalPatient)
        {
            clinicalPatient.ABRCorrections = sessionData.HcpPreferences?.ABRCorrections;
        }
    }

    public void TryToEnterPediatricFittingMode(SessionData sessionData)
    {
        pediatricFittingModeEngine.Value.TryToEnterPediatricFittingMode(sessionData);
    }

    public bool IsChildSafetyApplicable(SessionData sessionData, int ageFromLastSession)
    {
        // True only when the age from the last session is outside child safety and the current age
        // is inside it, so the client has newly entered the range.
        return !pediatricFittingModeEngine.Value.IsChildSafetyApplicable(ageFromLastSession) &&
               pediatricFittingModeEngine.Value.IsChildSafetyApplicable(sessionData.ClientData.ClinicalPatient.AgeInMonths);
    }

    public string GetFactoryHcpPreferences()
    {
        // Returns the factory HCP preferences configuration document as a string.
        return componentConfiguration.GetConfigurationDocument("PreferenceManager", "FactoryHcpPreferences").ToString();
    }

    public void CheckChildAgeGroupChanged(SessionData sessionData, int ageFromLastSession)
    {
        var actualAge = sessionData.ClientData?.ClinicalPatient?.AgeInMonths;

        // A null current age fails every comparison, so it does not stop the check; it then
        // matches no current group.
        if (actualAge >= ChildNumberOfMonths || ageFromLastSession >= ChildNumberOfMonths ||
            actualAge < 0 || ageFromLastSession < 0)
            return;
        
        var ageGroups = sessionData.HcpPreferences.PediatricAgeGroup;

        // Each age maps to the first group whose inclusive bounds contain it. Example: with groups
        // 0-24 and 25-60, a last age of 20 and a current age of 30 land in different groups, so
        // the flag is set; a last age in no group leaves it false. OfficeSession must be non-null.
        var preRegisteredChildAgeGroup =
            ageGroups?.FirstOrDefault(group =>
                ageFromLastSession >= group.LowerAgeBoundaryInMonths && ageFromLastSession <= group.UpperAgeBoundaryInMonths);
        var currentChildAgeGroup =
            ageGroups?.FirstOrDefault(group =>
                actualAge >= group.LowerAgeBoundaryInMonths && actualAge <= group.UpperAgeBoundaryInMonths);

        sessionData.OfficeSession.ChildAgeGroupChanged = preRegisteredChildAgeGroup is not null && preRegisteredChildAgeGroup != currentChildAgeGroup;
    }

    /// <summary>
    /// Marks each present side as protected when its pin is not blank and returns whether any side
    /// is. sessionPinCode ends as the first non-blank pin found; if there is none, it stays null,
    /// empty or whitespace, and SetDataProtection treats that as blank.
    /// </summary>
    private static bool SetPinCode(SessionData session, out Sideable<bool> sideableDataProtectionEnabled, out string sessionPinCode)
    {
        var dataProtectionEnabled = false;

        sideableDataProtectionEnabled = new Sideable<bool>();
        sessionPinCode = string.Empty;

        if (session.InstrumentSelection is not null)
        {
            foreach (var side in session.InstrumentSelection.StrictSides())
            {
                var instrumentSelectionData = session.InstrumentSelection.Value(side);

                sideableDataProtectionEnabled.Assign(side, !string.IsNullOrWhiteSpace(instrumentSelectionData.PinCode));
                dataProtectionEnabled |= sideableDataProtectionEnabled.Value(side);

                if (string.IsNullOrWhiteSpace(sessionPinCode))
                {
                    sessionPinCode = instrumentSelectionData.PinCode;
                }
            }
        }

        return dataProtectionEnabled;
    }

    /// <summary>
    /// A side can be reverted only when its backup allows it, holds non-empty device data and is
    /// still in the instrument selection; InstrumentSelection must be non-null once a backup passes
    /// the first two checks.
    /// </summary>
    private static void SetInstrumentSettingsRevertibleSides(SessionData session, MediumConnectionSession mediumConnectionSession, SessionSummary ret)
    {
        if (mediumConnectionSession?.DeviceDataToRevertTo == null) 
            return;
        
        var revertableSides = new System.Collections.Generic.List<StrictSide>();

        foreach (var side in mediumConnectionSession.DeviceDataToRevertTo.StrictSides())
        {
            var deviceDataBackup = mediumConnectionSession.DeviceDataToRevertTo.Value(side);

            if (deviceDataBackup.RevertAllowed && !string.IsNullOrEmpty(deviceDataBackup.HiDeviceDataToRevert) && session.InstrumentSelection.HasSide(side))
            {
                revertableSides.Add(side);
            }
        }

        ret.InstrumentSettingsRevertableSides = revertableSides.ToArray();
    }

    private void SetDataProtection(SessionData session, SessionSummary ret, bool dataProtectionEnabled, Sideable<bool> sideableDataProtectionEnabled, string sessionPinCode)
    {
        ret.DataProtection = new DataProtection
        {
            IsEnabled = dataProtectionEnabled,
            IsSideEnabled = sideableDataProtectionEnabled
        };

        if (dataProtectionEnabled)
        {
            // Prefers the pin read from the instruments and falls back to the HCP's current
            // password. When protection is off, InstrumentsDueDate is left unset and the
            // preferences date is set to yesterday, as in the empty summary.
            ret.DataProtection.Password = !string.IsNullOrWhiteSpace(sessionPinCode) ? sessionPinCode : session.HcpPreferences.CurrentPassword;
            ret.DataProtection.PreferencesDueDate = GetPasswordPreferencesExpirationDate(session);
            ret.DataProtection.InstrumentsDueDate = GetInstrumentsPasswordExpirationData(session);
        }
        else
        {
            ret.DataProtection.Password = string.Empty;
            ret.DataProtection.PreferencesDueDate = DateTime.Today.AddDays(-1);
        }
    }

    private static SessionFastViewFormat ToSessionFastViewFormat(FastViewFormat format)
    {
        // Maps formats by member name, and a name with no matching SessionFastViewFormat member
        // falls back to Png.
        return Enum.TryParse<SessionFastViewFormat>(format.ToString(), out var parsed) ? parsed : SessionFastViewFormat.Png;
    }

    private static bool PersonalizationProfileUpdated(SessionData session)
    {
        // Comparing with true makes a null chain count as not updated.
        return session.ClientData?.ClinicalPatient?.PersonalizationProfileUpdated == true;
    }
}
