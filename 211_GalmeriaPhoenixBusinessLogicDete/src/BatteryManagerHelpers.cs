/*
 * Builds a Sideable holding only the sides whose instrument key reports itself rechargeable. Sides
 * with a null selection value or null key are left out.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    public static class BatteryManagerHelpers
    {
        public static Sideable<InstrumentSelectionData> GetRechargeableInstruments(this SessionData session)
        {
            StrictSide[] rechargeableSide = session.InstrumentSelection?.StrictSides().Where(
                s => session.InstrumentSelection?.Value(s)?.InstrumentKey?.IsRechargeable() == true)
                .ToArray() ?? Array.Empty<StrictSide>();

            var rechargeableInstruments = new Sideable<InstrumentSelectionData>();
            foreach (var side in rechargeableSide)
            {
                rechargeableInstruments.Assign(side, session.InstrumentSelection.Value(side));
            }
            return rechargeableInstruments;
        }
    }
}
