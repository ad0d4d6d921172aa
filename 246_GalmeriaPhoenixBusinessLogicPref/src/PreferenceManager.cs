/*
 * Stores and returns the per-session fitting default preferences. SetFittingDefaultPreferences
 * validates the password rules, opens the session for writing, copies each incoming field into the
 * session's HcpPreferences and commits. The two getters work the same way: GetAvailableData first
 * fills a fresh PreferenceData with the selectable options and the factory ABR correction, and the
 * stored or factory values are then merged over it. The stored values come from the session, and
 * the factory values come from an XML configuration document. Paired static mappers convert the
 * pediatric enum values between the unqualified and BusinessLogic-qualified PossibleStates types,
 * and they throw on any member they do not list.
 */
namespace Galmeria.Phoenix.BusinessLogic.PreferenceManager;

using System.Data;
using System.Globalization;
using Configuration.ComponentConfiguration;
using Syrora.MpConfig;

using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.PreferenceManagerInterface;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

/// <summary>
/// Handles the access to the fitting default preferences of the session.
/// </summary>
[Export("Implementation", new[] { typeof(IPreferenceManager) }, IsSingleton = true)]
internal class PreferenceManager : IPreferenceManager, ILoggable
{
    // Source of the "FactoryHcpPreferences" document that
    // GetFactorySettingsFittingDefaultPreferences deserializes; that method checks it for null
    // before use.
    private readonly IQueryComponentConfiguration componentConfiguration;
    // Supplies the variant lists for fitting rationales, tubings and tinnitus sounds that
    // GetAvailableData turns into the available options.
    private readonly IQueryVariabilityModel queryVariabilityModel;
    // Gives read access for the getters and a disposable write handle for
    // SetFittingDefaultPreferences.
    private readonly ISessionStorage sessionStorage;
    private readonly IQueryConstantsModel constantsConfiguration;

    /// <inheritdoc/>
    public ILogging Logging { get; private set; }

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="PreferenceManager"/> class.
    /// </summary>
    /// <param name="componentConfiguration">Setup with the settings for the component.</param>
    /// <param name="queryVariabilityModel">The query variability model.</param>
    /// <param name="sessionStorage">The session storage with all data.</param>
    /// <param name="constantsConfiguration">Constant model with all constants in Instrument Constant.</param>
    /// <param name="logging">The log used when tracing.</param>
    [ImportingConstructor]
    public PreferenceManager(IQueryComponentConfiguration componentConfiguration, IQueryVariabilityModel queryVariabilityModel, ISessionStorage sessionStorage, IQueryConstantsModel constantsConfiguration, [Instance(IsOptional = true)] ILogging<PreferenceManager> logging = null)
    {
        this.componentConfiguration = componentConfiguration;
        this.queryVariabilityModel = queryVariabilityModel;
        this.sessionStorage = sessionStorage;
        this.constantsConfiguration = constantsConfiguration;
        // The logger is an optional import, so this may be null when none is supplied.
        this.Logging = logging;
    }

    #endregion

