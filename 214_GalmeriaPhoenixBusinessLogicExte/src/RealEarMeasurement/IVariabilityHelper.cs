/*
 * Declares a yes-or-no check of dual microphone support over sided instrument selection data.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement
{
    internal interface IVariabilityHelper
    {
        bool IsDualMicrophoneSupported(Sideable<InstrumentSelectionData> instruments);
    }
}
