/*
 * Prescribes the ProgramLabels unit by setting every label (P1 to P4, TV, remote mic and default)
 * to an empty string, reading nothing from the context except the unit spec. LabelRemoteMic is the
 * only entry written through the two-argument indexer with true.
 */
using System;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts;
using ExportAttribute = Galmeria.Phoenix.Composition.ExportAttribute;
using ImportingConstructorAttribute = Galmeria.Phoenix.Composition.ImportingConstructorAttribute;
using StringComparison = System.StringComparison;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeProgramLabels : IPrescribeUnit
    {
        public string ProdRegsUnitName => "ProgramLabels";
        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["LabelP1"] = string.Empty,
                ["LabelP2"] = string.Empty,
                ["LabelP3"] = string.Empty,
                ["LabelP4"] = string.Empty,
                ["LabelTv"] = string.Empty,
                ["LabelRemoteMic", true] = string.Empty,
                ["LabelDefault"] = string.Empty
            }.ToProdRegsUnit();
        }
    }
}