    /// <inheritdoc/>
    public void SetFittingDefaultPreferences(string sessionId, PreferenceData preferenceData)
    {
        // Validation happens before any session is opened. A password whose length falls outside 4
        // to 8, or a negative duration, throws InvalidConstraintException, so nothing is written.
        if (!IsValidPreferenceData(preferenceData))
        {
            return;
        }

        // If the session cannot be acquired for writing, the call ends silently and no preferences
        // change.
        if (this.sessionStorage.TryGetSessionForWrite(sessionId, out var sessionData))
        {
            // The using block disposes the write handle on every path out, including the early
            // return after clearing and any exception thrown while mapping.
            using (sessionData)
            {
                // A null argument clears all stored preferences. Later reads then find
                // HcpPreferences null and fall back to the factory settings.
                if (preferenceData == null)
                {
                    sessionData.Session.HcpPreferences = null; // Empty the user preferences
                    sessionData.Commit();
                    return;
                }

                // The first write to a session creates the preference object; later writes
                // overwrite fields on the existing instance.
                if (sessionData.Session.HcpPreferences is null)
                {
                    sessionData.Session.HcpPreferences = new HcpPreferenceData();
                }

                sessionData.Session.HcpPreferences.CurrentPassword = preferenceData.CurrentPassword;
                sessionData.Session.HcpPreferences.DefaultPasswordDuration = preferenceData.DefaultPasswordDuration;
                sessionData.Session.HcpPreferences.DefaultLanguage = preferenceData.DefaultLanguage;
                sessionData.Session.HcpPreferences.DefaultLanguageCategory = preferenceData.DefaultLanguageCategory;
                sessionData.Session.HcpPreferences.DefaultTubing = preferenceData.DefaultTubing;

                // A null rationale set clears all three stored rationales rather than keeping the
                // old ones.
                if (preferenceData.DefaultRationaleSet != null)
                {
                    sessionData.Session.HcpPreferences.AdultDefaultRationale = preferenceData.DefaultRationaleSet.AdultDefaultRationale;
                    sessionData.Session.HcpPreferences.AdultDefaultSPUPRationale = preferenceData.DefaultRationaleSet.AdultDefaultSPUPRationale;
                    sessionData.Session.HcpPreferences.ChildDefaultRationale = preferenceData.DefaultRationaleSet.ChildDefaultRationale;
                }
                else
                {
                    sessionData.Session.HcpPreferences.AdultDefaultRationale = null;
                    sessionData.Session.HcpPreferences.AdultDefaultSPUPRationale = null;
                    sessionData.Session.HcpPreferences.ChildDefaultRationale = null;
                }

                // When the incoming array is null this block is skipped, so any previously stored
                // age groups are kept as they were.
                if (preferenceData.PediatricAgeGroup != null)
                {
                    // A new array replaces the stored one and is filled element by element, so its
                    // length always equals the incoming length. An unmapped Beeps or
                    // directionality value throws here, before Commit is reached.
                    sessionData.Session.HcpPreferences.PediatricAgeGroup = new BusinessLogic.PediatricAgeGroup[preferenceData.PediatricAgeGroup.Length];
                    for (int i = 0; i < preferenceData.PediatricAgeGroup.Length; ++i)
                    {
                        sessionData.Session.HcpPreferences.PediatricAgeGroup[i] = new BusinessLogic.PediatricAgeGroup
                        {
                            AgeGroupIndex = preferenceData.PediatricAgeGroup[i].AgeGroupIndex,
                            LowerAgeBoundaryInMonths = preferenceData.PediatricAgeGroup[i].LowerAgeBoundaryInMonths,
                            UpperAgeBoundaryInMonths = preferenceData.PediatricAgeGroup[i].UpperAgeBoundaryInMonths,
                            VolumeControl = preferenceData.PediatricAgeGroup[i].VolumeControl,
                            ProgramSwitch = preferenceData.PediatricAgeGroup[i].ProgramSwitch,
                            MuteFunction = preferenceData.PediatricAgeGroup[i].MuteFunction,
                            Beeps = MapBeeps(preferenceData.PediatricAgeGroup[i].Beeps),
                            VisualIndicators = preferenceData.PediatricAgeGroup[i].VisualIndicators,
                            SpatialNoiseReduction = preferenceData.PediatricAgeGroup[i].SpatialNoiseReduction,
                            OsnPreferences = ToBlPediatricGenerationDependent(preferenceData.PediatricAgeGroup[i].OsnPreferences),
                            DnnPreferences = ToBlPediatricGenerationDependent(preferenceData.PediatricAgeGroup[i].DnnPreferences),
                        };
                    }
                }

                sessionData.Session.HcpPreferences.DataLoggingEnabled = preferenceData.DataLoggingEnabled;
                sessionData.Session.HcpPreferences.InstrumentErrorLoggingEnabled = preferenceData.InstrumentErrorLoggingEnabled;
                sessionData.Session.HcpPreferences.ApplicationPreference = preferenceData.ApplicationPreference;
                sessionData.Session.HcpPreferences.DefaultTinnitusNoiseType = preferenceData.DefaultTinnitusNoiseType;
                sessionData.Session.HcpPreferences.AudiometryTransducer = preferenceData.AudiometryTransducer;
                sessionData.Session.HcpPreferences.AudiometryMethod = preferenceData.AudiometryMethod;
                sessionData.Session.HcpPreferences.MeasurementUnit = preferenceData.MeasurementUnit;

                // RemoveInvalidAbrFrequencies reassigns the Frequencies and Values of whatever
                // Spectrum it is given, so it is handed the Copy() result rather than the caller's
                // object. A null ABRCorrections stays null and is stored as null.
                var abrCorrection = preferenceData.ABRCorrections?.Copy();
                RemoveInvalidAbrFrequencies(abrCorrection);
                sessionData.Session.HcpPreferences.ABRCorrections = abrCorrection;
                sessionData.Session.HcpPreferences.AssignTelecoilProgramAsP2 = preferenceData.AssignTelecoilProgramAsP2;
                sessionData.Session.HcpPreferences.IsPediatricFittingModeAllowed = preferenceData.IsPediatricFittingModeAllowed;
                sessionData.Session.HcpPreferences.ShowPediatricPanelAtLeastOnce = preferenceData.ShowPediatricPanelAtLeastOnce;
                sessionData.Session.HcpPreferences.ShowClassicFeedbackLimits = preferenceData.ShowClassicFeedbackLimits;
                sessionData.Session.HcpPreferences.RemSoftInputLevel = preferenceData.RemSoftInputLevel;
                sessionData.Session.HcpPreferences.RemLoudInputLevel = preferenceData.RemLoudInputLevel;
                sessionData.Session.HcpPreferences.KeepMinimizedProbeGuide = preferenceData.KeepMinimizedProbeGuide;

                // All field assignments above are persisted by this single Commit at the end.
                sessionData.Commit();
            }
        }
    }

