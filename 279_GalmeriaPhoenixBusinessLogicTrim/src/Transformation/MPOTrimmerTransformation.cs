/*
 * Registers the singleton MPO trimmer transformation. It takes all read and edit behaviour from
 * MPOTrimmerTransformationBase, keeps LegalizeOnly at its default of false, and only overrides
 * Name with its own class name.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class MPOTrimmerTransformation : MPOTrimmerTransformationBase
    {
        /// <summary>
        /// The legalizer engine and the logger are optional; when either is missing, null is passed
        /// to the base.
        /// </summary>
        [ImportingConstructor]
        public MPOTrimmerTransformation(
            IQueryVariabilityModel fvmModel,
            ILegalizerLimitsFactory limitsFactory,
            IQueryConstantsModel constantsModel,
            Lazy<IAcousticalTransformation> transformationEngine,
            [Instance(IsOptional = true)] Lazy<ILegalizerEngine> legalizer = null,
            [Instance(IsOptional = true)] ILogging<MPOTrimmerTransformation> logging = null)
            : base(
                fvmModel,
                limitsFactory,
                constantsModel,
                transformationEngine,
                legalizer,
                logging)
        {
        }

        public override string Name => nameof(MPOTrimmerTransformation);
    }
}
