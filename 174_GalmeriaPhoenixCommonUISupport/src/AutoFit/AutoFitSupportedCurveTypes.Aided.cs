using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public static partial class AutoFitSupportedCurveTypes
    {
        // The aided curves the AutoFit measurement step reports changed (target, measured and the initial measurement);
        // a print shows no initial measurement.
        private static IEnumerable<CurveType> GetAidedInsertionGain(bool isPrint)
        {
            return isPrint
                ? new[] { CurveType.AidedTargetCurve, CurveType.AidedMeasurementCurve }
                : new[] { CurveType.AidedTargetCurve, CurveType.AidedMeasurementCurve, CurveType.InitialAidedMeasurementCurve };
        }

        private static IEnumerable<CurveType> GetAidedSpeechmapping()
        {
            return new[] { CurveType.AidedTargetCurve, CurveType.AidedMeasurementCurve, CurveType.InitialAidedMeasurementCurve };
        }
    }
}
