/*
 * Decides whether the flight mode beep restriction applies to the side in the caller's locator. It
 * returns false when that side's instrument is wireless and has a push button. It also returns
 * false when that side is wireless, the binaural constraint is not NoWL, and the opposite side is
 * wireless with a push button. Every other case returns true, including a locator with no side.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerRestrictions
{
    /// <summary>
    /// check if restriction is applicable based on the push buttons and wireless support of the instruments
    /// </summary>
    [Serializable]
    public class FlightModeBeepRestriction : TrimmerRestriction
    {
        public override string[] InvalidateWhenProdRegsChanges => new[] { LocalControlConfiguration.LocatorForInvalidatingResult };
        /// <summary>
        /// see base class
        /// </summary>
        /// <param name="arguments"></param>
        public override bool Applicable(RestrictionArguments arguments)
        {
            var side = arguments.Locator.Side;
            if (side != null)
            {
                var sidedata = arguments.InstrumentSelection.Value(side.Value);

                var hipc = sidedata.InstrumentKey;

                if (hipc.WirelessRF() == "HIPC.WirelessRF.Yes")
                {
                    if (hipc.HasAnyPushButton())
                        return false;

                    var constraint = LocalControlConfiguration.GetBinauralHardwareConstraints(arguments.InstrumentSelection, arguments.ProdRegs);
                    // Any constraint other than NoWL lets the opposite side's push button count
                    // for this side.
                    if (constraint != BinauralHardwareConstraint.NoWL)
                    {
                        var otherside = arguments.InstrumentSelection.Value(side.Value.Flip()).InstrumentKey;
                        if (otherside.HasAnyPushButton() && otherside.WirelessRF() == "HIPC.WirelessRF.Yes")
                            return false;
                    }
                }
            }
            return true;
        }
    }
}
