/*
 * Sets the BinauralCoordination unit's enable flags from both sides' instrument selection. Master,
 * volume and mute control follow whether binaural master control is on. Program selection
 * additionally requires at least one side with more than one program. Flight mode is always
 * enabled and tinnitus volume always disabled.
 */
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeBinauralCoordination : IPrescribeUnit
    {
        public string ProdRegsUnitName => "BinauralCoordination";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var unit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);
            var binauralMasterControl = prescribeContext.InstrumentSelectionData.IsBinauralMasterControlOn();
            var multipleProgramSelection = MultipleProgramSelection(prescribeContext.InstrumentSelectionData);

            unit["BinauralMasterControl", false] = binauralMasterControl ? "Enable" : "Disable";
            unit["BinauralVolumeControl", false] = binauralMasterControl ? "Enable" : "Disable";
            unit["BinauralProgramSelection", false] = binauralMasterControl && multipleProgramSelection ? "Enable" : "Disable";
            unit["BinauralFlightModeControl", false] = "Enable";
            unit["BinauralMuteControl", false] = binauralMasterControl ? "Enable" : "Disable";
            unit["BinauralTinnitusVolumeControl", true] = "Disable";

            return unit.ToProdRegsUnit();
        }

        private static bool MultipleProgramSelection(Sideable<InstrumentSelectionData> instrumentSelectionData)
        {
            // True if either side has two or more program setups. Example: left with 1 program and
            // right with 3 gives true; 1 and 1 gives false.
            return instrumentSelectionData.AsEnumerable().Any(e => e.Programs.ProgramSetups.Length > 1);
        }
    }
}
