/*
 * Reports the tinnitus control direction as a read-only trimmer: Execute changes nothing and
 * returns false. GetTrimmer gives "NotAvailable" when tinnitus local volume control is disabled.
 * It gives "TurnAround" unless both binaural master control and binaural tinnitus volume control
 * are "Enable". Otherwise it gives the "ControlDirection" value when that is "Up" or "Down".
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation.Tinnitus;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Tinnitus
{
    [Export(new[] { typeof(ITrimmerTransformation) }, IsSingleton = true)]
    internal class TinnitusControlDirectionOnOffTransformation : ITrimmerTransformation
    {
        private readonly ITinnitusEngine tinnitusEngine;
        private readonly ITinnitusLocalVolumeControlHelperFactory tinnitusLocalVolumeControlHelperFactory;

        [ImportingConstructor]
        public TinnitusControlDirectionOnOffTransformation(ITinnitusEngine tinnitusEngine, ITinnitusLocalVolumeControlHelperFactory factory)
        {
            this.tinnitusEngine = tinnitusEngine;
            this.tinnitusLocalVolumeControlHelperFactory = factory;
        }

        public string Name => "TinnitusControlDirectionOnOffTransformation";

        public TrimmerTransformationType TransformationType => TrimmerTransformationType.ProdRegsBased;

        public bool Execute(TrimmerChangeArguments arguments)
        {
            return false;
        }

        public TrimmerState GetTrimmer(TrimmerGetArguments arguments)
        {
            var localVolumeControlHelper = tinnitusLocalVolumeControlHelperFactory.Create(arguments);

            // Also left as "NotAvailable" in the binaural case when ControlDirection is neither
            // "Up" nor "Down".
            var value = "NotAvailable";
            if (localVolumeControlHelper.IsTinnitusLocalVolumeControlEnabled(arguments))
            {
                // Single throws InvalidOperationException unless exactly one prod reg has the
                // name.
                var masterControlProdReg =
                    arguments.AccessibleProdRegs.Single(p => p.Name == "BinauralMasterControl") as
                        StringProdRegs;
                var tinnitusVolumeControlProdReg =
                    arguments.AccessibleProdRegs.Single(p => p.Name == "BinauralTinnitusVolumeControl") as
                        StringProdRegs;
                // Both binaural prod regs must be "Enable". If either has any other value, the
                // result is "TurnAround".
                if (masterControlProdReg.Value == "Enable" && tinnitusVolumeControlProdReg.Value == "Enable")
                {
                    // Binaural configuration
                    var controlDirectionProdReg =
                        arguments.AccessibleProdRegs.Single(p => p.Name == "ControlDirection") as
                            StringProdRegs;
                    if (controlDirectionProdReg.Value == "Up")
                    {
                        value = "Up";
                    }
                    else if (controlDirectionProdReg.Value == "Down")
                    {
                        value = "Down";
                    }
                }
                else
                {
                    value = "TurnAround";
                }
            }
            // The chosen string becomes the trimmer's value through the default string trimmer of
            // these arguments.
            return arguments.CreateDefaultStringTrimmer(value);
        }
    }
}
