/*
 * Provides two bilateral volume-control checks for the restrictions. One reads the
 * LocalVolumeControlEnable string prodreg on each side; the other runs a shared
 * VolumeControlOnOffRestriction's Applicable check for each side. Each returns true only when both
 * sides satisfy it.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    internal static class VolumeControlHelper
    {
        private static readonly VolumeControlOnOffRestriction VolumeControlOnOffRestriction = new VolumeControlOnOffRestriction();

        public static bool LocalVCOffBothSides(Sideable<HIProdRegs> prodregs)
        {
            // Single throws if a side's LocalControl unit or LocalVolumeControlEnable value is
            // missing or duplicated; any value other than Disable on either side gives false.
            string left = prodregs.Left
                .GeneralUnits.Single(u => u.Name == "LocalControl")
                .StringValue.Single(v => v.Name == "LocalVolumeControlEnable").Value;
            string right = prodregs.Right
                .GeneralUnits.Single(u => u.Name == "LocalControl")
                .StringValue.Single(v => v.Name == "LocalVolumeControlEnable").Value;
            return left == "Disable" && right == "Disable";
        }

        public static bool LocalVcNotVisibleBothSides(Sideable<InstrumentSelectionData> instruments)
        {
            // Each side gets its own arguments, with a side-only locator and that side's
            // instrument key, so Applicable is evaluated once per side.
            var argsLeft = new RestrictionArguments
            {
                Locator = new TrimmerLocator(null, StrictSide.Left),
                HIKey = instruments.Left.InstrumentKey,
                InstrumentSelection = instruments
            };

            var argsRight = new RestrictionArguments
            {
                Locator = new TrimmerLocator(null, StrictSide.Right),
                HIKey = instruments.Right.InstrumentKey,
                InstrumentSelection = instruments
            };

            return VolumeControlOnOffRestriction.Applicable(argsLeft) && VolumeControlOnOffRestriction.Applicable(argsRight);
        }
    }
}
