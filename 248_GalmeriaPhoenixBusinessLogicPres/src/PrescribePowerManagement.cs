/*
 * Prescribes the PowerManagement unit by wrapping its spec and fixing StartupDelay to "Off" for
 * every fitting, without reading any patient or instrument data.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(new[] { typeof(IPrescribeUnit) }, IsSingleton = true)]
    internal class PrescribePowerManagement : IPrescribeUnit
    {
        public string ProdRegsUnitName => "PowerManagement";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var prodRegsUnitWrapper = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);

            //2021-04-22: PowerManagement only PropertySpec is StartupDelay and is single selection not used with RIE
            prodRegsUnitWrapper["StartupDelay", false] = "Off";

            // Only StartupDelay is flagged as set; any other property in the spec keeps its
            // unassigned holder.
            return prodRegsUnitWrapper.ToProdRegsUnit();
        }
    }
}
