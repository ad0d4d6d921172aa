namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.Composition;

/// <summary>
/// Implements the TinnitusEngine cab
/// </summary>
[Export(typeof(ITinnitusEngine), IsSingleton = true)]
public class TinnitusEngineImplementation : ITinnitusEngine
{
    private const string TinnitusSoundProdRegsUnitName = "TinnitusSound";
    private const string SignalGeneratorOnProdRegName = "SignalGeneratorOn";
    private const string SignalGeneratorOnProdRegOnValue = "On";
    private const string ShapingLevelProdRegName = "ShapingLevel";
    private const string FvmTinnitus = "FVM.TinnitusTreatment";
    private const string FvmTinnitusAvailable = "FVM.TinnitusTreatment.Available";
    private const string FsvmKey = "FSVM.TinnitusSupport";
    private const string AppConfigKey = "TinnitusSupport";
    private const double Epsilon = 1e-6;

    private readonly TinnitusShapingLevelLegalizer legalizer;
    private readonly IQueryConstantsModel constants;
    private readonly IQueryVariabilityModel variabilityModel;
    private readonly TinnitusSimulator simulator;
    private readonly IServiceConfigurationProvider serviceConfigurationProvider;
    private readonly IProgramInfoHandler programInfoHandler;
    private readonly ILogging<TinnitusEngineImplementation> logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="TinnitusEngineImplementation" /> class.
    /// </summary>
    /// <param name="legalizer">Tinnitus legalizer instance.</param>
    /// <param name="constants">Tinnitus constants instance.</param>
    /// <param name="variabilityModel">Tinnitus variability model instance.</param>
    /// <param name="simulator">Tinnitus simulator instance.</param>
    /// <param name="serviceConfigurationProvider">Tinnitus service configuration provider instance.</param>
    /// <param name="programInfoHandler">ProgramInfoHandler instance.</param>
    /// <param name="logger">Tinnitus engine logger.</param>
    [ImportingConstructor]
    public TinnitusEngineImplementation(
        TinnitusShapingLevelLegalizer legalizer,
        IQueryConstantsModel constants,
        IQueryVariabilityModel variabilityModel,
        TinnitusSimulator simulator,
        IServiceConfigurationProvider serviceConfigurationProvider,
        IProgramInfoHandler programInfoHandler,
        ILogging<TinnitusEngineImplementation> logger)
    {
        this.legalizer = legalizer;
        this.constants = constants;
        this.variabilityModel = variabilityModel;
        this.simulator = simulator;
        this.serviceConfigurationProvider = serviceConfigurationProvider;
        this.programInfoHandler = programInfoHandler;
        this.logger = logger;
    }

    #region ITinnitusEngine members

    /// <summary>
    /// Legalize a shaping level for specified hipc device information.
    /// </summary>
    /// <param name="sessionData">
    /// Session data for hipc prod regs and variabilities.
    /// </param>
    /// <param name="shapingLevel">
    /// legalized level
    /// </param>
    /// <param name="original">
    /// the non-legalized value
    /// </param>
    /// <param name="side">
    /// the side of ear to legalize a shaping level for
    /// </param>
    /// <param name="program">
    /// the program to legalize shaping level for.
    /// </param>
    /// <param name="lowBand">
    /// hearing threshold into account when legalizing.
    /// </param>
    /// <param name="highBand">
    /// hearing threshold into account when legalizing.
    /// </param>
    /// <param name="decreaseWhenRegulatoryLimitExceeded">
    /// flag indicating whether to perform further legalization if the regulatory limit is exceeded
    /// </param>
    /// <returns>Flag indicating if the shaping has been legalized</returns>
    public bool LegalizeShapingLevel(SessionData sessionData, double[] shapingLevel, double[] original, StrictSide side, ProgramSlot program, int lowBand, int highBand, bool decreaseWhenRegulatoryLimitExceeded)
    {
        return this.legalizer.LegalizeShapingLevel(
            sessionData,
            shapingLevel,
            original,
            side,
            program,
            lowBand,
            highBand,
            decreaseWhenRegulatoryLimitExceeded);
    }

    /// <summary>
    /// Legalizes multiple shaping levels for specified hipc device information.
    /// </summary>
    /// <param name="sessionData">
    /// Session data for hipc prod regs and variabilities.
    /// </param>
    /// <param name="shapingLevels">Shaping levels per program.</param>
    /// <param name="side">
    /// the side of ear to legalize a shaping level for
    /// </param>
    /// <param name="programs">
    /// the programs to legalize the shaping levels for.
    /// </param>
    /// <returns>Flag indicating if the shapings have been legalized</returns>
    public bool[] LegalizeShapingLevels(SessionData sessionData, double[][] shapingLevels, StrictSide side, ProgramSlot[] programs)
    {
        return this.legalizer.LegalizeShapingLevel(sessionData, shapingLevels, side, programs);
    }

    /// <summary>
    /// Get the A-weighted overall level in free field.
    /// </summary>
    /// <param name="sessionData">
    /// Session data for hipc prod regs and variabilities.
    /// </param>
    /// <param name="side">
    /// the side of ear to get the level for
    /// </param>
    /// <param name="program">
    /// the program to get the level for.
    /// </param>
    /// <param name="atMaxVC">
    /// 'true' to check at maximum volume, 'false' otherwise.
    /// </param>
    /// <returns>
    /// the A-weighted overall level in free field depending on the input parameters.
    /// </returns>
    public double GetAWeightedOverallLevelFreeField(
        SessionData sessionData,
        StrictSide side,
        ProgramSlot program,
        bool atMaxVC)
    {
        var sessionDataWrapper = new SessionDataWrapper(sessionData, side, program);
        return this.legalizer.GetAWeightedOverallLevelFreeField(sessionDataWrapper, atMaxVC);
    }

