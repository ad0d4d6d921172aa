/*
 * Works out how a pair of instruments can coordinate their local controls binaurally.
 * GetBinauralHardwareConstraints reads each side's BinauralMasterControl prodreg through two fixed
 * side-specific locators and maps them onto a BinauralHardwareConstraint.
 * LocatorForInvalidatingResult names the same register with a wildcard side.
 */
using System;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Strategies;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    public static class LocalControlConfiguration
    {
        public const string EnableOption = "Enable";

        public const string DisableOption = "Disable";

        public static readonly string LocatorForInvalidatingResult = "SystemPart=HearingInstrument\\Side=*\\Unit=BinauralCoordination\\Name=BinauralMasterControl";

        private static readonly HiProdRegsLocator BinauralCoordinationLeftLocator = 
            new HiProdRegsLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "BinauralCoordination", "BinauralMasterControl", false);
        private static readonly HiProdRegsLocator BinauralCoordinationRightLocator =
            new HiProdRegsLocator(SystemPart.HearingInstrument, StrictSide.Right, null, "BinauralCoordination", "BinauralMasterControl", false);

        public static BinauralHardwareConstraint GetBinauralHardwareConstraints(Sideable<InstrumentSelectionData> selection, SystemProdRegs prodRegs)
        {
            // Both sides must be selected and both must carry the NL4 radio. A one-sided selection
            // or any other radio returns NoWL without reading any prodreg.
            if (selection.HasBoth() && selection.Left.InstrumentKey.NearLinkRadio() == "HIPC.NearlinkRadio.NL4" &&
                selection.Right.InstrumentKey.NearLinkRadio() == "HIPC.NearlinkRadio.NL4")
            {
                var rightProdReg = (StringProdRegs)prodRegs.Find(BinauralCoordinationRightLocator);
                var leftProdReg = (StringProdRegs)prodRegs.Find(BinauralCoordinationLeftLocator);
                // Both registers must read Enable exactly; for example Enable on the left and
                // Disable on the right gives WLWithMasterDisabled. The literal matches
                // EnableOption.
                return rightProdReg.Value.Equals("Enable") &&
                       leftProdReg.Value.Equals("Enable")
                    ? BinauralHardwareConstraint.WL
                    : BinauralHardwareConstraint.WLWithMasterDisabled;
            }
            return BinauralHardwareConstraint.NoWL;
        }
    }
}
