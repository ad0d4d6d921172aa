/*
 * Registers one shared trimmer transformation whose behaviour lives in
 * MPOTrimmerTransformationBase. It passes every imported service unchanged to the base
 * constructor; the legalizer and logging are optional and default to null. Its only changes are a
 * fixed Name and LegalizeOnly overridden to return true.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class MPOLegalizationOnlyTrimmerTransformation : MPOTrimmerTransformationBase
    {
        [ImportingConstructor]
        public MPOLegalizationOnlyTrimmerTransformation(
            IQueryVariabilityModel fvmModel,
            ILegalizerLimitsFactory limitsFactory,
            IQueryConstantsModel constantsModel,
            Lazy<IAcousticalTransformation> transformationEngine,
            Lazy<ILegalizerEngine> legalizer = null,
            [Instance(IsOptional = true)] ILogging<MPOLegalizationOnlyTrimmerTransformation> logging = null)
            : base(fvmModel, limitsFactory, constantsModel, transformationEngine, legalizer, logging)
        {
        }

        public override string Name => "MPOLegalizationOnlyTrimmerTransformation";

        protected override bool LegalizeOnly => true;
    }
}