    /// <summary>
    /// Returns the limit Tinnitus VCmax can be set to.
    /// </summary>
    /// <param name="sessionData">
    /// Session data for hipc prod regs and variabilities.
    /// </param>
    /// <param name="side">
    /// the side of ear to legalize a shaping level for
    /// </param>
    /// <param name="program">
    /// the program to legalize shaping level for.
    /// </param>
    /// <returns>The maximum limit for VCmax.</returns>
    public double GetValidatedUpperVCLimit(SessionData sessionData, StrictSide side, ProgramSlot program)
    {
        var sessionDataWrapper = new SessionDataWrapper(sessionData, side, program);
        var aWeightedOverallLevelFreeField = this.legalizer.GetAWeightedOverallLevelFreeField(sessionDataWrapper, false);
        var overallLevel2cc = this.legalizer.GetOverallLevel2cc(sessionDataWrapper, false);
        // These limits are evaluated with the volume control not at maximum (atMaxVC = false), so
        // the result is the headroom left for raising VCmax.
        const double HearingInstrumentRegulatoryLimit = 103.0;
        const double RegulatoryLimitTotalLevelAtMaxVC = 90.0;
        const double OverallVcRange = 15.0;
        var regulatoryLimitForTinnitus = RegulatoryLimitTotalLevelAtMaxVC - aWeightedOverallLevelFreeField;
        // Upper VC headroom is the smaller of two margins: the hearing instrument limit of 103
        // minus the 2cc level, and 90 minus the A-weighted free-field level. It is converted to
        // 1.5-unit steps, floored, and clamped to the range 0 to 10 (OverallVcRange - 5). The
        // +0.00001 keeps an exact multiple such as 12 from flooring to 11 through rounding error.
        // Example: 2cc = 85 and free field = 70 give min(18, 20) / 1.5 = 12, which is capped to
        // 10.
        return Math.Max(Math.Min(Math.Floor((Math.Min(HearingInstrumentRegulatoryLimit - overallLevel2cc, regulatoryLimitForTinnitus) / 1.5) + 0.00001), OverallVcRange - 5), 0);
    }

    /// <summary>
    /// Adjusts the VC limits for tinnitus by setting the TinnitusVolumeHCP subunit values for the side considered.
    /// Adjusts the TinnitusVolumeVC subunit values for both side using the new values.
    /// </summary>
    /// <param name="prodRegs">ProdRegs for the instrument</param>
    /// <param name="side">The side</param>
    /// <param name="program">The program</param>
    /// <param name="newValue">The new maximum value for the volume control</param>
    /// <exception cref="ArgumentException">Thrown when program units cannot be found</exception>
    /// <returns>Flag indicating whether the prod regs have been adjusted</returns>
    public Sideable<bool> AdjustUpperVCLimit(SystemProdRegs prodRegs, StrictSide side, ProgramId program, double newValue)
    {
        DoubleProdRegs primaryDoubleProperty = null;
        var tinnitusProgramProdRegsUnit = FindTinnitusVolumeProdRegs(prodRegs, side, program);
        if (tinnitusProgramProdRegsUnit != null)
        {
            // Returns null when the unit or the property is absent. Either case leads to the
            // ArgumentException below.
            primaryDoubleProperty = Array.Find(tinnitusProgramProdRegsUnit, p => p.Name == "VolumeControlMaxLimitLocal");
        }
        if (primaryDoubleProperty == null)
        {
            throw new ArgumentException("No Tinnitus volume control prod regs found for the requested side", nameof(side));
        }

        var isUpdated = new Sideable<bool>();
        // Despite its name, this flag is true when the stored local limit differs from the new
        // value by more than Epsilon. The tolerance stops floating-point noise from counting as a
        // change.
        var originalEquals = primaryDoubleProperty.Value > newValue + Epsilon || primaryDoubleProperty.Value < newValue - Epsilon;
        // The requested side is reported as changed only when its local value actually moves. The
        // opposite side is reported separately below.
        isUpdated.Assign(side, originalEquals);
        var opposite = side.Flip();
        // Set value if not equal
        if (originalEquals)
        {
            primaryDoubleProperty.Value = newValue;

            var primaryOwnMinDoubleProperty = Array.Find(tinnitusProgramProdRegsUnit, p => p.Name == "VolumeControlMaxLimitGlobal");
            if (primaryOwnMinDoubleProperty == null)
            {
                throw new ArgumentException("No Tinnitus volume control prod regs found for the requested side", nameof(side));
            }

            var oppositeProgramProdRegs = FindTinnitusVolumeProdRegs(prodRegs, opposite, program);

            // If side is not a hearing instrument next block will not be exceckute,
            // and we will leave the oppositeMinDoubleProperty = primaryDoubleProperty.
            if (oppositeProgramProdRegs != null)
            {
                var oppositeDoubleProperty = Array.Find(oppositeProgramProdRegs, p => p.Name == "VolumeControlMaxLimitGlobal");
                var oppositePrimaryDoubleProperty = Array.Find(oppositeProgramProdRegs, p => p.Name == "VolumeControlMaxLimitLocal");

                if (oppositePrimaryDoubleProperty == null || oppositeDoubleProperty == null)
                {
                    throw new ArgumentException("Incompatible Tinnitus prod regs on the opposite side", nameof(prodRegs));
                }

                // In a binaural pair the global max limit is the larger of the two local max
                // limits. Both sides receive the same value so their global limits match.
                var newDoublePropertyValue = Math.Max(primaryDoubleProperty.Value, oppositePrimaryDoubleProperty.Value);
                primaryOwnMinDoubleProperty.Value = newDoublePropertyValue;

                // The opposite side is reported as changed only if its global value really moves.
                // It is still written unconditionally afterwards.
                var hasChanged = Math.Abs(oppositeDoubleProperty.Value - newDoublePropertyValue) > Epsilon;
                isUpdated.Assign(opposite, hasChanged);

                oppositeDoubleProperty.Value = newDoublePropertyValue;
            }
            else
            {
                isUpdated.Assign(opposite, false);
                // With no opposite instrument, the global limit simply mirrors this side's local
                // limit.
                primaryOwnMinDoubleProperty.Value = primaryDoubleProperty.Value;
            }
        }
        else
        {
            isUpdated.Assign(opposite, false);
        }

        return isUpdated;
    }

