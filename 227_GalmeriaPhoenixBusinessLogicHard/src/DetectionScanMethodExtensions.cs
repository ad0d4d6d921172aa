/*
 * Translates the business-logic detection scan method into the hardware layer's enum of the same
 * name; the alias makes the short name mean the hardware type.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using global::Galmeria.Phoenix.BusinessLogic.MediumDetection;
using DetectionScanMethod = global::Syrora.MpHal.MediumDetectionManager.DetectionScanMethod;

internal static class DetectionScanMethodExtensions
{
    internal static DetectionScanMethod? ToHalType(this global::Galmeria.Phoenix.BusinessLogic.MediumDetection.DetectionScanMethod detectionScanMethod)
    {
        // Normal, Wireless and Wired map by name; any other value, including an undefined cast
        // integer, yields null rather than throwing.
        return detectionScanMethod switch
                   {
                       global::Galmeria.Phoenix.BusinessLogic.MediumDetection.DetectionScanMethod.Normal => DetectionScanMethod.Normal,
                       global::Galmeria.Phoenix.BusinessLogic.MediumDetection.DetectionScanMethod.Wireless => DetectionScanMethod.Wireless,
                       global::Galmeria.Phoenix.BusinessLogic.MediumDetection.DetectionScanMethod.Wired => DetectionScanMethod.Wired,
                       _ => null,
                   };
    }
}
