using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// Restricts the settings that is supposed to be used for Tap/Call Control to not change.
    /// </summary>
    [Serializable]
    public class CallIndicatorRestriction : TrimmerRestriction
    {
        /// <summary>
        /// Checks in the <see cref="RestrictionArguments.QueryVariabilityModel"/> whether the provided <see cref="RestrictionArguments.HIKey"/> has a Tap/Call Control variant.
        /// </summary>
        /// <param name="arguments">Restriction Arguments instance.</param>
        /// <returns>True if variant is found, otherwise false.</returns>
        public override bool Applicable(RestrictionArguments arguments)
        {
            var selectedSide = arguments.Locator.Side;
            // With no side in the locator, the restriction always applies.
            if(selectedSide == null)
                return true;

            var side = arguments.InstrumentSelection.Value(selectedSide.Value).InstrumentKey;
            // Push-button instruments never get this restriction, whatever variants they have.
            if (side.HasAnyPushButton())
                return false;

            //Get FVM variant for current HI/Tap/Call Controls
            const string TAPCALLCONTROLS = "FVM.TapControls";
            var variants = arguments.QueryVariabilityModel.GetVariants(side.ToHearingDeviceConfiguration(), TAPCALLCONTROLS);

            // A null variant list means not applicable. Any non-null list without the CallControl
            // variant, even an empty one, means applicable.
            if (variants != null && variants.Contains(TAPCALLCONTROLS + ".CallControl"))
                return false;

            return variants != null;
        }
    }
}
