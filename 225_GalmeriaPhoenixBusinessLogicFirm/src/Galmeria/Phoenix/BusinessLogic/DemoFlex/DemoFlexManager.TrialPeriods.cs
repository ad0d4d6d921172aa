using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    internal partial class DemoFlexManager
    {
        /// <summary>
        /// The trial periods an instrument can be set to, shortest first. Setting one still goes
        /// through SetTrialPeriod and the instrument's DemoFlex service. Unlimited (0, what a new
        /// instrument is switched to on connect) is not one to choose.
        /// </summary>
        public IEnumerable<TrialPeriod> GetAvailableTrialPeriods()
        {
            return Enum.GetValues<TrialPeriod>().Where(period => period != TrialPeriod.Unlimited);
        }
    }
}
