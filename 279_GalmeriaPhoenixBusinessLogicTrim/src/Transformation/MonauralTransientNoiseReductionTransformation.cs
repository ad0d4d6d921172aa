/*
 * Passes a transient noise reduction string trimmer straight through to its single register. The
 * exception is any program whose template name contains "Shadow": there Execute changes nothing
 * and returns false, and GetTrimmer returns an empty trimmer. Both methods need the locator to
 * carry a side and a program slot, otherwise Nullable.Value throws.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation 
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class MonauralTransientNoiseReductionTransformation : ITrimmerTransformation, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public MonauralTransientNoiseReductionTransformation([Instance(IsOptional = true)] ILogging<MonauralTransientNoiseReductionTransformation> logging = null)
        {
            Logging = logging;
        }

        public string Name => "MonauralTransientNoiseReductionTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public bool Execute(TrimmerChangeArguments arguments)
        {
            var side = arguments.TrimmerChangeAction.Locator.Side.Value;
            var programSlot = arguments.TrimmerChangeAction.Locator.ProgramSlot.Value;
            if (arguments.InstrumentSelectionData.Value(side).Programs[programSlot.ProgramSlotToProgramId()].ProgramTemplate.Contains("Shadow")) { return false; }
            var prodReg = arguments.GetProdReg<StringProdRegs>();
            // Compared before the write so the result reflects the old value; the register is
            // written even when unchanged.
            var changed = arguments.TrimmerChangeAction.Value != prodReg.Value;
            prodReg.Value = arguments.TrimmerChangeAction.Value;
            return changed;
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var side = arguments.TrimmerLocator.Side.Value;
            var programSlot = arguments.TrimmerLocator.ProgramSlot.Value;
            if (arguments.InstrumentSelectionData.Value(side).Programs[programSlot.ProgramSlotToProgramId()].ProgramTemplate.Contains("Shadow"))
            {
                return arguments.CreateEmptyTrimmer();
            }
            else
            {
                return arguments.CreateDefaultStringTrimmer(arguments.GetProdReg<StringProdRegs>().Value);
            }
        }
    }
}
