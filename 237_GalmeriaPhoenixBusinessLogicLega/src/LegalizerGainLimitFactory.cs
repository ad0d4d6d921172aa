/*
 * Builds the per-band gain limits that a legalizer works against, from instrument, program and
 * feedback data. Create gathers a flat minimum gain and a maximum gain taken from a feedback limit
 * or a GetFoig result, resampled onto the interface bands. It also reads per-band step,
 * compression-ratio and range constants. LegalizeLimit then rounds and reconciles these values so
 * the maximum never falls below either minimum, and shapes all three curves to the step and range
 * constants. The instance holds only its injected services, so the singleton export keeps no
 * per-call state.
 */
using Syrora.MpConfig;
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Legalizer
{
    [Export(typeof(ILegalizerGainLimitFactory), IsSingleton = true)]
    internal sealed class LegalizerGainLimitFactory : ILegalizerGainLimitFactory
    {
        private readonly IQueryConstantsModel constantsModel;
        private readonly IQueryVariabilityModel variabilityModel;
        private readonly IMaxLimitCalculator maxLimitCalculator;
        private readonly ILegalizerConstants legalizerConstants;
        [ImportingConstructor]
        public LegalizerGainLimitFactory(IQueryConstantsModel constantsModel, IQueryVariabilityModel variabilityModel, ILegalizerConstants legalizerConstants, IMaxLimitCalculator maxLimitCalculator)
        {
            this.constantsModel = constantsModel;
            this.variabilityModel = variabilityModel;
            this.maxLimitCalculator = maxLimitCalculator;
            this.legalizerConstants = legalizerConstants;
        }

        public LegalizerGainLimits Create(
            HipcConfiguration instrumentId, ProgramSetup program,
            string antiFeedbackOn, string antiFeedbackMode, string antiFeedbackConfiguration,
            bool useFeedbackLimitAsMaxLimit, double[] feedbackLimitFor0DbLoopGain, bool isFeedbackLimitMeasured, Spectrum? recdd,
            double[]? prescribedFeedbackLimit, ILegalizerConfiguration legalizerConfiguration)
        {
            // The number of interface center frequencies sets the size of every per-band array and
            // constant lookup.
            int nrOfInterfaceBands = legalizerConfiguration.GainMPOInterfaceCenterFrequencies.Length;
            // The same values seed both MinimumGain and MinimumGainSoft, which LegalizeLimit then
            // processes separately.
            double[] minimumGain = GetMinimumGain(instrumentId, nrOfInterfaceBands);
            LegalizerGainLimits legalizerGainLimits = new()
            {
                MaximumGain = GetMaximumGain(instrumentId, program, useFeedbackLimitAsMaxLimit, prescribedFeedbackLimit, recdd, antiFeedbackOn, antiFeedbackMode, antiFeedbackConfiguration, feedbackLimitFor0DbLoopGain, isFeedbackLimitMeasured, legalizerConfiguration).Round(MidpointRounding.AwayFromZero),
                MinimumGain = minimumGain,
                DeltaGain = (instrumentId.HasOpenDomeAcoustics() || instrumentId.Earpiece().Equals("HIPC.Earpiece.None")) ? legalizerConstants.GetConstant<double[]>("DeltaGRiteDome", nrOfInterfaceBands) : legalizerConstants.GetConstant<double[]>("DeltaG", nrOfInterfaceBands),
                MaximumCompressionRatio = legalizerConstants.GetConstant<double[]>("CR_MAX", nrOfInterfaceBands),
                MinimumCompressionRatio = legalizerConstants.GetConstant<double[]>("CR_MIN", nrOfInterfaceBands),
                MaximumGainRange = legalizerConstants.GetConstant<double>("MaxGainDev", nrOfInterfaceBands),
                MinimumGainSoft = minimumGain
            };
            return LegalizeLimit(legalizerGainLimits);
        }

        /// <summary>
        /// Order matters: both minimums are settled before the maximum is raised to at least each
        /// of them, band by band. Only after that are all three curves shaped with DeltaGain and
        /// MaximumGainRange.
        /// </summary>
        private static LegalizerGainLimits LegalizeLimit(LegalizerGainLimits limits)
        {
            limits.MinimumGainSoft = limits.MinimumGainSoft.Round(MidpointRounding.AwayFromZero);
            limits.MinimumGainSoft = limits.MinimumGainSoft.LimitMinimumGainRange(limits.MaximumGainRange);
            limits.MinimumGainSoft = limits.MinimumGainSoft.StepIncreaseMinimumGainToFitDeltaGain(limits.DeltaGain);
            limits.MinimumGain = limits.MinimumGain.Round(MidpointRounding.AwayFromZero);
            limits.MinimumGain = limits.MinimumGain.LimitMinimumGainRange(limits.MaximumGainRange);
            limits.MinimumGain = limits.MinimumGain.StepIncreaseMinimumGainToFitDeltaGain(limits.DeltaGain);
            limits.MaximumGain = limits.MaximumGain.Round(MidpointRounding.AwayFromZero);
            limits.MaximumGain = limits.MaximumGain.LimitMaximumGainRange(limits.MaximumGainRange);
            limits.MaximumGain = limits.MaximumGain.StepDecreaseMaximumGainToFitDeltaGain(limits.DeltaGain);
            limits.MaximumGain = limits.MaximumGain.Zip(limits.MinimumGainSoft, Math.Max).ToArray();
            limits.MaximumGain = limits.MaximumGain.Zip(limits.MinimumGain, Math.Max).ToArray();
            limits.MaximumGain = limits.MaximumGain.LimitGainWithDeltaGain(limits.DeltaGain, 4);
            limits.MaximumGain = limits.MaximumGain.LimitToMaxDeviation(limits.MaximumGainRange, 4);
            limits.MinimumGain = limits.MinimumGain.LimitGainWithDeltaGain(limits.DeltaGain, 4);
            limits.MinimumGain = limits.MinimumGain.LimitToMaxDeviation(limits.MaximumGainRange, 4);
            limits.MinimumGainSoft = limits.MinimumGainSoft.LimitGainWithDeltaGain(limits.DeltaGain, 4);
            limits.MinimumGainSoft = limits.MinimumGainSoft.LimitToMaxDeviation(limits.MaximumGainRange, 4);
            return limits;
        }

        private double[] GetMaximumGain(
            HipcConfiguration instrumentId, ProgramSetup program,
            bool useFeedbackLimitAsMaxLimit, double[]? prescribedFeedbackLimit, Spectrum? recdd,
            string antiFeedbackOn, string antiFeedbackMode, string antiFeedbackConfiguration,
            double[] feedbackLimitFor0DbLoopGain, bool isFeedbackLimitMeasured,
            ILegalizerConfiguration legalizerConfiguration)
        {
            var interfaceBandCenterFreq = legalizerConfiguration.GainMPOInterfaceCenterFrequencies;
            var maxLimitBandCenterFreq = legalizerConfiguration.IGMaxInterfaceCenterFrequencies;
            double[] maxLimit;

            // The feedback limit is used only when requested and the program is a microphone
            // program, and a prescribed limit takes precedence over the calculated one. Otherwise
            // the GetFoig result is used.
            if (useFeedbackLimitAsMaxLimit && program.IsMicrophoneProgram(instrumentId, variabilityModel))
            {
                maxLimit = prescribedFeedbackLimit ?? maxLimitCalculator.GetFeedbackLimit(instrumentId, recdd, antiFeedbackOn, antiFeedbackMode, antiFeedbackConfiguration, feedbackLimitFor0DbLoopGain, isFeedbackLimitMeasured, legalizerConfiguration);
            }
            else
            {
                maxLimit = maxLimitCalculator.GetFoig(instrumentId, recdd, legalizerConfiguration);
            }

            // The limit is given on the IGMax band frequencies and is converted to the interface
            // band frequencies, so it lines up with the other per-band arrays.
            Spectrum spectrum = new()
            {
                Frequencies = maxLimitBandCenterFreq,
                Values = maxLimit
            };
            return spectrum.ToFrequencies(interfaceBandCenterFreq).Values.Round(MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// One scalar repeated for every band, so the minimum starts flat.
        /// </summary>
        private double[] GetMinimumGain(HipcConfiguration instrumentId, int numberOfFittingBands)
        {
            return Enumerable.Repeat(GetMinStIGSoft(instrumentId), numberOfFittingBands).ToArray();
        }

        private double GetMinStIGSoft(HipcConfiguration instrumentId)
        {
            // A missing device type falls back to the HI type, so the selection gate always has a
            // value.
            string hearingDeviceType = instrumentId.HearingDeviceType() ?? "HIPC.HearingDeviceType.HI";
            HearingDeviceConfiguration hearingDeviceConfiguration = instrumentId.ToHearingDeviceConfiguration();
            SelectionGate[] values = new SelectionGate[1]
            {
                new SelectionGateString
                {
                    Name = "HIPC.HearingDeviceType",
                    Value = hearingDeviceType
                }
            };
            // Tries the device-type-gated CCP constant first. If it is absent, the FSPlatform
            // constant is read without the gate.
            if (constantsModel.TryGetConstant<double>("CCP.MinStIGSoft", hearingDeviceConfiguration, values, out var value))
            {
                return value;
            }
            return constantsModel.GetConstant<double>("FSPlatform.MinStIGSoft", hearingDeviceConfiguration);
        }
    }
}