    /// <summary>
    /// Adjusts the tinnitus lower VC limit
    /// </summary>
    /// <param name="prodRegs">ProdRegs for the instrument</param>
    /// <param name="side">The side</param>
    /// <param name="program">The program</param>
    /// <param name="newValue">The new minimum value for the volume control</param>
    /// <exception cref="ArgumentException">Thrown when program units cannot be found</exception>
    /// <returns>Indicator for prod regs adjustment</returns>
    public Sideable<bool> AdjustLowerVCLimit(SystemProdRegs prodRegs, StrictSide side, ProgramId program, double newValue)
    {
        DoubleProdRegs primaryDoubleProperty = null;
        var tinnitusProgramProdRegsUnit = FindTinnitusVolumeProdRegs(prodRegs, side, program);
        if (tinnitusProgramProdRegsUnit != null)
        {
            primaryDoubleProperty = Array.Find(tinnitusProgramProdRegsUnit, p => p.Name == "VolumeControlMinLimitLocal");
        }

        if (primaryDoubleProperty == null)
        {
            throw new ArgumentException("No Tinnitus volume control prod regs found for the requested side", nameof(side));
        }

        var isUpdated = new Sideable<bool>();
        // True when the stored local min differs from newValue by more than Epsilon, meaning an
        // update is needed.
        var originalEquals = primaryDoubleProperty.Value > newValue + Epsilon || primaryDoubleProperty.Value < newValue - Epsilon;
        isUpdated.Assign(side, originalEquals);
        var opposite = side.Flip();
        // Set value if not equal
        if (originalEquals)
        {
            primaryDoubleProperty.Value = newValue;

            var primaryOwnMinDoubleProperty = Array.Find(tinnitusProgramProdRegsUnit, p => p.Name == "VolumeControlMinLimitGlobal");
            if (primaryOwnMinDoubleProperty == null)
            {
                throw new ArgumentException("No Tinnitus volume control prod regs found for the requested side", nameof(side));
            }

            var oppositeProgramProdRegs = FindTinnitusVolumeProdRegs(prodRegs, opposite, program);
            
            // If side is not a hearing instrument next block will not be exceckute,
            // and we will leave the oppositeMinDoubleProperty = primaryDoubleProperty.
            if (oppositeProgramProdRegs != null)
            {
                var oppositeDoubleProperty = Array.Find(oppositeProgramProdRegs, p => p.Name == "VolumeControlMinLimitGlobal");
                var oppositePrimaryDoubleProperty = Array.Find(oppositeProgramProdRegs, p => p.Name == "VolumeControlMinLimitLocal");

                if (oppositePrimaryDoubleProperty == null || oppositeDoubleProperty == null)
                {
                    throw new ArgumentException("Incompatible Tinnitus prod regs on the opposite side", nameof(prodRegs));
                }

                // For the lower limit, the shared global value is the smaller of the two local
                // minimums. This mirrors the max rule in AdjustUpperVCLimit.
                var newDoublePropertyValue = Math.Min(primaryDoubleProperty.Value, oppositePrimaryDoubleProperty.Value);
                primaryOwnMinDoubleProperty.Value = newDoublePropertyValue;

                var hasChanged = Math.Abs(oppositeDoubleProperty.Value - newDoublePropertyValue) > Epsilon;
                isUpdated.Assign(opposite, hasChanged);

                oppositeDoubleProperty.Value = newDoublePropertyValue;
            }
            else
            {
                isUpdated.Assign(opposite, false);
                // With no opposite instrument, the global min equals this side's local min.
                primaryOwnMinDoubleProperty.Value = primaryDoubleProperty.Value;
            }
        }
        else
        {
            isUpdated.Assign(opposite, false);
        }

        return isUpdated;
    }

    private static DoubleProdRegs[] FindTinnitusVolumeProdRegs(SystemProdRegs prodRegs, StrictSide side, ProgramId program)
    {
        // Yields null if the side has no prod regs or the program is missing. Callers treat null
        // as "not found" and do not throw here.
        var pUnits = prodRegs.HIProdRegs.Value(side)?[program]?.ProgramUnits;
        if (pUnits == null)
        {
            return null;
        }

        var found = Array.Find(pUnits, u => u.Name == "TinnitusVolume");
        // Returns null when the program has no TinnitusVolume unit.
        return found?.DoubleValue;
    }

