/*
 * Fills the BiModal unit with fixed starting values: an inactive frequency cutoff with a threshold
 * string of "6000", and zero for OverallLoudness and LowFrequencyEmphasis. Nothing in the context
 * besides the unit spec affects them.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeBimodalFitting : IPrescribeUnit
    {
        public string ProdRegsUnitName => "BiModal";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var unit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);

            unit["FrequencyCutoffActive", true] = "Off";
            unit["FrequencyCutoffThreshold", true] = "6000";
            unit["OverallLoudness", true] = 0d;
            unit["LowFrequencyEmphasis", true] = 0d;

            return unit.ToProdRegsUnit();
        }
    }
}
