/*
 * Prescribes the BinauralStreaming unit with a single constant: Mode is "Off" regardless of side,
 * instrument or program in the context.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeBinauralStreaming : IPrescribeUnit
    {
        public string ProdRegsUnitName => "BinauralStreaming";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var unit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);

            unit["Mode", false] = "Off";

            return unit.ToProdRegsUnit();
        }
    }
}