    /// <summary>
    /// Calculates the maximum wearing time (in hours) based on:
    /// the overall level in free field of the tinnitus stimuli,
    /// Eqivalent 8 hour, full-day noise exposure level LAeq,T=85 dB(A).
    /// MaxWearingTime = Min(8 * 10 ^ ((85 - OverallLevelInFreeField) / 10) , 24 (trunc to hour with down rounding)
    /// </summary>
    /// <param name="sessionData">The session data</param>
    /// <param name="side">The side to calculate for</param>
    /// <param name="program">Program to consider</param>
    /// <param name="atMaxVC">Calculate with maximum vc or not</param>
    /// <returns>The maximum wearing time in hours.</returns>
    public double GetMaxWearingTime(SessionData sessionData, StrictSide side, ProgramSlot program, bool atMaxVC)
    {
        var aWeightedOverallLevelFF = this.GetEquivalentLevelInFreeField(sessionData, side, program, atMaxVC);

        // This is the equal-energy rule: allowed time halves for every 3 dB above 85 dB(A) over an
        // 8-hour day. Example: 88 dB gives 8 * 10^-0.3 ≈ 4.01, which floors to 4 hours. At 80 dB
        // the value is about 25.3, which floors to 25 and is capped at 24. A very high level
        // floors to 0.
        var intermediateValue = 8 * Math.Pow(10, (85 - aWeightedOverallLevelFF) / 10);
        // Flooring happens before the 24-hour cap, so the result is always a whole number of
        // hours.
        var result = Math.Min(Math.Floor(intermediateValue), 24);
        if (this.logger.IsDebugEnabled)
        {
            this.logger.Debug($"[MaxWearingTime] EquivalentLevelInFreeField = {aWeightedOverallLevelFF}");
            this.logger.Debug($"[MaxWearingTime] Intermediate value = {intermediateValue}");
            this.logger.Debug($"[MaxWearingTime] Result (hours) = {result}");
        }

        return result;
    }

    /// <summary>
    /// Calculates the Equivalent level in free field.
    /// EquivalentLevelInFreeField = A-weighted overall level of the stimuli in free field
    ///          + optionally a correction factor based on amplitude modulation
    /// </summary>
    /// <param name="sessionData">The session data</param>
    /// <param name="side">The instrument's side</param>
    /// <param name="program">The program</param>
    /// <param name="atMaxVC">True to calculate at maximum volume control, False otherwise</param>
    /// <returns>The equivalent level in free field</returns>
    /// <exception cref="ArgumentException">Thrown if ProdRegs are not found</exception>
    public double GetEquivalentLevelInFreeField(SessionData sessionData, StrictSide side, ProgramSlot program, bool atMaxVC)
    {
        var sessionDataWrapper = new SessionDataWrapper(sessionData, side, program);
        var result = this.legalizer.GetAWeightedOverallLevelFreeField(sessionDataWrapper, atMaxVC);

        // Only peak-normalized or unspecified level methods add a modulation-dependent correction.
        // RMS-normalized levels are used as they are.
        if (this.MustApplyAmplitudeModulationDependentCorrection(sessionDataWrapper))
        {
            var modProductionRegisterObject = sessionDataWrapper.FindStringProdRegs(TinnitusSoundProdRegsUnitName, "SignalModulation");
            if (modProductionRegisterObject == null)
            {
                throw new ArgumentException("Required Tinnitus prod regs not found", nameof(sessionData));
            }

            // The correction must be listed in ModulationCorrection. Any other SignalModulation
            // string throws instead of silently adding 0.
            if (!ModulationCorrection.TryGetValue(modProductionRegisterObject.Value, out double correctionValue))
            {
                throw new ArgumentException("Unsupported amplitude modulation: " + modProductionRegisterObject.Value, nameof(sessionData));
            }

            // The corrections are zero or negative, so an active modulation lowers the equivalent
            // level and lengthens the allowed wearing time.
            result += correctionValue;
        }

        return result;
    }

    private bool MustApplyAmplitudeModulationDependentCorrection(SessionDataWrapper sessionData)
    {
        var configuration = sessionData.Instrument.InstrumentKey.ToHearingDeviceConfiguration();
        var amMethod = this.variabilityModel.GetVariant(configuration, "FVM.TinnitusModulationLevel");
        switch (amMethod)
        {
            case "FVM.TinnitusModulationLevel.RMSNormalized":
                return false;
            case "FVM.TinnitusModulationLevel.PeakNormalized":
                return true;
            default:
                // A missing or empty variant is treated like PeakNormalized, so the correction
                // applies by default. Any other unknown value throws.
                if (string.IsNullOrEmpty(amMethod))
                {
                    return true;
                }

                throw new ArgumentException("Unknown Tinnitus Level normalization method: " + amMethod);
        }
    }

    /// <summary>
    /// Get the level of the tinnitus signal in the device output for a given side and program.
    /// Return type is double[4], with lowest overall, 1/3, 2/3 and highest overall level
    /// </summary>
    /// <param name="sessionData">SessionData</param>
    /// <param name="side">Side of hearing device</param>
    /// <param name="program">Program</param>
    /// <returns>SPL in dB</returns>
    public double[] GetShapingLevelInSituOutput(SessionData sessionData, StrictSide side, ProgramSlot program)
    {
        var signal = this.simulator.GetShapingLevelInSituOutput(sessionData, side, program);

        // The crossover frequencies from the selected instrument's configuration set the band
        // edges. The simulated 1/24-octave spectrum is summed into these bands to give the four
        // levels.
        var max24thFreqConstant = this.constants.GetConstant<double[]>("ASTHI.GainMPOInterfaceCrossoverFrequencies", sessionData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration());

        return TinnitusCommonAlgorithms.SumInBands(signal.Values.Frequencies, signal.Values.Values, max24thFreqConstant, SpectrumResponseType.Spectrum, SpectrumResponseScale.Octave24);
    }

