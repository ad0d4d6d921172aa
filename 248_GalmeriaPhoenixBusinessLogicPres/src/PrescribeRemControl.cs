/*
 * Prescribes the REMControl unit with both the ongoing flag and the anti-feedback flag set to the
 * string "false", independent of patient or instrument.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts;
using ExportAttribute = Galmeria.Phoenix.Composition.ExportAttribute;
using ImportingConstructorAttribute = Galmeria.Phoenix.Composition.ImportingConstructorAttribute;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeRemControl : IPrescribeUnit
    {
        public string ProdRegsUnitName => "REMControl";
        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["REMOngoing"] = "false",
                ["REMAntiFeedbackOn"] = "false",
            }.ToProdRegsUnit();
        }
    }
}
