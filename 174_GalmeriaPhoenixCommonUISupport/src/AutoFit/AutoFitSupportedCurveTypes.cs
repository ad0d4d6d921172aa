/*
 * Chooses the aided curve types for a REM procedure. SMR uses insertion-gain types, which depend
 * on isPrint; every other procedure uses speechmapping types.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public static partial class AutoFitSupportedCurveTypes
    {
        public static IEnumerable<CurveType> GetAided(RemProcedure remProcedure, bool isPrint)
        {
            return remProcedure == RemProcedure.SMR ? GetAidedInsertionGain(isPrint) : GetAidedSpeechmapping();
        }
    }
}
