/*
 * Maps the hardware layer's medium detection status into the business-logic enum, returning null
 * for values it does not recognise.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using global::Galmeria.Phoenix.BusinessLogic.MediumDetection;

internal static class MediumDetectStatusExtensions
{
    internal static MediumDetectStatus? ToPhoenixType(this global::Syrora.MpHal.MediumDetectionManager.MediumDetectStatus mediumDetectStatus)
    {
        // Only MediumInStandby and SearchingForMedium are mapped; any other hardware status yields
        // null.
        return mediumDetectStatus switch
        {
            global::Syrora.MpHal.MediumDetectionManager.MediumDetectStatus.MediumInStandby => MediumDetectStatus.MediumInStandby,
            global::Syrora.MpHal.MediumDetectionManager.MediumDetectStatus.SearchingForMedium => MediumDetectStatus.SearchingForMedium,
            _ => null,
        };
    }
}