    /// <inheritdoc/>
    public PreferenceData GetFittingDefaultPreferences(string sessionId)
    {
        // The returned session may be null, which the null-conditional check below accounts for.
        var sessionData = this.sessionStorage.GetSessionForRead(sessionId);

        // Both a missing session and a session without stored preferences take the factory path
        // below.
        if (sessionData?.HcpPreferences is not null)
        {
            var result = new PreferenceData();
            // The available options and the factory ABR correction are filled in first. This also
            // creates DefaultRationaleSet, which the merge writes into.
            this.GetAvailableData(result);

            var preferenceData = sessionData.HcpPreferences;

            // Stored values overwrite the defaults. If the stored ABRCorrections is null, the
            // factory correction from GetAvailableData stays in the result.
            MergeAvailablePreferenceDataWithHcpPreferences(result, preferenceData);

            return result;
        }

        // Something was unexpectedly null => Return Factory settings.
        this.Log().Warn("GetFittingDefaultPreferences: sessionData or preferenceData is NULL. Return: FactorySettings.");
        return this.GetFactorySettingsFittingDefaultPreferences(sessionId);
    }

    /// <inheritdoc/>
    public PreferenceData GetFactorySettingsFittingDefaultPreferences(string sessionId)
    {
        // The option lists are filled in before the configuration check, so even the early return
        // below carries the available rationales, tubings, tinnitus types and factory ABR
        // correction.
        var resultFactorySettings = new PreferenceData();
        this.GetAvailableData(resultFactorySettings);

        // Without a configuration the result holds only the option lists and the factory ABR
        // correction; the selected values keep their PreferenceData defaults.
        if (this.componentConfiguration == null)
        {
            this.Log().Error("GetFactorySettingsFittingDefaultPreferences: componentConfiguration is null.");
            return resultFactorySettings;
        }

        // The document is converted with ToString and read with XmlSerializer as
        // HcpPreferenceData; that is the same shape the session stores, so the same merge can be
        // used.
        var factoryHcpPreferences = Deserialize<HcpPreferenceData>(this.componentConfiguration.GetConfigurationDocument("PreferenceManager", "FactoryHcpPreferences").ToString());

        MergeAvailablePreferenceDataWithHcpPreferences(resultFactorySettings, factoryHcpPreferences);

        return resultFactorySettings;
    }

