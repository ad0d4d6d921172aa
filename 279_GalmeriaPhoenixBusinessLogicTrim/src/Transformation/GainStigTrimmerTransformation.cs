/*
 * Registers one more singleton trimmer transformation. All its dependencies go unchanged to
 * GainStigTrimmerTransformationBase, including the logger, which is null when none is supplied.
 * This class adds only its own Name, so all other behaviour comes from the base class.
 */
using System;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class GainStigTrimmerTransformation : GainStigTrimmerTransformationBase
    {
        [ImportingConstructor]
        public GainStigTrimmerTransformation(IVolumeControlLimitCalculator volumeControlLimitCalculator,
            IGainLegalizer gainLegalizer,
            IQueryVariabilityModel fvmModel,
            Lazy<Galmeria.Phoenix.BusinessLogic.Legalizer.ILegalizerEngine> legalizer,
            [Instance(IsOptional = true)] ILogging<GainStigTrimmerTransformation> logging = null)
            : base(volumeControlLimitCalculator, gainLegalizer, fvmModel, legalizer, logging)
        {
        }

        public override string Name => "GainStigTrimmerTransformation";
    }
}
