using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// The volume control's global settings of a first fit: the reserve gain and step type the product model allows (its
    /// first restriction; without one, no reserve gain defined and medium linear steps) and HCP limits that leave the step
    /// type's whole range, as the trimmer engine defaults them.
    /// </summary>
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeVolumeControlGlobal : IPrescribeUnit
    {
        public string ProdRegsUnitName => "VolumeControlGlobal";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var unitSpec = prescribeContext.UnitSpecs[ProdRegsUnitName];
            string Allowed(string name, string otherwise) =>
                unitSpec.Properties.SingleOrDefault(p => p.Name == name)?.Restrictions?.FirstOrDefault() ?? otherwise;
            var smallSteps = Allowed("Type", "MediumLinear") == "SmallLinear";
            return new ProdRegsUnitWrapper(unitSpec)
            {
                ["ReserveGain", false] = Allowed("ReserveGain", "Undefined"),
                ["Type", false] = Allowed("Type", "MediumLinear"),
                ["VolumeControlMinLimitHCP", false] = smallSteps ? -5d : -8d,
                ["VolumeControlMaxLimitHCP", false] = smallSteps ? 5d : 4d,
            }.ToProdRegsUnit();
        }
    }
}
