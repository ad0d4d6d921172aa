/*
 * Reports a read-only, one-cell matrix trimmer that holds the volume control maximum limit. For
 * each strict side, GetTrimmer builds a copy of the arguments for that side.
 * GetVolumeControlMaxLimitLocalRaw then collects the side's registers, asks the gain legalizer for
 * gain limits, and passes the maximum gain, soft gain, vent compensation and reserve gain data to
 * the limit calculator. The smallest of the per-side raw results is scaled by a step size taken
 * from the first side's "Type" register. Execute never writes anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.Composition;
using HelpersNamespace = Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class VolumeControlLimitThresholdTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation
    {
        private readonly HelpersNamespace.IVolumeControlLimitCalculator volumeControlLimitCalculator;
        private readonly HelpersNamespace.IGainLegalizer gainLegalizer;
        public string Name => nameof(VolumeControlLimitThresholdTransformation);
        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        [ImportingConstructor]
        public VolumeControlLimitThresholdTransformation(
            IQueryVariabilityModel fvmModel, HelpersNamespace.IVolumeControlLimitCalculator volumeControlLimitCalculator,
            HelpersNamespace.IGainLegalizer gainLegalizer, [Instance(IsOptional = true)] Lazy<ILegalizerEngine> legalizer = null)
            : base(fvmModel, legalizer)
        {
            this.volumeControlLimitCalculator = volumeControlLimitCalculator;
            this.gainLegalizer = gainLegalizer;
        }

        /// <summary>
        /// Returns false for any change request without touching registers, which matches the
        /// IsReadOnly flag set in GetTrimmer.
        /// </summary>
        public bool Execute(TrimmerChangeArguments arguments)
        {
            // This trimmer is readonly
            return false;
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // Materialized once because it is read for the first side and then iterated; an empty
            // selection makes First throw InvalidOperationException before any computation.
            var strictSides = arguments.InstrumentSelectionData.StrictSides().ToArray();

            // Only the first side's Type sets the step size, so a different Type on a second side
            // has no effect on it.
            StringProdRegs typeProdRegs = arguments.GetProdRegs<StringProdRegs>(name: "Type",
                side: strictSides.First()).First();

            var volumeControlMaxLimitLocalRaws = new List<double>();
            
            foreach (StrictSide side in strictSides)
            {
                // Each side gets a copy of the arguments whose TrimmerDefinition.Side is set to
                // that side before the per-side computation.
                var copyArgs = new TrimmerGetArguments(arguments)
                {
                    TrimmerDefinition =
                    {
                        Side = side
                    }
                };

                double volumeControlMaxLimitLocalRaw = GetVolumeControlMaxLimitLocalRaw(copyArgs, side);

                volumeControlMaxLimitLocalRaws.Add(volumeControlMaxLimitLocalRaw);
            }

            // finding Minimum gain from gains of both sides
            double minVolumeControlMaxLimitLocalRaw = volumeControlMaxLimitLocalRaws.Min();
            // Example: per-side raw values of 12 and 9 give a minimum of 9, and with a step size
            // of 2 the trimmer shows 18.
            var stepSize = HelpersNamespace.VolumeControlLimitHelper.GetStepSize(typeProdRegs.Value)
                ;

            return new TrimmerState
            {
                MatrixTrimmerValue = new MatrixTrimmer
                {
                    Value = new[]
                    {
                        new[] { minVolumeControlMaxLimitLocalRaw * stepSize}
                    },
                    IsReadOnly = true,
                    Locator = arguments.TrimmerLocator
                }
            };
        }

        /// <summary>
        /// Each register lookup takes the first match and throws if the side lacks that register;
        /// soft gain and both vent compensations use only element [0] of their matrix values.
        /// </summary>
        private double GetVolumeControlMaxLimitLocalRaw(TrimmerGetArguments arguments, StrictSide side)
        {
            var reserveGainProdRegs = arguments
                .GetProdRegs<StringProdRegs>(name: "ReserveGain", side: side)
                .First();
            var typeProdRegs = arguments.GetProdRegs<StringProdRegs>(name: "Type", side: side)
                .First();
            var softGainProdRegs = arguments.GetProdRegs<MatrixDoubleProdRegs>(name: "Map", side: side)
                .First();
            var prodRegsList = arguments.GetProdRegs<ProdRegsValue>(side: side).ToList();
            // The gain limits are computed from all of this side's registers, with the feedback limit
            // as the maximum limit.
            var argumentsWithSupportedProdRegs = new TrimmerGetArguments(arguments, prodRegsList);
            var getGainLimitsArguments = HelpersNamespace.GainLegalizationArgumentsFactory.CreateLimitsArguments(argumentsWithSupportedProdRegs, useFeedbackLimitAsMaxLimit: true);
            LegalizerGainLimits gainLimits = gainLegalizer.GetGainLimits(getGainLimitsArguments);

            var volumeControlLimitsReserveGainArguments = new HelpersNamespace.VolumeControlLimitReserveGainArguments()
            {
                ReserveGainType = typeProdRegs.Value,
                ReserveGain = reserveGainProdRegs.Value
            };

            // HiKey comes from the rebuilt arguments, and the vent compensation registers are read
            // through them, since they hold every register of this side.
            var volumeControlLimitsArguments = new HelpersNamespace.VolumeControlLimitsArguments()
            {
                HiKey = argumentsWithSupportedProdRegs.TrimmerDefinition.HiKey,
                SoftGain = softGainProdRegs.Value[0],
                MaxGainLimit = gainLimits.MaximumGain,
                LinearVentCompensation = argumentsWithSupportedProdRegs
                    .GetProdRegs<MatrixDoubleProdRegs>(name: "AppliedLinear", side: side).First().Value[0],
                NonLinearVentCompensation = argumentsWithSupportedProdRegs
                    .GetProdRegs<MatrixDoubleProdRegs>(name: "AppliedNonLinear", side: side).First().Value[0]
            };

            // The calculator combines the limits arguments with the reserve gain type and value;
            // the raw result is returned unscaled, and GetTrimmer applies the step size.
            double volumeControlMaxLimitLocalRaw = volumeControlLimitCalculator.GetVolumeControlMaxLimitLocalRaw(
                volumeControlLimitsArguments, volumeControlLimitsReserveGainArguments);
            return volumeControlMaxLimitLocalRaw;
        }
    }
}
