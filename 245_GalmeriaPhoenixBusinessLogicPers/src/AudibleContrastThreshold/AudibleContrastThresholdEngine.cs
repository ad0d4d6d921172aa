/*
 * Combines a patient's audible contrast threshold value, an averaged audiogram figure and age into
 * one linear score, then maps that score through per-device threshold tables to a state for each
 * of six personalization rules. GetPersonalizationRules first runs CanCalculateRules, which needs
 * an ACT value, an age of at least 216 months and a device with combined-score coefficients; if
 * any check fails, it returns a fixed set of default states. The coefficients, the minimum age and
 * the rule thresholds all come from the constants model, keyed by the device configuration of the
 * instrument chosen left-first. Both injected services are Lazy and are resolved on first use.
 */
using Syrora.AudiologyService;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.PersonalizationEngine.AudibleContrastThreshold
{
    /// <summary>
    /// Exported as a singleton, so one instance is shared; it holds only the two lazy service
    /// references and no per-call state.
    /// </summary>
    [Export(typeof(IAudibleContrastThresholdEngine), IsSingleton = true)]
    internal class AudibleContrastThresholdEngine : IAudibleContrastThresholdEngine
    {
        /// <summary>
        /// Each frequency is sampled on both ears, so the PTA4 average is taken over eight values.
        /// </summary>
        private static readonly double[] ptaFrequencies = new double[] { 500, 1000, 2000, 4000 };

        /// <summary>
        /// Used only to raise the patient's age in the combined score; exclusion of young patients
        /// uses the fixed 216-month limit instead.
        /// </summary>
        private const string minimumAgeKey = "CCP.ActMinAge";
        /// <summary>
        /// Expected to hold at least four entries: ACT weight, PTA4 weight, age weight and
        /// intercept. Whether this constant exists for a device also decides whether the device
        /// supports this method.
        /// </summary>
        private const string combinedCoefficientsKey = "CCP.ActCombScoreCoeffs";

        /// <summary>
        /// Each rule key maps to a threshold array that GetRuleState scans in order, so the
        /// thresholds should ascend.
        /// </summary>
        private const string helpRule = "CCP.ActHelpRuleThresh";
        private const string assistanceRule = "CCP.ActAssistanceRuleThresh";
        private const string softGainRule = "CCP.ActSoftgainRuleThresh";
        private const string tnrRule = "CCP.ActTNRRuleThresh";
        private const string gainRelaxRule = "CCP.ActGainRelaxRuleThresh";
        private const string brightnessRule = "CCP.ActBrightnessRuleThresh";

        private readonly Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine;
        private readonly Lazy<IQueryConstantsModel> constantsModel;

        [ImportingConstructor]
        public AudibleContrastThresholdEngine(
            Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine,
            Lazy<IQueryConstantsModel> constantsModel
            )
        {
            this.audiogramProcessingEngine = audiogramProcessingEngine;
            this.constantsModel = constantsModel;
        }

        /// <summary>
        /// Returns the six rules in a fixed order. An entry is null when its threshold constant is
        /// missing for the device. Defaults are also returned when the minimum-age constant is
        /// missing, because CanCalculateRules does not check for it.
        /// </summary>
        PersonalizationRule[] IAudibleContrastThresholdEngine.GetPersonalizationRules(ClientData clientData, Sideable<InstrumentSelectionData> instruments)
        {
            if (!CanCalculateRules(clientData, instruments))
                return GetDefaultRules();

            // Left is preferred; a single instrument supplies the configuration and program for
            // both ears.
            InstrumentSelectionData instrument = instruments?.Left ?? instruments?.Right;

            var combinedScore = GetCombinedScore(clientData, instrument);
            if (combinedScore == null)
                return GetDefaultRules();

            HearingDeviceConfiguration instrumentConfig = instrument.InstrumentKey.ToHearingDeviceConfiguration();

            return new PersonalizationRule[]
            {
                CalculateAssistanceRule(combinedScore.Value, instrumentConfig),
                CalculateBrightnessRule(combinedScore.Value, instrumentConfig),
                CalculateGainRelaxRule(combinedScore.Value, instrumentConfig),
                CalculateHelpRule(combinedScore.Value, instrumentConfig),
                CalculateSoftGainRule(combinedScore.Value, instrumentConfig),
                CalculateTransientNoiseReductionRule(combinedScore.Value, instrumentConfig)
            };
        }

        public bool CanCalculateRules(ClientData clientData, Sideable<InstrumentSelectionData> instruments)
        {
            // A null ClinicalPatient also yields null here, which guards the later reads of
            // ClinicalPatient.AgeInMonths.
            var act = clientData.ClinicalPatient?.AudibleContrastThreshold?.ActValue;
            if (act == null)
                return false;

            if (IsPatientTooYoungForAct(clientData))
                return false;

            InstrumentSelectionData instrument = instruments?.Left ?? instruments?.Right;
            var deviceConfig = instrument?.InstrumentKey?.ToHearingDeviceConfiguration();

            if (!InstrumentSupportingPersonalizationMethod(deviceConfig))
                return false;

            return true;
        }

        /// <summary>
        /// The coefficient values are discarded; only their presence counts.
        /// </summary>
        public bool InstrumentSupportingPersonalizationMethod(HearingDeviceConfiguration deviceConfig)
        {
            return deviceConfig != null &&
                constantsModel.Value.TryGetConstant(combinedCoefficientsKey, deviceConfig, out double[] _);
        }

        /// <summary>
        /// A new array is built on each call, so no instance is shared between callers.
        /// </summary>
        private static PersonalizationRule[] GetDefaultRules()
        {
            return new PersonalizationRule[]
            {
                new AssistanceRule { State = AssistanceRuleState.Medium },
                new BrightnessRule { Value = new BrightnessRuleState { State = BrightnessRuleState.PossibleStates.Standard} },
                new GainRelaxRule { State = GainRelaxRuleState.Medium},
                new HelpRule { Value = new HelpRuleState { State = HelpRuleState.PossibleStates.Moderate} },
                new SoftGainRule { Value = new SoftGainRuleState { State = SoftGainRuleState.PossibleStates.Neutral} },
                new TransientNoiseReductionRule { State = TransientNoiseReductionRuleState.Off } };
        }

        /// <summary>
        /// Returns null when the device configuration, the coefficients or the minimum age cannot
        /// be resolved.
        /// </summary>
        private double? GetCombinedScore(ClientData clientData, InstrumentSelectionData instrument)
        {
            double? act = clientData.ClinicalPatient?.AudibleContrastThreshold?.ActValue;
            var deviceConfig = instrument?.InstrumentKey?.ToHearingDeviceConfiguration();

            if (deviceConfig == null ||
                !constantsModel.Value.TryGetConstant(combinedCoefficientsKey, deviceConfig, out double[] combinationCoefficients) ||
                !constantsModel.Value.TryGetConstant(minimumAgeKey, deviceConfig, out double minAgeForAct)
            )
                return null;

            // Division by 12.0 keeps fractions: 250 months gives 20.83 years. Ages below the
            // configured minimum are raised to it, so with a minimum of 50, a 20-year-old is
            // scored as 50.
            double patientAge = Math.Max(clientData.ClinicalPatient.AgeInMonths / 12.0d, minAgeForAct);

            double pta4 = GetPTA4(clientData, instrument);

            // Example: coefficients [0.5, 0.1, 0.02, -3], ACT 10, PTA4 40 and age 60 give 5 + 4 +
            // 1.2 - 3 = 7.2.
            double? combinedScore =
                combinationCoefficients[0] * act +
                combinationCoefficients[1] * pta4 +
                combinationCoefficients[2] * patientAge +
                combinationCoefficients[3];

            return combinedScore;
        }

        private double GetPTA4(ClientData clientData, InstrumentSelectionData instrument)
        {
            // The rationale of the first program setup is used for both the left and the right
            // audiogram.
            var leftProgram = instrument.Programs.ProgramSetups.FirstOrDefault().RationaleName;

            // Use Left or Right as they are not sides, but both sides!
            Audiogram leftPTAs = audiogramProcessingEngine.Value.GetAC(
                instrument.InstrumentKey,
                clientData.ClinicalPatient.ToClinicalPatientData(),
                leftProgram,
                StrictSide.Left);

            Audiogram rightPTAs = audiogramProcessingEngine.Value.GetAC(
                instrument.InstrumentKey,
                clientData.ClinicalPatient.ToClinicalPatientData(),
                leftProgram,
                StrictSide.Right);

            // Left and right values are interleaved per frequency, so both ears weigh equally.
            var leftRightPta4 = new List<double>();

            foreach (double pta in ptaFrequencies)
            {
                leftRightPta4.Add(leftPTAs.GetValue(pta));
                leftRightPta4.Add(rightPTAs.GetValue(pta));
            }

            // Example: left 20, 30, 40, 50 and right 30, 40, 50, 60 sum to 320, and 320 / 8 = 40.
            return leftRightPta4.Average();
        }

        /// <summary>
        /// The reversed enum order means the state declared last is chosen for the lowest scores.
        /// Returns null when the device has no thresholds for this rule.
        /// </summary>
        private HelpRule CalculateHelpRule(double score, HearingDeviceConfiguration instrument)
        {
            if (!constantsModel.Value.TryGetConstant(helpRule, instrument, out double[] ruleThresholds))
                return null;

            var ruleState = GetRuleState(score, ruleThresholds, HelpRuleState.PossibleStates.Moderate, CastRuleStateEnum<HelpRuleState.PossibleStates>(reverse: true));

            return new HelpRule
            {
                Value = new HelpRuleState
                {
                    State = ruleState
                }
            };
        }

        /// <summary>
        /// Uses declaration order, so the first declared state covers the lowest scores.
        /// </summary>
        private AssistanceRule CalculateAssistanceRule(double score, HearingDeviceConfiguration instrument)
        {
            if (!constantsModel.Value.TryGetConstant(assistanceRule, instrument, out double[] ruleThresholds))
                return null;

            var ruleState = GetRuleState(score, ruleThresholds, AssistanceRuleState.Medium, CastRuleStateEnum<AssistanceRuleState>());

            return new AssistanceRule
            {
                State = ruleState
            };
        }

        /// <summary>
        /// Reversed order, as for HelpRule; null when its thresholds are missing.
        /// </summary>
        private SoftGainRule CalculateSoftGainRule(double score, HearingDeviceConfiguration instrument)
        {
            if (!constantsModel.Value.TryGetConstant(softGainRule, instrument, out double[] ruleThresholds))
                return null;

            var ruleState = GetRuleState(score, ruleThresholds, SoftGainRuleState.PossibleStates.Neutral, CastRuleStateEnum<SoftGainRuleState.PossibleStates>(reverse: true));

            return new SoftGainRule
            {
                Value = new SoftGainRuleState 
                { 
                    State = ruleState 
                }
            };
        }

        /// <summary>
        /// Declaration order; null when its thresholds are missing.
        /// </summary>
        private TransientNoiseReductionRule CalculateTransientNoiseReductionRule(double score, HearingDeviceConfiguration instrument)
        {
            if (!constantsModel.Value.TryGetConstant(tnrRule, instrument, out double[] ruleThresholds))
                return null;

            var ruleState = GetRuleState(score, ruleThresholds, TransientNoiseReductionRuleState.Off, CastRuleStateEnum<TransientNoiseReductionRuleState>());

            return new TransientNoiseReductionRule
            {
                State = ruleState
            };
        }

        /// <summary>
        /// Declaration order; null when its thresholds are missing.
        /// </summary>
        private GainRelaxRule CalculateGainRelaxRule(double score, HearingDeviceConfiguration instrument)
        {
            if (!constantsModel.Value.TryGetConstant(gainRelaxRule, instrument, out double[] ruleThresholds))
                return null;

            var ruleState = GetRuleState(score, ruleThresholds, GainRelaxRuleState.Medium, CastRuleStateEnum<GainRelaxRuleState>());

            return new GainRelaxRule
            {
                State = ruleState
            };
        }

        /// <summary>
        /// Reversed order; null when its thresholds are missing.
        /// </summary>
        private BrightnessRule CalculateBrightnessRule(double score, HearingDeviceConfiguration instrument)
        {
            if (!constantsModel.Value.TryGetConstant(brightnessRule, instrument, out double[] ruleThresholds))
                return null;

            var ruleState = GetRuleState(score, ruleThresholds, BrightnessRuleState.PossibleStates.Standard, CastRuleStateEnum<BrightnessRuleState.PossibleStates>(reverse: true));

            return new BrightnessRule
            {
                Value = new BrightnessRuleState
                {
                    State = ruleState
                }
            };
        }


        /// <summary>
        /// Returns the state at the index of the first threshold that the score does not exceed.
        /// Example: thresholds [2, 5] and states [A, B, C] give A for 1, B for 4 and C for 6. With
        /// n thresholds, only states 0 to n-1 and the final state can be chosen. The default is
        /// reached only when neither comparison holds, as with a NaN score.
        /// </summary>
        private T GetRuleState<T>(double score, double[] ruleThresholds, T defaultRule, T[] ruleStates)
        where T : System.Enum
        {
            for (int i = 0; i < ruleThresholds.Length; i++)
            {
                if (score <= ruleThresholds[i])
                    return ruleStates[i];
            }

            if (score > ruleThresholds.Last())
                return ruleStates.Last();

            return defaultRule;
        }

        /// <summary>
        /// Casts values of PossibleStates to array.
        /// Intention of this method is to use it with Hearing enums and cast only when need to avoid unnecessary run time checks, converts etc.
        /// Use this method instead of everytime doing <example>(PossibleStates[])Enum.GetValues(typeof(PossibleStates)</example> as this one cuts enum type info in run time.</summary>
        /// <typeparam name="T">Enum. </typeparam>
        /// <param name="reverse">If true values will be reversed</param>
        /// <returns>Cast array</returns>
        private T[] CastRuleStateEnum<T>(bool reverse = false)
            where T : System.Enum
        {
            // Enum.GetValues returns values in ascending order of their underlying value, which
            // sets the order that reverse flips.
            var ruleThresholdsReversed = Enum.GetValues(typeof(T)).Cast<T>();

            if (reverse)
                return ruleThresholdsReversed.Reverse().ToArray();

            return ruleThresholdsReversed.ToArray();
        }

        /// <summary>
        /// 216 months is 18 years; this fixed limit does not depend on the configured minimum age.
        /// </summary>
        private bool IsPatientTooYoungForAct(ClientData clientData) => clientData.ClinicalPatient.AgeInMonths < 216; //< 18 years
    }
}
