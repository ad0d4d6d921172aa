/*
 * Registers the shared target-response curve calculator, which only forwards its imported
 * rationale calculator, configuration factory, acoustical transformation, constants model and
 * optional logger to the base class, where all the behaviour sits.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    [Export(typeof(ICurveCalculator), IsSingleton = true)]
    class TargetResponseCalculator: TargetResponseCalculatorBase
    {
        /// <summary>
        /// The logger is optional and is passed to the base as null when none is supplied.
        /// </summary>
        [ImportingConstructor]
        public TargetResponseCalculator(IRationaleCalculator rationaleCalculator, ResponseEngineConfigurationFactory configurationFactory, IAcousticalTransformation acousticalTransformation, IQueryConstantsModel constantsModel, [Instance(IsOptional = true)] ILogging<TargetResponseCalculator> logging = null)
            : base(rationaleCalculator, configurationFactory, acousticalTransformation, constantsModel, logging)
        {
        }
    }
}
