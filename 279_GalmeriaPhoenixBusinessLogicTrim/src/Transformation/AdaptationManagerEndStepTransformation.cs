/*
 * Maps the 1-based "EndStep" prod reg to a 0-based selection among the definition's possible
 * strings. GetTrimmer selects EndStep-1 and disables the first StartStep entries, with StartStep
 * read from the read-only prod regs, so the end can't be placed at or before the start. Execute
 * finds the chosen string's index and accepts it only when it lies past the start and differs from
 * the current end. In that case it writes index+1 and resets the session id; it returns true only
 * when it writes.
 */
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class AdaptationManagerEndStepTransformation : AdaptationManagerCommon, ITrimmerTransformation, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public AdaptationManagerEndStepTransformation(
            [Instance(IsOptional = true)] ILogging<AdaptationManagerEndStepTransformation> logging = null)
        {
            Logging = logging;
        }

        public string Name => nameof(AdaptationManagerEndStepTransformation);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var possibleValues = arguments.TrimmerDefinition.StringConfig.PossibleValues;

            // NBWE-I B-1700
            var startStep = (int)ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.ReadOnlyProdRegs, "StartStep").Value;
            // Converts to a 0-based index: EndStep 3 selects the third possible value, index 2.
            var selectedIndex = (int)arguments.GetProdReg<DoubleProdRegs>("EndStep").Value - 1;

            var trimmer = arguments.CreateDefaultStringTrimmer(selectedIndex);

            // Sets those values to be disabled that is lower or equal the startstep
            trimmer.TrimmerValue.DisabledValues = possibleValues.Take(startStep).ToArray();
            return trimmer;
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            // NBWE-I B-1700
            var action = arguments.TrimmerChangeAction;
            var index = System.Array.FindIndex(arguments.TrimmerDefinition.StringConfig.PossibleValues, v => v.Equals(action.Value));

            if (index < 0)
            {
                this.Log().Error("Unsupported value {0}", action.Value);
                return false;
            }

            // Back to the 1-based step number that is stored in the prod reg.
            double value = index + 1;

            var endStep = arguments.GetProdReg<DoubleProdRegs>("EndStep");

            var currEndStep = (int)(endStep.Value - 1);

            var currStartStep = (int)(ProdRegsUtil.GetProdReg<DoubleProdRegs>(arguments.ReadOnlyProdRegs, "StartStep").Value - 1);

            var hasChanged = false;
            // Example: with StartStep 2, currStartStep is 1, so index 1 (step 2) is refused and
            // index 2 (step 3) is written unless EndStep is already 3. A refused choice returns
            // false without logging.
            if (index > currStartStep && index != currEndStep)
            {
                endStep.Value = value;
                ResetSessionId(arguments);
                hasChanged = true;
            }

            return hasChanged;
        }
    }
}