    // Copies stored or factory selections into a PreferenceData that GetAvailableData has already
    // prepared. It needs DefaultRationaleSet to be non-null, so GetAvailableData must run before
    // this method.
    private static void MergeAvailablePreferenceDataWithHcpPreferences(PreferenceData preferenceData, HcpPreferenceData hcpPreferenceData)
    {
        preferenceData.DefaultPasswordDuration = hcpPreferenceData.DefaultPasswordDuration;
        preferenceData.CurrentPassword = hcpPreferenceData.CurrentPassword;
        preferenceData.DefaultLanguage = hcpPreferenceData.DefaultLanguage;
        preferenceData.DefaultLanguageCategory = hcpPreferenceData.DefaultLanguageCategory;
        preferenceData.DefaultTubing = hcpPreferenceData.DefaultTubing;
        preferenceData.DefaultRationaleSet.AdultDefaultRationale = hcpPreferenceData.AdultDefaultRationale;
        preferenceData.DefaultRationaleSet.AdultDefaultSPUPRationale = hcpPreferenceData.AdultDefaultSPUPRationale;
        preferenceData.DefaultRationaleSet.ChildDefaultRationale = hcpPreferenceData.ChildDefaultRationale;

        // A null stored array leaves the result's PediatricAgeGroup as PreferenceData initialises
        // it.
        if (hcpPreferenceData.PediatricAgeGroup != null)
        {
            var length = hcpPreferenceData.PediatricAgeGroup.Length;
            preferenceData.PediatricAgeGroup = new PediatricAgeGroup[length];
            for (int i = 0; i < length; ++i)
            {
                preferenceData.PediatricAgeGroup[i] = new PediatricAgeGroup
                {
                    AgeGroupIndex = hcpPreferenceData.PediatricAgeGroup[i].AgeGroupIndex,
                    LowerAgeBoundaryInMonths = hcpPreferenceData.PediatricAgeGroup[i].LowerAgeBoundaryInMonths,
                    UpperAgeBoundaryInMonths = hcpPreferenceData.PediatricAgeGroup[i].UpperAgeBoundaryInMonths,
                    OsnPreferences = FromBlPediatricGenerationDependent(hcpPreferenceData.PediatricAgeGroup[i].OsnPreferences),
                    DnnPreferences = FromBlPediatricGenerationDependent(hcpPreferenceData.PediatricAgeGroup[i].DnnPreferences),
                    SpatialNoiseReduction = hcpPreferenceData.PediatricAgeGroup[i].SpatialNoiseReduction,
                    VolumeControl = hcpPreferenceData.PediatricAgeGroup[i].VolumeControl,
                    ProgramSwitch = hcpPreferenceData.PediatricAgeGroup[i].ProgramSwitch,
                    MuteFunction = hcpPreferenceData.PediatricAgeGroup[i].MuteFunction,
                    Beeps = MapBeeps(hcpPreferenceData.PediatricAgeGroup[i].Beeps),
                    VisualIndicators = hcpPreferenceData.PediatricAgeGroup[i].VisualIndicators,
                };
            }
        }

        preferenceData.DataLoggingEnabled = hcpPreferenceData.DataLoggingEnabled;
        preferenceData.InstrumentErrorLoggingEnabled = hcpPreferenceData.InstrumentErrorLoggingEnabled;
        preferenceData.ApplicationPreference = hcpPreferenceData.ApplicationPreference;
        preferenceData.DefaultTinnitusNoiseType = hcpPreferenceData.DefaultTinnitusNoiseType;
        preferenceData.AudiometryTransducer = hcpPreferenceData.AudiometryTransducer;
        preferenceData.AudiometryMethod = hcpPreferenceData.AudiometryMethod;
        preferenceData.MeasurementUnit = hcpPreferenceData.MeasurementUnit;
        preferenceData.AssignTelecoilProgramAsP2 = hcpPreferenceData.AssignTelecoilProgramAsP2;
        preferenceData.IsPediatricFittingModeAllowed = hcpPreferenceData.IsPediatricFittingModeAllowed;
        preferenceData.ShowPediatricPanelAtLeastOnce = hcpPreferenceData.ShowPediatricPanelAtLeastOnce;
        preferenceData.ShowClassicFeedbackLimits = hcpPreferenceData.ShowClassicFeedbackLimits;
        preferenceData.RemSoftInputLevel = hcpPreferenceData.RemSoftInputLevel;
        preferenceData.RemLoudInputLevel = hcpPreferenceData.RemLoudInputLevel;
        preferenceData.KeepMinimizedProbeGuide = hcpPreferenceData.KeepMinimizedProbeGuide;

        // Only a non-null stored correction replaces the factory correction already in the result.
        if (hcpPreferenceData.ABRCorrections != null)
        {
            var abrCorrection = hcpPreferenceData.ABRCorrections;
            // The filter runs in place on the stored spectrum, not on a copy. Spectra saved by
            // SetFittingDefaultPreferences have already lost 125 Hz and 8000 Hz, so IndexOf
            // returns -1 for both and nothing more is removed.
            RemoveInvalidAbrFrequencies(abrCorrection);
            preferenceData.ABRCorrections = abrCorrection;
        }
    }

