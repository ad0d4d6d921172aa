/*
 * Registers a singleton gain trimmer transformation that takes all of its behaviour from
 * GainTrimmerTransformationBase. It differs from the base only by switching
 * LegalizeUnconditionally on and by reporting its own class name. Every constructor dependency is
 * passed unchanged to the base.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class GainTrimmerTransformationLimitedUnconditionally : GainTrimmerTransformationBase
    {
        public override string Name => nameof(GainTrimmerTransformationLimitedUnconditionally);

        /// <summary>
        /// Returning true is this class's only behavioural difference from the base; the base
        /// decides how the flag affects legalization.
        /// </summary>
        protected override bool LegalizeUnconditionally => true;

        /// <summary>
        /// The logger is optional, so when the container supplies none, null is passed on to the
        /// base.
        /// </summary>
        [ImportingConstructor]
        public GainTrimmerTransformationLimitedUnconditionally(
            IQueryVariabilityModel fvmModel,
            IQueryHipcModel hipcModel,
            IVolumeControlLimitCalculator volumeControlLimitCalculator,
            IGainLegalizer gainLegalizer,
            Lazy<IAcousticalTransformation> transformationEngine,
            Lazy<ILegalizerEngine> legalizer,
            [Instance(IsOptional = true)] ILogging<GainTrimmerTransformationLimitedUnconditionally> logging = null)
            : base(
                fvmModel,
                hipcModel,
                volumeControlLimitCalculator,
                gainLegalizer,
                transformationEngine,
                legalizer,
                logging)
        {
        }
    }
}
