/*
 * Maps the 1-based "StartStep" prod reg to a 0-based selection among the definition's possible
 * strings. GetTrimmer selects StartStep-1 through the default string trimmer. Execute finds the
 * chosen string's index, and when it differs from the current one it writes index+1, resets the
 * session id and returns true. No check against EndStep is made here.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class ManualAdaptationManagerTransformation : AdaptationManagerCommon, ITrimmerTransformation, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public ManualAdaptationManagerTransformation(
            [Instance(IsOptional = true)] ILogging<ManualAdaptationManagerTransformation> logging = null)
        {
            Logging = logging;
        }

        public string Name => nameof(ManualAdaptationManagerTransformation);

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            // NBWE-I B-1700
            var selectedIndex = (int)arguments.GetProdReg<DoubleProdRegs>("StartStep").Value - 1;
            return arguments.CreateDefaultStringTrimmer(selectedIndex);
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            // NBWE-I B-1700
            var action = arguments.TrimmerChangeAction;
            // An unknown string gives -1 and is refused below with a logged error.
            var index = System.Array.FindIndex(arguments.TrimmerDefinition.StringConfig.PossibleValues, v => v.Equals(action.Value));

            if (index < 0)
            {
                this.Log().Error("Unsupported value {0}", action.Value);
                return false;
            }

            double value = index + 1;

            var startStep = arguments.GetProdReg<DoubleProdRegs>("StartStep");
            // Example: StartStep 3 gives currValue 2, so choosing the third value (index 2) writes
            // nothing and returns false, while index 0 stores 1.
            var currValue = (int)(startStep.Value - 1);

            var hasChanged = false;
            if (index != currValue)
            {
                startStep.Value = value;
                // The session id moves only on a real change, never on a repeated selection.
                ResetSessionId(arguments);
                hasChanged = true;
            }

            return hasChanged;
        }
    }
}
