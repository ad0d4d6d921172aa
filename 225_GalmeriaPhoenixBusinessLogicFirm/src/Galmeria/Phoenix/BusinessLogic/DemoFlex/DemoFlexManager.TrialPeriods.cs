using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    internal partial class DemoFlexManager
    {
        /// <summary>
        /// The trial periods an instrument can be set to, shortest first. Setting one still goes
        /// through SetTrialPeriod and the instrument's DemoFlex service.
        /// </summary>
        public IEnumerable<TrialPeriod> GetAvailableTrialPeriods()
        {
            return Enum.GetValues<TrialPeriod>();
        }
    }
}
