/*
 * Picks a maximum SPL from the values the device offers, based on a preferred value, and sends it
 * to the API wrapper as a string.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    using System;
    using System.Linq;

    internal class MaxSPLSetter
    {
        private readonly ISelmeMexWrapper apiWrapper;

        public MaxSPLSetter(ISelmeMexWrapper apiWrapper)
        {
            this.apiWrapper = apiWrapper;
        }

        public void SetMaxSPL(int preferencedMaxSPL)
        {
            var maxSPLString = this.GetAvailableMaxSPL(preferencedMaxSPL);
            this.apiWrapper.SetMaxSPL(maxSPLString);
        }

        private string GetAvailableMaxSPL(int preferencedMaxSPL)
        {
            var availableMaxSPLs = this.apiWrapper.GetAvailableMaxSPLs() ?? Array.Empty<int>();
            // Takes the last offered value not above the preference: with [100, 110, 120] and 115
            // that is 110. If none qualifies, the first entry is used, so 90 gives 100. An empty
            // or null list yields "0".
            var maxSPL = availableMaxSPLs.LastOrDefault(m => m <= preferencedMaxSPL);

            if (maxSPL == 0 && availableMaxSPLs.Any())
            {
                maxSPL = availableMaxSPLs[0];
            }

            return maxSPL.ToString();
        }
    }
}
