/*
 * Declares the metadata of a target-curve calculator for TargetFF and OutPR2, in the gain and
 * output response types, for the free-field and unaided environments. All calculation is inherited
 * from TargetResponseCalculatorBase, which receives every dependency through the constructor. The
 * only behaviour set here is the environment the base is told to use for target calculation.
 */
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Extracts the BAHS target curves Acoustical Curves from relevant rationales.
    /// </summary>
    [Galmeria.Phoenix.Composition.Export(typeof(ICurveCalculator), IsSingleton = true)]
    internal class BAHSTargetResponseCalculator : TargetResponseCalculatorBase
    {
        public override string? Name => nameof(BAHSTargetResponseCalculator);

        public override CurveType[]? CurveTypes { get; } = new CurveType[]
        {
            CurveType.TargetFF,
            CurveType.OutPR2,
        };

        public override ResponseMetaType[]? ResponseMetaTypes { get; } = new ResponseMetaType[]
        {
            ResponseMetaType.Gain,
            ResponseMetaType.Output,
        };

        public override SimulationEnvironmentType[]? SimulationEnvironmentTypes { get; } = new SimulationEnvironmentType[]
        {
            SimulationEnvironmentType.FreeField,
            SimulationEnvironmentType.Unaided,
        };


        /// <summary>
        /// Forwards every dependency unchanged to the base. The logger is optional and may be null.
        /// </summary>
        [Galmeria.Phoenix.Composition.ImportingConstructor]
        public BAHSTargetResponseCalculator(
            IRationaleCalculator rationaleCalculator,
            ResponseEngineConfigurationFactory configurationFactory,
            IAcousticalTransformation acousticalTransformation,
            IQueryConstantsModel constantsModel,
            [Galmeria.Phoenix.Composition.Instance(IsOptional = true)] Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<BAHSTargetResponseCalculator>? logging = null) :
                base(rationaleCalculator, configurationFactory, acousticalTransformation, constantsModel, logging)
        {
        }

        /// <summary>
        /// Fixed to Unaided, whichever of the two listed environments is requested.
        /// </summary>
        protected override SimulationEnvironmentType SimulationEnvironmentTypeForTargetCalculation => SimulationEnvironmentType.Unaided;
    }
}
