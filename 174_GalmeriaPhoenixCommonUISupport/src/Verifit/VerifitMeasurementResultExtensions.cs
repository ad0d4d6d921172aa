/*
 * Reports whether any result for the given input level key has a TargetAdjusted spectrum with at
 * least one value; a null array gives false.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

public static class VerifitMeasurementResultExtensions
{
    public static bool ContainsTarget(this VerifitMeasurementResult[] measurementResults, string inputLevelKey)
    {
        if (measurementResults == null)
        {
            return false;
        }

        return measurementResults.Where(r => r.InputLevelKey == inputLevelKey).Any(r => r.Measurements.Any(m => m.SpectrumType == VerifitSpectrumType.TargetAdjusted && m.Spectrum.Values.Length > 0));
    }
}
