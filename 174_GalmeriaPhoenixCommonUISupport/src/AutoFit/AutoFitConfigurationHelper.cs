using System;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    /// <summary>
    /// Used to determine if a step should support SII
    /// </summary>
    public static class AutoFitConfigurationHelper
    {
        /// <summary>
        /// SII support needs the HIS procedure and a standalone condition that does not return
        /// true.
        /// </summary>
        public static bool IsSupportingSii(RemProcedure remProcedure, Func<object, bool> isStandaloneCondition)
        {
            // A missing condition delegate counts as not standalone, so HIS alone then enables
            // SII.
            bool isStandalone = isStandaloneCondition?.Invoke(null) == true;
            return remProcedure == RemProcedure.HIS && !isStandalone;
        }
    }
}
