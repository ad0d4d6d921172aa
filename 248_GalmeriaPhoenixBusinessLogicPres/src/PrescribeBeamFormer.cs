/*
 * Prescribes the Beamformer unit with constant values, using nothing from the context but the unit
 * spec: Transition Off, AdaptationSpeed Medium, and both MixtureEar and DirectionalityPattern set
 * to Pinna.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeBeamFormer : IPrescribeUnit
    {
        public string ProdRegsUnitName => "Beamformer";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var unit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);

            unit["Transition", false] = "Off";
            unit["AdaptationSpeed", false] = "Medium";
            unit["MixtureEar", false] = "Pinna";
            unit["DirectionalityPattern", false] = "Pinna";

            return unit.ToProdRegsUnit();
        }
    }
}
