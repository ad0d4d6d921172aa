/*
 * Prescribes the AuxDetection unit with a fixed value: GmrDetection is set to "Disable" regardless
 * of instrument, program or patient in the context.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeAuxDetection : IPrescribeUnit
    {
        public string ProdRegsUnitName => "AuxDetection";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var unit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);

            unit["GmrDetection", false] = "Disable";

            return unit.ToProdRegsUnit();
        }
    }
}