    // Converts one age group's OSN or DNN block for storage in the session. Null in gives null
    // out, and the two enum fields go through the mapping overloads, which throw on unlisted
    // members.
    private static PediatricGenerationDependentPreferences ToBlPediatricGenerationDependent(PediatricGenerationDependentData data)
    {
        if (data is null)
        {
            return null;
        }

        return new PediatricGenerationDependentPreferences
        {
            Directionality = data.Directionality,
            DirectionalityLevel = MapDirectionalityLevel(data.DirectionalityLevel),
            DirectionalityOpenSoundNavigator = MapDirectionalityOpenSoundNavigator(data.DirectionalityOpenSoundNavigator),
            NoiseReduction = data.NoiseReduction,
            NoiseReductionAtLowExternalSoundLevel = data.NoiseReductionAtLowExternalSoundLevel,
            NoiseReductionAtHighExternalSoundLevel = data.NoiseReductionAtHighExternalSoundLevel,
        };
    }

    // Does the reverse of ToBlPediatricGenerationDependent for the getters. The overloads of
    // MapDirectionalityLevel and MapDirectionalityOpenSoundNavigator are chosen by argument type,
    // so the same call names here pick the opposite direction.
    private static PediatricGenerationDependentData FromBlPediatricGenerationDependent(PediatricGenerationDependentPreferences data)
    {
        if (data is null)
        {
            return null;
        }

        return new PediatricGenerationDependentData
        {
            Directionality = data.Directionality,
            DirectionalityLevel = MapDirectionalityLevel(data.DirectionalityLevel),
            DirectionalityOpenSoundNavigator = MapDirectionalityOpenSoundNavigator(data.DirectionalityOpenSoundNavigator),
            NoiseReduction = data.NoiseReduction,
            NoiseReductionAtLowExternalSoundLevel = data.NoiseReductionAtLowExternalSoundLevel,
            NoiseReductionAtHighExternalSoundLevel = data.NoiseReductionAtHighExternalSoundLevel,
        };
    }