    /// <summary>
    /// Checks if the program template supports Tinnitus.
    /// </summary>
    /// <param name="hipcConfig">The HIPC configuration of the instrument</param>
    /// <param name="instrumentGeneration">Instrument generation string</param>
    /// <param name="programTemplate">Program template name</param>
    /// <returns>True if the program supports tinnitus, false otherwise</returns>
    public bool IsTinnitusSupportedByProgramTemplate(HipcConfiguration hipcConfig, string instrumentGeneration, string programTemplate)
    {
        // Generations that cannot be parsed, and all generations below 2.2, use the fixed template
        // list. Newer ones ask the variability model.
        if (this.IsPre20_2(instrumentGeneration))
        {
            // BinarySearch relies on tinnitusSupportedTemplates staying sorted. An unsorted entry
            // can make a supported template report false.
            return Array.BinarySearch(tinnitusSupportedTemplates, programTemplate) >= 0;
        }
        else
        {
            string[] tinnitusVariantStrings = this.variabilityModel.GetVariants(hipcConfig.ToHearingDeviceConfiguration(), programTemplate, "PTM.TinnitusSigGenActivation");

            // A null variant list means unsupported. The template must explicitly list the On
            // activation variant.
            return (tinnitusVariantStrings != null) && tinnitusVariantStrings.Contains("PTM.TinnitusSigGenActivation.On");
        }
    }

    /// <summary>
    /// Get lowest overall level from tinnitus shaping levels. If all shaping levels are at minimum i.e. the tinnitus stimuli is switched off, Double.MaxValue is returned.
    /// </summary>
    /// <param name="sessionData">The input SessionData.</param>
    /// <param name="side">The instrument side.</param>
    /// <param name="program">The program.</param>
    /// <returns>The lowest overall level.</returns>
    public double GetLowestOverallLevel(SessionData sessionData, StrictSide side, ProgramSlot program)
    {
        var sessionDataWrapper = new SessionDataWrapper(sessionData, side, program);
        return this.legalizer.GetLowestOverallLevel(sessionDataWrapper);
    }

    #endregion

    /// <summary>
    /// Checks if Tinnitus is configurable, either through an application service, or via FVM.
    /// </summary>
    /// <returns>True if Tinnitus is configurable</returns>
    public bool IsTinnitusConfigurable()
    {
        var serviceTinnitusEnabled = this.serviceConfigurationProvider.LookupValue(AppConfigKey);
        // An application-service setting, when present, overrides the variability model
        // completely. Its value is compared without regard to case.
        return
            serviceTinnitusEnabled != null
            ? string.Equals(serviceTinnitusEnabled, "Available", StringComparison.OrdinalIgnoreCase)
            : this.IsVariantSet("Available");
    }

    /// <summary>
    /// Checks if Tinnitus is read only.
    /// </summary>
    /// <returns>True if Tinnitus is read only</returns>
    public bool IsTinnitusReadOnly() => this.IsVariantSet("ReadOnly");

    /// <summary>
    /// The variant must equal "FSVM.TinnitusSupport." followed by the key exactly, with
    /// case-sensitive comparison.
    /// </summary>
    private bool IsVariantSet(string key) => string.Equals(
        this.variabilityModel.GetVariant(FsvmKey),
        FsvmKey + "." + key,
        StringComparison.Ordinal);

