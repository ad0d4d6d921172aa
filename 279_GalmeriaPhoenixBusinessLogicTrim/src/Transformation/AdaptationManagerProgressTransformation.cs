/*
 * Exposes the "CurrentStep" accessible prod reg as a 1x1 matrix trimmer. GetTrimmer builds the
 * matrix prototype from the trimmer definition through the base class and boxes the current step
 * into it. Execute accepts only a matrix change whose delta is exactly one row of one column. It
 * stores that single number as the new step, with no range check and no session id reset.
 */
using System;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class AdaptationManagerProgressTransformation : MatrixTrimmerTransformationBase, ITrimmerTransformation, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public AdaptationManagerProgressTransformation(IQueryVariabilityModel fvmModel, Lazy<ILegalizerEngine> legalizer, [Instance(IsOptional = true)] ILogging<AdaptationManagerProgressTransformation> logging = null)
            : base(fvmModel, legalizer)
        {
            Logging = logging;
        }

        public string Name => nameof(AdaptationManagerProgressTransformation);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var state = new TrimmerState { MatrixTrimmerValue = this.CreatePrototype(arguments.TrimmerDefinition) };
            // Read from the accessible prod regs, the same set Execute writes to.
            var currentStep = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, "CurrentStep").Value;
            state.MatrixTrimmerValue.Value = BoxAsMatrix(currentStep);
            return state;
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            if (arguments.MatrixTrimmerChangeAction == null)
            {
                return false;
            }

            var deltaValue = arguments.MatrixTrimmerChangeAction.Delta;
            // A delta of [[5]] passes; [[1,2]], two rows or an empty array returns false with
            // nothing written.
            if (deltaValue.Length != 1 || deltaValue[0].Length != 1)
            {
                return false;
            }

            var currentStep = ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.AccessibleProdRegs, "CurrentStep");
            var step = arguments.MatrixTrimmerChangeAction.Delta[0][0];
            // The delta value replaces the step outright instead of being added to it, so [[5]]
            // sets CurrentStep to 5 whatever it was before.
            currentStep.Value = step;
            return true;
        }
    }
}
