/*
 * Prescribes the ProgramSlotAssignment unit. User slot 1 is fixed to P1, slots 2 to 4 hold their
 * program name or "Empty" when the side's instrument has no program there, and the autophone slots
 * get fixed names.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts;
using ExportAttribute = Galmeria.Phoenix.Composition.ExportAttribute;
using StringComparison = System.StringComparison;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeProgramSlotAssignment : IPrescribeUnit
    {
        public string ProdRegsUnitName => "ProgramSlotAssignment";
        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            // Programs come from the side's instrument. With only P1 and P3 configured, the user
            // slots become P1, Empty, P3, Empty.
            ProgramConfiguration programs = prescribeContext.InstrumentSelectionData.Value(prescribeContext.Side).Programs;
            return new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["UserSlot1"] = "P1",
                ["UserSlot2"] = programs[ProgramId.P2] == null? "Empty":"P2",
                ["UserSlot3"] = programs[ProgramId.P3] == null? "Empty":"P3",
                ["UserSlot4"] = programs[ProgramId.P4] == null? "Empty":"P4",
                ["AutophoneSlot1"] = "Autophone",
                ["AutophoneShadowSlot1"] = "AutophoneShadow"
            }.ToProdRegsUnit();
        }
    }
}
