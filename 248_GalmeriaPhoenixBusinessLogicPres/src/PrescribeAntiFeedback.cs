/*
 * Fills a side's AntiFeedback unit with On, Mode, Configuration and FeedbackLimit values.
 * Prescribe branches on device type: BAHS devices go through PrescribeForBAHS, which decides On
 * and Configuration from the attachment method, single-sided deafness and the BC audiogram
 * compared against threshold constants. Other devices read On and Configuration from PTM
 * variations of the program, or of P1 when the variation inherits. Both paths then set Mode from
 * preferences and variability-model variants. FeedbackLimit is computed last because it reads the
 * stored On, Mode and Configuration back from the unit wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Syrora.AudiologyService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.BusinessLogic.Legalizer;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeAntiFeedback : IPrescribeUnit
    {
        private readonly IQueryVariabilityModel queryVariabilityModel;
        private readonly IQueryConstantsModel queryConstantsModel;
        private readonly IAudiogramProcessingEngineService audiogramProcessing;
        private readonly IGeneralScopeRealEarDataProvider generalScopeRealEarDataProvider;
        private readonly ILegalizerLimitsFactory legalizerLimitsFactory;
        private readonly IQueryVariabilityModelUtility queryVariabilityModelUtility;
        /// <summary>
        /// String forms of the On flag written into the unit; the same strings are read back and
        /// passed to the feedback limit calculation.
        /// </summary>
        private const string OnValue = "true";
        private const string OffValue = "false";

        [ImportingConstructor]
        public PrescribeAntiFeedback(IQueryVariabilityModel queryVariabilityModel,
                                     IQueryVariabilityModelUtility queryVariabilityModelUtility,
                                     IQueryConstantsModel queryConstantsModel,
                                     IAudiogramProcessingEngineService audiogramProcessing,
                                     IGeneralScopeRealEarDataProvider generalScopeRealEarDataProvider,
                                     ILegalizerLimitsFactory legalizerLimitsFactory)
        {
            this.queryVariabilityModel = queryVariabilityModel;
            this.queryConstantsModel = queryConstantsModel;
            this.audiogramProcessing = audiogramProcessing;
            this.generalScopeRealEarDataProvider = generalScopeRealEarDataProvider;
            this.legalizerLimitsFactory = legalizerLimitsFactory;
            this.queryVariabilityModelUtility = queryVariabilityModelUtility;
        }

        public string ProdRegsUnitName => "AntiFeedback";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var antiFeedbackUnitSpec = prescribeContext.UnitSpecs[ProdRegsUnitName];
            var antiFeedbackUnit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);

            // Whether the unit spec declares a Configuration property; when it does not,
            // FeedbackLimit is computed with a null configuration instead of the stored value.
            var configurationPropertyExists = antiFeedbackUnitSpec.Properties.Any(x => x.Name.Equals("Configuration"));

            var deviceType = prescribeContext.SideInstrument().InstrumentKey.HearingDeviceType();
            // Exact string match on the device type; any other type takes the variation-driven
            // path below.
            if (deviceType == "HIPC.HearingDeviceType.BAHS")
            {
                PrescribeForBAHS(antiFeedbackUnit, prescribeContext, configurationPropertyExists);
            }
            else
            {
                antiFeedbackUnit["On", false] = GetAntiFeedbackUnitOn(prescribeContext);
                antiFeedbackUnit["Mode", false] = GetMode(prescribeContext.SideInstrument().InstrumentKey, prescribeContext.PreferenceData);
                antiFeedbackUnit["Configuration", true] = GetConfiguration(prescribeContext);
                // Must stay after the three assignments above, since it reads On, Mode and
                // Configuration back from the wrapper; moving it earlier would pass values that
                // are not yet set.
                antiFeedbackUnit["FeedbackLimit", true] =
                    CalculateFeedbackLimit(
                        prescribeContext,
                        antiFeedbackUnit.Value<string>("On"),
                        antiFeedbackUnit.Value<string>("Mode"),
                        (configurationPropertyExists) ? antiFeedbackUnit.Value<string>("Configuration") : null);
            }

            return antiFeedbackUnit.ToProdRegsUnit();
        }

        /// <summary>
        /// Combines the side's instrument key, the program setup and the corrected RECD from the
        /// real-ear provider with the chosen feedback limit curve and its measured flag, and hands
        /// all of it to the legalizer limits factory.
        /// </summary>
        private double[] CalculateFeedbackLimit(IPrescribeContext prescribeContext, string on, string mode, string configuration)
        {
            var device = prescribeContext.SideInstrument().InstrumentKey;
            var feedbackLimitTuple = GetFeedbackLimit(prescribeContext);
            var isMeasured = feedbackLimitTuple.Item1;
            var feedbackLimit = feedbackLimitTuple.Item2;
            return legalizerLimitsFactory.CalculateFeedbackLimit(device, prescribeContext.ProgramSetup,
                generalScopeRealEarDataProvider.GetCorrectedRECDD(prescribeContext), on, mode, configuration,
                feedbackLimit.ToArray(), isMeasured);
        }

        /// <summary>
        /// Returns "true" only when the AFBControl variation of the effective program (P1 when
        /// inherited) contains On; any other content gives "false".
        /// </summary>
        private string GetAntiFeedbackUnitOn(IPrescribeContext prescribeContext)
        {
            var instrumentKey = prescribeContext.SideInstrument().InstrumentKey;
            var programSetup = GetProgram(prescribeContext, instrumentKey, "PTM.AFBControl");
            var variationResult = queryVariabilityModelUtility.ContainsVariation(
                queryVariabilityModel, instrumentKey, programSetup, "PTM.AFBControl", "On");
            if (!variationResult)
                return OffValue;
            return OnValue;
        }

        /// <summary>
        /// Returns "GainLimitOff" only when all three hold: classic feedback limits are not
        /// requested, the instrument has the AntiFeedbackBeeEnhancement variant Available or
        /// AvailableLowGain, and the gain prescription variant is Configurable. Example:
        /// enhancement Available and variant Configurable, but ShowClassicFeedbackLimits true,
        /// still gives "Default".
        /// </summary>
        private string GetMode(HipcConfiguration instrumentId, PreferenceData preferenceData)
        {
            if (preferenceData.ShowClassicFeedbackLimits || 
                !HasAntiFeedbackBeeEnhancement(instrumentId) ||
                !string.Equals(queryVariabilityModel.GetVariant("FSVM.AntiFeedbackBeeGainPrescription"),
                               "FSVM.AntiFeedbackBeeGainPrescription.Configurable"))
                return "Default";
            return "GainLimitOff";
        }

        private bool HasAntiFeedbackBeeEnhancement(HipcConfiguration instrumentId)
        {
            var variant = queryVariabilityModel.GetVariant(instrumentId.ToHearingDeviceConfiguration(), "FVM.AntiFeedbackBeeEnhancement");
            return variant == "FVM.AntiFeedbackBeeEnhancement.Available" || variant == "FVM.AntiFeedbackBeeEnhancement.AvailableLowGain";
        }

        /// <summary>
        /// Prefers an external measured limit when PrescriptionExternalInfo and its
        /// MeasuredFeedbackLimit both exist and IsMeasured is true; a null at either level falls
        /// through to the GainLimitFor0dBLoopgain vector of the Standard FeedbackLimit
        /// prescription. The bool records which source was used.
        /// </summary>
        private (bool, IReadOnlyCollection<double>) GetFeedbackLimit(IPrescribeContext prescribeContext)
        {
            if (prescribeContext == null)
            {
                throw new ArgumentNullException(nameof(prescribeContext));
            }

            if (prescribeContext.PrescriptionExternalInfo?.MeasuredFeedbackLimit?.IsMeasured == true)
            {
                return (true, prescribeContext.PrescriptionExternalInfo.MeasuredFeedbackLimit.FeedbackLimit);
            }
            else
            {
                return (false, prescribeContext.PrescribeUnit("FeedbackLimit", PrescriptionProperty.Standard).VectorDoubleValue("GainLimitFor0dBLoopgain"));
            }
        }

        /// <summary>
        /// Returns "C1" when the AFBControlPrescription variation contains OnMusic; any other
        /// result, including a non-true one from SafeContainsVariation, gives "C0".
        /// </summary>
        private string GetConfiguration(IPrescribeContext prescribeContext)
        {
            var instrumentKey = prescribeContext.SideInstrument().InstrumentKey;
            var programSetup = GetProgram(prescribeContext, instrumentKey, "PTM.AFBControlPrescription");
            var variationResult = queryVariabilityModelUtility.SafeContainsVariation(
                queryVariabilityModel, instrumentKey, programSetup, "PTM.AFBControlPrescription", "OnMusic");
            if (variationResult is true)
                return "C1";

            return "C0";
        }

        /// <summary>
        /// When the variation is marked to inherit, the setting is read from program P1 of this
        /// side; Single throws if P1 is missing or duplicated.
        /// </summary>
        private ProgramSetup GetProgram(IPrescribeContext prescribeContext, HipcConfiguration instrumentKey, string ptmVariation)
        {
            // The inherit flag is read from the context's own program; comparing to true treats
            // any non-true result as no inheritance.
            var inherit = queryVariabilityModelUtility.HasPTMProperty(
                                   queryVariabilityModel, instrumentKey, prescribeContext.ProgramSetup, ptmVariation, PTMProperty.Inherit) == true;
            var programSetup = prescribeContext.ProgramSetup;
            if (inherit)
            {
                programSetup = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).Programs.ProgramSetups.Single(p => p.ProgramId == ProgramId.P1);
            }

            return programSetup;
        }

        /// <summary>
        /// Decides On and Configuration for BAHS devices. Without On in the AFBControl variation,
        /// the unit gets false and C0. With it, the outcome depends first on whether the spec has a
        /// Configuration property, then on the attachment method, single-sided deafness and the
        /// audiogram. Mode and FeedbackLimit are set afterwards, as in the general path.
        /// </summary>
        private void PrescribeForBAHS(ProdRegsUnitWrapper antiFeedbackUnit, IPrescribeContext prescribeContext, bool hasConfigurationProperty)
        {
            var instrumentId = prescribeContext.SideInstrument().InstrumentKey;
            var variationInstrumentId = instrumentId.ToHearingDeviceConfiguration();
            var programSetup = GetProgram(prescribeContext, instrumentId, "PTM.AFBControl");

            var clinicalPatient = prescribeContext.ClinicalPatient;

            // Audiogram
            var baudiogram = audiogramProcessing.GetNonCorrectedBC(
                instrumentId,
                clinicalPatient,
                prescribeContext.ProgramSetup.RationaleName,
                prescribeContext.Side);
            // Threshold curve used only in the branch where the spec has no Configuration
            // property.
            var afbAudiogram = queryConstantsModel.GetConstant<double[][]>("CCP.AudiogramThresholdAFB", variationInstrumentId).ToSpectrum();
            var measurementFrequencies = AudiologicalConstants.AudFrequencies;

            // Low and high thresholds are used only in the Configuration branch and are indexed by
            // the audiogram's position, so each array needs at least as many entries as
            // AudFrequencies.
            queryConstantsModel.TryGetConstant<double[]>("CCP.AudiogramThresholdAfbLow", variationInstrumentId, out var lowFrequency);
            queryConstantsModel.TryGetConstant<double[]>("CCP.AudiogramThresholdAfbHigh", variationInstrumentId, out var highFrequency);

            // When IsNullOrEmpty reports no audiogram, zeros at the standard frequencies stand in,
            // so every threshold comparison sees 0; otherwise the audiogram is resampled onto
            // exactly those frequencies, which keeps its indices aligned with the low and high
            // arrays.
            if (baudiogram.IsNullOrEmpty())
                baudiogram = new Audiogram
                {
                    Values = Enumerable.Repeat(0d, measurementFrequencies.Length).ToArray(),
                    Frequencies = measurementFrequencies.ToArray()
                };
            else
                baudiogram = InterpolateAudiogram(baudiogram, measurementFrequencies, true);

            if (queryVariabilityModelUtility.ContainsVariation(queryVariabilityModel, instrumentId, programSetup, "PTM.AFBControl", "On"))
            {
                if (hasConfigurationProperty)
                {
                    // Starting values for the Configuration branch, overridden by the first
                    // matching case below. Softband is tested before single-sided deafness here,
                    // the reverse of the branch without Configuration; both set On, so the order
                    // matters only for Configuration (C0 for softband, C1 for SSD).
                    antiFeedbackUnit["On", false] = OffValue;
                    antiFeedbackUnit["Configuration", true] = "C1";
                    if (instrumentId.AttachmentMethod() == "HIPC.AttachmentMethod.Softband")
                    {
                        antiFeedbackUnit["On", false] = OnValue;
                        antiFeedbackUnit["Configuration", true] = "C0";
                    }
                    else if (clinicalPatient.HasSSD?.Value(prescribeContext.Side) == true)
                    {
                        antiFeedbackUnit["On", false] = OnValue;
                        antiFeedbackUnit["Configuration", true] = "C1";
                    }
                    else
                    {
                        // Scans from the first frequency: a value above the high threshold sets On
                        // with C0 and stops, and a value above only the low threshold sets On with
                        // C1 and keeps scanning, so a later high exceedance still ends at C0.
                        // Example: values 20, 50 with low 30, 30 and high 60, 40 give no change at
                        // index 0, then 50 > 40 at index 1, giving On and C0. Equal values do not
                        // count.
                        for (int i = 0; i < baudiogram.Frequencies.Length; i++)
                        {
                            if (baudiogram.Values[i] > highFrequency[i])
                            {
                                antiFeedbackUnit["On", false] = OnValue;
                                antiFeedbackUnit["Configuration", true] = "C0";
                                break;
                            }
                            if (baudiogram.Values[i] > lowFrequency[i])
                            {
                                antiFeedbackUnit["On", false] = OnValue;
                                antiFeedbackUnit["Configuration", true] = "C1";
                            }
                        }
                    }
                }
                else
                {
                    // Only On is decided in this branch; Configuration is not written.
                    antiFeedbackUnit["On", false] = OffValue;
                    if (clinicalPatient.HasSSD?.Value(prescribeContext.Side) == true)
                    {
                        antiFeedbackUnit["On", false] = OnValue;
                    }
                    else if (instrumentId.AttachmentMethod() == "HIPC.AttachmentMethod.Softband")
                    {
                        antiFeedbackUnit["On", false] = OnValue;
                    }
                    else
                    {
                        // On as soon as any audiogram value reaches or exceeds the afbAudiogram
                        // curve at that frequency; the first match ends the loop.
                        for (int i = 0; i < baudiogram.Frequencies.Length; i++)
                        {
                            if (baudiogram.Values[i] >= afbAudiogram.GetValue(baudiogram.Frequencies[i]))
                            {
                                antiFeedbackUnit["On", false] = OnValue;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // C0 is written even when the spec has no Configuration property; FeedbackLimit
                // still receives null in that case.
                antiFeedbackUnit["On", false] = OffValue;
                antiFeedbackUnit["Configuration", true] = "C0";
            }

            // Same order as in Prescribe: FeedbackLimit reads the On, Mode and Configuration
            // values stored above.
            antiFeedbackUnit["Mode", false] = GetMode(instrumentId, prescribeContext.PreferenceData);
            antiFeedbackUnit["FeedbackLimit", true] =
                CalculateFeedbackLimit(
                    prescribeContext,
                    antiFeedbackUnit.Value<string>("On"),
                    antiFeedbackUnit.Value<string>("Mode"),
                    (hasConfigurationProperty) ? antiFeedbackUnit.Value<string>("Configuration") : null);
        }

        /// <summary>
        /// Resamples an audiogram onto the given frequencies, taking each value from
        /// audiogram.GetValue. With trimToInputFrequencies the result holds only toFrequencies;
        /// otherwise it is a copy of the input plus any requested frequency not already present,
        /// where equality is decided by the DoubleComparer.
        /// </summary>
        public static Audiogram InterpolateAudiogram(
       Audiogram audiogram,
       IEnumerable<double> toFrequencies,
       bool trimToInputFrequencies = false)
        {
            var comparer = new DoubleComparer(3);

            var interpolatedAudiogram = trimToInputFrequencies
                ? new Audiogram
                {
                    Frequencies = new double[] { },
                    Values = new double[] { }
                }
                : audiogram.Copy();

            // When trimming, every requested frequency is passed to InsertValue unfiltered;
            // without trimming, Except also removes repeats within toFrequencies.
            var freqsToAdd = (trimToInputFrequencies
                ? toFrequencies
                : toFrequencies.Except(interpolatedAudiogram.Frequencies, comparer));

            foreach (var frequency in freqsToAdd)
                interpolatedAudiogram.InsertValue(frequency, audiogram.GetValue(frequency));

            return interpolatedAudiogram;
        }
    }
}
