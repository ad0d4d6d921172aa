using System;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Restriction that tells if the path has volume control beep for BinauralCoordination.
    /// </summary>
    [Serializable]
    public class BinauralVolumeControlHardwareCapabilitiesRestriction : TrimmerRestriction
    {
        private static readonly VolumeControlHardwareCapabilitiesRestriction volumeControlBeepRestriction = new VolumeControlHardwareCapabilitiesRestriction();

        /// <summary>
        /// Checks if the restriction is applicable.
        /// </summary>
        /// <param name="arguments">The restriction arguments.</param>
        /// <returns>True if the specified arguments are applicable; false if not.</returns>
        /// <remarks>
        /// Just like we cannot just check left side we also cannot check just the right side, because D00071172.
        /// </remarks>
        public override bool Applicable(RestrictionArguments arguments)
        {
            // Both sides are checked separately, and the restriction applies only when the beep
            // restriction applies to each of them. A missing side passes a null HIKey.
            var argsLeft = new RestrictionArguments
            {
                Locator = new TrimmerLocator(null, StrictSide.Left),
                HIKey = arguments.InstrumentSelection.Left?.InstrumentKey,
                InstrumentSelection = arguments.InstrumentSelection
            };
            var argsRight = new RestrictionArguments
            {
                Locator = new TrimmerLocator(null, StrictSide.Right),
                HIKey = arguments.InstrumentSelection.Right?.InstrumentKey,
                InstrumentSelection = arguments.InstrumentSelection
            };
            return volumeControlBeepRestriction.Applicable(argsLeft) && volumeControlBeepRestriction.Applicable(argsRight);
        }

    }
}