    /// <summary>
    /// Determines whether tinnitus is enabled for any program.
    /// </summary>
    /// <param name="prodRegs">HIProdRegs to examine for SignalGeneratorOn == On</param>
    /// <returns>true if so, else false</returns>
    public bool IsTinnitusEnabledForAnyProgram(HIProdRegs prodRegs)
    {
        // A null prod regs object, or one without program units, counts as having no tinnitus.
        if (prodRegs?.ProgramUnits == null)
        {
            return false;
        }

        foreach (var programUnit in prodRegs.ProgramUnits)
        {
            if (programUnit.ProgramUnits != null)
            {
                var tinnitusSoundUnit = Array.Find(programUnit.ProgramUnits, u => u.Name == TinnitusSoundProdRegsUnitName);
                var signalGeneratorProd = tinnitusSoundUnit?.StringValue;
                if (signalGeneratorProd != null)
                {
                    var property = Array.Find(signalGeneratorProd, p => p.Name == SignalGeneratorOnProdRegName);
                    // Only the exact value "On" counts as enabled. A missing unit or property is
                    // treated as off.
                    if (property?.Value == SignalGeneratorOnProdRegOnValue)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Processes tinnitus settings for programs, according to program template, enabling or disabling
    /// tinnitus as needed.
    /// </summary>
    /// <param name="sessionData">Session data</param>
    /// <param name="sides">The instrument sides to process, or null to process all sides.</param>
    /// <returns>A <see cref="TinnitusValidationResult"/> instance indicating changes.</returns>
    public TinnitusValidationResult PerformMandatoryAdjustment(SessionData sessionData, StrictSide[] sides)
    {
        Sideable<HIProdRegs> prodRegs = sessionData.HISystemConfiguration.HIProdRegs;
        IEnumerable<StrictSide> sidesToProcess = this.GetSidesToProcess(sides, prodRegs);
        // Null means no requested side exists in the current prod regs, so nothing is changed and
        // an empty result is returned.
        if (sidesToProcess == null)
        {
            return new TinnitusValidationResult();
        }

        // Feature availability is taken from the left instrument when present, otherwise from the
        // right. It is assumed to hold for both sides.
        var desiredInstrument = sessionData.InstrumentSelection.Left ?? sessionData.InstrumentSelection.Right;
        // Single() throws unless the variability model returns exactly one variant for
        // FVM.TinnitusTreatment.
        if (desiredInstrument == null || this.variabilityModel.GetVariants(desiredInstrument.InstrumentKey.ToHearingDeviceConfiguration(), FvmTinnitus).Single() != FvmTinnitusAvailable)
        {
            return new TinnitusValidationResult();
        }

        return this.LegalizeTinnitusSettings(sessionData, prodRegs, sidesToProcess);
    }

    /// <summary>
    /// Legalize the tinnitus settings.
    /// </summary>
    /// <param name="sessionData">The session data</param>
    /// <param name="prodRegs">The system prod regs.</param>
    /// <param name="sides">The sides.</param>
    /// <returns>An instance of <see cref="TinnitusValidationResult"/> describing
    /// the legalization of settings</returns>
    private TinnitusValidationResult LegalizeTinnitusSettings(
        SessionData sessionData,
        Sideable<HIProdRegs> prodRegs,
        IEnumerable<StrictSide> sides)
    {
        var result = new TinnitusValidationResult();
        foreach (var side in sides)
        {
            var hiProdRegs = prodRegs.Value(side);

            this.CollectTinnitusProgramInfo(
                sessionData,
                hiProdRegs,
                side,
                out var programsWithTinnitusOn,
                out var programsWithTinnitusSupport);

            // Some programs could use tinnitus but none has it switched on, so the caller is asked
            // to represcribe.
            if (programsWithTinnitusOn.Count == 0 && programsWithTinnitusSupport.Count > 0)
            {
                result.ShouldReprescribe = true;
            }

            if (programsWithTinnitusOn.Count > 0)
            {
                // All enabled programs are legalized in one batch call rather than one program at
                // a time.
                var shapingChanged = this.LegalizeShapingLevels(sessionData, side, programsWithTinnitusOn.ToArray());
                result.ShapingLevelChanged.Assign(side, shapingChanged);

                foreach (var programId in programsWithTinnitusOn)
                {
                    var vcRangeChanged = this.LegalizeVcRangeProdRegs(sessionData, side, programId);
                    // VC range results are OR-ed, so a change on either side in any program is
                    // preserved across iterations.
                    result.VCRangeChanged.Left |= vcRangeChanged.Left;
                    result.VCRangeChanged.Right |= vcRangeChanged.Right;
                }
            }

            foreach (var programId in programsWithTinnitusSupport)
            {
                // LegalizeBinauralStringValue copies this side's value onto the opposite side, so
                // the change flag belongs to the flipped side. Flags are OR-ed, so a change in any
                // supported program is preserved.
                result.MicrophoneInputChanged.Assign(
                    side.Flip(),
                    LegalizeMicrophoneInput(prodRegs, side, programId) | result.MicrophoneInputChanged.Value(side.Flip()));
                result.NoiseTypeChanged.Assign(
                    side.Flip(),
                    LegalizeNoiseType(prodRegs, side, programId) | result.NoiseTypeChanged.Value(side.Flip()));
                result.SignalModulationChanged.Assign(
                    side.Flip(),
                    LegalizeSignalModulation(prodRegs, side, programId) | result.SignalModulationChanged.Value(side.Flip()));
            }

            // State is synchronized after all legalization for this side, so it sees the final
            // prod reg values.
            this.programInfoHandler.SynchronizeTinnitusState(hiProdRegs);
        }

        return result;
    }

    private void CollectTinnitusProgramInfo(
        SessionData sessionData,
        HIProdRegs prodRegs,
        StrictSide side,
        out List<ProgramId> programsWithTinnitusOn,
        out List<ProgramId> programsWithTinnitusSupport)
    {
        programsWithTinnitusOn = new List<ProgramId>();
        programsWithTinnitusSupport = new List<ProgramId>();

        foreach (var programUnit in prodRegs.ProgramUnits)
        {
            var id = programUnit.ProgramId;
            var currentProgramUnit = prodRegs[id];

            // find sound generator property in actual program prod regs
            var signalGeneratorOn = currentProgramUnit?.ProgramUnits.GetStringProperty(
                TinnitusSoundProdRegsUnitName,
                SignalGeneratorOnProdRegName);
            var signalGeneratorOnString = signalGeneratorOn?.Value;

            // Programs with the generator on are added to both lists. Supported-only programs are
            // added just to the support list.
            if (signalGeneratorOnString == SignalGeneratorOnProdRegOnValue)
            {
                programsWithTinnitusOn.Add(id);
                programsWithTinnitusSupport.Add(id);
            }
            else
            {
                var instrumentSelection = sessionData.InstrumentSelection.Value(side);
                // For programs that are off, support depends on the program template of the
                // selected instrument on this side.
                var programTemplate = instrumentSelection.Programs[id].ProgramTemplate;
                if (this.IsTinnitusSupportedByProgramTemplate(
                    instrumentSelection.InstrumentKey,
                    instrumentSelection.InstrumentGeneration,
                    programTemplate))
                {
                    programsWithTinnitusSupport.Add(id);
                }
            }
        }
    }

    private bool LegalizeShapingLevels(SessionData sessionData, StrictSide side, ProgramId[] programIds)
    {
        var sideProdRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side);
        var modifiedProgramIndex = new List<int>();
        var modifiedShapingLevelsForPrograms = new List<double[]>();
        var programSlots = new List<ProgramSlot>();
        var shapingProdRegs = new List<VectorDoubleProdRegs>();
        for (var index = 0; index < programIds.Length; index++)
        {
            var programUnit = sideProdRegs[programIds[index]];
            var shapingLevelProdReg = programUnit.ProgramUnits.GetVectorDoubleProperty(
                TinnitusSoundProdRegsUnitName,
                ShapingLevelProdRegName);

            if (shapingLevelProdReg != null)
            {
                shapingProdRegs.Add(shapingLevelProdReg);
                // A copy is legalized so the original can still be compared before the result is
                // written back.
                modifiedShapingLevelsForPrograms.Add(shapingLevelProdReg.Value.Copy());
                programSlots.Add(ProgramIdToSlot(programIds[index]));
                // modifiedProgramIndex stays parallel to the other lists. Programs without a
                // ShapingLevel prod reg are skipped in all of them.
                modifiedProgramIndex.Add(index);
            }
        }

        var shapingHasBeenChanged = false;

        if (programSlots.Count > 0)
        {
            this.LegalizeShapingLevels(sessionData, modifiedShapingLevelsForPrograms.ToArray(), side, programSlots.ToArray());

            for (var index = 0; index < programSlots.Count; index++)
            {
                // Comparison uses DoubleComparer(3), so differences below that precision do not
                // count as a change. The legalized array is still written back either way.
                shapingHasBeenChanged |= !AreShapingLevelsEqual(modifiedShapingLevelsForPrograms[index], shapingProdRegs[index].Value);

                shapingProdRegs[index].Value = modifiedShapingLevelsForPrograms[index];
            }
        }

        return shapingHasBeenChanged;
    }

    /// <summary>
    /// Legalizes the VC range.
    /// </summary>
    /// <param name="sessionData">The session data</param>
    /// <param name="side">The side</param>
    /// <param name="programId">The program id</param>
    /// <returns>A <see cref="Sideable{bool}"/> containing prod-reg changed flags for each side</returns>
    public Sideable<bool> LegalizeVcRangeProdRegs(SessionData sessionData, StrictSide side, ProgramId programId)
    {
        var tinnitusProgramProdRegsUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side)?[programId]?.ProgramUnits;
        var tinnitusGeneralProdRegsUnit = sessionData.HISystemConfiguration.HIProdRegs.Value(side)?.GeneralUnits;
        var dualInstruments = sessionData.InstrumentSelection.HasBoth();
        ProdRegsUnit[] oppositeProgramProdRegsUnits = null;
        if (dualInstruments)
        {
            // With only one instrument this stays null, and every opposite-side step below is
            // guarded by dualInstruments.
            oppositeProgramProdRegsUnits = sessionData.HISystemConfiguration.HIProdRegs.Value(side.Flip())?[programId].ProgramUnits;
        }

        // If the local tinnitus volume control is not "Enable", VCmax is forced to 0.
        var newTinnitusVolumeControlMax = 0.0;

        // Check if the new tinnitus volume control is enabled or disabled
        var tinnitusVolumeControlEnableProp = tinnitusGeneralProdRegsUnit.GetStringProperty("LocalControl", "LocalTinnitusVolumeControlEnable")
            ?? tinnitusProgramProdRegsUnit.GetStringProperty("TinnitusLocalVolumeControl", "TinnitusLocalVolumeControlEnable");
        if (tinnitusVolumeControlEnableProp == null)
        {
            throw new ArgumentException("ProdRegs property for local tinnitus volume control on/off not found", nameof(sessionData));
        }

        if (tinnitusVolumeControlEnableProp.Value == "Enable")
        {
            var tinnitusVolumeMaxUpperLimit = this.GetValidatedUpperVCLimit(
                sessionData, side, ProgramIdToSlot(programId));

            // VCmax is the HCP VolumeControlMax, capped by the validated regulatory upper limit.
            if (tinnitusVolumeMaxUpperLimit < tinnitusGeneralProdRegsUnit.GetDoubleProperty("TinnitusVolumeHCP", "VolumeControlMax").Value)
            {
                newTinnitusVolumeControlMax = tinnitusVolumeMaxUpperLimit;
            }
            else
            {
                newTinnitusVolumeControlMax = tinnitusGeneralProdRegsUnit.GetDoubleProperty("TinnitusVolumeHCP", "VolumeControlMax").Value;
            }
        }

        // The upper limit is adjusted before the lower limit, and its per-side flags form the base
        // of the returned result.
        var upperVCLimitResult = this.AdjustUpperVCLimit(sessionData.HISystemConfiguration, side, programId, newTinnitusVolumeControlMax);

        var tinnitusVolumeMinLowerLimitReference = tinnitusGeneralProdRegsUnit.GetDoubleProperty("TinnitusVolumeHCP", "VolumeControlMin");
        // Without an HCP minimum reference, or a local min prod reg, only the upper-limit result
        // is returned.
        if (tinnitusVolumeMinLowerLimitReference == null)
        {
            return upperVCLimitResult;
        }

        var tinnitusVolumeMinLowerLimit = tinnitusProgramProdRegsUnit.GetDoubleProperty("TinnitusVolume", "VolumeControlMinLimitLocal");
        if (tinnitusVolumeMinLowerLimit == null)
        {
            return upperVCLimitResult;
        }

        // The local min is reset to the HCP reference whenever it differs by more than Epsilon.
        if (tinnitusVolumeMinLowerLimit.Value > tinnitusVolumeMinLowerLimitReference.Value + Epsilon || tinnitusVolumeMinLowerLimit.Value < tinnitusVolumeMinLowerLimitReference.Value - Epsilon)
        {
            tinnitusProgramProdRegsUnit.SetDoubleProperty("TinnitusVolume", "VolumeControlMinLimitLocal", tinnitusVolumeMinLowerLimitReference.Value);
            upperVCLimitResult.Assign(side, true);

            // With one instrument, the global min equals the reference. With two, it is the
            // smaller of the reference and the opposite side's local min.
            double oppositeVCMinLimitLocal = tinnitusVolumeMinLowerLimitReference.Value;
            if (dualInstruments)
            {
                var oppositeVCMinLimitLocalProp = oppositeProgramProdRegsUnits.GetDoubleProperty("TinnitusVolume", "VolumeControlMinLimitLocal");
                if (oppositeVCMinLimitLocalProp == null)
                {
                    return upperVCLimitResult;
                }

                oppositeVCMinLimitLocal = oppositeVCMinLimitLocalProp.Value;
            }

            var newVCMinLimitGlobal = Math.Min(tinnitusVolumeMinLowerLimitReference.Value, oppositeVCMinLimitLocal);

            tinnitusProgramProdRegsUnit.SetDoubleProperty("TinnitusVolume", "VolumeControlMinLimitGlobal", newVCMinLimitGlobal);

            if (dualInstruments)
            {
                oppositeProgramProdRegsUnits.SetDoubleProperty("TinnitusVolume", "VolumeControlMinLimitGlobal", newVCMinLimitGlobal);
                // The opposite side is flagged whenever its global min is written, even if the
                // value stays the same.
                upperVCLimitResult.Assign(side.Flip(), true);
            }
        }

        return upperVCLimitResult;
    }

    private static bool LegalizeMicrophoneInput(Sideable<HIProdRegs> prodRegs, StrictSide side, ProgramId programId)
    {
        return LegalizeBinauralStringValue(prodRegs, "InputSource", "MicrophoneInput", side, programId);
    }

    private static bool LegalizeNoiseType(Sideable<HIProdRegs> prodRegs, StrictSide side, ProgramId programId)
    {
        return LegalizeBinauralStringValue(prodRegs, TinnitusSoundProdRegsUnitName, "NoiseType", side, programId);
    }

    private static bool LegalizeSignalModulation(Sideable<HIProdRegs> prodRegs, StrictSide side, ProgramId programId)
    {
        return LegalizeBinauralStringValue(prodRegs, TinnitusSoundProdRegsUnitName, "SignalModulation", side, programId);
    }

    private static bool LegalizeBinauralStringValue(Sideable<HIProdRegs> prodRegs, string unitName, string propertyName, StrictSide side, ProgramId programId)
    {
        // Binaural consistency applies only when both sides have prod regs. Otherwise nothing is
        // changed.
        if (!prodRegs.HasBoth())
        {
            return false;
        }

        var unitThisSide = prodRegs.Value(side)[programId].ProgramUnits;
        var unitOtherSide = prodRegs.Value(side.Flip())[programId].ProgramUnits;

        var propertyThisSide = unitThisSide.GetStringProperty(unitName, propertyName);
        var propertyOtherSide = unitOtherSide.GetStringProperty(unitName, propertyName);

        // The side being processed wins: its value is copied to the other side.
        if (propertyThisSide.Value != propertyOtherSide.Value)
        {
            propertyOtherSide.Value = propertyThisSide.Value;
            return true;
        }

        return false;
    }

    private static bool AreShapingLevelsEqual(double[] a, double[] b)
    {
        return new DoubleComparer(3).Equals(a, b);
    }

    private IEnumerable<StrictSide> GetSidesToProcess(IEnumerable<StrictSide> sidesRequested, Sideable<HIProdRegs> currentProdRegs)
    {
        var sidesToProcess = sidesRequested != null
            ? sidesRequested.Where(side => currentProdRegs.HasSide(side))
            : currentProdRegs.StrictSides();
        // Count() enumerates the lazy Where. The same query is enumerated again by the caller.
        return sidesToProcess.Count() == 0 ? null : sidesToProcess;
    }

    private static ProgramSlot ProgramIdToSlot(ProgramId programId)
    {
        return programId switch
        {
            ProgramId.P1 => ProgramSlot.P1,
            ProgramId.P2 => ProgramSlot.P2,
            ProgramId.P3 => ProgramSlot.P3,
            ProgramId.P4 => ProgramSlot.P4,
            ProgramId.P5 => ProgramSlot.P5,
            ProgramId.P6 => ProgramSlot.P6,
            ProgramId.P7 => ProgramSlot.P7,
            ProgramId.P8 => ProgramSlot.P8,
            _ => ProgramSlot.Unspecified,
        };
    }

    private bool IsPre20_2(string instrumentGeneration)
    {
        Version version;
        // A null, empty or malformed generation string counts as pre-2.2.
        return !Version.TryParse(instrumentGeneration, out version) || version == null || version < new Version(2, 2);
    }

    /// <summary>
    /// Correction in dB added to the A-weighted free-field level for each SignalModulation value.
    /// "Off" adds nothing.
    /// </summary>
    private static readonly Dictionary<string, double> ModulationCorrection = new Dictionary<string, double>()
    {
        { "Off", 0 },
        { "Tranquil", -3.2 },
        { "Mild", -3.2 },
        { "Spirited", -4.4 },
        { "Bustling", -4.4 },
        { "Ocean", -8.3 },
    };

    // sorted to make binary search possible
    private static readonly string[] tinnitusSupportedTemplates = new[]
    {
        "PTM.Template.AuditoriumMic",
        "PTM.Template.AuditoriumMicIndependent",
        "PTM.Template.Automobile",
        "PTM.Template.Comfort",
        "PTM.Template.ComfortInLoudNoise",
        "PTM.Template.ConversationInNoise",
        "PTM.Template.General",
        "PTM.Template.InflightComfort",
        "PTM.Template.LiveMusic",
        "PTM.Template.MovieTheater",
        "PTM.Template.MultiEnvironment",
        "PTM.Template.Music",
        "PTM.Template.MusicAtHomeTV",
        "PTM.Template.SpeechInNoise"
    };
}