    // Splits the fitting rationale variants into child, adult and adult SPUP lists by substring
    // match on the variant name. It also sets the factory ABR correction, the tubing list and the
    // tinnitus noise types. Each Add is guarded by Contains, so no list holds a duplicate, and the
    // order of GetVariants is preserved.
    private void GetAvailableData(PreferenceData preferenceData)
    {
        IList<string> listChild = new List<string>();
        IList<string> listAdult = new List<string>();
        IList<string> adultSPUP = new List<string>();
        preferenceData.ABRCorrections = this.GetFactoryAbrCorrection();

        foreach (var tmpString in this.queryVariabilityModel.GetVariants("FSVM.FittingRationale"))
        {
            // A name containing a paediatric DSL marker goes only to the child list. On its first
            // occurrence the continue skips the adult and SPUP checks.
            if (tmpString.Contains("DSL50aPaed") || tmpString.Contains("DSLBCPaed"))
            {
                if (!listChild.Contains(tmpString))
                {
                    listChild.Add(tmpString);
                    continue;
                }
            }

            // Adult DSL names are offered for both adult lists but not for children.
            if (tmpString.Contains("DSL50aAdult") || tmpString.Contains("DSLBCAdult"))
            {
                if (!listAdult.Contains(tmpString))
                {
                    listAdult.Add(tmpString);
                }

                if (!adultSPUP.Contains(tmpString))
                {
                    adultSPUP.Add(tmpString);
                }
            }
            else if (tmpString.Contains("DSESP") || tmpString.Contains("DSElin"))
            {
                if (!adultSPUP.Contains(tmpString))
                {
                    adultSPUP.Add(tmpString);
                }

                if (!listChild.Contains(tmpString))
                {
                    listChild.Add(tmpString);
                }
            }
            else
            {
                // Any name that matches none of the markers is offered in all three lists.
                if (!listAdult.Contains(tmpString))
                {
                    listAdult.Add(tmpString);
                }

                if (!adultSPUP.Contains(tmpString))
                {
                    adultSPUP.Add(tmpString);
                }

                if (!listChild.Contains(tmpString))
                {
                    listChild.Add(tmpString);
                }
            }
        }

        preferenceData.DefaultRationaleSet = new RationaleSet
        {
            ChildAvailableRationales = listChild.ToArray(),
            AdultAvailableRationales = listAdult.ToArray(),
            AdultSPUPAvailableRationales = adultSPUP.ToArray(),
        };

        // The tubing variants are used exactly as returned, with no fallback.
        preferenceData.AvailableTubings = this.queryVariabilityModel.GetVariants("FSVM.PreferenceListTubingDefault");

        var tinnitusNoiseTypes = this.queryVariabilityModel.GetVariants("FSVM.TinnitusReliefSounds");
        // A null result from the variability model becomes an empty array, so callers always
        // receive a non-null list of tinnitus noise types.
        preferenceData.AvailableTinnitusNoiseTypes = tinnitusNoiseTypes ?? Array.Empty<string>();
    }

    private Spectrum GetFactoryAbrCorrection()
    {
        // Starts from the shared audiological constant arrays. RemoveInvalidAbrFrequencies then
        // assigns new arrays built with Where and ToArray, so the constants themselves are never
        // modified.
        var abrCorrection = new Spectrum
        {
            Frequencies = AudiologicalConstants.AudFrequencies,
            Values = AudiologicalConstants.ABRCorrections,
        };

        RemoveInvalidAbrFrequencies(abrCorrection);

        return abrCorrection;
    }

    // Drops the first 125 Hz and the first 8000 Hz entry by index from both arrays, which keeps
    // Frequencies and Values aligned. For example, Frequencies {125,250,500,1000,2000,4000,8000}
    // lose indices 0 and 6 and become {250,500,1000,2000,4000}, and Values lose the same two
    // positions. A frequency that is absent gives -1, which matches no index.
    private static void RemoveInvalidAbrFrequencies(Spectrum abrCorrection)
    {
        if (abrCorrection is null)
        {
            return;
        }

        var indexOf125Hz = Array.IndexOf(abrCorrection.Frequencies, 125d);
        var indexOf8KHz = Array.IndexOf(abrCorrection.Frequencies, 8000d);
        abrCorrection.Frequencies = abrCorrection.Frequencies.Where((source, i) => i != indexOf125Hz && i != indexOf8KHz).ToArray();
        abrCorrection.Values = abrCorrection.Values.Where((source, i) => i != indexOf125Hz && i != indexOf8KHz).ToArray();
    }

