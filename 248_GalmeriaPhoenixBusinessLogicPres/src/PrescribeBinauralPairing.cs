/*
 * Writes fixed pairing values for the BinauralPairing unit: zero start flags and CRC init value,
 * short address 1, companion short address 0, and a five-element zeroed long companion address.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(typeof(IPrescribeUnit), IsSingleton = true)]
    internal class PrescribeBinauralPairing : IPrescribeUnit
    {
        public string ProdRegsUnitName => "BinauralPairing";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var unit = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName]);

            unit["StartFlag1", false] = 0d;
            unit["StartFlag2", false] = 0d;
            unit["CrcInitValue", false] = 0d;
            unit["ShortAddress", false] = 1d;
            unit["ShortAddressCompanion", false] = 0d;
            unit["LongAddressCompanion", false] = new double[5];

            // The left side becomes the binaural master and any other side the slave; the wireless
            // role is Master on both sides.
            unit["BinauralMasterSlave", false] = prescribeContext.Side == StrictSide.Left ? "Master" : "Slave";
            unit["WirelessMasterSlave", false] = "Master";

            return unit.ToProdRegsUnit();
        }
    }
}
