/*
 * Extends TinnitusVolumeControlRangeTransformation and handles the volume-control range as one
 * [min, max] row. GetTrimmer takes the minimum and maximum from the registers named by
 * TinnitusMinVcHcpProdRegsName and TinnitusMaxVcHcpProdRegsName. Execute rounds the requested
 * deltas and bounds them by the accessible limits from GetLimits, expressed in MinDelta steps. It
 * then hands the result to the inherited SetVolumeControlRange.
 */
using Syrora.MpConfig;
using System;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class TinnitusVolumeControlRangeTransformationTechnical : TinnitusVolumeControlRangeTransformation
    {
        public override string Name
        {
            get { return "TinnitusVolumeControlRangeTransformationTechnical"; }
        }

        public override bool Execute(TrimmerChangeArguments arguments)
        {
            // Only [0][0] is read as the lower limit and [1][1] as the upper limit. Rounding takes
            // halves away from zero, so a lower delta of -2.5 becomes -3, and with a lower limit
            // of -6 and MinDelta 3 the Max yields -2. An upper delta of 4.4 becomes 4, and with an
            // upper limit of 9 the Min yields 3.
            double[][] accessibleVcRange = GetLimits(arguments);

            // Round to nearest accepted trimmer delta
            var change = new[]
            {
                    Math.Max(Math.Round(arguments.MatrixTrimmerChangeAction.Delta[0][0], MidpointRounding.AwayFromZero), accessibleVcRange[0][0] / arguments.TrimmerDefinition.MatrixConfig.MinDelta),
                    Math.Min(Math.Round(arguments.MatrixTrimmerChangeAction.Delta[0][1], MidpointRounding.AwayFromZero), accessibleVcRange[1][1] / arguments.TrimmerDefinition.MatrixConfig.MinDelta)
                };

            SetVolumeControlRange(arguments, arguments.InstrumentSelectionData, arguments.AccessibleProdRegs, change);

            // Reports a change whenever execution reaches this point, without comparing against
            // the stored range.
            return true;
        }

        public override TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            double maxValue = arguments.GetProdRegs<DoubleProdRegs>(TinnitusNames.TinnitusMaxVcHcpProdRegsName).GetUniqueValue();
            double minValue = arguments.GetProdRegs<DoubleProdRegs>(TinnitusNames.TinnitusMinVcHcpProdRegsName).GetUniqueValue();

            // Returns a fresh matrix trimmer that holds only the value, built without a prototype
            // from the trimmer definition.
            return new TrimmerState { MatrixTrimmerValue = new MatrixTrimmer { Value = new[] { new[] { minValue, maxValue } } } };
        }

        [ImportingConstructor]
        public TinnitusVolumeControlRangeTransformationTechnical(IQueryVariabilityModel fvmModel,
        Lazy<ILegalizerEngine> legalizer)
              : base(fvmModel, legalizer) { }
    }
}