    // Signals rejection by throwing InvalidConstraintException rather than by its return value. A
    // null preference object or a null or empty password passes without any duration check.
    private static bool IsValidPreferenceData(PreferenceData preference)
    {
        if (preference is null)
        {
            return true;
        }

        if (string.IsNullOrEmpty(preference.CurrentPassword))
        {
            return true;
        }

        // Only the length is checked, inclusively: "123" and "123456789" throw, while "1234" and
        // "12345678" pass.
        if (preference.CurrentPassword.Length < 4 || preference.CurrentPassword.Length > 8)
        {
            throw new InvalidConstraintException("Password length doesn't match the requirements: has to be between 4 and 8 digits.");
        }

        // Zero is accepted; only negative durations are rejected.
        if (preference.DefaultPasswordDuration < 0)
        {
            throw new InvalidConstraintException("Password durations doesn't match the requirements: must be a positive value, including 0.");
        }

        return true;
    }

    // A null, empty or whitespace-only string returns default(T), which is null for a reference
    // type such as HcpPreferenceData.
    private static T Deserialize<T>(string serializedObject)
    {
        if (string.IsNullOrWhiteSpace(serializedObject))
        {
            return default;
        }

        // The StringReader is disposed when the block exits, including when Deserialize throws on
        // malformed XML.
        using (var textReader = new StringReader(serializedObject))
        {
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            return (T)xmlSerializer.Deserialize(textReader);
        }
    }

