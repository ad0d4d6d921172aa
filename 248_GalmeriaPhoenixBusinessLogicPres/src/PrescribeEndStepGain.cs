/*
 * Builds the end-step gain prescription unit from the rationale's platform target. Knee-point
 * levels are rounded and, for microphone programs, passed through the interference minimizer
 * chosen for the rationale. Gain is then legalized against gain limits and vent compensation and
 * rounded, and the MPO is floored and legalized against offset limits. For older generations with
 * wide vents, the first MPO band is lowered. Compression speed is added last, and runtime binder
 * failures come out as prescription exceptions.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Registered under the name "EndStepGain", which is the name PrescribeGain imports by, so
    /// renaming it here breaks that import.
    /// </summary>
    [Export("EndStepGain", typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeEndStepGain : IPrescribeUnit
    {
        /// <summary>
        /// One minimizer per rationale; InterferenceMinimizer picks the entry whose
        /// FittingRationale contains the program's rationale name.
        /// </summary>
        private readonly IEnumerable<IInterferenceMinimizer> interferenceMinimizers;
        /// <summary>
        /// Chosen by hearing device type in VentCompensation; exactly one entry must match each
        /// type that occurs.
        /// </summary>
        private readonly IEnumerable<IVentCompensationCalculation> ventCompensations;
        private readonly IAudiogramProcessingEngineService audiogramProcessing;
        private readonly IQueryHipcModel hipcModelService;
        private readonly IQueryVariabilityModel queryVariabilityModel;
        private readonly IRationaleCalculator rationaleCalculator;
        private readonly IQueryConstantsModel configuration;
        private readonly ILegalizerEngine legalizer;
        private readonly ILegalizerLimits legalizerLimits;
        private readonly IQueryHipcModelUtility queryHipcModelUtility;
        /// <summary>
        /// Unit spec key used to build the wrapper, so this unit's values are written against the
        /// "Gain" spec rather than its own name.
        /// </summary>
        private const string ProdRegsPrescribeAs = "Gain";
        /// <summary>
        /// Fallback device type used for the vent-compensation lookup and for the MPO offset gate
        /// when the instrument reports none.
        /// </summary>
        private const string DefaultHearingDeviceType = "HIPC.HearingDeviceType.HI";
        private const string FvmCompressionConcept = "FVM.CompressionConcept";
        private const string FvmCompressionConceptHybrid1And24 = "FVM.CompressionConcept.Hybrid_1And24";
        private const string FvmCompressionConceptChannelFreeConfigurable = "FVM.CompressionConcept.ChannelFreeConfigurable";

        [ImportingConstructor]
        public PrescribeEndStepGain(
            IEnumerable<IInterferenceMinimizer> interferenceMinimizers,
            IEnumerable<IVentCompensationCalculation> ventCompensations,
            IAudiogramProcessingEngineService audiogramProcessing,
            IQueryHipcModel hipcModelService,
            IQueryVariabilityModel queryVariabilityModel,
            IRationaleCalculator rationaleCalculator,
            IQueryConstantsModel configuration,
            ILegalizerEngine legalizer,
            ILegalizerLimits legalizerLimits, IQueryHipcModelUtility queryHipcModelUtility)
        {
            this.interferenceMinimizers = interferenceMinimizers;
            this.ventCompensations = ventCompensations;
            this.audiogramProcessing = audiogramProcessing;
            this.hipcModelService = hipcModelService;
            this.queryVariabilityModel = queryVariabilityModel;
            this.rationaleCalculator = rationaleCalculator;
            this.configuration = configuration;
            this.legalizer = legalizer;
            this.legalizerLimits = legalizerLimits;
            this.queryHipcModelUtility = queryHipcModelUtility;
        }

        public string ProdRegsUnitName => "EndStepGain";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            // Property writes below go through this wrapper and are converted to the result only
            // after every step has succeeded.
            var commonUnit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsPrescribeAs]);

            try
            {
                var (instrumentId, _) = prescribeContext.SideInstrument();
                // The target holds knee-point levels, a gain matrix and MPO, and each of them is
                // reshaped by the steps that follow.
                var platformTarget = rationaleCalculator.CalculatePlatformTarget(prescribeContext.ClinicalPatient, prescribeContext.InstrumentSelectionData, prescribeContext.Side, prescribeContext.ProgramSetup.ProgramId);
                // Midpoints round away from zero, so 42.5 becomes 43 and -0.5 becomes -1.
                platformTarget.KneePointLevels = platformTarget.KneePointLevels.Round(MidpointRounding.AwayFromZero);
                InterferenceMinimizer(prescribeContext, instrumentId, platformTarget);
                // Copied after the minimizer has run, so the written knee points and the legalizer
                // both see any change it made.
                var kneepointLevels = platformTarget.KneePointLevels.Copy();
                
                // Rows 0 to 3 of the knee-point matrix feed the four knee-point properties, so the
                // matrix needs at least four rows.
                commonUnit["KP", false] = kneepointLevels[0];
                commonUnit["KpMedium", true] = kneepointLevels[1];
                commonUnit["KpLoud", true] = kneepointLevels[2];
                commonUnit["KpVeryLoud", true] = kneepointLevels[3];

                var unLegalizedGain = platformTarget.Gain.Copy();
                var legalizerGainLimits = legalizerLimits.CreateLegalizerGainLimits(prescribeContext);
                // Vent compensation is computed from the final knee points, because both of its
                // parts feed the gain legalizer on the next line.
                var ventCompensation = VentCompensation(prescribeContext, instrumentId, kneepointLevels);
                // The last argument is a zero matrix shaped like the gain, so its row and column
                // counts always match the gain being legalized.
                unLegalizedGain = legalizer.LegalizeGain(instrumentId, legalizerGainLimits, kneepointLevels, unLegalizedGain, ventCompensation.LinearCompensation, ventCompensation.NonLinearCompensation, DoubleMatrixExtensions.Create(unLegalizedGain.RowCount(), unLegalizedGain.ColumnCount(), 0D));
                unLegalizedGain = unLegalizedGain.Round(MidpointRounding.AwayFromZero);


                commonUnit["Map", false] = unLegalizedGain;
                // Row 0 of the legalized gain is cloned, so this value is a separate array from
                // the one stored under "Map".
                commonUnit["PrescribedSoftGain", false] = unLegalizedGain[0].Clone() as double[];
                
                var mpo = platformTarget.Mpo.Clone() as double[];

                // Each band is floored, so 95.7 becomes 95 and -2.3 becomes -3; a null clone stays
                // null.
                mpo = mpo?.Select(Math.Floor).ToArray();

                var limitMpo = LegalizerMpoLimits(prescribeContext, kneepointLevels, instrumentId);

                commonUnit["Mpo", false] = LegalizeMpo(limitMpo, mpo);

                // Adjusts the array it is given in place; the MPO must already be legalized,
                // because this reduction is applied after the limits.
                LimitMpoForLargeAcoustics(prescribeContext.Generation(), instrumentId, commonUnit.Value<double[]>("Mpo"));

                // Written as null when the unit spec does not support the property, so the
                // variability lookups are skipped.
                commonUnit["CompressionSpeed", true] = commonUnit.IsPropertySupported("CompressionSpeed")
                    ? GetCompressionSpeed(prescribeContext)
                    : null;
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException ex)
            {
                throw new PrescriptionException(ex.Message);
            }

            return commonUnit.ToProdRegsUnit();
        }

        private void InterferenceMinimizer(IPrescribeContext prescribeContext, HipcConfiguration instrumentId, Target target)
        {
            // Non-microphone programs leave the target untouched.
            if (prescribeContext.ProgramSetup.IsMicProgram(instrumentId, queryVariabilityModel))
            {
                //Only the interference minimizer for the selected rationale should be used
                var interferenceReductionCalculation = interferenceMinimizers.Single(cal => cal.FittingRationale.Contains(prescribeContext.ProgramSetup.RationaleName));

                if (interferenceReductionCalculation == null)
                {
                    throw new ArgumentException(FormattableString.Invariant($"An InterferenceMinimizer could not be found for rationale: {prescribeContext.ProgramSetup.RationaleName}"),
                        nameof(prescribeContext));
                }

                interferenceReductionCalculation.MinimizeInterference(prescribeContext, target, prescribeContext.ProgramSetup.RationaleName);
            }
        }

        private IVentCompensation VentCompensation(IPrescribeContext prescribeContext, HipcConfiguration instrumentId, double[][] kneepointLevels)
        {
            // Single throws when zero or several compensations share the resolved device type.
            return ventCompensations.Single(cal => cal.HearingDeviceType == (instrumentId.HearingDeviceType() ?? DefaultHearingDeviceType)).Calculate(
                prescribeContext,
                kneepointLevels,
                prescribeContext.ClinicalPatient,
                prescribeContext.InstrumentSelectionData,
                prescribeContext.Side
            );
        }

        /// <summary>
        /// Starts from the legalizer's MPO limits and adds a per-band offset to each maximum. The
        /// offset is read from the "CCP.MaxMPOOffset" constant, gated on the device type, and falls
        /// back to -3 dB for every band, so a maximum of 120 becomes 117.
        /// </summary>
        private LegalizerMpoLimits LegalizerMpoLimits(IPrescribeContext prescribeContext, double[][] kneepointLevels, HipcConfiguration instrumentId)
        {
            var limitMpo = legalizerLimits.CreateMpoLimits(prescribeContext, kneepointLevels);
            var mpoLimitOffsetMaximum = instrumentId.HearingDeviceType() ?? DefaultHearingDeviceType;
            double[] mpoLimitOffset;
            if (!configuration.TryGetConstant("CCP.MaxMPOOffset", instrumentId.ToHearingDeviceConfiguration(), new SelectionGate[] { new SelectionGateString { Name = "HIPC.HearingDeviceType", Value = mpoLimitOffsetMaximum } }, out mpoLimitOffset))
            {
                mpoLimitOffset = Enumerable.Repeat(-3D, limitMpo.MaximumMpo.Length).ToArray();
            }
            // Zip stops at the shorter array, so the resulting maximum has as many bands as the
            // shorter of the limits and the offsets.
            limitMpo.MaximumMpo = limitMpo.MaximumMpo.Zip(mpoLimitOffset, (a, b) => a + b).ToArray();
            return limitMpo;
        }
        
        private void LimitMpoForLargeAcoustics(Version? hiGeneration, HipcConfiguration instrumentId, double[] mpo)
        {
            // A null generation is treated like one older than 5.2.
            if (hiGeneration == null || hiGeneration < Version.Parse("5.2"))
            {
                if (queryHipcModelUtility.GetEquivalentVentDiameter(hipcModelService, instrumentId) >= 4)
                {
                    // The first band is lowered by 10 but not below 0, so 100 becomes 90 and 8
                    // becomes 0.
                    mpo[0] = Math.Max(mpo[0] - 10, 0);
                }
            }
        }

        private string GetCompressionSpeed(IPrescribeContext prescribeContext)
        {
            var (instrumentId, _) = prescribeContext.SideInstrument();
            // The compression-concept variant decides the speed: hybrid gives "Fast",
            // channel-free-configurable is computed from the audiograms, and any other variant
            // gives "Medium".
            var fittingVariant = queryVariabilityModel.GetVariant(instrumentId.ToHearingDeviceConfiguration(), FvmCompressionConcept);
            if(fittingVariant == FvmCompressionConceptHybrid1And24)
            {
                return "Fast";
            }
            if (fittingVariant == FvmCompressionConceptChannelFreeConfigurable)
            {
                // Both audiograms are read with plain tone equivalence and without correction,
                // before the age and threshold rules are applied to them.
                var options = new AudiogramProcessingConfiguration()
                {
                    ProcessingFlags = ProcessingFlags.PlainToneEquivalence,
                };
                var airCondution = audiogramProcessing.GetNonCorrectedAC(instrumentId, prescribeContext.ClinicalPatient, prescribeContext.ProgramSetup.RationaleName, prescribeContext.Side, options);
                var boneCondution = audiogramProcessing.GetNonCorrectedBC(instrumentId, prescribeContext.ClinicalPatient, prescribeContext.ProgramSetup.RationaleName, prescribeContext.Side, options);
                
                return GetCompressionSpeed(prescribeContext.ClinicalPatient.AgeInMonths, airCondution, boneCondution);
            }
            return "Medium";
        }

        /// <summary>
        /// Returns "Slow" when the age is at least 936 months. It also returns "Slow" when air
        /// conduction is at least 70 at both 2000 and 4000 Hz, or when air minus bone conduction
        /// exceeds 20 at 500, 1000 and 2000 Hz. Otherwise it returns "Fast". With AC 60 and BC 35
        /// at all three frequencies, the gap is 25 and the result is "Slow". A gap of exactly 20
        /// does not count.
        /// </summary>
        internal static string GetCompressionSpeed(int age, Audiogram ac, Audiogram bc)
        {
            var ancEmpty = ac.IsNullOrEmpty();
            var bncEmpty = bc.IsNullOrEmpty();

            // An empty or null audiogram makes these helpers false, so with both audiograms empty
            // only the age rule can give "Slow".
            bool AirBoneDifferenceBigEnough(double freq) => !(ancEmpty || bncEmpty) && (ac.GetValue(freq) - bc.GetValue(freq)) > 20;
            bool AcCondutionHighEnough(double freq) => !ancEmpty && ac.GetValue(freq) >= 70;

            if (
                age >= 936 || // above 78 years
                ((AcCondutionHighEnough(2000) && AcCondutionHighEnough(4000) || // High ac condution at 2 and 4
                AirBoneDifferenceBigEnough(500) && AirBoneDifferenceBigEnough(1000) && AirBoneDifferenceBigEnough(2000)))
            )
            {
                return "Slow";
            }
            return "Fast";
        }

        private double[] LegalizeMpo(LegalizerMpoLimits limits, double[] mpo)
        {
            // Every band of the second-stage array is 0 except index 4, which is 1, so the MPO
            // must have at least five bands.
            double[] secondStageMpo = Enumerable.Repeat(0D, mpo.Length).ToArray();
            secondStageMpo[4] = 1D;
            return legalizer.LegalizeMpo(limits, mpo, secondStageMpo);
        }
    }
}
