/*
 * Maps the "LocalVolumeControlEnable" string register to a string trimmer: GetTrimmer shows its
 * value, and Execute writes the requested value only when it differs.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
    [Export(typeof(ITrimmerTransformation), IsSingleton = true)]
    internal class VolumeControlOnOffTransformation : ITrimmerTransformation, ILoggable
    {
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public VolumeControlOnOffTransformation([Instance(IsOptional = true)] ILogging<VolumeControlOnOffTransformation> logging = null)
        {
            Logging = logging;
        }

        public string Name => nameof(VolumeControlOnOffTransformation);
        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            const string prodRegsName = "LocalVolumeControlEnable";
            // Looked up among the accessible registers; if the lookup gives null, the
            // null-conditional passes a null value to the default string trimmer.
            var stringProdRegs = ProdRegsUtil.GetProdReg<StringProdRegs>(arguments.AccessibleProdRegs,
                prodRegsName);
            return arguments.CreateDefaultStringTrimmer(stringProdRegs?.Value);
        }

        public bool Execute(TrimmerChangeArguments arguments)
        {
            const string prodRegsName = "LocalVolumeControlEnable";
            // Unlike GetTrimmer, this lookup goes through the change arguments rather than through
            // AccessibleProdRegs.
            var stringProdRegs = arguments.GetProdReg<StringProdRegs>(prodRegsName);
            var newVal = arguments.TrimmerChangeAction.Value;
            // Returning false on an equal value skips the write, so callers can tell that nothing
            // changed.
            if (stringProdRegs.Value.Equals(newVal))
            {
                return false;
            }

            stringProdRegs.Value = newVal;
            return true;
        }
    }
}