    // Maps the unqualified directionality level to the BusinessLogic type member by member. Any
    // value not listed, including an undefined numeric cast, throws NotImplementedException with
    // an invariant-culture message.
    private static BusinessLogic.HelpRuleState.PossibleStates MapDirectionalityLevel(HelpRuleState.PossibleStates directionalityLevel) => directionalityLevel switch
    {
        HelpRuleState.PossibleStates.VeryLow =>
            BusinessLogic.HelpRuleState.PossibleStates.VeryLow,
        HelpRuleState.PossibleStates.Low =>
            BusinessLogic.HelpRuleState.PossibleStates.Low,
        HelpRuleState.PossibleStates.High =>
            BusinessLogic.HelpRuleState.PossibleStates.High,
        HelpRuleState.PossibleStates.VeryHigh =>
            BusinessLogic.HelpRuleState.PossibleStates.VeryHigh,
        HelpRuleState.PossibleStates.Moderate =>
            BusinessLogic.HelpRuleState.PossibleStates.Moderate,
        _ =>
            throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "HelpRuleState.PossibleStates directionalityLevel = '{0}' is undefined in BusinessLogic.HelpRuleState.PossibleStates", directionalityLevel.ToString())),
    };

    // The reverse of the overload above, covering the same five levels; it throws on anything
    // else.
    private static HelpRuleState.PossibleStates MapDirectionalityLevel(BusinessLogic.HelpRuleState.PossibleStates directionalityLevel) => directionalityLevel switch
    {
        BusinessLogic.HelpRuleState.PossibleStates.VeryLow =>
         HelpRuleState.PossibleStates.VeryLow,
        BusinessLogic.HelpRuleState.PossibleStates.Low =>
            HelpRuleState.PossibleStates.Low,
        BusinessLogic.HelpRuleState.PossibleStates.High =>
            HelpRuleState.PossibleStates.High,
        BusinessLogic.HelpRuleState.PossibleStates.VeryHigh =>
            HelpRuleState.PossibleStates.VeryHigh,
        BusinessLogic.HelpRuleState.PossibleStates.Moderate =>
            HelpRuleState.PossibleStates.Moderate,
        _ =>
            throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "BusinessLogic.HelpRuleState.PossibleStates directionalityLevel = '{0}' is undefined in HelpRuleState.PossibleStates", directionalityLevel.ToString())),
    };

    // Maps the unqualified OpenSoundNavigator directionality to the BusinessLogic type. Only
    // Directional, DirectionalAdapt and Omni are mapped; every other value throws.
    private static BusinessLogic.DirectionalityRuleState.PossibleStates MapDirectionalityOpenSoundNavigator(DirectionalityRuleState.PossibleStates directionalityLevelOpenSoundNavigator) => directionalityLevelOpenSoundNavigator switch
    {
        DirectionalityRuleState.PossibleStates.Directional =>
            BusinessLogic.DirectionalityRuleState.PossibleStates.Directional,
        DirectionalityRuleState.PossibleStates.DirectionalAdapt =>
            BusinessLogic.DirectionalityRuleState.PossibleStates.DirectionalAdapt,
        DirectionalityRuleState.PossibleStates.Omni =>
            BusinessLogic.DirectionalityRuleState.PossibleStates.Omni,
        _ =>
            throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "DirectionalityRuleState.PossibleStates directionalityLevelOpenSoundNavigator = '{0}' is undefined in BusinessLogic.DirectionalityRuleState.PossibleStates", directionalityLevelOpenSoundNavigator.ToString())),
    };

    // The reverse of the overload above, covering the same three states.
    private static DirectionalityRuleState.PossibleStates MapDirectionalityOpenSoundNavigator(BusinessLogic.DirectionalityRuleState.PossibleStates directionalityLevelOpenSoundNavigator) => directionalityLevelOpenSoundNavigator switch
    {
        BusinessLogic.DirectionalityRuleState.PossibleStates.Directional =>
         DirectionalityRuleState.PossibleStates.Directional,
        BusinessLogic.DirectionalityRuleState.PossibleStates.DirectionalAdapt =>
         DirectionalityRuleState.PossibleStates.DirectionalAdapt,
        BusinessLogic.DirectionalityRuleState.PossibleStates.Omni =>
         DirectionalityRuleState.PossibleStates.Omni,
        _ =>
            throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "BusinessLogic.DirectionalityRuleState.PossibleStates directionalityLevelOpenSoundNavigator = '{0}' is undefined in DirectionalityRuleState.PossibleStates", directionalityLevelOpenSoundNavigator.ToString())),
    };

    // Maps BusinessLogic beeps to the unqualified type. Only RCuser and SpaceSD are mapped, so any
    // other value makes the conversion of a whole age group throw.
    private static BeepsRuleState.PossibleStates MapBeeps(BusinessLogic.BeepsRuleState.PossibleStates beeps) => beeps switch
    {
        BusinessLogic.BeepsRuleState.PossibleStates.RCuser =>
            BeepsRuleState.PossibleStates.RCuser,
        BusinessLogic.BeepsRuleState.PossibleStates.SpaceSD =>
            BeepsRuleState.PossibleStates.SpaceSD,
        _ =>
            throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "BusinessLogic.BeepsRuleState.PossibleStates beeps = '{0}' is undefined in BeepsRuleState.PossibleStates", beeps.ToString())),
    };

    // The reverse of the overload above, again limited to RCuser and SpaceSD.
    private static BusinessLogic.BeepsRuleState.PossibleStates MapBeeps(BeepsRuleState.PossibleStates beeps) => beeps switch
    {
        BeepsRuleState.PossibleStates.RCuser =>
            BusinessLogic.BeepsRuleState.PossibleStates.RCuser,
        BeepsRuleState.PossibleStates.SpaceSD =>
            BusinessLogic.BeepsRuleState.PossibleStates.SpaceSD,
        _ =>
            throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "BeepsRuleState.PossibleStates beeps = '{0}' is undefined in BusinessLogic.BeepsRuleState.PossibleStates", beeps.ToString())),
    };
}
